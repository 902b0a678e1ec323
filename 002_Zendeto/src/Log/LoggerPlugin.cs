/*
 * Contract for a sink that receives each log message with its type.
 */
using UnityEngine;

namespace Zendeto.Log
{
    internal interface LoggerPlugin
    {
        void Log(Logger.Type type, string message);
    }
}
