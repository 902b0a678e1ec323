// A game that uses the SDK, as a Unity scene's scripts would: it starts collection, sets the
// overrides, tracks events, switches collection off and on, pauses, and plays frames in real time.
// Arguments: the app id and the app secret. The native core's stand-in prints what it receives.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Zendeto;
using Zendeto.Metric;

static class Program
{
    static RealAverageMetric frameTime = new RealAverageMetric("game", "frameMs");

    static void Main(string[] args)
    {
        if (args.Length != 2) { Console.WriteLine("usage: mono ZendetoExample.exe <appID> <appSecret>"); return; }
        Host.sceneName = "Level1";
        Host.setHeadPose(new Vector3(0, 1.6f, 0), new Quaternion(0, 0.5f, 0, 0.5f));
        var main = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        main.transform.position = new Vector3(0, 1.7f, -10);
        var spectator = new GameObject("Spectator Camera").AddComponent<Camera>();
        spectator.transform.position = new Vector3(5, 3, -5);
        spectator.fieldOfView = 90;
        // The game's own recurrent metric: the mean frame time, sent every second.
        MetricPool.Instance.AddMetric(frameTime);

        DataCollector.Start(args[0], args[1]);
        DataCollector.ContextOverride = "menu";
        DataCollector.CameraOverride = spectator;
        DataCollector.TimeOverride = true;
        DataCollector.SetCurrentTime(12.5f);
        EventManager.TrackEvent("level", "forest");
        EventManager.TrackEvent("coins", 3);
        EventManager.TrackEvent("boss", true);
        EventManager.TrackEvent("speed", 2.5f);
        play(1.5);
        DataCollector.Active = false;
        play(1.2);
        DataCollector.Active = true;
        Host.pause(true);
        Host.pause(false);
        play(1.5);
        spectator.enabled = false;
        play(0.2);
        GameObject.Find("New Game Object").SetActive(false);
    }

    /// <summary>Steps frames of 1/64 s for that many seconds of real time.</summary>
    static void play(double seconds)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Host.step(1, 1f / 64);
            frameTime.Update(null, new RealValueContainer(Time.deltaTime * 1000));
            Thread.Sleep(15);
        }
    }
}
