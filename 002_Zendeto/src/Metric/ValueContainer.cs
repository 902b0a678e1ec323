/*
 * Event-argument types that carry one sample to a mutable metric's Update. The delegate's
 * signature matches that method, so metrics can subscribe to events.
 */
using System;

namespace Zendeto.Metric {
	internal abstract class ValueContainer : EventArgs {
		public delegate void UpdateMetricHandler(object sender, ValueContainer e);

        /// <summary>
        /// Protected, so containers can only be made through the typed subclasses.
        /// </summary>
        protected ValueContainer() {}
	}

    internal class RealValueContainer : ValueContainer {
        private float value;

        public RealValueContainer(float value) {
            this.value = value;
        }

        public float Value {
            get {
                return (this.value);
            }
        }
    }

    internal class StringValueContainer : ValueContainer {
        private string value;

        public StringValueContainer(string value) {
            this.value = value;
        }

        public string Value {
            get {
                return (this.value);
            }
        }
    }

    internal class IntegerValueContainer : ValueContainer {
        private int value;

        public IntegerValueContainer(int value) {
            this.value = value;
        }

        public int Value {
            get {
                return (this.value);
            }
        }
    }
}
