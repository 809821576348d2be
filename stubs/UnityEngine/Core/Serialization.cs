// Stand-in for the Unity engine (UnityEngine): Unity's serializer rules, shared by Instantiate, scene loading and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializationRules
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly, const or [NonSerialized], of a serializable type; base class fields first.</summary>
        public static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var f)) return f;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(ValueType); t = t.BaseType)
                chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsInitOnly || fi.IsLiteral || fi.IsNotSerialized) continue;
                    if (!fi.IsPublic && fi.GetCustomAttribute<SerializeField>() == null) continue;
                    // A field typed as an interface or abstract class is skipped here even when it
                    // has [SerializeReference], unlike Unity, which serializes such fields by
                    // reference.
                    if (!IsSerializableType(fi.FieldType)) continue;
                    list.Add(fi);
                }
            return s_Fields[type] = list.ToArray();
        }

        /// <summary>Unity's serializer leaves no [Serializable] class, list or array field null: a new component gets empty ones.</summary>
        public static void FillNulls(object o, int depth)
        {
            // Filling stops once the depth passes 7, so objects nested more than eight levels down
            // keep null fields, unlike Unity, whose serializer stops at a depth of ten.
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                var v = f.GetValue(o);
                if (v != null) continue;
                if (f.FieldType.IsArray) v = Array.CreateInstance(f.FieldType.GetElementType(), 0);
                else if (f.FieldType.IsGenericType) v = Activator.CreateInstance(f.FieldType);
                else if (IsPlainSerializable(f.FieldType)) { v = UnityJson.NewInstance(f.FieldType); if (v != null) FillNulls(v, depth + 1); }
                if (v != null) f.SetValue(o, v);
            }
        }

        public static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            return IsPlainSerializable(t);
        }
        static bool IsElementType(Type t) => !(t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) && IsSerializableType(t);
        /// <summary>A [Serializable] class or struct that is serialized by value, inline.</summary>
        public static bool IsPlainSerializable(Type t) =>
            !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(object) && !typeof(Object).IsAssignableFrom(t)
            && t.Namespace != "System" && t.Namespace != "System.Collections.Generic" && t.IsSerializable;
    }

    /// <summary>Runs the serialization callbacks of an object and of the [Serializable] objects it holds, as Unity's serializer does.</summary>
    internal static class SerializationPass
    {
        public static void BeforeSerialize(object o) => Walk(o, true, new HashSet<object>(ReferenceEqualityComparer.Instance));
        public static void AfterDeserialize(object o) => Walk(o, false, new HashSet<object>(ReferenceEqualityComparer.Instance));
        public static void RoundTrip(object o) { BeforeSerialize(o); AfterDeserialize(o); }

        static void Walk(object o, bool before, HashSet<object> seen)
        {
            if (o == null || !seen.Add(o)) return;
            if (before && o is ISerializationCallbackReceiver r1) r1.OnBeforeSerialize();
            foreach (var f in SerializationRules.Fields(o.GetType()))
            {
                var v = f.GetValue(o);
                if (v == null || v is Object || v is string || f.FieldType.IsPrimitive || f.FieldType.IsEnum) continue;
                if (v is IList list) { foreach (var item in list) if (item != null && !(item is Object) && SerializationRules.IsPlainSerializable(item.GetType())) Walk(item, before, seen); }
                else if (SerializationRules.IsPlainSerializable(v.GetType()) && !v.GetType().IsValueType) Walk(v, before, seen);
            }
            if (!before && o is ISerializationCallbackReceiver r2) r2.OnAfterDeserialize();
        }
    }

    /// <summary>Instantiate: copies an object's serialized state; references into the cloned hierarchy point at the clones.</summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject so) return CloneAsset(so);
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            var clone = CloneHierarchy(srcGo, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component src && !(src is Transform))
                {
                    SerializationPass.BeforeSerialize(src);
                    CopyFields(src, pair.Value, map);
                }
            clone.name = srcGo.name + "(Clone)";
            var t = clone.transform;
            var st = srcGo.transform;
            t.m_LocalPosition = position ?? st.m_LocalPosition;
            t.m_LocalRotation = rotation ?? st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            Engine.AddRoot(clone, Engine.s_BuildingScene ?? SceneManagement.SceneManager.GetActiveScene());
            if (parent != null)
            {
                if (position.HasValue) { t.SetParent(parent, true); t.position = position.Value; t.rotation = rotation.Value; }
                else t.SetParent(parent, worldSpace);
            }
            foreach (var pair in map) if (pair.Value is Component c && !(c is Transform)) SerializationPass.AfterDeserialize(c);
            // Awake and OnEnable run on the clones before Instantiate returns.
            if (Engine.s_BuildingScene == null && clone.activeInHierarchy) Engine.ActiveChanged(clone, true);
            else if (Engine.s_BuildingScene != null) foreach (var pair in map) if (pair.Value is Component c) Engine.ComponentAdded(c);
            return original is Component oc ? map[oc] : clone;
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            Engine.s_BuildingPrefab++;  // no registration or Awake while the copy is incomplete
            GameObject go;
            try
            {
                go = new GameObject(src.name);
                go.m_IsPrefab = false;
                go.m_ActiveSelf = src.m_ActiveSelf;
                go.tag = src.tag; go.layer = src.layer;
                map[src] = go;
                if (src.transform is RectTransform srt)
                {
                    go.m_Components[0] = new RectTransform { m_GameObject = go };
                    CopyFields(srt, go.transform, map);
                    CopyRect(srt, (RectTransform)go.transform);
                }
                map[src.transform] = go.transform;
                go.transform.m_LocalPosition = src.transform.m_LocalPosition;
                go.transform.m_LocalRotation = src.transform.m_LocalRotation;
                go.transform.m_LocalScale = src.transform.m_LocalScale;
                foreach (var c in src.m_Components)
                {
                    if (c is Transform || c.m_Destroyed) continue;
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.m_GameObject = go;
                    if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                    go.m_Components.Add(copy);
                    map[c] = copy;
                }
                foreach (var child in src.transform.m_Children)
                {
                    var cc = CloneHierarchy(child.gameObject, map);
                    cc.transform.m_Parent = go.transform;
                    go.transform.m_Children.Add(cc.transform);
                }
            }
            finally { Engine.s_BuildingPrefab--; }
            go.m_IsPrefab = false;
            return go;
        }

        static void CopyRect(RectTransform s, RectTransform d)
        {
            foreach (var f in typeof(RectTransform).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) f.SetValue(d, f.GetValue(s));
        }

        static Object CloneAsset(Object original)
        {
            if (original is ScriptableObject) SerializationPass.BeforeSerialize(original);
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) { SerializationPass.AfterDeserialize(so); ScriptableObject.Awaken(so); }
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializationRules.Fields(src.GetType()))
            {
                object v = f.GetValue(src), d = f.GetValue(dst);
                // Like Unity's serializer, a [Serializable] class instance already in the field (made by an initializer or constructor) is written into, not replaced.
                if (v != null && d != null && d != v && d.GetType() == v.GetType() && !(v is IList) && !v.GetType().IsValueType && SerializationRules.IsPlainSerializable(v.GetType())) CopyFields(v, d, map);
                else f.SetValue(dst, CopyValue(v, f.FieldType, map));
            }
        }

        /// <summary>A serialized value as Unity's serializer copies it: objects by (remapped) reference, everything else by value.</summary>
        internal static object CopyValue(object v, Type type, Dictionary<Object, Object> map)
        {
            if (v == null) return SerializationRules.IsPlainSerializable(type) && !type.IsValueType ? UnityJson.NewInstance(type) : null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is string || type.IsPrimitive || type.IsEnum) return v;
            if (v is Array arr)
            {
                var et = type.GetElementType();
                var copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), et, map), i);
                return copy;
            }
            if (v is IList list)
            {
                var et = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, et, map));
                return copy;
            }
            if (SerializationRules.IsPlainSerializable(v.GetType()))
            {
                var copy = v.GetType().IsValueType ? v : UnityJson.NewInstance(v.GetType());
                if (v.GetType().IsValueType) { object boxed = v; foreach (var f in SerializationRules.Fields(v.GetType())) f.SetValue(boxed, CopyValue(f.GetValue(v), f.FieldType, map)); return boxed; }
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }
}
