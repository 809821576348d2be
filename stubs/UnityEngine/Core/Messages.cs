// Stand-in for the Unity engine (UnityEngine): Unity's messages (Awake, Update, OnTriggerEnter, SendMessage...) found by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The methods of that name, most derived declaration first (non-public too, like Unity).</summary>
        static MethodInfo[] Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && !list.Exists(x => SameSignature(x, m))) list.Add(m);
            }
            return s_Cache[(type, name)] = list.ToArray();
        }
        static bool SameSignature(MethodInfo a, MethodInfo b)
        {
            var pa = a.GetParameters(); var pb = b.GetParameters();
            if (pa.Length != pb.Length) return false;
            for (int i = 0; i < pa.Length; i++) if (pa[i].ParameterType != pb[i].ParameterType) return false;
            return true;
        }

        public static bool Has(object target, string name) => Find(target.GetType(), name).Length > 0;

        /// <summary>Calls a message with no argument (or with its one argument); returns what it returned.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            foreach (var m in Find(target.GetType(), name))
                if (m.GetParameters().Length == args.Length) return Invoke(m, target, args);
            return null;
        }

        /// <summary>SendMessage: a method taking the value (or no argument); true when one was found.</summary>
        public static bool Send(object target, string name, object value, bool logErrors)
        {
            MethodInfo chosen = null;
            foreach (var m in Find(target.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { chosen = m; break; }
                if (ps.Length == 0 && chosen == null) chosen = m;
            }
            // This method never reads logErrors, so when no method is found it only returns false
            // and logs nothing, unlike Unity, where a SendMessage whose options require a receiver
            // logs an error that there was no receiver.
            if (chosen == null) return false;
            Invoke(chosen, target, chosen.GetParameters().Length == 0 ? new object[0] : new[] { value });
            return true;
        }

        /// <summary>Invoke / StartCoroutine(string): the method by name, with or without its argument.</summary>
        public static object InvokeReturning(object target, string name, object value)
        {
            foreach (var m in Find(target.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) return Invoke(m, target, new object[0]);
                if (ps.Length == 1) return Invoke(m, target, new[] { value });
            }
            Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
            return null;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Engine.ReportException(e.InnerException ?? e); return null; }
        }
    }
}
