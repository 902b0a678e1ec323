/*
 * Metric whose value changes through Update, whose signature matches the metric update delegate.
 */
namespace Zendeto.Metric {
	internal abstract class MutableMetric : Metric {
		public MutableMetric(string path, string key) : base(path, key) {}

		public abstract void Update(object sender, ValueContainer valueContainer);
	}
}
