/*
 * Headset types that report themselves present and register fixed static metrics describing the
 * headset in the shared pool.
 */
using Zendeto.Metric;
using UnityEngine;

namespace Zendeto.Device {
	/// <summary>
	/// A headset: the device that Factory detects and the controller waits for.
	/// </summary>
	internal interface HMD : Device {
	}

	internal class GearVRHMD : HMD, Device {

		private string smartphoneID;

		private ImmutableMetric deviceID;
		private ImmutableMetric deviceKind;
		private ImmutableMetric deviceBrand;

        private RealAverageMetric latency;

        /// <summary>
        /// Always true, so the controller's headset poll stops on its first tick with this type.
        /// </summary>
        public bool IsPresent {
            get {
                return true;
            }
        }

        /// <summary>
        /// Adds two static metrics under the headset path. The engine adds the headset id under the
        /// same path, so all three go out in the static send.
        /// </summary>
        public void CreateMetrics() {
			this.deviceKind		= new ImmutableMetric("d.headset", "kind", "GearVR");
			MetricPool.Instance.AddMetric(this.deviceKind);

            this.deviceBrand = new ImmutableMetric("d.headset", "brand", "Samsung");
            MetricPool.Instance.AddMetric(this.deviceBrand);
		}
	}

	internal class CardboardHMD : HMD, Device {

		private string smartphoneID;
		private ImmutableMetric deviceID;
		private ImmutableMetric deviceModel;
        private ImmutableMetric deviceBrand;

        /// <summary>
        /// Present unconditionally, like the other headset type.
        /// </summary>
        public bool IsPresent {
			get {
				return true;
			}
		}

		public void CreateMetrics() {
			this.deviceModel		= new ImmutableMetric("d.headset", "model", "Google Cardboard");
			MetricPool.Instance.AddMetric(this.deviceModel);
            this.deviceBrand = new ImmutableMetric("d.headset", "brand", "Google");
            MetricPool.Instance.AddMetric(this.deviceBrand);
		}
	}
}
