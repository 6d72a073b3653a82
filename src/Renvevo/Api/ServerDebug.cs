/*
 * Forwards messages to the Unity console at the chosen severity, but only when serverLogs is on;
 * otherwise they are dropped.
 */
using UnityEngine;

namespace Renvevo.Api
{
    public class ServerDebug : Singleton<ServerDebug>
    {
        public bool serverLogs = false;

        public enum LogType
        {
            LOG = 0,
            WARNING = 1,
            ERROR = 2
        };

        public void Print(System.Object message, LogType logType = LogType.LOG)
        {
            // The check comes before ToString, so a disabled log costs no string conversion.
            if (!serverLogs)
                return;
            string log = message.ToString();
            switch (logType)
            {
                case LogType.LOG:
                    Debug.Log(log);
                    break;
                case LogType.WARNING:
                    Debug.LogWarning(log);
                    break;
                case LogType.ERROR:
                    Debug.LogError(log);
                    break;
                // Catches numeric values cast to LogType that are outside the three named ones.
                default:
                    Debug.Log(log);
                    break;
            }
        }
    }
}
