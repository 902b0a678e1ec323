// Stand-in for the Unity engine's services that the scripts read: Time, Application, Debug,
// Input, PlayerPrefs, Camera, Physics, AudioListener, SystemInfo and XR head tracking. The host
// (Host) sets what a device or the player would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }

        internal static void advance(float delta)
        {
            deltaTime = delta;
            time += delta;
            timeSinceLevelLoad += delta;
            frameCount++;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static string unityVersion { get { return "stand-in"; } }

        public static string loadedLevelName { get { return Host.sceneName; } }

        public static string persistentDataPath { get { return Host.persistentDataPath; } }

        internal static void log(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Listeners always get an empty stack trace here, unlike Unity, which passes the trace of
        /// the call.
        /// </summary>
        public static void Log(object message) { Application.log(Convert.ToString(message), "", LogType.Log); }
        public static void LogWarning(object message) { Application.log(Convert.ToString(message), "", LogType.Warning); }
        public static void LogError(object message) { Application.log(Convert.ToString(message), "", LogType.Error); }
        public static void LogException(Exception exception) { Application.log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception); }
    }

    public enum KeyCode { Escape = 27 }

    /// <summary>Fed by Host.setKey and Host.setMouseButton.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        internal static readonly HashSet<int> buttons = new HashSet<int>();

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons.Contains(button); }
    }

    /// <summary>
    /// Kept in PlayerPrefs.txt under Application.persistentDataPath, a "key TAB value" line each,
    /// written by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string sPath;
        private static Dictionary<string, string> sValues;

        private static Dictionary<string, string> values()
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (path != sPath)
            {
                sPath = path;
                sValues = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
            }
            return sValues;
        }

        public static bool HasKey(string key) { return values().ContainsKey(key); }

        public static void SetInt(string key, int value) { values()[key] = value.ToString(); }

        public static void Save()
        {
            var lines = values().Select(p => p.Key + "\t" + p.Value).ToArray();
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(sPath, lines);
        }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in allCameras)
                    if (camera.gameObject.tag == "MainCamera") return camera;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var o in Host.objects)
                {
                    var camera = o.GetComponent<Camera>();
                    if (camera != null && camera.isActiveAndEnabled) list.Add(camera);
                }
                return list.ToArray();
            }
        }
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The stand-in holds no colliders, so nothing is hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = new RaycastHit();
            return false;
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string graphicsDeviceVendor { get { return "stand-in"; } }
        public static string graphicsDeviceName { get { return "stand-in renderer"; } }
        /// <summary>
        /// Fixed at 0 here; Unity reports the device's graphics memory in megabytes.
        /// </summary>
        public static int graphicsMemorySize { get { return 0; } }
    }
}

namespace UnityEngine.XR
{
    public enum XRNode { CenterEye }

    public static class InputTracking
    {
        public static Vector3 GetLocalPosition(XRNode node) { return Host.headPosition; }
        public static Quaternion GetLocalRotation(XRNode node) { return Host.headRotation; }
    }
}
