/*
 * Bridges to the native collector library. Connect and SetMetric log each attempt and return a
 * status where 0 means success, which the controller uses to latch its emergency stop. The pause,
 * resume and disable calls discard the native result.
 */
using System;
using System.Runtime.InteropServices;
using Zendeto.Log;

namespace Zendeto {
    internal class NativeWrapper
    {
        // Import DLL
        private const string dllLocation = "Zendeto_Native_DataCollector";

		[DllImport(dllLocation)]
		private static extern void zendetoSetDebugFunction(IntPtr fp);

        [DllImport(dllLocation, CharSet = CharSet.Ansi)]
        private static extern int zendetoConnect(string app_id, string app_secret);

        /// <summary>
        /// The bool is marshalled as one byte to match a single-byte native flag, and the strings
        /// go out as ANSI.
        /// </summary>
        [DllImport(dllLocation, CharSet = CharSet.Ansi)]
		private static extern int zendetoSetMetric(int metricType, string jsonPath, string metricKey, string metricValue, [MarshalAs(UnmanagedType.I1)] bool isNumeric);

        [DllImport(dllLocation, CharSet = CharSet.Ansi)]
        private static extern int zendetoOnDisable();

        [DllImport(dllLocation, CharSet = CharSet.Ansi)]
        private static extern int zendetoOnPause();

        [DllImport(dllLocation, CharSet = CharSet.Ansi)]
        private static extern int zendetoOnResume();



       public int Connect(string app_id, string app_secret)
        {
            Logger.Instance.Log(Logger.Type.Log, "Try to connect");
            // Any nonzero native code becomes 1, so callers cannot tell failure kinds apart.
            if (zendetoConnect(app_id, app_secret) == 0)
            {
                Logger.Instance.Log(Logger.Type.Log, "App connected with Zendeto VR");
                return (0);
            }
            else
            {
                Logger.Instance.Log(Logger.Type.Log, "App can't connect with Zendeto VR, please check for errors.");
                return (1);
            }
        }

		public int SetMetric(int type, String jsonPath, String key, String value, bool isNumeric = false) {

            // This function is used to send metrics to the back-end
			Logger.Instance.Log(Logger.Type.Log, "SetMetric : " + jsonPath + "/" + key + "/" + value);

			// The native code is returned unchanged; the value is written to the log in full
			// before the call.
			return zendetoSetMetric (type, jsonPath, key, value, isNumeric);
        }

		public void OnDisable() {

			zendetoOnDisable ();
		}

		public void OnPause() {

			zendetoOnPause ();
		}

		public void OnResume() {

			zendetoOnResume ();
		}
    }
}
