/*
 * Stands in as the headset when no VR SDK is found, reporting itself as present and publishing
 * placeholder identity metrics. CreateMetrics builds three immutable metrics in the "d.headset"
 * group and registers each with the shared MetricPool. The id metric takes its value from
 * DeviceID, so the two stay in step.
 */
using Zendeto.Metric;

namespace Zendeto.Device {
    internal class DummyHMD : HMD, Device
    {
        /// <summary>
        /// Set only by CreateMetrics and null until it runs, like the two fields below.
        /// </summary>
        Zendeto.Metric.ImmutableMetric deviceID = null;
        Zendeto.Metric.ImmutableMetric deviceKind = null;
        Zendeto.Metric.ImmutableMetric deviceBrand = null;

        /// <summary>
        /// Starts at zero, so the decrement branch in IsPresent is skipped unless something raises
        /// it.
        /// </summary>
        int countCheckIfPresent = 0;

        public DummyHMD()
        {
        }

        //return true : if an HMD is connected
        //return false: otherwise
        public bool IsPresent
        {
            get
            {
                // Both branches return true; the counter only tracks how many positive reads
                // remain.
                if (countCheckIfPresent > 0)
                {
                    --countCheckIfPresent;
                    return true;
                }
                return true;
            }
        }

        public void CreateMetrics()
        {
            // Value comes from DeviceID, giving "DUMMY_DEVICE".
            deviceID = new Metric.ImmutableMetric("d.headset", "id", DeviceID);
            Metric.MetricPool.Instance.AddMetric(deviceID);
            deviceKind = new Metric.ImmutableMetric("d.headset", "kind", "Unknown");
            Metric.MetricPool.Instance.AddMetric(deviceKind);
            deviceBrand = new Metric.ImmutableMetric("d.headset", "brand", "Unknown");
            Metric.MetricPool.Instance.AddMetric(deviceBrand);
        }

        public string DeviceID
        {
            get
            {
                return "DUMMY_DEVICE";
            }
        }

        public double Latency
        {
            get
            {
                // Fixed at zero for the placeholder device.
                return 0;
            }
        }

        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        /// <value>The type of the device.</value>
        public string DeviceType
        {
            get
            {
                return "HMD";
            }
        }

        /// <summary>
        /// Gets the model of the device.
        /// </summary>
        /// <value>The model of the device.</value>
        public string DeviceModel
        {
            get
            {
                return "Unknown";
            }
        }
    }
}
