using System.Diagnostics;
using UnityEngine;
using System;

namespace Zendeto.Engine.Unity {
    using ZendetoLog = Zendeto.Log;

	/// <summary>
	/// Adds a "ZendetoVR : " prefix to every message. Debug entries are logged at the same level
	/// as Log entries.
	/// </summary>
	internal class UnityLoggerPlugin : ZendetoLog.LoggerPlugin {

		public void Log (ZendetoLog.Logger.Type type, String message)
		{
			switch(type) {
			case ZendetoLog.Logger.Type.Log:
				global::UnityEngine.Debug.Log ("ZendetoVR : "+message);
				break;

			case ZendetoLog.Logger.Type.Warning:
				global::UnityEngine.Debug.LogWarning ("ZendetoVR : "+message);
				break;

			case ZendetoLog.Logger.Type.Error:
				global::UnityEngine.Debug.LogError ("ZendetoVR : "+message);
				break;

			case ZendetoLog.Logger.Type.Debug:
				global::UnityEngine.Debug.Log ("ZendetoVR : "+message);
				break;

			default:
				global::UnityEngine.Debug.Log ("ZendetoVR : "+message);
				break;

			}
		}
	}
}
