/*
 * Handles the Unity side of the collector. It owns the logger plugin, spawns a GameObject carrying
 * a UnityGateway component, and records hardware and engine facts as static metrics. Every
 * override property and SetCurrentTime looks up that component and reads or writes its state, so
 * UnityGateway picks up changes on its next Update.
 */
using System;
using UnityEngine;
using Zendeto.Metric;
using Zendeto.Log;
using Logger = Zendeto.Log.Logger;

namespace Zendeto.Engine.Unity {
    internal class UnityEngine {
		private UnityLoggerPlugin loggerPlugin;
		private GameObject unityGateway;

        private RealAverageMetric frameRate;

		private LogMetric logMetric;

		private ImmutableMetric deviceID;
		private ImmutableMetric graphicsDeviceVendor;
		private ImmutableMetric graphicsDeviceName;
		private ImmutableMetric graphicsMemorySize;
		private ImmutableMetric processorCount;
		private ImmutableMetric processorType;
		private ImmutableMetric systemMemorySize;
		private ImmutableMetric operatingSystem;
		private ImmutableMetric unityVersion;

        public UnityEngine() {

			loggerPlugin = new UnityLoggerPlugin();

			// Create game object to handle Unity
			unityGateway = new GameObject();
            unityGateway.AddComponent<UnityGateway>();
        }

        public void CreateMetrics() {
    		Logger.Instance.Log(Logger.Type.Debug, "CreateMetrics() called");

			// Each call adds a fresh set to the pool, so calling it twice makes each metric appear
			// twice in the static send.
			this.deviceID				    = new ImmutableMetric("d.headset", "id", GetSystemID());
			MetricPool.Instance.AddMetric(deviceID);
			this.graphicsDeviceVendor		= new ImmutableMetric("d.gpu", "brand", SystemInfo.graphicsDeviceVendor);
			MetricPool.Instance.AddMetric(graphicsDeviceVendor);
			this.graphicsDeviceName			= new ImmutableMetric("d.gpu", "model", SystemInfo.graphicsDeviceName);
			MetricPool.Instance.AddMetric(graphicsDeviceName);
			this.graphicsMemorySize			= new ImmutableMetric("d.gpu", "gdram", Convert.ToString(SystemInfo.graphicsMemorySize));
			// The memory size is converted to a string, so this flag tells the native call to
			// treat it as a number.
			this.graphicsMemorySize.isNumeric = true;
			MetricPool.Instance.AddMetric(graphicsMemorySize);
			this.unityVersion				= new ImmutableMetric("d.software", "unityVersion", GetUnityVersion());
			MetricPool.Instance.AddMetric(unityVersion);
        }

			public Zendeto.Log.LoggerPlugin LoggerPlugin {
					get { return loggerPlugin; }
			}

    	private String GetSystemID() {

        	return SystemInfo.deviceUniqueIdentifier;
    	}

			private String GetUnityVersion() {

					return Application.unityVersion;
			}

        public Camera CameraOverride {
            set {
                // GetComponent runs on every access instead of caching the component; each
                // override property is a pass-through.
                unityGateway.GetComponent<UnityGateway>().CameraOverride = value;
            }
            get {
                return unityGateway.GetComponent<UnityGateway>().CameraOverride;
            }
        }

        public string ContextOverride {
            set {
                unityGateway.GetComponent<UnityGateway>().ContextOverride = value;
            }
            get {
                return unityGateway.GetComponent<UnityGateway>().ContextOverride;
            }
        }

        public bool ActiveOverride {
            set {
                unityGateway.GetComponent<UnityGateway>().ActiveOverride = value;
			}
            get {
                return unityGateway.GetComponent<UnityGateway>().ActiveOverride;
            }
        }

        public bool TimeOverride
        {
            set
            {
                unityGateway.GetComponent<UnityGateway>().TimeOverride = value;
            }
            get
            {
                return unityGateway.GetComponent<UnityGateway>().TimeOverride;
            }
        }

        public void SetCurrentTime(float currentTime) {
            unityGateway.GetComponent<UnityGateway>().SetCurrentTime(currentTime);
        }
    }
}
