// Stand-in for the Unity engine's Debug, Application, PlayerPrefs and script attributes (UnityEngine):
// only what the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the parts of UnityEngine the game calls: Debug writes to standard error instead of
    /// a console window, and LogError and LogException also record the text in Engine.Errors;
    /// Application takes its folders from environment variables; PlayerPrefs keeps values in
    /// memory, loads playerprefs.json lazily and writes it only on Save or Quit.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
            Engine.Errors.Add(message?.ToString());
        }
        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
            Engine.Errors.Add(exception.GetType().Name + ": " + exception.Message);
        }
    }

    public static class Application
    {
        /// <summary>From the environment variable UNITY_PERSISTENT_DATA_PATH (default ./data).</summary>
        public static string persistentDataPath { get; private set; }
        /// <summary>From the environment variable UNITY_DATA_PATH (default the persistent folder's Assets).</summary>
        public static string dataPath { get; private set; }

        static Application()
        {
            // Unity chooses these folders per platform and they cannot be changed; here they come
            // from the environment or SetDataFolder, and relative paths resolve against the
            // working directory.
            persistentDataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? "data");
            dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(persistentDataPath, "Assets"));
        }

        internal static void SetDataFolder(string folder)
        {
            persistentDataPath = Path.GetFullPath(folder);
            dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(persistentDataPath, "Assets"));
            PlayerPrefs.Reload();
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            // Unlike Unity, which closes the player, Quit here only saves PlayerPrefs and sets
            // EngineHost.QuitRequested.
            EngineHost.QuitRequested = true;
        }
    }

    /// <summary>Kept in playerprefs.json in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        internal static void Reload() => values = null;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return values;
                foreach (var p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
                {
                    var v = p.Value;
                    values[p.Name] = v.ValueKind == JsonValueKind.String ? v.GetString()
                        : v.TryGetInt32(out int i) && !v.GetRawText().Contains('.') ? (object)i : (float)v.GetDouble();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out var v) ? v is float f ? f : v is int i ? i : defaultValue : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            using var stream = File.Create(FilePath);
            using var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
            writer.WriteStartObject();
            foreach (var pair in Values)
            {
                if (pair.Value is string s) writer.WriteString(pair.Key, s);
                else if (pair.Value is int i) writer.WriteNumber(pair.Key, i);
                else writer.WriteNumber(pair.Key, (float)pair.Value);
            }
            writer.WriteEndObject();
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// Header and Range drop their arguments here, while Unity's keep them in header, min and max
    /// fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}

// Namespaces that the scripts' `using` lines name and that hold nothing the game calls.
// A namespace exists for another assembly only through a type in it.
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.Playables { internal static class NamespaceMarker { } }
namespace UnityEngine.Serialization { internal static class NamespaceMarker { } }
namespace UnityEngine.UIElements { internal static class NamespaceMarker { } }
