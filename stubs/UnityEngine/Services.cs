// Stand-in of the Unity engine's services (UnityEngine): time, screen and device values that the
// host sets, the console log, PlayerPrefs in memory, JsonUtility on System.Text.Json, layers and the
// attributes that scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class SystemInfo
    {
        public static string deviceModel = "Stand-in Device";
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static string identifier = "com.example.game";
        public static string version = "1.0.0";
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "persistent");

        /// <summary>
        /// As on Android, where Unity offers no advertising identifier: false, and the callback is
        /// not called.
        /// </summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback) => false;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();

        /// <summary>
        /// The values live in memory only, so there is nothing to write.
        /// </summary>
        public static void Save() { }
    }

    /// <summary>
    /// Unity's rules: public fields and [SerializeField] private fields, never properties.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };

        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            info.Properties.Clear();
            for (var t = info.Type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                        p.Get = f.GetValue;
                        p.Set = f.SetValue;
                        info.Properties.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// Null or blank text gives default here. Unity's JsonUtility throws an ArgumentException
        /// for empty JSON.
        /// </summary>
        public static T FromJson<T>(string json) => string.IsNullOrWhiteSpace(json) ? default : JsonSerializer.Deserialize<T>(json, options);

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    public static class LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The stub drops its argument; Unity's HeaderAttribute keeps the text in a public header
        /// field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The stub drops the bounds; Unity's RangeAttribute keeps them in public min and max
        /// fields for the inspector.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }
}

namespace UnityEngine.UI
{
    // GuidePopup names this namespace and uses nothing from it.
    internal static class Namespace { }
}
