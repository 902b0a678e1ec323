/*
 * Metric with a fixed string value that the pool files with the dynamic metrics.
 */
namespace Zendeto.Metric {
	internal class LogMetric : Metric {
		public LogMetric(string path, string key, string value) : base(path, key) {
			this.value = value;
		}
	}
}
