// Stand-in for UnityEngine.Application, Time, Debug and the platform enums (Unity engine), written
// for this project's callers.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer, WindowsEditor, OSXPlayer, OSXEditor, LinuxPlayer, LinuxEditor, WebGLPlayer, Android, IPhonePlayer }

    public enum SystemLanguage { English, French, Unknown }

    public static class Application
    {
        private static string dataFolder;

        /// <summary>The folder of saved data: the env var UNITY_PERSISTENT_DATA_PATH, or the host's setting, or a folder in the user's profile.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = dataFolder ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Assembly-CSharp");
                Directory.CreateDirectory(path);
                return path;
            }
            set => dataFolder = value;
        }

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static bool isPlaying => true;

        /// <summary>The link that started the player (a deep link on desktop), set by the host; empty without one.</summary>
        public static string absoluteURL { get; set; } = "";

        /// <summary>The engine opens the address in the browser; here it is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);

    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            time = 0f;
        }
    }

    public static class Debug
    {
        /// <summary>Raised for each message, as the engine's log callback; the log also goes to the console.</summary>
        public static event Action<string, LogType> Logged;

        /// <summary>Set by the host: false keeps the console quiet (tests), messages are still raised.</summary>
        public static bool ToConsole { get; set; } = true;

        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            Logged?.Invoke(text, type);
            if (ToConsole) Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
}
