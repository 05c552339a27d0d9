// Stand-in for the game engine (not the engine; renders nothing): application paths, PlayerPrefs kept in a JSON file,
// console logging and the Resources registry the scene fills (stand-in-only Resources.Register).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{

    public static class Application
    {
        /// The folder named by UNITY_PERSISTENT_DATA_PATH (read on every access), else ~/.local/share/RCCPTuner; created if missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "RCCPTuner");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Always true in this stub, even outside play mode; in Unity it is false in the Editor
        /// until play mode starts.
        /// </summary>
        public static bool isPlaying => true;
    }

    /// <summary>
    /// Unity keeps PlayerPrefs in a platform store such as the registry or a plist; this stub keeps
    /// them in a dictionary in memory and writes them as a JSON file under persistentDataPath when
    /// Save is called.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";
        static Dictionary<string, object> s_Data;
        static string s_LoadedFrom;

        // Loaded lazily from the file, and again whenever persistentDataPath names another folder.
        static Dictionary<string, object> Data
        {
            get
            {
                string dir = Application.persistentDataPath;
                if (s_Data == null || s_LoadedFrom != dir) { s_Data = Load(dir); s_LoadedFrom = dir; }
                return s_Data;
            }
        }
        static Dictionary<string, object> Load(string dir)
        {
            var data = new Dictionary<string, object>();
            string path = Path.Combine(dir, FileName);
            if (!File.Exists(path)) return data;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    string type = p.Value.GetProperty("type").GetString();
                    JsonElement v = p.Value.GetProperty("value");
                    data[p.Name] = type == "int" ? v.GetInt32() : type == "float" ? v.GetSingle() : (object)v.GetString();
                }
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message); }
            return data;
        }
        internal static void Drop() { s_Data = null; s_LoadedFrom = null; }

        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);

        /// Writes the prefs to playerprefs.json in persistentDataPath.
        public static void Save()
        {
            if (s_Data == null) return;
            Dictionary<string, object> data = Data;
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in data)
                {
                    w.WriteStartObject(kv.Key);
                    switch (kv.Value)
                    {
                        case int i: w.WriteString("type", "int"); w.WriteNumber("value", i); break;
                        case float f: w.WriteString("type", "float"); w.WriteNumber("value", f); break;
                        default: w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            string path = Path.Combine(s_LoadedFrom, FileName), temp = path + ".tmp";
            File.WriteAllBytes(temp, stream.ToArray());
            File.Move(temp, path, true);
        }
    }

    /// <summary>
    /// Unity's LogType also has Assert (value 1) between Error and Warning; this stub has no Assert
    /// value, so its Debug class cannot report asserts.
    /// </summary>
    internal enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// Stand-in only: silences console output (LogReceived still fires).
        public static bool Muted { get; set; }
        /// Stand-in only: every message, with its type ("Log", "Warning", "Error", "Exception").
        public static event Action<string, string> LogReceived;

        static void Write(LogType type, string message)
        {
            LogReceived?.Invoke(type.ToString(), message);
            if (Muted) return;
            if (type == LogType.Log) Console.Out.WriteLine(message);
            else Console.Error.WriteLine((type == LogType.Warning ? "[Warning] " : "[Error] ") + message);
        }
        static string Text(object message) => message?.ToString() ?? "Null";

        public static void Log(object message) => Write(LogType.Log, Text(message));
        /// <summary>
        /// The context object is ignored in every overload here, unlike Unity, where the Editor
        /// console uses it to highlight that object when the message is selected.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, Text(message));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Text(message));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        public static void LogError(object message, Object context) => Write(LogType.Error, Text(message));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception.ToString());
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static string Key(string path) => (path ?? "").Replace('\\', '/').Trim().Trim('/');

        /// Stand-in only: makes asset loadable under path (what a Resources folder holds in the engine).
        public static void Register(string path, Object asset) => s_Assets[Key(path)] = asset;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
            => s_Assets.TryGetValue(Key(path), out Object a) && a && systemTypeInstance.IsInstanceOfType(a) ? a : null;
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        internal static void ResetStatics() => s_Assets.Clear();
    }
}
