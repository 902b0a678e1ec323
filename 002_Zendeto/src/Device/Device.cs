/*
 * Contract for a detectable device that registers its own metrics.
 */
using Zendeto.Device;
using Zendeto.Metric;
using UnityEngine;

namespace Zendeto.Device {
    internal interface Device {
        bool IsPresent { get; }
        void CreateMetrics();
    }
}
