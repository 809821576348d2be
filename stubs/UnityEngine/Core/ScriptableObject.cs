// Stand-in for the Unity engine (UnityEngine): ScriptableObject assets and the serialization callbacks.
using System;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { Engine.s_ScriptableObjects.Add(this); }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// An unknown class name gives null here without any logged message, unlike Unity, which
        /// also returns null but logs an error.
        /// </summary>
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(className);
                if (t != null) return CreateInstance(t);
            }
            return null;
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Awaken(so);
            return so;
        }
        /// <summary>A new or loaded asset wakes: Awake, then OnEnable.</summary>
        internal static void Awaken(ScriptableObject so)
        {
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
        }
    }
}
