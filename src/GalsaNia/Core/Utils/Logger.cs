/*
 * Static logging front over Unity's Debug console, plus a stopwatch-based timing log. Log maps a
 * LogLevel onto one of three Unity calls. TimeLog prefixes the elapsed milliseconds of a shared
 * stopwatch, which ResetTime restarts.
 */
using System.Diagnostics;

namespace GalsaNia.Core.Utils
{
    public static class Logger
    {
        /// <summary>
        /// Starts running when the class is first used, so TimeLog before any ResetTime counts from
        /// that moment.
        /// </summary>
        private static readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        /// <summary>
        /// Only Error and Warning get their own Unity calls; Verbose, Debug and Info all fall to
        /// Debug.Log, so the level is not filtered here.
        /// </summary>
        public static void Log(object message, LogLevel level = LogLevel.Info)
        {
            switch (level)
            {
                case LogLevel.Error:
                    UnityEngine.Debug.LogError(message);
                    break;
                case LogLevel.Warning:
                    UnityEngine.Debug.LogWarning(message);
                    break;
                default:
                    UnityEngine.Debug.Log(message);
                    break;
            }
        }

        // Logs the message with the milliseconds since the last ResetTime (or the start).
        public static void TimeLog(object message)
        {
            Log("[" + _stopwatch.ElapsedMilliseconds + "ms] " + message, LogLevel.Debug);
        }

        public static void ResetTime()
        {
            _stopwatch.Reset();
            // Reset alone leaves the watch stopped at zero, so Start is needed for later TimeLog
            // calls to count again.
            _stopwatch.Start();
        }
    }
}
