/*
 * Represents the Vive headset: it always reports present, and CreateMetrics registers a model and
 * a brand metric in the "d.headset" group with the shared MetricPool. Unlike the other headsets it
 * registers no kind or id metric.
 */
using System;

using Zendeto.Metric;

namespace Zendeto.Device
{
    internal class ViveHMD : HMD, Device
    {
        private String smartphoneID;

        private Metric.ImmutableMetric deviceID = null;
        Zendeto.Metric.ImmutableMetric deviceModel = null;
        Zendeto.Metric.ImmutableMetric deviceBrand = null;

        public ViveHMD()
        {
        }

        //return true : if an HMD is connected
        //return false: otherwise
        public bool IsPresent
        {
            get
            {
                return true;
            }
        }

        public void CreateMetrics()
        {
            deviceModel = new Metric.ImmutableMetric("d.headset", "model", "HTC Vive");
            Metric.MetricPool.Instance.AddMetric(deviceModel);
            deviceBrand = new Metric.ImmutableMetric("d.headset", "brand", "HTC");
            Metric.MetricPool.Instance.AddMetric(deviceBrand);
        }
    }
}
