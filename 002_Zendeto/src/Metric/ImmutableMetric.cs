/*
 * Metric whose value is fixed at construction; the pool files it as static.
 */
namespace Zendeto.Metric {
	internal class ImmutableMetric : Metric {
		public ImmutableMetric(string path, string key, string value) : base(path, key) {
			this.value = value;
		}
	}
}
