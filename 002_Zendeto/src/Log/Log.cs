/*
 * Holds one logged entry: its level, its text and the local time it was created.
 */
using System;

namespace Zendeto.Log {
    internal class Log {
        private Logger.Type type;
        private string message;
        private DateTime timestamp;

        public Log(Logger.Type type, string message) {
            this.type = type;
            this.message = message;
            // Stamped at creation, so the time is when Logger.Log ran, not when UnityGateway later
            // drains it.
            this.timestamp = DateTime.Now;
        }

        public Logger.Type Type {
            get {
                return (this.type);
            }
        }

        public string Message {
            get {
                return (this.message);
            }
        }

        public DateTime Timestamp {
            get {
                return (this.timestamp);
            }
        }
    }
}
