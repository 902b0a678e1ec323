/*
 * Represents an Oculus headset whose generation is fixed by the number given at construction.
 * CreateMetrics registers a brand metric and one kind metric in the "d.headset" group with the
 * shared MetricPool. It chooses the kind text from that number, and presence is reported without
 * any check.
 */
using System;

namespace Zendeto.Device
{
    internal class OculusHMD : HMD, Device
    {
        // Device ID
        private Metric.ImmutableMetric deviceID = null;
        private Metric.ImmutableMetric deviceKind = null;
        private Metric.ImmutableMetric deviceBrand = null;

        private Metric.RealAverageMetric latency = null;

        public event Metric.ValueContainer.UpdateMetricHandler latencyUpdated;

        /// <summary>
        /// Factory passes 1, 2 or 3; any other value gives kind "Unknown".
        /// </summary>
        private int sdk_;

        public OculusHMD(int sdk)
        {
            sdk_ = sdk;
        }

        public bool IsPresent
        {
            get
            {
                // No hardware check is made; the headset is always reported present.
                return true;
            }
        }

        public void CreateMetrics()
        {
            // Writes a trace line at the Error log level before registering metrics.
            Log.Logger.Instance.Log(Log.Logger.Type.Error, "CreateMetrics() called from OculusHMD");
            deviceBrand = new Metric.ImmutableMetric("d.headset", "brand", "Oculus");
            Metric.MetricPool.Instance.AddMetric(deviceBrand);
            // Example: Factory's "OculusDk2" case passes 2, so this chain registers kind "DK2".
            if (sdk_ == 1)
            {
                deviceKind = new Metric.ImmutableMetric("d.headset", "kind", "DK1");
                Metric.MetricPool.Instance.AddMetric(deviceKind);
            }
            else if (sdk_ == 2)
            {
                deviceKind = new Metric.ImmutableMetric("d.headset", "kind", "DK2");
                Metric.MetricPool.Instance.AddMetric(deviceKind);
            }
            else if (sdk_ == 3)
            {
                deviceKind = new Metric.ImmutableMetric("d.headset", "kind", "CV1");
                Metric.MetricPool.Instance.AddMetric(deviceKind);
            }
            else
            {
                deviceKind = new Metric.ImmutableMetric("d.headset", "kind", "Unknown");
                Metric.MetricPool.Instance.AddMetric(deviceKind);
            }
        }
    }
}
