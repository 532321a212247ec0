// Stand-in for UnityEngine: Debug (log to Console.Out + Debug.Logged stand-in event), LogType, PlayerPrefs. Not the real library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum LogOption { None, NoStacktrace }

    public static class Debug
    {
        static readonly object s_Lock = new object();
        // Stand-in: every message logged, for tests to read.
        public static event Action<LogType, string> Logged;
        /// <summary>
        /// Settable in this stub, unlike Unity, where isDebugBuild is read-only and reflects
        /// whether the build is a development build.
        /// </summary>
        public static bool isDebugBuild { get; set; } = true;
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored in each overload that takes one; Unity uses it to
        /// highlight that object when the console message is selected.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, message);
        /// <summary>
        /// These checks always run in this stub, whereas Unity's Debug.Assert methods are
        /// conditional on UNITY_ASSERTIONS and are compiled out without it.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, Format(format, args)); }
        /// <summary>
        /// DrawLine and DrawRay draw nothing in this stub; Unity draws the line in the Scene view
        /// for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// Does nothing here; Unity pauses the Editor when Break is called.
        /// </summary>
        public static void Break() { }
        /// <summary>
        /// Does nothing in this stub; Unity clears the developer console shown in development
        /// builds.
        /// </summary>
        public static void ClearDeveloperConsole() { }

        static string Format(string format, object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        static void Write(LogType type, object message)
        {
            string text = message is Exception ex ? ex.GetType().FullName + ": " + ex.Message : message?.ToString() ?? "Null";
            string trace = message is Exception e2 ? e2.StackTrace ?? "" : "";
            lock (s_Lock)
            {
                var prefix = type switch { LogType.Log => "", LogType.Warning => "[Warning] ", LogType.Error => "[Error] ", LogType.Assert => "[Assert] ", _ => "[Exception] " };
                Console.Out.WriteLine(prefix + (message is Exception full ? full.ToString() : text));
            }
            try { Logged?.Invoke(type, text); Application.RaiseLog(text, trace, type); }
            catch (Exception e) { Console.Out.WriteLine("[Exception] in a log handler: " + e); }
        }
    }

    // Persisted as JSON (PlayerPrefs.json) in Application.persistentDataPath; written by Save() and on quit/exit.
    public static class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static JObject s_Data;
        static string s_LoadedFrom;
        static bool s_Hooked;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static JObject Data
        {
            get
            {
                var path = FilePath;
                if (s_Data != null && s_LoadedFrom == path) return s_Data;
                s_LoadedFrom = path;
                s_Data = new JObject();
                try { if (File.Exists(path)) s_Data = JObject.Parse(File.ReadAllText(path)); }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message); }
                if (!s_Hooked) { s_Hooked = true; AppDomain.CurrentDomain.ProcessExit += (_, __) => Save(); }
                return s_Data;
            }
        }

        public static void SetInt(string key, int value) { lock (s_Lock) Data[key] = new JValue((long)value); }
        public static void SetFloat(string key, float value) { lock (s_Lock) Data[key] = new JValue((double)value); }
        public static void SetString(string key, string value) { lock (s_Lock) Data[key] = new JValue(value ?? ""); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock) return Data.TryGetValue(key, out var t) && t.Type == JTokenType.Integer ? (int)(long)t : defaultValue;
        }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_Lock) return Data.TryGetValue(key, out var t) && t.Type == JTokenType.Float ? (float)(double)t : defaultValue;
        }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock) return Data.TryGetValue(key, out var t) && t.Type == JTokenType.String ? (string)t : defaultValue;
        }
        public static bool HasKey(string key) { lock (s_Lock) return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) Data.Remove(key); }
        public static void DeleteAll() { lock (s_Lock) Data.RemoveAll(); }
        public static void Save()
        {
            lock (s_Lock)
            {
                if (s_Data == null) return;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
                    File.WriteAllText(s_LoadedFrom, s_Data.ToString());
                }
                catch (Exception e) { Console.Out.WriteLine("[Warning] PlayerPrefs.Save failed: " + e.Message); }
            }
        }
        // Stand-in: forget what is in memory (the next read loads the file again).
        public static void Reload() { lock (s_Lock) { s_Data = null; s_LoadedFrom = null; } }
    }
}
