using System;
using System.Diagnostics;

namespace GalsaNia.Core.Utils
{
    /// <summary>
    /// Static log: raises LoggingMessage for listeners and writes the line to the Unity console,
    /// as a warning or an error for those levels.
    /// </summary>
    public static class Logger
    {
        private static readonly Stopwatch _time = Stopwatch.StartNew();

        public static event EventHandler<LogEventArgs> LoggingMessage;

        public static void Log(object message)
        {
            Log(message, LogLevel.Info);
        }

        public static void Log(object message, LogLevel level)
        {
            string text = message == null ? "null" : message.ToString();

            var handler = LoggingMessage;
            if (handler != null)
            {
                handler(null, new LogEventArgs(text, level));
            }

            if (level >= LogLevel.Error)
            {
                UnityEngine.Debug.LogError(text);
            }
            else if (level == LogLevel.Warning)
            {
                UnityEngine.Debug.LogWarning(text);
            }
            else
            {
                UnityEngine.Debug.Log(text);
            }
        }

        /// <summary>
        /// Logs the message with the seconds passed since the last ResetTime (or the start).
        /// </summary>
        public static void TimeLog(string message)
        {
            Log(string.Format("[{0:0.000}s] {1}", _time.Elapsed.TotalSeconds, message), LogLevel.Debug);
        }

        public static void ResetTime()
        {
            _time.Reset();
            _time.Start();
        }
    }
}
