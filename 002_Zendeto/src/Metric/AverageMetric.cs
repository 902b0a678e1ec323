/*
 * Mutable metrics whose reported value is an average of samples.
 */
namespace Zendeto.Metric {
	internal abstract class AverageMetric : MutableMetric {

		public AverageMetric(string path, string key) : base(path, key) {}
	}
}
