/*
 * Base of every metric: a path and key that locate it, a string value, and a numeric flag the
 * controller passes to the native library.
 */
namespace Zendeto.Metric {
	internal abstract class Metric {
        public enum Type {
            Static,
            Dynamic
        }

		protected string path;
		protected string key;
		protected string value;
		public bool isNumeric;

		public string Path {
			get {
				return (this.path);
			}
		}

		public string Key {
			get {
				return (this.key);
			}
		}

		public virtual string Value {
			get {
				return (this.value);
			}
		}

		/// <summary>
		/// Returns 0 unless a subclass overrides it.
		/// </summary>
		public virtual int ValueInt {
			get {
				return (0);
			}
		}

		public virtual bool IsNumeric {
			get {
				return (this.isNumeric);
			}
		}

		public Metric(string path, string key) {
			this.path = path;
			this.key = key;
		}
	}
}
