// Stand-in for the Unity engine (UnityEngine): RuntimeAnimatorController, the asset an Animator plays. An
// AnimatorController is asset data (states, transitions, StateMachineBehaviours) that Unity's editor builds; here the host
// gives that content in code through the members below (also reachable on Animator, which creates its controller).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimatorLayerDefinition> m_Layers = new List<AnimatorLayerDefinition>();
        internal readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        internal readonly List<AnimatorTransitionDefinition> m_Transitions = new List<AnimatorTransitionDefinition>();
        /// <summary>Counts changes, so that animators playing this controller pick up states added later.</summary>
        internal int m_Version;

        public RuntimeAnimatorController() { name = "AnimatorController"; AddLayer("Base Layer", 1f, true); }
        public RuntimeAnimatorController(string name) : this() { this.name = name; }

        // ------------------------------------------------------------------ host side
        /// <summary>Adds a layer; returns its index. Layer 0, "Base Layer" (weight 1, IK pass on), always exists.</summary>
        public int AddLayer(string name, float defaultWeight = 1f, bool ikPass = false)
        {
            m_Layers.Add(new AnimatorLayerDefinition { name = name, defaultWeight = defaultWeight, ikPass = ikPass, index = m_Layers.Count });
            m_Version++;
            return m_Layers.Count - 1;
        }
        /// <summary>The layer of that index (to set its name, default weight or IK pass).</summary>
        public AnimatorLayerDefinition GetLayerDefinition(int layer) => Layer(layer);

        /// <summary>
        /// Adds a state to a layer. The first state added on a layer is its default state. A dotted name ("Climb.Up")
        /// puts the state in a sub-state machine ("Climb"); the state's own name is the last part. The behaviours are
        /// templates: each animator plays its own clones of them.
        /// </summary>
        public AnimatorStateDefinition AddState(string name, int layer = 0, float length = 1f, bool loop = true, params StateMachineBehaviour[] behaviours)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("A state needs a name.");
            if (length <= 0f) throw new ArgumentException("A state's length must be positive.");
            var l = Layer(layer);
            if (l.states.Any(s => s.path == name)) throw new ArgumentException("The layer '" + l.name + "' already has a state '" + name + "'.");
            int dot = name.LastIndexOf('.');
            var s = new AnimatorStateDefinition
            {
                layer = l, path = name, name = dot < 0 ? name : name.Substring(dot + 1), machine = dot < 0 ? "" : name.Substring(0, dot),
                length = length, loop = loop,
            };
            if (behaviours != null) s.behaviours.AddRange(behaviours.Where(b => !ReferenceEquals(b, null)));
            l.states.Add(s);
            if (l.defaultState == null) l.defaultState = s;
            m_Version++;
            return s;
        }

        /// <summary>Declares a parameter with its default value (bools: nonzero is true). Parameters the game sets that
        /// were not declared are declared on first use with the setter's type.</summary>
        public void AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            m_Parameters.RemoveAll(p => p.name == name);
            m_Parameters.Add(new AnimatorControllerParameter { name = name, type = type, defaultFloat = defaultValue, defaultInt = (int)defaultValue, defaultBool = defaultValue != 0f });
            m_Version++;
        }

        /// <summary>
        /// A transition from a state (null: from any state) to another on the same layer. It fires when its conditions
        /// hold: condition "name" is a trigger that is set (it is consumed) or a bool that is true; "!name" a bool that
        /// is false; null means none (then give an exitTime). More conditions can be chained on the returned object.
        /// duration is normalized to the source state's length (like CrossFade); exitTime (normalized, &lt; 0: none) makes
        /// the transition wait until the source state reaches that time.
        /// </summary>
        public AnimatorTransitionDefinition AddTransition(string from, string to, string condition = null, int layer = 0, float duration = 0f, float exitTime = -1f)
        {
            var l = Layer(layer);
            var t = new AnimatorTransitionDefinition { layer = l, from = from == null ? null : State(from, layer), to = State(to, layer), duration = duration, exitTime = exitTime };
            if (!string.IsNullOrEmpty(condition))
            {
                if (condition.StartsWith("!")) t.IfNot(condition.Substring(1)); else t.If(condition);
            }
            m_Transitions.Add(t);
            m_Version++;
            return t;
        }

        /// <summary>A value the state's clip sets (the engine's clips animate properties; here a constant): a property of a
        /// component on the animator's object, or on the child at that path, written when the state is entered.</summary>
        public void SetStateValue(string state, string path, Type component, string property, object value, int layer = 0) =>
            State(state, layer).values.Add((path, component, component.GetProperty(property), value));

        /// <summary>Root motion of a state computed each frame from the animator (e.g. its parameters, like a blend
        /// tree): a velocity in world space.</summary>
        public void SetRootMotion(string state, Func<Animator, Vector3> worldVelocity, int layer = 0)
        {
            var s = State(state, layer);
            s.rootVelocityFunction = worldVelocity;
            m_Version++;
        }

        // ------------------------------------------------------------------ lookups
        internal AnimatorLayerDefinition Layer(int layer)
        {
            if (layer < 0 || layer >= m_Layers.Count) throw new ArgumentOutOfRangeException(nameof(layer), "The controller '" + name + "' has no layer " + layer + " (add it with AddLayer).");
            return m_Layers[layer];
        }
        internal AnimatorStateDefinition State(string state, int layer)
        {
            var s = Layer(layer).Find(state);
            if (s == null) throw new ArgumentException("The layer '" + m_Layers[layer].name + "' of '" + name + "' has no state '" + state + "'.");
            return s;
        }
        internal AnimatorControllerParameter Parameter(string name) => m_Parameters.FirstOrDefault(p => p.name == name);
    }

    /// <summary>Host side: a layer of a controller.</summary>
    public class AnimatorLayerDefinition
    {
        public string name;
        public float defaultWeight = 1f;
        /// <summary>When true the animator sends OnAnimatorIK(layer) and OnStateIK for this layer.</summary>
        public bool ikPass;
        public int index { get; internal set; }
        internal readonly List<AnimatorStateDefinition> states = new List<AnimatorStateDefinition>();
        internal readonly Dictionary<string, List<StateMachineBehaviour>> machineBehaviours = new Dictionary<string, List<StateMachineBehaviour>>();
        internal AnimatorStateDefinition defaultState;

        /// <summary>A state by its name, its path in the layer ("Climb.Up") or its full path ("Base Layer.Climb.Up").</summary>
        internal AnimatorStateDefinition Find(string n)
        {
            if (n == null) return null;
            return states.FirstOrDefault(s => s.path == n) ?? states.FirstOrDefault(s => s.fullPath == n) ?? states.FirstOrDefault(s => s.name == n);
        }
        internal AnimatorStateDefinition FindHash(int hash) =>
            states.FirstOrDefault(s => s.fullPathHash == hash) ?? states.FirstOrDefault(s => s.shortNameHash == hash) ?? states.FirstOrDefault(s => Animator.StringToHash(s.path) == hash);
    }

    /// <summary>Host side: a state of a controller layer.</summary>
    public class AnimatorStateDefinition
    {
        public AnimatorLayerDefinition layer { get; internal set; }
        /// <summary>The state's own name ("Up").</summary>
        public string name { get; internal set; }
        /// <summary>The path in the layer ("Climb.Up").</summary>
        public string path { get; internal set; }
        /// <summary>The sub-state machine path ("Climb"; "" for the layer's own machine).</summary>
        public string machine { get; internal set; }
        public string fullPath => layer.name + "." + path;
        public int fullPathHash => Animator.StringToHash(fullPath);
        public int shortNameHash => Animator.StringToHash(name);
        /// <summary>Length in seconds at speed 1.</summary>
        public float length = 1f;
        public bool loop = true;
        /// <summary>The state's own speed multiplier.</summary>
        public float speed = 1f;
        public string tag = "";
        internal readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        internal readonly List<(string path, Type component, System.Reflection.PropertyInfo property, object value)> values =
            new List<(string, Type, System.Reflection.PropertyInfo, object)>();
        internal Vector3 rootVelocity, rootAngularVelocity;
        internal Func<Animator, Vector3> rootVelocityFunction;

        /// <summary>The machine paths that contain the state, outermost first ("" = the layer's machine, then "A", "A.B").</summary>
        internal IEnumerable<string> Machines()
        {
            yield return "";
            if (machine.Length == 0) yield break;
            var parts = machine.Split('.');
            for (int i = 1; i <= parts.Length; i++) yield return string.Join(".", parts, 0, i);
        }
    }

    /// <summary>Host side: a transition between states of one layer.</summary>
    public class AnimatorTransitionDefinition
    {
        public enum Mode { If, IfNot, Greater, Less, Equal, NotEqual }
        internal struct Condition { public string parameter; public Mode mode; public float threshold; }

        internal AnimatorLayerDefinition layer;
        /// <summary>Null for a transition from any state.</summary>
        internal AnimatorStateDefinition from, to;
        internal readonly List<Condition> conditions = new List<Condition>();
        /// <summary>Normalized to the source state's length unless fixedDuration (seconds).</summary>
        public float duration;
        public bool fixedDuration;
        /// <summary>Normalized time of the source state the transition waits for; negative: none.</summary>
        public float exitTime = -1f;
        /// <summary>For a transition from any state: may it restart the state it leads to (Unity's "Can Transition To Self").</summary>
        public bool canTransitionToSelf;

        /// <summary>A trigger that is set (consumed when the transition fires) or a bool that is true.</summary>
        public AnimatorTransitionDefinition If(string parameter) => Add(parameter, Mode.If, 0f);
        public AnimatorTransitionDefinition IfNot(string parameter) => Add(parameter, Mode.IfNot, 0f);
        public AnimatorTransitionDefinition Greater(string parameter, float threshold) => Add(parameter, Mode.Greater, threshold);
        public AnimatorTransitionDefinition Less(string parameter, float threshold) => Add(parameter, Mode.Less, threshold);
        public AnimatorTransitionDefinition IfNotEqual(string parameter, int value) => Add(parameter, Mode.NotEqual, value);
        AnimatorTransitionDefinition Add(string p, Mode m, float t) { conditions.Add(new Condition { parameter = p, mode = m, threshold = t }); return this; }
    }
}
