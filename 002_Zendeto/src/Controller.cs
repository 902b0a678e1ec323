/*
 * Runs the collector's lifecycle as a lazily created singleton. Start checks the credentials,
 * records static engine metrics, then polls every five seconds on a timer thread until the headset
 * reports present. When it does, polling stops, headset metrics are recorded, every static metric
 * is sent and NativeWrapper connects, and a one-second timer starts resending every dynamic
 * metric. Pause, resume, disable and the active flag stop or restart that timer and pass the
 * change on to the native library. A nonzero native result from Connect or SetMetric sets
 * emergencyStop, and after that later connects and sends are skipped.
 */
using System;
using System.Threading;
using Zendeto.Device;
using Zendeto.Engine.Unity;
using Zendeto.Metric;
using Zendeto.Log;

namespace Zendeto {
    internal sealed class Controller {
        /// <summary>
        /// Volatile so the unlocked read in Instance sees a fully constructed object that another
        /// thread published.
        /// </summary>
        private static volatile Controller instance;
        private static object syncRoot = new Object();

        private string appID;
        private string appSecret;
        private Factory deviceFactory;
        private Zendeto.Engine.Unity.UnityEngine unityEngine_;
        private NativeWrapper nativeWrapper;
        private Toolbox toolbox;

        /// <summary>
        /// mainTimer stays null until the headset is found, which is why every pause, resume and
        /// disable path checks it for null.
        /// </summary>
        private Timer checkIfHMDConnectedTimer, mainTimer;
        /// <summary>
        /// Intervals in milliseconds: one second between dynamic sends, five seconds between
        /// headset checks.
        /// </summary>
        private const int mainLoopInterval = 1000;
        private const int checkIfHMDConnectedInterval = 5000;

        /// <summary>
        /// Set to true by the first nonzero native result and never reset here, so every later
        /// Connect and SetMetric call is skipped; pause, resume and disable still reach the native
        /// library.
        /// </summary>
        private bool emergencyStop = false;


        /// <summary>
        /// Acts only while playing, so consecutive pauses reach the native library once. The timer
        /// is frozen, not disposed, so OnResume can restart it.
        /// </summary>
        public void OnPause() {
			if (isPlaying) {
				Logger.Instance.Log (Logger.Type.Debug, "OnPause() called");
				if (mainTimer != null) {
					mainTimer.Change (Timeout.Infinite, Timeout.Infinite);
				}
				nativeWrapper.OnPause ();
				isPlaying = false;
			}
		}

		public void OnResume() {
			// Resumes only when the active flag allows it and collection is paused. A due time
			// equal to the interval puts the first resend one second after resuming.
			if (ActiveOverride && !isPlaying) {
				Logger.Instance.Log (Logger.Type.Debug, "OnResume() called");
				if (mainTimer != null) {
					mainTimer.Change (mainLoopInterval, mainLoopInterval);
				}
				nativeWrapper.OnResume ();
				isPlaying = true;
			}
		}


		/// <summary>
		/// Starts true, so the main timer fires at once when the headset is found unless a pause
		/// came first.
		/// </summary>
		private bool isPlaying = true;
		private bool isActiveOverride = true;

		public bool ActiveOverride {
			set {
				// Written before OnResume runs, because OnResume checks ActiveOverride and would
				// otherwise see the old value and do nothing.
				this.isActiveOverride = value;
				this.unityEngine_.ActiveOverride = value;
				if (value) {
					this.OnResume ();
				} else {
					this.OnPause ();
				}
			}
            get {
                return isActiveOverride;
            }
		}

