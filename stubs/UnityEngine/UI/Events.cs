// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction. An event holds persistent calls
// (what a scene or prefab wires in the inspector: serialized, so Instantiate copies them onto the clones) and runtime
// listeners (AddListener; not serialized). Invoke runs the persistent calls first, then the runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates UnityEngine.Events. Events keep inspector-style persistent calls (a target, a
    /// method name and a stored argument, matched by reflection when added and again on each
    /// Invoke) and runtime delegates. InvokeAll snapshots both lists, runs the persistent calls
    /// first and then the delegates, and rethrows a listener's exception unwrapped.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>How a persistent call is made: with the event's own arguments, with none, or with a stored argument.</summary>
    public enum PersistentListenerMode { EventDefined = 0, Void = 1, Object = 2, Int = 3, Float = 4, String = 5, Bool = 6 }
    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    /// <summary>The stored argument of a persistent call.</summary>
    [Serializable]
    public class ArgumentCache
    {
        [SerializeField] internal Object m_ObjectArgument;
        [SerializeField] internal string m_ObjectArgumentAssemblyTypeName;
        [SerializeField] internal int m_IntArgument;
        [SerializeField] internal float m_FloatArgument;
        [SerializeField] internal string m_StringArgument;
        [SerializeField] internal bool m_BoolArgument;

        public Object unityObjectArgument { get => m_ObjectArgument; set { m_ObjectArgument = value; m_ObjectArgumentAssemblyTypeName = value == null ? null : value.GetType().AssemblyQualifiedName; } }
    }

    /// <summary>One call wired in the inspector: a target object, a method name, and how it is called.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal PersistentListenerMode m_Mode;
        [SerializeField] internal ArgumentCache m_Arguments = new ArgumentCache();
        [SerializeField] internal UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;

        public Object target => m_Target;
        public string methodName => m_MethodName;
        public PersistentListenerMode mode { get => m_Mode; set => m_Mode = value; }
        public ArgumentCache arguments => m_Arguments;
    }

    [Serializable]
    public class PersistentCallGroup
    {
        [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();
    }

    [Serializable]
    public abstract class UnityEventBase : ISerializationCallbackReceiver
    {
        [SerializeField] internal PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();
        [NonSerialized] readonly List<Delegate> m_Runtime = new List<Delegate>();

        protected UnityEventBase() { }

        /// <summary>The argument types Invoke passes (empty for UnityEvent).</summary>
        internal abstract Type[] ArgumentTypes { get; }

        public override string ToString() => base.ToString() + " " + GetType().FullName;

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }
        void ISerializationCallbackReceiver.OnAfterDeserialize() { }

        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
        {
            if (obj == null || functionName == null) return null;
            for (var t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                var m = t.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, argumentTypes, null);
                if (m != null && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(argumentTypes)) return m;
            }
            return null;
        }

        List<PersistentCall> Calls => (m_PersistentCalls ??= new PersistentCallGroup()).m_Calls ??= new List<PersistentCall>();

        internal void AddRuntime(Delegate d) { if (d != null) m_Runtime.Add(d); }

        /// <summary>Adds a call wired as the inspector would (the host's scene builders use it through Host).</summary>
        internal void AddPersistent(Object target, string methodName, PersistentListenerMode mode, object argument)
        {
            var call = new PersistentCall { m_Target = target, m_MethodName = methodName, m_Mode = mode };
            switch (mode)
            {
                case PersistentListenerMode.Object: call.m_Arguments.unityObjectArgument = argument as Object; break;
                case PersistentListenerMode.Int: call.m_Arguments.m_IntArgument = Convert.ToInt32(argument); break;
                case PersistentListenerMode.Float: call.m_Arguments.m_FloatArgument = Convert.ToSingle(argument); break;
                case PersistentListenerMode.String: call.m_Arguments.m_StringArgument = (string)argument; break;
                case PersistentListenerMode.Bool: call.m_Arguments.m_BoolArgument = Convert.ToBoolean(argument); break;
            }
            if (FindPersistentMethod(call) == null)
                throw new ArgumentException("No method " + methodName + " on " + target + " fits a " + mode + " call of " + GetType().Name + ".");
            Calls.Add(call);
        }

        MethodInfo FindPersistentMethod(PersistentCall call)
        {
            if (Object.IsNull(call.m_Target) || string.IsNullOrEmpty(call.m_MethodName)) return null;
            switch (call.m_Mode)
            {
                case PersistentListenerMode.EventDefined: return GetValidMethodInfo(call.m_Target, call.m_MethodName, ArgumentTypes);
                case PersistentListenerMode.Void: return GetValidMethodInfo(call.m_Target, call.m_MethodName, Type.EmptyTypes);
                case PersistentListenerMode.Int: return GetValidMethodInfo(call.m_Target, call.m_MethodName, new[] { typeof(int) });
                case PersistentListenerMode.Float: return GetValidMethodInfo(call.m_Target, call.m_MethodName, new[] { typeof(float) });
                case PersistentListenerMode.String: return GetValidMethodInfo(call.m_Target, call.m_MethodName, new[] { typeof(string) });
                case PersistentListenerMode.Bool: return GetValidMethodInfo(call.m_Target, call.m_MethodName, new[] { typeof(bool) });
                case PersistentListenerMode.Object:
                    {
                        // The parameter may be any Object type the stored argument fits.
                        // (A null argument of unknown type fits any Object parameter.)
                        var argType = call.m_Arguments.m_ObjectArgument != null ? call.m_Arguments.m_ObjectArgument.GetType()
                            : (call.m_Arguments.m_ObjectArgumentAssemblyTypeName != null ? Type.GetType(call.m_Arguments.m_ObjectArgumentAssemblyTypeName, false) : null);
                        for (var t = call.m_Target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            {
                                if (m.Name != call.m_MethodName) continue;
                                var ps = m.GetParameters();
                                if (ps.Length == 1 && typeof(Object).IsAssignableFrom(ps[0].ParameterType) && (argType == null || ps[0].ParameterType.IsAssignableFrom(argType))) return m;
                            }
                        return null;
                    }
            }
            return null;
        }

        // A listener's exception reaches the caller of Invoke unwrapped, as a direct call's would.
        static void Call(Func<object> invoke)
        {
            try { invoke(); }
            catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        /// <summary>Runs the persistent calls, then the runtime listeners, over a snapshot taken before the first.</summary>
        protected void InvokeAll(object[] args)
        {
            var persistent = Calls.ToArray();
            var runtime = m_Runtime.ToArray();
            foreach (var call in persistent)
            {
                // Only Off is checked in this stub, so RuntimeOnly calls also run outside play
                // mode, unlike Unity, which runs them only while the application is playing.
                if (call.m_CallState == UnityEventCallState.Off) continue;
                if (Object.IsNull(call.m_Target)) continue;   // a destroyed target is skipped, as Unity does
                var m = FindPersistentMethod(call);
                if (m == null) continue;
                object[] callArgs;
                switch (call.m_Mode)
                {
                    case PersistentListenerMode.EventDefined: callArgs = args; break;
                    case PersistentListenerMode.Void: callArgs = new object[0]; break;
                    case PersistentListenerMode.Object: callArgs = new object[] { Object.IsNull(call.m_Arguments.m_ObjectArgument) ? null : call.m_Arguments.m_ObjectArgument }; break;
                    case PersistentListenerMode.Int: callArgs = new object[] { call.m_Arguments.m_IntArgument }; break;
                    case PersistentListenerMode.Float: callArgs = new object[] { call.m_Arguments.m_FloatArgument }; break;
                    case PersistentListenerMode.String: callArgs = new object[] { call.m_Arguments.m_StringArgument }; break;
                    default: callArgs = new object[] { call.m_Arguments.m_BoolArgument }; break;
                }
                Call(() => m.Invoke(m.IsStatic ? null : call.m_Target, callArgs));
            }
            foreach (var d in runtime)
            {
                // A listener whose target is a destroyed Unity object is not called.
                if (d.Target is Object o && Object.IsNull(o)) continue;
                Call(() => d.DynamicInvoke(args));
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        internal override Type[] ArgumentTypes => Type.EmptyTypes;
        /// <summary>
        /// Listeners can only be added in this stub. Unity's events also have RemoveListener and
        /// RemoveAllListeners, and its generic events have AddListener too, which the generic
        /// classes here lack.
        /// </summary>
        public void AddListener(UnityAction call) => AddRuntime(call);
        public void Invoke() => InvokeAll(new object[0]);
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        internal override Type[] ArgumentTypes => new[] { typeof(T0) };
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        internal override Type[] ArgumentTypes => new[] { typeof(T0), typeof(T1) };
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 });
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        internal override Type[] ArgumentTypes => new[] { typeof(T0), typeof(T1), typeof(T2) };
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(new object[] { arg0, arg1, arg2 });
    }
}
