using System;
using System.Collections.Generic;

namespace Zendeto.Log {
    /// <summary>
    /// Singleton holding pending entries and output plugins.
    /// </summary>
    internal class Logger {
        public enum Type {
            Log,
            Warning,
            Error,
            Debug
        }

        private static volatile Logger instance;
        private static object syncRoot = new Object();

        private List<Log> logs;
        private List<LoggerPlugin> loggerPlugins;

        private Logger() {
            this.loggerPlugins = new List<LoggerPlugin>();
            this.logs = new List<Log>();
        }

        public static Logger Instance {
            get {
                if (instance == null) {
                    lock(syncRoot) {
                        if (instance == null)
                            instance = new Logger();
                    }
                }
                return (instance);
            }
        }

        /// <summary>
        /// Keeps the entry in the pending list and hands it to every plugin. Timer threads log too, so
        /// the list is locked while it changes and while UnityGateway forwards it.
        /// </summary>
        public void Log(Logger.Type type, string message) {
            lock (this.logs) this.logs.Add(new Log(type, message));
            foreach (LoggerPlugin plugin in this.loggerPlugins)
                plugin.Log(type, message);
        }

        public void AddPlugin(LoggerPlugin plugin) {
            this.loggerPlugins.Add(plugin);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so clearLogToSend empties what callers already
        /// hold.
        /// </summary>
        public List<Log> getLogToSend() {
            return this.logs;
        }

        public void clearLogToSend() {
            this.logs.Clear();
        }
    }
}