        /// <summary>
        /// Leaves isPlaying unchanged, so a later OnResume passes its check only if a pause
        /// happened in between.
        /// </summary>
        public void OnDisable()
        {
            Logger.Instance.Log(Logger.Type.Debug, "OnDisable() called");
            if (mainTimer != null)
            {
                mainTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            nativeWrapper.OnDisable();
        }


        public static Controller Instance {
            get {
                if (instance == null) {
                    lock(syncRoot) {
                        if (instance == null)
                            instance = new Controller ();
                    }
                }
                return instance;
            }
        }


        public Toolbox Toolbox {
            get {
                return toolbox;
            }
        }

        public Zendeto.Engine.Unity.UnityEngine Engine {
            get {
                return unityEngine_;
            }
        }

        /// <summary>
        /// The engine is built before its plugin is registered, and from then on every Logger
        /// message also reaches Unity's console. Building it creates a GameObject, so the first
        /// Instance access must run on Unity's main thread.
        /// </summary>
        private Controller() {
            toolbox = new Toolbox();

            unityEngine_ = new Zendeto.Engine.Unity.UnityEngine();
            Logger.Instance.AddPlugin(unityEngine_.LoggerPlugin);

            nativeWrapper = new NativeWrapper ();
        }


        public void Start(string appID, string appSecret) {
            // Start takes two parameters to identify the application
            // These parameters are given by Zendeto
            Logger.Instance.Log(Logger.Type.Log, "Start() called with appID=" + appID);

            // Created before the credential checks, so the factory exists even when Start returns
            // early.
            deviceFactory = new Factory();

            // If no valid appID or appSecret, return
            if (appID == null || appID == "") {
                Logger.Instance.Log(Logger.Type.Error, "App ID is not defined, please check Zendeto VR parameters");
                return;
            }
                

            if (appSecret == null || appSecret == "") {
                Logger.Instance.Log(Logger.Type.Error, "App Secret is not defined, please check Zendeto VR parameters");
                return;
            }

            this.appID = appID;
            this.appSecret = appSecret;

            // Engine metrics enter the static pool now, so SendAllMetrics later sends them
            // together with the headset ones. Calling Start again adds them a second time.
            unityEngine_.CreateMetrics();


            // Start a timer to wait for a HMD and all informations needed (from native core)
            TimerCallback checkIfHMDConnectedCallback = new TimerCallback(checkIfHMDConnected);
            // A due time of 0 runs the first check at once on a thread-pool thread, then every
            // 5000 ms until a headset is present.
            checkIfHMDConnectedTimer = new Timer(checkIfHMDConnectedCallback, this, 0, checkIfHMDConnectedInterval);
        }

        private void checkIfHMDConnected(object parameter) {
            Logger.Instance.Log(Logger.Type.Log, "checkIfHMDConnected() called");
            if (deviceFactory.Hmd.IsPresent) {

                // Stop timer
                this.checkIfHMDConnectedTimer.Change(Timeout.Infinite, Timeout.Infinite);
                StartAnalytics(appID, appSecret);

                // Start main timer, stopped while paused or deactivated until OnResume starts it
                TimerCallback mainTimerCallback = new TimerCallback(SendRecurrentMetrics);
                // If a pause arrived before the headset was found, the timer is created idle and
                // OnResume starts it. Otherwise the first dynamic send runs at once and then every
                // second.
                mainTimer = new Timer(mainTimerCallback, this, isPlaying ? 0 : Timeout.Infinite, isPlaying ? mainLoopInterval : Timeout.Infinite);
            }
            else {
                Logger.Instance.Log(Logger.Type.Error, "deviceFactory.Hmd.IsPresent == false, no metric will be set.");
            }
        }


        public void Log(String logString) {
            Logger.Instance.Log(Logger.Type.Log, logString);
        }

        private void StartAnalytics(string appID, string appSecret) {
            // Create metrics belonging to the HMD
            deviceFactory.Hmd.CreateMetrics();
            Logger.Instance.Log(Logger.Type.Log, "HMD Created");
            // Send the list of STATIC metrics
            SendAllMetrics();

            // Connect to native core
            if (!emergencyStop && nativeWrapper.Connect(appID, appSecret) != 0) {
                emergencyStop = true;
            }
        }


        private void SendAllMetrics() {
            Logger.Instance.Log(Logger.Type.Debug, "SendAllMetrics() called");

            // SendMetrics
            foreach (Metric.Metric metric in MetricPool.Instance.GetListOfStaticMetrics()) {
                // After one failure, the short-circuit skips the native call for every remaining
                // metric in the loop.
                if (!emergencyStop && nativeWrapper.SetMetric((int)Metric.Metric.Type.Static, metric.Path, metric.Key, metric.Value, metric.isNumeric) != 0) {
                    emergencyStop = true;
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and reads each dynamic metric's Value at send time, so an
        /// average metric reports its running mean.
        /// </summary>
        private void SendRecurrentMetrics(object parameter) {
            Logger.Instance.Log(Logger.Type.Debug, "SendRecurrentMetrics() called");

            // SendMetrics
            foreach (Metric.Metric metric in MetricPool.Instance.GetListOfDynamicMetrics()) {
                if (!emergencyStop && nativeWrapper.SetMetric((int)Metric.Metric.Type.Dynamic, metric.Path, metric.Key, metric.Value, metric.isNumeric) != 0) {
                    emergencyStop = true;
                }
            }
        }
    }
}
