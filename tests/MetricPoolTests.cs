/*
 * Adds one ImmutableMetric, one RealAverageMetric and one LogMetric to MetricPool.Instance, then
 * checks the two lists the pool gives back. The immutable metric must appear exactly once among
 * the static metrics and never among the dynamic ones, and each of the other two must appear
 * exactly once among the dynamic metrics and never among the static ones.
 */
using System.Linq;
using Xunit;
using Zendeto.Metric;

public class MetricPoolTests
{
    [Fact]
    public void filesImmutableAsStaticAndMutableAndLogAsDynamicOnce()
    {
        var immutable = new ImmutableMetric("t.pool", "static", "1");
        var mutable = new RealAverageMetric("t.pool", "mutable");
        var log = new LogMetric("t.pool", "log", "x");
        MetricPool.Instance.AddMetric(immutable);
        MetricPool.Instance.AddMetric(mutable);
        MetricPool.Instance.AddMetric(log);

        var statics = MetricPool.Instance.GetListOfStaticMetrics();
        var dynamics = MetricPool.Instance.GetListOfDynamicMetrics();
        // The pool is a shared instance that may already hold other metrics, so the checks count
        // only these three objects and not the list sizes.
        Assert.Equal(1, statics.Count(m => m == immutable));
        Assert.Equal(1, dynamics.Count(m => m == mutable));
        Assert.Equal(1, dynamics.Count(m => m == log));
        Assert.DoesNotContain(immutable, dynamics);
        Assert.DoesNotContain(mutable, statics);
        Assert.DoesNotContain(log, statics);
    }
}
