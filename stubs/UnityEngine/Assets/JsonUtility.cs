// Stand-in for the Unity engine (UnityEngine): JsonUtility, Unity's serializer to and from JSON text (public fields and
// [SerializeField] ones, nested [Serializable] objects inline, lists and arrays, enums as numbers).
using System;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => UnityJson.Write(obj, prettyPrint);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray || typeof(System.Collections.IList).IsAssignableFrom(type)
                || type.IsAbstract || type.IsInterface)
                throw new ArgumentException("JSON must represent an object type.");
            using var doc = UnityJson.ParseObject(json);
            var obj = UnityJson.NewInstance(type);
            UnityJson.ReadFields(obj, type, doc.RootElement);
            SerializationPass.AfterDeserialize(obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (objectToOverwrite is Object uo && Object.IsNull(uo)) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            using var doc = UnityJson.ParseObject(json);
            UnityJson.ReadFields(objectToOverwrite, objectToOverwrite.GetType(), doc.RootElement);
            SerializationPass.AfterDeserialize(objectToOverwrite);
        }
    }
}
