// Stand-in for UnityEngine.Debug: logs to stdout and to the Application log callback.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_lock = new object();
        [ThreadStatic] private static bool s_inCallback;

        /// <summary>
        /// This is fixed at true, unlike Unity, where it is false in non-development player builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message, ""); }
        /// <summary>
        /// The context is dropped; Unity uses it to link the entry to that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, message, Environment.StackTrace); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            var text = message == null ? "Null" : message.ToString();
            lock (s_lock) Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
            var handler = Application.logCallback;
            if (handler == null || s_inCallback) return;
            s_inCallback = true;
            try { handler(text, stackTrace, type); }
            finally { s_inCallback = false; }
        }
    }
}
