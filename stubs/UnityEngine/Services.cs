// Stand-in for the engine's static services: Time, Debug, Application, SystemInfo, Screen, PlayerPrefs,
// JsonUtility, Resources, RenderSettings and the script attributes. Values come from Engine (the host).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        /// <summary>
        /// The step is fixed at one sixtieth of a second, so after n calls to Advance, time is
        /// exactly n/60. Unity measures real frame durations instead.
        /// </summary>
        public static float deltaTime => 1f / 60;
        /// <summary>
        /// This repeats game time. Unity's realtimeSinceStartup is wall-clock time, measured apart
        /// from frames.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static int frameCount { get; private set; }

        internal static void Advance() { frameCount++; time = frameCount * deltaTime; }
        internal static void Reset() { frameCount = 0; time = 0; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; internal set; }

        public static void Log(object message) => Write(message);
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) => Write("Error: " + message);

        static void Write(object message)
        {
            var line = message?.ToString() ?? "Null";
            Engine.Log.Add(line);
            Console.WriteLine(line);
        }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer, IPhonePlayer, Android }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; }
        public static bool isEditor => false;
        public static string persistentDataPath { get; internal set; }

        internal static void Reset() { platform = RuntimePlatform.Android; persistentDataPath = null; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; internal set; } = "device-0001";
        public static string deviceModel { get; internal set; } = "Android Phone";
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    /// <summary>Kept in memory and, when the host sets a save folder, in one file there.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string File => Application.persistentDataPath == null ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            values = File != null && System.IO.File.Exists(File)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                : new Dictionary<string, string>();
        }

        internal static void Clear() => values = new Dictionary<string, string>();

        /// <summary>
        /// Every set writes the whole file at once. Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, string value)
        {
            values[key] = value;
            Save();
        }

        public static void Save()
        {
            if (File == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }

        public static void SetInt(string key, int value) => Set(key, "i" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s" + value);

        public static int GetInt(string key, int defaultValue = 0)
            => values.TryGetValue(key, out var v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => values.TryGetValue(key, out var v) && v[0] == 's' ? v.Substring(1) : defaultValue;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json also fills public properties that have setters, and it skips private
        /// [SerializeField] fields. Unity's JsonUtility does the reverse: it fills only
        /// serializable fields, including private [SerializeField] ones, and not properties.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var asset) ? asset as T : null;

        public static void UnloadAsset(Object assetToUnload) { }
    }

    public static class RenderSettings
    {
        public static float fogDensity { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientSkyColor { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>Placeholder: the namespace is imported, nothing in it is used.</summary>
    internal static class Placeholder { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene loads at the end of the frame, as in the engine.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }
}
