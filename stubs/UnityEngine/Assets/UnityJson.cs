// Stand-in for the Unity engine (UnityEngine): the JSON form of Unity's serializer, shared by JsonUtility and by
// Resources (a ScriptableObject asset is a JSON file of its serialized fields). Field rules are
// SerializationRules.Fields; System.Text.Json reads and writes the text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Writes an object's serialized fields as JSON text and reads JSON back into such fields,
    /// recursing through arrays, generic lists and plain serializable objects down to k_MaxDepth
    /// levels. Engine objects are written as a resource path or as an instance id, and the ids
    /// written are kept as weak references in s_ById so that FindByInstanceID can resolve them when
    /// the JSON is read back in the same run. ReadValue returns false for a value that does not fit
    /// its type, so ReadFields and SetEngineMember leave that field as it was. ReadEngineMembers
    /// and SetEngineMember set data keys that name no serialized field through engine fields or
    /// property setters. Reset clears the id map.
    /// </summary>
    internal static class UnityJson
    {
        /// <summary>Unity's serializer stops following nested plain objects after this many levels.</summary>
        const int k_MaxDepth = 10;

        // ---------------- parsing ----------------

        /// <summary>Parses JSON text whose root must be an object; malformed text or another root throws ArgumentException as Unity does.</summary>
        public static JsonDocument ParseObject(string json)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                doc.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return doc;
        }

        // ---------------- writing ----------------

        public static string Write(object obj, bool pretty)
        {
            if (obj == null) return "";
            var type = obj.GetType();
            if (type.IsPrimitive || type.IsEnum || obj is string || type.IsArray || (obj is IList && !(obj is Object))) return "{}";
            SerializationPass.BeforeSerialize(obj);
            var options = new JsonWriterOptions { Indented = pretty, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = false };
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, options))
            {
                WriteFields(w, obj, type, 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void WriteFields(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            foreach (var f in SerializationRules.Fields(type))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type)) { WriteObjectReference(w, v as Object); return; }
            if (type == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (type.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
            if (type.IsPrimitive) { WritePrimitive(w, v, type); return; }
            if (type.IsArray || IsList(type))
            {
                var et = ElementType(type);
                w.WriteStartArray();
                if (v is IList list) foreach (var item in list) WriteValue(w, item, et, depth);
                w.WriteEndArray();
                return;
            }
            if (SerializationRules.IsPlainSerializable(type))
            {
                if (depth >= k_MaxDepth) { w.WriteStartObject(); w.WriteEndObject(); return; }
                // Unity's serializer has no null for a plain object: it writes a new one.
                if (v == null) v = NewInstance(type);
                if (v == null) { w.WriteStartObject(); w.WriteEndObject(); return; }
                WriteFields(w, v, type, depth + 1);
                return;
            }
            w.WriteNullValue();
        }

        static void WritePrimitive(Utf8JsonWriter w, object v, Type type)
        {
            switch (v)
            {
                case bool b: w.WriteBooleanValue(b); break;
                case float f:
                    if (float.IsFinite(f)) w.WriteNumberValue(f);
                    else w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture));
                    break;
                case double d:
                    if (double.IsFinite(d)) w.WriteNumberValue(d);
                    else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                    break;
                case char c: w.WriteNumberValue((int)c); break;
                case ulong ul: w.WriteNumberValue(ul); break;
                case long l: w.WriteNumberValue(l); break;
                default: w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
            }
        }

        /// <summary>An object reference: the asset's Resources path when it has one, else {"instanceID":N} (0 for none).</summary>
        static void WriteObjectReference(Utf8JsonWriter w, Object o)
        {
            string path = Object.IsNull(o) ? null : ResourcePathOf(o);
            // Unity's JsonUtility writes every object reference as {"instanceID":N}; this stub
            // writes the resource path as a plain string instead whenever the object has one, and
            // ReadObjectReference accepts either form.
            if (path != null) { w.WriteStringValue(path); return; }
            int id = 0;
            if (!Object.IsNull(o))
            {
                id = o.GetInstanceID();
                lock (s_ById) s_ById[id] = new WeakReference<Object>(o);
            }
            w.WriteStartObject();
            w.WriteNumber("instanceID", id);
            w.WriteEndObject();
        }

        internal static string ResourcePathOf(Object o)
        {
            if (o.m_ResourcePath != null) return o.m_ResourcePath;
            // A component of a registered prefab is found again through the prefab's path.
            if (o is Component c && c.m_GameObject != null && c.m_GameObject.m_IsPrefab && c.m_GameObject.m_ResourcePath != null
                && c.m_GameObject.GetComponent(c.GetType()) == c)
                return c.m_GameObject.m_ResourcePath;
            return null;
        }

        /// <summary>Objects written by instance id, so that JSON read back in the same run finds them again.</summary>
        static readonly Dictionary<int, WeakReference<Object>> s_ById = new Dictionary<int, WeakReference<Object>>();

        static Object FindByInstanceID(int id)
        {
            if (id == 0) return null;
            lock (s_ById)
                if (s_ById.TryGetValue(id, out var wr) && wr.TryGetTarget(out var o) && !Object.IsNull(o)) return o;
            foreach (var go in Engine.LiveObjects())
            {
                if (go.GetInstanceID() == id) return go;
                foreach (var c in go.m_Components) if (c.GetInstanceID() == id && !c.m_Destroyed) return c;
            }
            return Engine.s_ScriptableObjects.FirstOrDefault(s => s.GetInstanceID() == id && !s.m_Destroyed);
        }

        // ---------------- reading ----------------

        /// <summary>Reads the serialized fields of target from a JSON object; keys that are missing leave their field as it is.</summary>
        public static void ReadFields(object target, Type type, JsonElement obj, int depth = 0)
        {
            foreach (var f in SerializationRules.Fields(type))
            {
                if (!TryGetProperty(obj, f, out var e)) continue;
                if (ReadValue(e, f.FieldType, f.GetValue(target), depth, out var value)) f.SetValue(target, value);
            }
        }

        static bool TryGetProperty(JsonElement obj, FieldInfo f, out JsonElement e)
        {
            if (obj.TryGetProperty(f.Name, out e)) return true;
            foreach (var old in f.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>())
                if (obj.TryGetProperty(old.oldName, out e)) return true;
            return false;
        }

        /// <summary>A value of the given type from JSON; false when the JSON does not fit the type (the field keeps its value).</summary>
        public static bool ReadValue(JsonElement e, Type type, object existing, int depth, out object value)
        {
            value = null;
            if (typeof(Object).IsAssignableFrom(type)) return ReadObjectReference(e, type, out value);
            if (type == typeof(string))
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.String: value = e.GetString(); return true;
                    case JsonValueKind.Null: value = ""; return true;
                    case JsonValueKind.Number: case JsonValueKind.True: case JsonValueKind.False: value = e.GetRawText(); return true;
                    default: return false;
                }
            }
            if (type.IsEnum) return ReadEnum(e, type, out value);
            if (type.IsPrimitive) return ReadPrimitive(e, type, out value);
            if (type.IsArray || IsList(type))
            {
                var et = ElementType(type);
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                {
                    foreach (var item in e.EnumerateArray())
                        items.Add(ReadValue(item, et, null, depth, out var iv) ? iv : DefaultOf(et));
                }
                else if (e.ValueKind != JsonValueKind.Null) return false;
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    value = arr;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var item in items) list.Add(item);
                    value = list;
                }
                return true;
            }
            if (SerializationRules.IsPlainSerializable(type))
            {
                if (e.ValueKind == JsonValueKind.Null) { value = existing ?? NewInstance(type); return value != null; }
                if (e.ValueKind != JsonValueKind.Object) return false;
                var target = existing ?? NewInstance(type);
                if (target == null) return false;
                if (depth < k_MaxDepth) ReadFields(target, type, e, depth + 1);
                value = target;
                return true;
            }
            return false;
        }

        static bool ReadObjectReference(JsonElement e, Type type, out object value)
        {
            value = null;
            switch (e.ValueKind)
            {
                case JsonValueKind.Null: return true;
                case JsonValueKind.String:
                    var path = e.GetString();
                    if (string.IsNullOrEmpty(path)) return true;
                    if (type == typeof(Shader)) { value = Shader.Find(path); return true; }
                    value = NullIfDead(Resources.Load(path, type));
                    return true;
                case JsonValueKind.Object:
                    if (e.TryGetProperty("instanceID", out var idEl) && idEl.TryGetInt32(out int id))
                    {
                        var o = FindByInstanceID(id);
                        value = o != null && type.IsInstanceOfType(o) ? o : null;
                    }
                    return true;
                default: return false;
            }
        }
        static Object NullIfDead(Object o) => Object.IsNull(o) ? null : o;

        static bool ReadEnum(JsonElement e, Type type, out object value)
        {
            value = null;
            if (e.ValueKind == JsonValueKind.Number)
            {
                if (e.TryGetInt64(out long l)) { value = Enum.ToObject(type, l); return true; }
                if (e.TryGetDouble(out double d)) { value = Enum.ToObject(type, (long)d); return true; }
                return false;
            }
            if (e.ValueKind == JsonValueKind.String)
            {
                var s = e.GetString();
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) { value = Enum.ToObject(type, l); return true; }
                if (Enum.TryParse(type, s, true, out var parsed)) { value = parsed; return true; }
            }
            return false;
        }

        static bool ReadPrimitive(JsonElement e, Type type, out object value)
        {
            value = null;
            string text;
            switch (e.ValueKind)
            {
                case JsonValueKind.True: case JsonValueKind.False:
                    bool b = e.ValueKind == JsonValueKind.True;
                    if (type == typeof(bool)) { value = b; return true; }
                    text = b ? "1" : "0";
                    break;
                case JsonValueKind.Number: text = e.GetRawText(); break;
                case JsonValueKind.String: text = e.GetString(); break;
                default: return false;
            }
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(bool))
            {
                if (bool.TryParse(text, out var bb)) { value = bb; return true; }
                if (double.TryParse(text, NumberStyles.Float, inv, out var bd)) { value = bd != 0; return true; }
                return false;
            }
            if (type == typeof(float))
            {
                if (!float.TryParse(text, NumberStyles.Float, inv, out var f)) return false;
                value = f; return true;
            }
            if (type == typeof(double))
            {
                if (!double.TryParse(text, NumberStyles.Float, inv, out var d)) return false;
                value = d; return true;
            }
            if (type == typeof(char) && e.ValueKind == JsonValueKind.String)
            {
                if (text.Length != 1) return false;
                value = text[0]; return true;
            }
            // Integer types: whole numbers, or a number with a fraction cut toward zero.
            if (type == typeof(ulong))
            {
                if (ulong.TryParse(text, NumberStyles.Integer, inv, out var ul)) { value = ul; return true; }
            }
            else if (long.TryParse(text, NumberStyles.Integer, inv, out var l))
            {
                try { value = Convert.ChangeType(l, type, inv); return true; } catch (OverflowException) { return false; }
            }
            if (decimal.TryParse(text, NumberStyles.Float, inv, out var m))
            {
                try { value = Convert.ChangeType(decimal.Truncate(m), type, inv); return true; } catch (OverflowException) { return false; }
            }
            return false;
        }

        // ---------------- engine types from data ----------------

        /// <summary>
        /// Keys of a JSON object that name no serialized field of an engine type (AudioClip length, Sprite rect, Texture
        /// size...): set through a property with a setter of that name, or a field m_Name/_name/name.
        /// </summary>
        public static void ReadEngineMembers(Object target, JsonElement obj)
        {
            var type = target.GetType();
            var serialized = new HashSet<string>(SerializationRules.Fields(type).Select(f => f.Name));
            foreach (var p in obj.EnumerateObject())
            {
                if (p.Name == "$type" || p.Name == "name" || serialized.Contains(p.Name)) continue;
                try { SetEngineMember(target, p.Name, p.Value); }
                catch (Exception e) when (e is TargetInvocationException || e is ArgumentException || e is InvalidOperationException || e is NotSupportedException)
                {
                    Debug.LogWarning("The data of '" + target.name + "' cannot set " + p.Name + ": " + (e.InnerException ?? e).Message);
                }
            }
        }

        public static bool SetEngineMember(object target, string name, JsonElement value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // The engine's own field for the value first (m_Length for "length"), else a property with a setter.
            string cap = name.Length > 0 ? char.ToUpperInvariant(name[0]) + name.Substring(1) : name;
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var fieldName in new[] { "m_" + cap, "m_" + name, "_" + name, name })
                {
                    var f = t.GetField(fieldName, flags | BindingFlags.DeclaredOnly);
                    if (f == null || f.IsInitOnly || f.IsLiteral) continue;
                    if (!ReadValue(value, f.FieldType, f.GetValue(target), 0, out var v)) return false;
                    f.SetValue(target, v);
                    return true;
                }
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                var prop = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                if (prop?.GetSetMethod(true) == null || prop.GetIndexParameters().Length != 0) continue;
                if (!ReadValue(value, prop.PropertyType, prop.GetGetMethod(true)?.Invoke(target, null), 0, out var v)) return false;
                prop.SetValue(target, v);
                return true;
            }
            return false;
        }

        // ---------------- helpers ----------------

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        static object DefaultOf(Type t) => t.IsValueType ? Activator.CreateInstance(t) : (t == typeof(string) ? "" : null);

        /// <summary>A new instance as Unity's serializer makes one: through the parameterless constructor, or without a constructor when there is none.</summary>
        public static object NewInstance(Type type)
        {
            if (type.IsAbstract || type.IsInterface) return null;
            if (type.IsValueType) return Activator.CreateInstance(type);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static void Reset() { lock (s_ById) s_ById.Clear(); }
    }
}
