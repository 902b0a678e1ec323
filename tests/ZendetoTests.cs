using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Zendeto;
using Zendeto.Device;
using Zendeto.Metric;

// The SDK's jobs as a game starts them. The SDK's singletons live once per process, so each flow
// is the example (002_Zendeto/example) run in a process of its own; its lines are what the native
// core's stand-in received, and its output is the Unity console.
public class ZendetoTests
{
    class Run { public string[] native; public string console; }

    static Run run(string id, string secret, string fail = null)
    {
        string log = Path.GetTempFileName();
        // Quoting the arguments keeps an empty id or secret as its own argument.
        var info = new ProcessStartInfo("mono", "ZendetoExample.exe \"" + id + "\" \"" + secret + "\"")
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            UseShellExecute = false,
            RedirectStandardOutput = true
        };
        info.EnvironmentVariables["ZENDETO_NATIVE_LOG"] = log;
        info.EnvironmentVariables["ZENDETO_VR_SDK"] = "OculusDk2";
        // Removing an inherited ZENDETO_NATIVE_FAIL means runs without fail never fail a call.
        info.EnvironmentVariables.Remove("ZENDETO_NATIVE_FAIL");
        if (fail != null) info.EnvironmentVariables["ZENDETO_NATIVE_FAIL"] = fail;
        using (var process = Process.Start(info))
        {
            // Standard output is read to its end before WaitForExit, so a full pipe cannot block
            // the child while this process waits.
            var result = new Run { console = process.StandardOutput.ReadToEnd() };
            process.WaitForExit();
            result.native = File.ReadAllLines(log);
            File.Delete(log);
            return result;
        }
    }

    /// <summary>
    /// The default run happens once, on first access, and all facts reading game.Value share it.
    /// </summary>
    static readonly Lazy<Run> game = new Lazy<Run>(() => run("app", "secret"));

    /// <summary>
    /// Keeps the default run's lines that start with prefix, in call order.
    /// </summary>
    static string[] lines(string prefix) { return game.Value.native.Where(l => l.StartsWith(prefix)).ToArray(); }

    [Fact]
    public void startSendsTheStaticMetricsThenConnectsThenLoopsOnTheDynamicOnes()
    {
        var native = game.Value.native.ToList();
        // Lines are a call name followed by tab-separated arguments.
        int connect = native.IndexOf("zendetoConnect\tapp\tsecret");
        Assert.Equal("zendetoGetVrSdkType\tOculusDk2", native[0]);
        Assert.Contains("zendetoSetMetric\t0\td.gpu\tgdram\t0\t1", native);
        Assert.Contains("zendetoSetMetric\t0\td.headset\tkind\tDK2\t0", native);
        // Every metric with flag 0 must come before connect, and the first frameMs metric with
        // flag 1 after it.
        Assert.InRange(native.FindLastIndex(l => l.StartsWith("zendetoSetMetric\t0\t")), 0, connect - 1);
        Assert.True(native.FindIndex(l => l.StartsWith("zendetoSetMetric\t1\tgame\tframeMs\t")) > connect);
        // At least two sends with flag 1 show they repeat.
        Assert.True(lines("zendetoSetMetric\t1\t").Length >= 2);
    }

    [Fact]
    public void activePauseAndDisableReachTheNativeCoreAndStopTheTimerAndHeatmap()
    {
        var native = game.Value.native;
        // Exactly two pause/resume pairs and then disable, in that order.
        Assert.Equal(new[] { "zendetoOnPause", "zendetoOnResume", "zendetoOnPause", "zendetoOnResume", "zendetoOnDisable" },
            lines("zendetoOn"));
        // Between the first pause and resume the frame rate is still sent but no heatmap or metric
        // lines are; after the resume, metrics with flag 1 resume.
        int off = Array.IndexOf(native, "zendetoOnPause"), on = Array.IndexOf(native, "zendetoOnResume");
        var inactive = native.Skip(off).Take(on - off).ToArray();
        Assert.Contains(inactive, l => l.StartsWith("zendetoSetFramerate"));
        Assert.DoesNotContain(inactive, l => l.StartsWith("zendetoSetHeatmapData") || l.StartsWith("zendetoSetMetric"));
        Assert.Contains(native.Skip(on), l => l.StartsWith("zendetoSetMetric\t1\t"));
    }

    [Fact]
    public void heatmapSendsContextHeadAndOverrideCameraPosesDepthAndFieldOfView()
    {
        // The first heatmap line's prefix is compared exactly, so the context and every numeric
        // field must keep its order and formatting.
        Assert.StartsWith("zendetoSetHeatmapData\tmenu\t0\t1.6\t0\t0\t0.5\t0\t0.5\t5\t3\t-5\t0\t0\t0\t1\t0\t90\t90\t",
            lines("zendetoSetHeatmapData").First());
    }

    [Fact]
    public void aDisabledCameraOverrideFallsBackToTheMainCamera()
    {
        // The last heatmap line must carry the main camera's values once the override is disabled.
        Assert.Contains("\t0\t1.7\t-10\t0\t0\t0\t1\t0\t60\t60\t", lines("zendetoSetHeatmapData").Last());
    }

    [Fact]
    public void timeOverrideSendsTheGivenTime()
    {
        // Every heatmap line ends with the overridden time, 12.5.
        Assert.All(lines("zendetoSetHeatmapData"), l => Assert.EndsWith("\t12.5", l));
    }

    [Fact]
    public void theFrameRateAveragedOverHalfASecondReachesTheNativeCore()
    {
        // NotEmpty comes first because Assert.All passes on an empty sequence.
        Assert.NotEmpty(lines("zendetoSetFramerate"));
        Assert.All(lines("zendetoSetFramerate"), l => Assert.Equal("zendetoSetFramerate\t64", l));
    }

    [Fact]
    public void eachCustomEventCarriesItsTypeCode()
    {
        // Each value's type code follows its kind: a string is 1, an integer 2, a boolean 3, a
        // decimal 4.
        Assert.Equal(new[] { "zendetoSendCustomEvent\tlevel\tforest\t1", "zendetoSendCustomEvent\tcoins\t3\t2",
            "zendetoSendCustomEvent\tboss\ttrue\t3", "zendetoSendCustomEvent\tspeed\t2.5\t4" }, lines("zendetoSendCustomEvent"));
    }

    [Fact]
    public void theSdkMessagesReachTheConsoleAtTheirLevel()
    {
        // Prepending \n lets the first console line match the same newline-bounded pattern, so
        // only a whole line counts.
        Assert.Contains("\nZendetoVR : Start() called with appID=app\n", "\n" + game.Value.console);
        // Error-level messages appear with an "Error: " prefix.
        Assert.Contains("\nError: ZendetoVR : CreateMetrics() called from OculusHMD\n", game.Value.console);
        Assert.DoesNotContain("Exception", game.Value.console);
    }

    [Fact]
    public void collectionSwitchedOffBeforeTheHeadsetIsFoundLoopsOnlyOnceSwitchedOn()
    {
        // In this process, as a game that switches collection off before starting it.
        string log = Path.GetTempFileName();
        int loops = 0;
        // The callback may run on another thread, so the count goes up through Interlocked.
        Application.LogCallback count = (message, stack, type) => { if (message.EndsWith("SendRecurrentMetrics() called")) Interlocked.Increment(ref loops); };
        Environment.SetEnvironmentVariable("ZENDETO_VR_SDK", "OculusDk2");
        Environment.SetEnvironmentVariable("ZENDETO_NATIVE_LOG", log);
        Application.logMessageReceived += count;
        try
        {
            DataCollector.Active = false;
            DataCollector.Start("app", "secret");
            // Waits up to 250 × 20 ms, five seconds, for connect to show in the log before timing
            // the loop.
            for (int i = 0; i < 250 && !File.ReadAllText(log).Contains("zendetoConnect"); i++) Thread.Sleep(20);
            // 1.2 seconds with collection off must yield no loop messages; turning it on must
            // yield some within 1.5 seconds.
            Thread.Sleep(1200);
            Assert.Equal(0, loops);
            DataCollector.Active = true;
            Thread.Sleep(1500);
            Assert.True(loops > 0);
        }
        finally
        {
            // Collection is switched off and the handler and variables removed, so this process's
            // later tests run without them.
            DataCollector.Active = false;
            Application.logMessageReceived -= count;
            Environment.SetEnvironmentVariable("ZENDETO_VR_SDK", null);
            Environment.SetEnvironmentVariable("ZENDETO_NATIVE_LOG", null);
        }
    }

    [Theory]
    [InlineData("", "secret", "App ID is not defined")]
    [InlineData("app", "", "App Secret is not defined")]
    public void anEmptyIdOrSecretLogsAnErrorAndSendsNothing(string id, string secret, string error)
    {
        var result = run(id, secret);
        Assert.Contains("Error: ZendetoVR : " + error, result.console);
        // No metric and no connect may be sent after the error.
        Assert.DoesNotContain(result.native, l => l.StartsWith("zendetoSetMetric") || l.StartsWith("zendetoConnect"));
    }

    [Theory]
    [InlineData("zendetoConnect")]
    [InlineData("zendetoSetMetric")]
    public void aFailedConnectOrSetMetricStopsEveryLaterSend(string fail)
    {
        var result = run("app", "secret", fail);
        // The first line of the failed call; no metric or connect may follow it, yet the loop
        // still logs, so the loop goes on without sending.
        int failed = Array.FindIndex(result.native, l => l.StartsWith(fail + "\t"));
        Assert.True(failed >= 0);
        Assert.DoesNotContain(result.native.Skip(failed + 1), l => l.StartsWith("zendetoSetMetric") || l.StartsWith("zendetoConnect"));
        Assert.Contains("ZendetoVR : SendRecurrentMetrics() called", result.console);
    }

    [Theory]
    [InlineData("OculusDk1", false, "brand=Oculus kind=DK1")]
    [InlineData("OculusDk2", false, "brand=Oculus kind=DK2")]
    [InlineData("OculusVc1", false, "brand=Oculus kind=CV1")]
    [InlineData("Vive", false, "model=HTC Vive brand=HTC")]
    [InlineData("GearVR", false, "kind=GearVR brand=Samsung")]
    [InlineData("Cardboard", false, "model=Google Cardboard brand=Google")]
    [InlineData(null, false, "id=DUMMY_DEVICE kind=Unknown brand=Unknown")]
    [InlineData(null, true, "model=Google Cardboard brand=Google")]
    public void theFactoryPicksTheHeadsetOfTheReportedSdk(string sdk, bool android, string metrics)
    {
        // A null SDK clears the variable; the platform decides the headset then, giving the dummy
        // device off Android.
        Environment.SetEnvironmentVariable("ZENDETO_VR_SDK", sdk);
        Environment.SetEnvironmentVariable("ZENDETO_NATIVE_LOG", "/dev/null");
        Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
        try
        {
            var hmd = new Factory().Hmd;
            // MetricPool.Instance is shared in this process, so only metrics added after this
            // count are compared, in the order added.
            int before = MetricPool.Instance.GetListOfStaticMetrics().Count;
            hmd.CreateMetrics();
            var added = MetricPool.Instance.GetListOfStaticMetrics().Skip(before).Select(m => m.Key + "=" + m.Value);
            Assert.Equal(metrics, string.Join(" ", added));
        }
        finally
        {
            Environment.SetEnvironmentVariable("ZENDETO_VR_SDK", null);
            Environment.SetEnvironmentVariable("ZENDETO_NATIVE_LOG", null);
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
    }

    [Fact]
    public void realAverageIsTheRoundedMeanAndZeroWithoutSamples()
    {
        var metric = new RealAverageMetric("t", "average");
        // With no samples the value is "0"; samples 59 and 62 have a mean of 60.5, which is
        // expected as "60".
        Assert.Equal("0", metric.Value);
        metric.Update(null, new RealValueContainer(59));
        metric.Update(null, new RealValueContainer(62));
        Assert.Equal("60", metric.Value);
    }

    [Fact]
    public void randomStringHasTheLengthAndAlphabetAskedAndRepeatsOnOneInstance()
    {
        var toolbox = new Zendeto.Toolbox();
        string first = toolbox.RandomString(12);
        // Twelve upper-case letters or digits, and the same instance returns the same string on a
        // second call.
        Assert.Matches("^[A-Z0-9]{12}$", first);
        Assert.Equal(first, toolbox.RandomString(12));
    }
}
