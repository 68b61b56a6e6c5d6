// Stand-in for Unity's runtime services (UnityEngine): Time (simulated), Application, PlayerPrefs (in memory),
// Debug (to the console), JsonUtility.FromJsonOverwrite, LayerMask, Gizmos (nothing drawn) and the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float frameTime)
        {
            frameCount++;
            deltaTime = frameTime * timeScale;
            time += deltaTime;
            realtimeSinceStartup += frameTime;
        }

        internal static void Reset() { timeScale = 1f; deltaTime = time = realtimeSinceStartup = 0f; frameCount = 0; }
    }

    public static class Application
    {
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This is always true. Unity gives true in a built player, but in the editor it is false
        /// outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> s_Ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => s_Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => s_Ints[key] = value;
        public static void DeleteAll() => s_Ints.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int bits) => new LayerMask { value = bits };
    }

    public static class Gizmos
    {
        /// <summary>
        /// This is set-only and the value is discarded. Unity's Gizmos.color can also be read back.
        /// </summary>
        public static Color color { set { } }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    /// <summary>Fills the public and [SerializeField] fields of an object from JSON, as Unity deserializes an asset.
    /// An object reference is written as {"instanceID": n}.</summary>
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            Fill(doc.RootElement, objectToOverwrite);
        }

        private static void Fill(JsonElement element, object target)
        {
            foreach (var prop in element.EnumerateObject())
            {
                var field = Engine.SerializedFields(target.GetType()).FirstOrDefault(f => f.Name == prop.Name);
                if (field == null) continue;
                field.SetValue(target, Read(prop.Value, field.FieldType));
            }
        }

        private static object Read(JsonElement e, Type type)
        {
            if (type == typeof(int)) return e.GetInt32();
            if (type == typeof(float)) return e.GetSingle();
            if (type == typeof(double)) return e.GetDouble();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type == typeof(string)) return e.GetString();
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt32());
            if (typeof(Object).IsAssignableFrom(type)) return Object.s_ById[e.GetProperty("instanceID").GetInt32()];
            if (type.IsArray)
            {
                var items = e.EnumerateArray().ToList();
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(Read(items[i], type.GetElementType()), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in e.EnumerateArray()) list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            var value = Activator.CreateInstance(type, true);
            Fill(e, value);
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
