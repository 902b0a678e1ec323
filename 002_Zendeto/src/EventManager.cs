/*
 * Sends named custom events to the native library. Each value is turned into a string and tagged
 * with a type code so the native side knows how to read it.
 */
using System;
using System.Runtime.InteropServices;

namespace Zendeto {

    internal static class EventManager {

        private const string dllLocation = "Zendeto_Native_DataCollector";

        /// <summary>
        /// The codes reach the native function as plain integers, so their numbers must not change.
        /// </summary>
        private enum DataType {
            String = 1,
            Int = 2,
            Bool = 3,
            Float = 4
        }

        [DllImport (dllLocation, CharSet = CharSet.Ansi)]
        private static extern int zendetoSendCustomEvent (string eventName, string value, DataType type);

        public static void TrackEvent(string eventName, string value)
        {
            zendetoSendCustomEvent(eventName, value, DataType.String);
        }

        public static void TrackEvent(string eventName, int value)
        {
            zendetoSendCustomEvent(eventName, value.ToString(), DataType.Int);
        }

        public static void TrackEvent(string eventName, bool value)
        {
            // Lowercase literals are sent because bool.ToString would give "True" or "False".
            if (value)
                zendetoSendCustomEvent(eventName, "true", DataType.Bool);
            else
                zendetoSendCustomEvent(eventName, "false", DataType.Bool);
        }

        public static void TrackEvent(string eventName, float value)
        {
            // Invariant culture keeps a dot separator, so 1.5f is sent as "1.5" even under a
            // locale that writes "1,5".
            zendetoSendCustomEvent(eventName, value.ToString(System.Globalization.CultureInfo.InvariantCulture), DataType.Float);
        }
    }
}
