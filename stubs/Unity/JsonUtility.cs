// Stand-in for Unity's serialization (JsonUtility, with Unity's field rules and output shape): only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Objects written in this run, so that {"instanceID":n} reads back within the run.
        static readonly Dictionary<int, WeakReference<Object>> written = new Dictionary<int, WeakReference<Object>>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null || obj is Object u && !u) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || obj is string || t.IsArray || obj is IList) return "{}";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, t, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (type == null || typeof(Object).IsAssignableFrom(type))
            {
                Debug.LogError($"Cannot deserialize JSON to new instances of type '{type?.Name}.'");
                return null;
            }
            var o = Serializer.New(type);
            if (o != null) FromJsonOverwrite(json, o);
            return o;
        }

        /// <summary>Fields present in the JSON are overwritten, absent ones kept.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json) || objectToOverwrite == null) return;
            using var doc = JsonDocument.Parse(json, Serializer.JsonOptions);
            Serializer.Fill(objectToOverwrite, doc.RootElement, null);
        }

        internal static Object Find(int instanceId)
        {
            lock (written) return instanceId != 0 && written.TryGetValue(instanceId, out var w) && w.TryGetTarget(out var o) ? o : null;
        }

        static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            if (depth <= 10)
                foreach (var f in Serializer.SerializedFields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) Number(w, (float)v);
            else if (t == typeof(double)) Number(w, (double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (v is Vector2 v2) Floats(w, ("x", v2.x), ("y", v2.y));
            else if (v is Vector3 v3) Floats(w, ("x", v3.x), ("y", v3.y), ("z", v3.z));
            else if (v is Vector4 v4) Floats(w, ("x", v4.x), ("y", v4.y), ("z", v4.z), ("w", v4.w));
            else if (v is Quaternion q) Floats(w, ("x", q.x), ("y", q.y), ("z", q.z), ("w", q.w));
            else if (v is Color c) Floats(w, ("r", c.r), ("g", c.g), ("b", c.b), ("a", c.a));
            else if (v is Rect r) Floats(w, ("x", r.x), ("y", r.y), ("width", r.width), ("height", r.height));
            else if (v is Bounds b)
            {
                w.WriteStartObject();
                w.WritePropertyName("m_Center"); WriteValue(w, b.center, typeof(Vector3), depth);
                w.WritePropertyName("m_Extent"); WriteValue(w, b.extents, typeof(Vector3), depth);
                w.WriteEndObject();
            }
            else if (typeof(Object).IsAssignableFrom(t)) WriteReference(w, v as Object);
            else if (t.IsArray || Serializer.IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v is IList list) foreach (var x in list) WriteValue(w, x, et, depth);
                w.WriteEndArray();
            }
            else if ((v ?? Serializer.New(t)) is object d && t.IsInstanceOfType(d)) WriteObject(w, d, t, depth);
            else w.WriteNullValue();
        }

        // As Unity: the instance ID alone, which means nothing in a later run.
        static void WriteReference(Utf8JsonWriter w, Object o)
        {
            w.WriteStartObject();
            int id = o ? o.GetInstanceID() : 0;
            w.WriteNumber("instanceID", id);
            if (id != 0) lock (written) written[id] = new WeakReference<Object>(o);
            w.WriteEndObject();
        }

        static void Floats(Utf8JsonWriter w, params (string name, float value)[] fields)
        {
            w.WriteStartObject();
            foreach (var (name, value) in fields) { w.WritePropertyName(name); Number(w, value); }
            w.WriteEndObject();
        }

        static void Number(Utf8JsonWriter w, double d)
        {
            if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteNumberValue(0);
        }

        static void Number(Utf8JsonWriter w, float f)
        {
            if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteNumberValue(0);
        }
    }
}
