// Stand-in for UnityEngine.Application (plus RuntimePlatform, LogType, SystemLanguage): an Android-like player outside the editor.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer, PS3, XBOX360, Android }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum SystemLanguage { English }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }

        private static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "Quatatia", "persistent");

        // Settable here (not in Unity) so a runner or test can pick its own folder; created on first use.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(s_persistentDataPath); return s_persistentDataPath; }
            set { s_persistentDataPath = value; }
        }

        // Unity 4: a single handler; registering replaces the previous one (null removes it).
        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

        /// <summary>The last URL the game opened in the browser.</summary>
        public static string LastOpenedUrl { get; private set; }

        public static void OpenURL(string url) { LastOpenedUrl = url; Debug.Log("Application.OpenURL: " + url); }
        public static void CaptureScreenshot(string filename) { Debug.Log("Application.CaptureScreenshot: " + filename); }
        public static void Quit() { Debug.Log("Application.Quit"); }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            var loader = FrameLoop.LevelLoader;
            if (loader != null) loader(levelName);
            return new AsyncOperation { isDone = true };
        }

        internal static void Reset()
        {
            logCallback = null;
            targetFrameRate = -1;
        }
    }
}
