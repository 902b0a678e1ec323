/*
 * Averages real-valued samples and reports the mean as a rounded whole number.
 */
using System;

namespace Zendeto.Metric {
    internal class RealAverageMetric : AverageMetric {
        private double totalValue;
        private int numberOfSample;

        public RealAverageMetric(string path, string key) : base(path, key) {}

        public override string Value {
            get {
                if (this.numberOfSample == 0)
                    return ("0");
                // Convert.ToInt32 rounds to the nearest integer with ties to even. Samples 59.5
                // and 60.0 give 119.5 / 2 = 59.75, reported as "60"; a mean of exactly 2.5 gives
                // "2".
                return (Convert.ToInt32(this.totalValue / this.numberOfSample).ToString());
            }
        }

        public override void Update(object sender, ValueContainer valueContainer) {
            // Only real samples are counted; any other container is ignored and leaves the count
            // unchanged.
            if (valueContainer is RealValueContainer) {
                this.totalValue += ((RealValueContainer)valueContainer).Value;
                ++this.numberOfSample;
            }
        }
    }
}
