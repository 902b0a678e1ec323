/*
 * Process-wide singleton that sorts metrics into two lists. The static list is sent once after the
 * headset is found, and the dynamic list is resent every second by the controller's timer.
 */
using System;
using System.Collections.Generic;
using Zendeto.Log;

namespace Zendeto.Metric {
    internal class MetricPool {
        private static volatile MetricPool instance;
        private static object syncRoot = new Object();

        private List<Metric> staticMetrics;
        private List<Metric> dynamicMetrics;

        private MetricPool() {
            this.staticMetrics = new List<Metric>();
            this.dynamicMetrics = new List<Metric>();
        }

        public static MetricPool Instance {
            get {
                if (instance == null) {
                    lock(syncRoot) {
                        if (instance == null)
                            instance = new MetricPool();
                    }
                }
                return (instance);
            }
        }

        public void AddMetric(Metric metric) {
            Logger.Instance.Log(Logger.Type.Log, "AddMetric");
			// The checks are independent, so a metric is filed by its class. Immutable metrics go
			// to the static list, mutable and log metrics to the dynamic list, and any other
			// metric is dropped. Adding the same metric twice keeps both copies.
			if (metric is ImmutableMetric) {
                Logger.Instance.Log(Logger.Type.Log, "Add STATIC Metric");
                 staticMetrics.Add(metric);
			}

			if (metric is MutableMetric) {
				Logger.Instance.Log(Logger.Type.Log, "Add DYNAMIC Metric");
                this.dynamicMetrics.Add (metric);
			}

			if (metric is LogMetric) {
				Logger.Instance.Log(Logger.Type.Log, "Add Log Metric");
				this.dynamicMetrics.Add (metric);
			}
        }

        public IList<Metric> GetListOfDynamicMetrics() {
            Logger.Instance.Log(Logger.Type.Log, "GetListOfDynamicMetrics");
            // The read-only wrapper shares the live list, so metrics added later appear in it.
            return this.dynamicMetrics.AsReadOnly();
        }

        public IList<Metric> GetListOfStaticMetrics() {
            Logger.Instance.Log(Logger.Type.Log, "GetListOfStaticMetrics");
            return this.staticMetrics.AsReadOnly();
        }
    }
}
