// Stand-in for UnityEngine's runtime statics: Debug, Application, Time, Screen, SleepTimeout and
// PlayerPrefs (kept in a JSON file under persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public sealed class Logger { public bool logEnabled = true; }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();
        static readonly object sync = new object();

        static void Write(LogType type, string message, string stackTrace)
        {
            if (unityLogger.logEnabled)
                lock (sync)
                {
                    var w = type == LogType.Log ? Console.Out : Console.Error;
                    w.WriteLine(type == LogType.Log ? message : $"[{type}] {message}");
                    if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) w.WriteLine(stackTrace);
                }
            Application.RaiseLog(message, stackTrace ?? "", type);
        }
        static string S(object o) => o == null ? "Null" : o.ToString();
        public static void Log(object message) => Write(LogType.Log, S(message), null);
        /// <summary>
        /// Each overload that takes a context object drops it, whereas Unity uses it to point at
        /// that object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, S(message), null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, S(message), null);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Write(LogType.Exception, $"{exception.GetType().FullName}: {exception.Message}", exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        static string Dir(string name) { var d = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name); Directory.CreateDirectory(d); return d; }
        /// <summary>&lt;program directory&gt;/PersistentData, created on demand.</summary>
        public static string persistentDataPath => Dir("PersistentData");
        /// <summary>&lt;program directory&gt;/StreamingAssets, created on demand.</summary>
        public static string streamingAssetsPath => Dir("StreamingAssets");
        /// <summary>
        /// Fixed at true in this stub; Unity gives false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>The platform the scripts believe they run on (settable by the start).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Every URL passed to OpenURL, in order (the stand-in's record of opened links).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }
        /// <summary>Sends OnApplicationQuit to every active behaviour, raises quitting and sets PlayerLoopRunner.QuitRequested.</summary>
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode) => PlayerLoopRunner.Quit(exitCode);
        public static event Action quitting;
        internal static void RaiseQuitting() => quitting?.Invoke();
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string c, string s, LogType t) { try { logMessageReceived?.Invoke(c, s, t); } catch { } }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; internal set; }
        /// <summary>Advances by the unscaled frame step (so it is simulated under fixed-step runs).</summary>
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// A fixed starting size of 1080 by 1920 that only SetResolution changes; Unity reports the
        /// real screen or window size.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class PlayerPrefs
    {
        static JObject data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static JObject Data
        {
            get
            {
                if (data != null) return data;
                try { data = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject(); }
                catch (Exception) { data = new JObject(); }
                return data;
            }
        }
        /// <summary>
        /// Every set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// Save or quitting.
        /// </summary>
        static void Set(string key, JToken value) { Data[key] = value; Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Data[key] is JValue v && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data[key] is JValue v && (v.Type == JTokenType.Float || v.Type == JTokenType.Integer) ? v.Value<float>() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data[key] is JValue v && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteAll() { data = new JObject(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, Data.ToString());
    }
}
