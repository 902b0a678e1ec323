/*
 * Static entry point for the game. Each member forwards to the Controller singleton or to its
 * Unity engine wrapper, so the first use builds the controller and its GameObject.
 */
using UnityEngine;

namespace Zendeto {
    public static class DataCollector {

        public static void Start(string appID, string appSecret) {
            Controller.Instance.Start(appID, appSecret);
        }

        public static bool Active {
            set {
                // Besides storing the flag, this immediately pauses or resumes collection and the
                // native library.
                Controller.Instance.ActiveOverride = value;
            }
            get {
                return Controller.Instance.ActiveOverride;
            }
		}

        public static string ContextOverride {
            set {
                Controller.Instance.Engine.ContextOverride = value;
            }
            get {
                return Controller.Instance.Engine.ContextOverride;
            }
        }

        public static Camera CameraOverride {
            set {
                Controller.Instance.Engine.CameraOverride = value;
            }
            get {
                return Controller.Instance.Engine.CameraOverride;
            }
        }

        public static bool TimeOverride
        {
            set
            {
                Controller.Instance.Engine.TimeOverride = value;
            }
            get
            {
                return Controller.Instance.Engine.TimeOverride;
            }
        }

        /// <summary>
        /// The value becomes the heatmap time only while TimeOverride is true.
        /// </summary>
        public static void SetCurrentTime(float currentTime)
        {
            Controller.Instance.Engine.SetCurrentTime(currentTime);
        }
    }
}
