// Stand-in for the Unity engine (UnityEngine): the Animator, Mecanim without clips. It plays a RuntimeAnimatorController
// whose layers, states (name, length, loop, StateMachineBehaviours, root motion, constant values in place of a clip's
// curves) and transitions the host gives in code (see AnimatorController.cs; the host-side members below create the
// controller). Each frame, after Update and the coroutines, every layer applies a pending Play/CrossFade or a transition
// (OnStateExit on the old state's behaviours, then the new state's values and OnStateEnter), or else advances its time
// and sends OnStateUpdate; then OnStateMove where a behaviour of a current state overrides it, reading rootPosition: the
// root motion as MatchTarget bends it (otherwise, with applyRootMotion, that moves the transform); then OnStateIK and
// OnAnimatorIK for the layers with an IK pass. Each animator plays its own copies of the behaviours.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the state machines in code: a Play or CrossFade request waits in the layer until the
    /// next Step, which changes state and calls the behaviours, then moves the root, then makes the
    /// IK calls. No clip is evaluated and the layers are not blended into a pose. The layer weight
    /// is only stored and read back, while in Unity it scales how much a layer contributes to the
    /// pose. The serialized culling mode and avatar are never read, so the animator steps every
    /// frame whether or not it is visible, unlike Unity's culling modes.
    /// </summary>
    public class Animator : Behaviour
    {
        // ---- serialized (copied by Instantiate; the controller is shared like an asset, bones point into the clone)
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] Avatar m_Avatar;
        [SerializeField] bool m_ApplyRootMotion;
        [SerializeField] AnimatorCullingMode m_CullingMode;
        [SerializeField] AnimatorUpdateMode m_UpdateMode;
        [SerializeField] bool m_KeepAnimatorControllerStateOnDisable;
        [SerializeField] Transform[] m_Bones = new Transform[(int)HumanBodyBones.LastBone];

        // ---- runtime
        sealed class Param
        {
            public AnimatorControllerParameterType type;
            public double value;
            public float dampVelocity;
        }
        sealed class Request
        {
            public AnimatorStateDefinition state;
            public float normalizedTime;      // NaN: not given
            public float duration;            // seconds
        }
        sealed class LayerRun
        {
            public AnimatorLayerDefinition def;
            public float weight;
            public AnimatorStateDefinition state, previous;
            public float time;                // seconds in the state, at the state's speed
            public float transitionLeft, transitionLength;
            public bool anyStateTransition;
            public Request pending;
        }

        float m_Speed = 1f;
        bool m_Playback;
        bool m_WarnedNoController;
        RuntimeAnimatorController m_BuiltFor;
        int m_BuiltVersion = -1;
        readonly Dictionary<string, Param> m_Params = new Dictionary<string, Param>();
        readonly List<LayerRun> m_Layers = new List<LayerRun>();
        readonly Dictionary<(object owner, StateMachineBehaviour template), StateMachineBehaviour> m_Instances =
            new Dictionary<(object, StateMachineBehaviour), StateMachineBehaviour>();
        readonly List<StateMachineBehaviour> m_InstanceOrder = new List<StateMachineBehaviour>();

        Vector3 m_RootPosition, m_DeltaPosition, m_Velocity, m_AngularVelocity;
        Quaternion m_RootRotation = Quaternion.identity, m_DeltaRotation = Quaternion.identity;

        bool m_Matching;
        Vector3 m_MatchPosition;
        Quaternion m_MatchRotation;
        AvatarTarget m_MatchTarget;
        MatchTargetWeightMask m_MatchMask;
        float m_MatchStart, m_MatchEnd, m_MatchLast;

        Vector3 m_LookAtPosition;
        float m_LookAtWeight, m_LookAtBody, m_LookAtHead = 1f, m_LookAtEyes, m_LookAtClamp = 0.5f;
        readonly Vector3[] m_IKPosition = new Vector3[4];
        readonly Quaternion[] m_IKRotation = { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity };
        readonly float[] m_IKPositionWeight = new float[4], m_IKRotationWeight = new float[4];

        // ================================================================== properties
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set { if (ReferenceEquals(m_Controller, value)) return; m_Controller = value; m_BuiltFor = null; m_WarnedNoController = false; }
        }
        public bool applyRootMotion { get => m_ApplyRootMotion; set => m_ApplyRootMotion = value; }
        public float speed { get => m_Speed; set => m_Speed = value; }
        public bool logWarnings { get; set; } = true;
        public bool isMatchingTarget => m_Matching;

        /// <summary>Root motion of this frame, readable in OnStateMove and OnAnimatorMove.</summary>
        public Vector3 rootPosition { get => m_RootPosition; set => m_RootPosition = value; }
        public Quaternion rootRotation { get => m_RootRotation; set => m_RootRotation = value; }
        public Vector3 velocity => m_Velocity;
        public Vector3 angularVelocity => m_AngularVelocity;

        public static int StringToHash(string name) => Crc32.Of(name);

        // ================================================================== host side
        /// <summary>Host side: the controller this animator plays, created (empty, with its "Base Layer") when there is none.</summary>
        public RuntimeAnimatorController EnsureController()
        {
            if (m_Controller == null) runtimeAnimatorController = new RuntimeAnimatorController(gameObject != null ? gameObject.name : "AnimatorController");
            return m_Controller;
        }
        /// <summary>Host side: adds a layer to the controller; returns its index.</summary>
        public int AddLayer(string name, float defaultWeight = 1f, bool ikPass = false) => EnsureController().AddLayer(name, defaultWeight, ikPass);
        /// <summary>Host side: adds a state to the controller (shared with the clones of this object). The first state of
        /// a layer is its default state; the behaviours are templates, cloned for each animator.</summary>
        public AnimatorStateDefinition AddState(string name, int layer = 0, float length = 1f, bool loop = true, params StateMachineBehaviour[] behaviours) =>
            EnsureController().AddState(name, layer, length, loop, behaviours);
        public void AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f) => EnsureController().AddParameter(name, type, defaultValue);
        public AnimatorTransitionDefinition AddTransition(string from, string to, string condition = null, int layer = 0, float duration = 0f, float exitTime = -1f) =>
            EnsureController().AddTransition(from, to, condition, layer, duration, exitTime);
        /// <summary>Host side: root motion of a state as a world velocity computed each frame (a blend tree of parameters).</summary>
        public void SetRootMotion(string state, Func<Animator, Vector3> worldVelocity, int layer = 0) => EnsureController().SetRootMotion(state, worldVelocity, layer);
        /// <summary>Host side: a value the state's clip sets when the state is entered (a component's property, on the child at path).</summary>
        public void SetStateValue(string state, string path, Type component, string property, object value, int layer = 0) =>
            EnsureController().SetStateValue(state, path, component, property, value, layer);
        /// <summary>Host side: names the transform of a humanoid bone (GetBoneTransform returns it).</summary>
        public void SetBone(HumanBodyBones bone, Transform t)
        {
            if (bone < 0 || bone >= HumanBodyBones.LastBone) throw new IndexOutOfRangeException("Invalid HumanBodyBones " + bone);
            if (m_Bones == null || m_Bones.Length < (int)HumanBodyBones.LastBone) Array.Resize(ref m_Bones, (int)HumanBodyBones.LastBone);
            m_Bones[(int)bone] = t;
        }

        internal (Vector3 position, float weight, float body, float head, float eyes, float clamp) LookAt =>
            (m_LookAtPosition, m_LookAtWeight, m_LookAtBody, m_LookAtHead, m_LookAtEyes, m_LookAtClamp);
        internal (Vector3 position, float positionWeight, Quaternion rotation, float rotationWeight) IKGoal(AvatarIKGoal goal) =>
            (m_IKPosition[(int)goal], m_IKPositionWeight[(int)goal], m_IKRotation[(int)goal], m_IKRotationWeight[(int)goal]);

        // ================================================================== runtime build
        /// <summary>Builds (or updates, when the controller changed) the parameters, layers and behaviour copies.</summary>
        bool EnsureRuntime()
        {
            if (m_Controller == null)
            {
                if (m_BuiltFor != null) { ClearRuntime(); m_BuiltFor = null; }
                return false;
            }
            if (ReferenceEquals(m_BuiltFor, m_Controller) && m_BuiltVersion == m_Controller.m_Version) return true;
            if (!ReferenceEquals(m_BuiltFor, m_Controller)) ClearRuntime();
            m_BuiltFor = m_Controller;
            m_BuiltVersion = m_Controller.m_Version;
            foreach (var p in m_Controller.m_Parameters)
                if (!m_Params.TryGetValue(p.name, out var have) || have.type != p.type) m_Params[p.name] = NewParam(p);
            for (int i = m_Layers.Count; i < m_Controller.m_Layers.Count; i++)
                m_Layers.Add(new LayerRun { def = m_Controller.m_Layers[i], weight = m_Controller.m_Layers[i].defaultWeight });
            foreach (var layer in m_Controller.m_Layers)
            {
                foreach (var list in layer.machineBehaviours.Values) foreach (var t in list) Instance(list, t);
                foreach (var s in layer.states) foreach (var t in s.behaviours) Instance(s, t);
            }
            return true;
        }
        static Param NewParam(AnimatorControllerParameter p) => new Param
        {
            type = p.type,
            value = p.type == AnimatorControllerParameterType.Float ? p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? p.defaultInt : (p.defaultBool ? 1 : 0),
        };
        StateMachineBehaviour Instance(object owner, StateMachineBehaviour template)
        {
            if (m_Instances.TryGetValue((owner, template), out var b)) return b;
            if (template == null) return null;
            b = (StateMachineBehaviour)Instantiate(template);
            b.name = template.name;
            m_Instances[(owner, template)] = b;
            m_InstanceOrder.Add(b);
            return b;
        }
        void ClearRuntime()
        {
            m_Params.Clear(); m_Layers.Clear(); m_Instances.Clear(); m_InstanceOrder.Clear();
            m_Matching = false;
            m_BuiltVersion = -1;
        }
        /// <summary>Back to the default states and the parameters' default values (Unity does this when an animator is disabled).</summary>
        void ResetState()
        {
            foreach (var l in m_Layers) { l.state = l.previous = null; l.time = 0; l.transitionLeft = l.transitionLength = 0; l.pending = null; l.weight = l.def.defaultWeight; }
            m_Params.Clear();
            if (m_Controller != null) foreach (var p in m_Controller.m_Parameters) m_Params[p.name] = NewParam(p);
            m_Matching = false;
        }

        internal override void EngineDisable()
        {
            if (!m_KeepAnimatorControllerStateOnDisable) ResetState();
        }

        /// <summary>The behaviour copies that act on a state, outer state machines first, then the state's own.</summary>
        IEnumerable<StateMachineBehaviour> BehavioursOf(AnimatorStateDefinition s)
        {
            foreach (var path in s.Machines())
                if (s.layer.machineBehaviours.TryGetValue(path, out var list))
                    foreach (var t in list) { var b = Instance(list, t); if (b != null) yield return b; }
            foreach (var t in s.behaviours) { var b = Instance(s, t); if (b != null) yield return b; }
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { EnsureRuntime(); return m_InstanceOrder.OfType<T>().ToArray(); }

        // ================================================================== parameters
        bool Usable(string what)
        {
            if (m_Controller != null) { EnsureRuntime(); return true; }
            if (!m_WarnedNoController && logWarnings) { m_WarnedNoController = true; Debug.LogWarning("Animator is not playing an AnimatorController (" + name + ")"); }
            return false;
        }
        Param ParamFor(string name, AnimatorControllerParameterType setterType, bool create)
        {
            if (name == null) return null;
            if (m_Params.TryGetValue(name, out var p)) return p;
            if (!create) return null;
            // Setters reach this line with create set, so setting an undeclared name silently adds
            // a parameter of the setter's type, and getters return zero for it without a message.
            // Unity logs that the parameter does not exist and adds nothing. An existing parameter
            // is also written whatever its declared type, where Unity warns of a type mismatch.
            return m_Params[name] = new Param { type = setterType };
        }
        string NameOf(int id)
        {
            foreach (var k in m_Params.Keys) if (StringToHash(k) == id) return k;
            if (logWarnings) Debug.LogWarning("Parameter 'Hash " + id + "' does not exist.");
            return null;
        }

        public float GetFloat(string name) { if (!Usable(name)) return 0f; var p = ParamFor(name, AnimatorControllerParameterType.Float, false); return p == null ? 0f : (float)p.value; }
        public float GetFloat(int id) => Usable(null) && NameOf(id) is string n ? GetFloat(n) : 0f;
        public void SetFloat(string name, float value) { if (!Usable(name)) return; var p = ParamFor(name, AnimatorControllerParameterType.Float, true); p.value = value; p.dampVelocity = 0; }
        public void SetFloat(int id, float value) { if (Usable(null) && NameOf(id) is string n) SetFloat(n, value); }
        /// <summary>Moves the parameter toward value, smoothly, reaching it over about dampTime seconds.</summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            if (!Usable(name)) return;
            var p = ParamFor(name, AnimatorControllerParameterType.Float, true);
            if (dampTime <= 0f) { p.value = value; p.dampVelocity = 0; return; }
            float current = (float)p.value, vel = p.dampVelocity;
            float omega = 2f / dampTime, x = omega * deltaTime;
            float e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - value;
            float temp = (vel + omega * change) * deltaTime;
            p.dampVelocity = (vel - omega * temp) * e;
            p.value = value + (change + temp) * e;
        }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { if (Usable(null) && NameOf(id) is string n) SetFloat(n, value, dampTime, deltaTime); }

        public int GetInteger(string name) { if (!Usable(name)) return 0; var p = ParamFor(name, AnimatorControllerParameterType.Int, false); return p == null ? 0 : (int)p.value; }
        public int GetInteger(int id) => Usable(null) && NameOf(id) is string n ? GetInteger(n) : 0;
        public void SetInteger(string name, int value) { if (!Usable(name)) return; ParamFor(name, AnimatorControllerParameterType.Int, true).value = value; }
        public void SetInteger(int id, int value) { if (Usable(null) && NameOf(id) is string n) SetInteger(n, value); }

        public bool GetBool(string name) { if (!Usable(name)) return false; var p = ParamFor(name, AnimatorControllerParameterType.Bool, false); return p != null && p.value != 0; }
        public void SetBool(string name, bool value) { if (!Usable(name)) return; ParamFor(name, AnimatorControllerParameterType.Bool, true).value = value ? 1 : 0; }
        public void SetBool(int id, bool value) { if (Usable(null) && NameOf(id) is string n) SetBool(n, value); }

        /// <summary>Sets a trigger: it stays set until a transition consumes it or ResetTrigger.</summary>
        public void SetTrigger(string name) { if (!Usable(name)) return; ParamFor(name, AnimatorControllerParameterType.Trigger, true).value = 1; }
        public void ResetTrigger(string name) { if (!Usable(name)) return; var p = ParamFor(name, AnimatorControllerParameterType.Trigger, false); if (p != null) p.value = 0; }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                if (m_Controller == null) return new AnimatorControllerParameter[0];
                EnsureRuntime();
                // Lists every entry in the runtime table, including names added by setters that
                // the controller never declared, so the count and order can differ from Unity,
                // which lists only the controller's declared parameters.
                return m_Params.Select(kv =>
                {
                    var decl = m_Controller.Parameter(kv.Key);
                    return new AnimatorControllerParameter
                    {
                        name = kv.Key, type = kv.Value.type,
                        defaultFloat = decl?.defaultFloat ?? 0f, defaultInt = decl?.defaultInt ?? 0, defaultBool = decl?.defaultBool ?? false,
                    };
                }).ToArray();
            }
        }
        public int parameterCount => parameters.Length;
        public AnimatorControllerParameter GetParameter(int index) => parameters[index];

        // ================================================================== layers
        /// <summary>The index of the layer of that name; -1 when there is none.</summary>
        public int GetLayerIndex(string layerName)
        {
            if (!EnsureRuntime()) return -1;
            for (int i = 0; i < m_Layers.Count; i++) if (m_Layers[i].def.name == layerName) return i;
            return -1;
        }
        public float GetLayerWeight(int layerIndex) => ValidLayer(layerIndex) ? m_Layers[layerIndex].weight : 0f;
        public void SetLayerWeight(int layerIndex, float weight) { if (ValidLayer(layerIndex)) m_Layers[layerIndex].weight = weight; }
        bool ValidLayer(int i)
        {
            if (!EnsureRuntime()) return false;
            if (i >= 0 && i < m_Layers.Count) return true;
            Debug.LogError("Invalid Layer Index '" + i + "'");
            return false;
        }

        // ================================================================== states
        AnimatorStateInfo Info(LayerRun l, AnimatorStateDefinition s, float time) => new AnimatorStateInfo
        {
            m_FullPath = s.fullPathHash, m_ShortName = s.shortNameHash, m_Tag = StringToHash(s.tag ?? ""),
            m_NormalizedTime = time / s.length, m_Length = s.length, m_Speed = s.speed, m_SpeedMultiplier = 1f, m_Loop = s.loop,
        };
        AnimatorStateInfo Info(LayerRun l) => Info(l, l.state, l.time);

        /// <summary>The state a layer plays (before the first frame: its default state at time 0).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!ValidLayer(layerIndex)) return default;
            var l = m_Layers[layerIndex];
            // During a cross-fade this gives the destination, because ChangeState makes the new
            // state current at once. Unity keeps reporting the source state here until the
            // transition ends, and reports the destination through the next-state info instead.
            if (l.state != null) return Info(l);
            return l.def.defaultState != null ? Info(l, l.def.defaultState, 0f) : default;
        }
        /// <summary>True while a layer cross-fades into its state.</summary>
        public bool IsInTransition(int layerIndex) => ValidLayer(layerIndex) && m_Layers[layerIndex].transitionLeft > 0f;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => RequestState(stateName, 0, layer, normalizedTime, 0f, false, "Play");
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => RequestState(null, stateNameHash, layer, normalizedTime, 0f, false, "Play");

        /// <summary>Cross-fades to a state; the duration is normalized to the current state's length.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => CrossFade(stateName, normalizedTransitionDuration, -1, float.NegativeInfinity, 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => CrossFade(stateName, normalizedTransitionDuration, layer, float.NegativeInfinity, 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => CrossFade(stateName, normalizedTransitionDuration, layer, normalizedTimeOffset, 0f);
        /// <summary>
        /// normalizedTransitionTime is accepted but never passed on, so every cross-fade starts at
        /// the beginning of its transition. In Unity this argument sets how far into the transition
        /// to begin.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset, float normalizedTransitionTime) =>
            RequestState(stateName, 0, layer, normalizedTimeOffset, normalizedTransitionDuration, false, "CrossFade");
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f) =>
            RequestState(null, stateHashName, layer, normalizedTimeOffset, normalizedTransitionDuration, false, "CrossFade");
        /// <summary>Cross-fades to a state over a duration in seconds.</summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => CrossFadeInFixedTime(stateName, fixedTransitionDuration, -1, 0f, 0f);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => CrossFadeInFixedTime(stateName, fixedTransitionDuration, layer, 0f, 0f);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset) => CrossFadeInFixedTime(stateName, fixedTransitionDuration, layer, fixedTimeOffset, 0f);
        /// <summary>
        /// normalizedTransitionTime is ignored here as well, so the fade always starts from its
        /// beginning, unlike Unity.
        /// </summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset, float normalizedTransitionTime) =>
            RequestState(stateName, 0, layer, fixedTimeOffset, fixedTransitionDuration, true, "CrossFadeInFixedTime", fixedTime: true);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f) =>
            RequestState(null, stateHashName, layer, fixedTimeOffset, fixedTransitionDuration, true, "CrossFadeInFixedTime", fixedTime: true);

        /// <summary>Play and CrossFade take effect at the animator's next update, like Unity's. Layer -1: the first layer with the state.</summary>
        void RequestState(string stateName, int hash, int layer, float time, float duration, bool fixedDuration, string what, bool fixedTime = false)
        {
            if (!Usable(stateName)) return;
            AnimatorStateDefinition target = null;
            int li = -1;
            if (layer < 0)
            {
                for (int i = 0; i < m_Layers.Count && target == null; i++)
                {
                    target = stateName != null ? m_Layers[i].def.Find(stateName) : m_Layers[i].def.FindHash(hash);
                    li = i;
                }
            }
            else if (layer < m_Layers.Count)
            {
                li = layer;
                target = stateName != null ? m_Layers[layer].def.Find(stateName) : m_Layers[layer].def.FindHash(hash);
            }
            else { Debug.LogError("Invalid Layer Index '" + layer + "'"); return; }
            if (target == null)
            {
                if (logWarnings) Debug.LogWarning(what + " could not find state '" + (stateName ?? ("Hash " + hash)) + "' in layer " + layer + " of '" + name + "' (Animator.GotoState: State could not be found)");
                return;
            }
            var l = m_Layers[li];
            float nt = float.IsNegativeInfinity(time) || float.IsNaN(time) ? float.NaN : (fixedTime ? time / target.length : time);
            // Playing the state that already plays, with no time given, changes nothing.
            var current = l.pending?.state ?? l.state;
            if (float.IsNaN(nt) && current == target) return;
            var source = l.state ?? target;
            float seconds = fixedDuration ? duration : duration * source.length;
            l.pending = new Request { state = target, normalizedTime = nt, duration = Math.Max(0f, seconds) };
        }

        public void StopPlayback() => m_Playback = false;

        // ================================================================== bones and IK
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (humanBoneId < 0 || humanBoneId >= HumanBodyBones.LastBone) throw new IndexOutOfRangeException("humanBoneId must be between 0 and " + HumanBodyBones.LastBone);
            if (m_Bones == null || (int)humanBoneId >= m_Bones.Length) return null;
            var t = m_Bones[(int)humanBoneId];
            return t == null ? null : t;
        }

        public void SetLookAtPosition(Vector3 lookAtPosition) => m_LookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight) => SetLookAtWeight(weight, 0f, 1f, 0f, 0.5f);
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
        {
            m_LookAtWeight = Mathf.Clamp01(weight); m_LookAtBody = Mathf.Clamp01(bodyWeight); m_LookAtHead = Mathf.Clamp01(headWeight);
            m_LookAtEyes = Mathf.Clamp01(eyesWeight); m_LookAtClamp = Mathf.Clamp01(clampWeight);
        }

        // ================================================================== MatchTarget
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
        {
            if (!Usable(null) || m_Layers.Count == 0 || m_Layers[0].state == null) return;
            if (m_Layers[0].transitionLeft > 0f) return;            // Unity does not start a match during a transition
            float now = m_Layers[0].time / m_Layers[0].state.length;
            if (now > targetNormalizedTime) return;
            m_Matching = true;
            m_MatchPosition = matchPosition; m_MatchRotation = matchRotation; m_MatchTarget = targetBodyPart; m_MatchMask = weightMask;
            m_MatchStart = startNormalizedTime; m_MatchEnd = targetNormalizedTime; m_MatchLast = float.NegativeInfinity;
        }
        /// <summary>Ends the match; with completeMatch the transform is put on the target at once.</summary>
        public void InterruptMatchTarget(bool completeMatch)
        {
            if (!m_Matching) return;
            m_Matching = false;
            if (completeMatch && transform != null)
            {
                var t = transform;
                Match(t.position, t.rotation, 1f, out var p, out var r);
                t.position = p; t.rotation = r;
            }
        }
        Transform MatchedPart()
        {
            switch (m_MatchTarget)
            {
                case AvatarTarget.Body: return GetBoneTransform(HumanBodyBones.Hips);
                case AvatarTarget.LeftFoot: return GetBoneTransform(HumanBodyBones.LeftFoot);
                case AvatarTarget.RightFoot: return GetBoneTransform(HumanBodyBones.RightFoot);
                case AvatarTarget.LeftHand: return GetBoneTransform(HumanBodyBones.LeftHand);
                case AvatarTarget.RightHand: return GetBoneTransform(HumanBodyBones.RightHand);
                default: return null;
            }
        }
        /// <summary>The root moved a fraction of the way from (pos, rot) toward the match.</summary>
        void Match(Vector3 pos, Quaternion rot, float fraction, out Vector3 newPos, out Quaternion newRot)
        {
            var part = MatchedPart();
            var partOffset = part != null && part.IsChildOf(transform) ? part.position - transform.position : Vector3.zero;
            var gap = m_MatchPosition - (pos + partOffset);
            newPos = pos + Vector3.Scale(gap, m_MatchMask.positionXYZWeight) * fraction;
            newRot = Quaternion.Slerp(rot, m_MatchRotation, fraction * Mathf.Clamp01(m_MatchMask.rotationWeight));
        }
        /// <summary>This frame's share of the remaining match (0 before the window); ends the match at the window's end.</summary>
        float MatchFraction(out bool finished)
        {
            finished = false;
            var l = m_Layers[0];
            if (l.state == null) { finished = true; return 0f; }
            float now = l.time / l.state.length;
            if (now < m_MatchStart) return 0f;
            float from = Math.Max(m_MatchLast, m_MatchStart);
            m_MatchLast = now;
            if (now >= m_MatchEnd) { finished = true; return 1f; }
            return m_MatchEnd > from ? Mathf.Clamp01((now - from) / (m_MatchEnd - from)) : 1f;
        }

        // ================================================================== the frame
        float DeltaTime() => m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        internal override void EngineAnimate() => Step(DeltaTime());

        /// <summary>Evaluates the animator by deltaTime (Unity's manual update).</summary>
        public void Update(float deltaTime) => Step(deltaTime);

        void Step(float dt)
        {
            if (m_Playback || !EnsureRuntime() || transform == null) return;
            for (int i = 0; i < m_Layers.Count; i++)
            {
                if (m_Destroyed) return;
                StepLayer(i, dt);
            }
            if (m_Destroyed || m_Layers.Count == 0) return;
            MoveRoot(dt);
            if (m_Destroyed) return;
            for (int i = 0; i < m_Layers.Count; i++)
            {
                var l = m_Layers[i];
                if (!l.def.ikPass) continue;
                if (l.state != null)
                    foreach (var b in BehavioursOf(l.state).ToArray()) Safe(() => b.OnStateIK(this, Info(l), l.def.index));
                foreach (var c in gameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.isActiveAndEnabled) Messages.Call(mb, "OnAnimatorIK", i);
            }
        }

        void StepLayer(int i, float dt)
        {
            var l = m_Layers[i];
            float sdt = dt * m_Speed;
            if (l.state == null && l.pending == null)
            {
                if (l.def.defaultState == null) return;
                l.pending = new Request { state = l.def.defaultState, normalizedTime = 0f };
            }
            bool entered = false;
            if (l.pending != null)
            {
                var r = l.pending;
                l.pending = null;
                ChangeState(i, r.state, float.IsNaN(r.normalizedTime) ? 0f : r.normalizedTime, r.duration, false);
                entered = true;
            }
            else
            {
                l.time += sdt * l.state.speed;
                if (l.transitionLeft > 0f) l.transitionLeft = Math.Max(0f, l.transitionLeft - Math.Abs(sdt));
                if (l.transitionLeft <= 0f)
                {
                    var t = FindTransition(l);
                    if (t != null)
                    {
                        foreach (var c in t.conditions)
                            if (m_Params.TryGetValue(c.parameter, out var p) && p.type == AnimatorControllerParameterType.Trigger) p.value = 0;
                        float seconds = t.fixedDuration ? t.duration : t.duration * l.state.length;
                        ChangeState(i, t.to, 0f, seconds, t.from == null);
                        entered = true;
                    }
                }
            }
            // OnStateUpdate runs on every frame of a state except its first (the OnStateEnter frame) and its last.
            if (entered || l.state == null || m_Destroyed) return;
            var s = l.state;
            foreach (var b in BehavioursOf(s).ToArray())
            {
                if (l.state != s || m_Destroyed) break;
                Safe(() => b.OnStateUpdate(this, Info(l), i));
            }
        }

        AnimatorTransitionDefinition FindTransition(LayerRun l)
        {
            foreach (var t in m_Controller.m_Transitions)
                if (t.layer == l.def && t.from == null && (t.to != l.state || t.canTransitionToSelf) && Holds(t, l)) return t;
            foreach (var t in m_Controller.m_Transitions)
                if (t.layer == l.def && t.from == l.state && Holds(t, l)) return t;
            return null;
        }
        bool Holds(AnimatorTransitionDefinition t, LayerRun l)
        {
            if (t.exitTime >= 0f && l.time / l.state.length < t.exitTime) return false;
            foreach (var c in t.conditions)
            {
                if (!m_Params.TryGetValue(c.parameter, out var p)) return false;
                double v = p.value;
                bool ok;
                switch (c.mode)
                {
                    case AnimatorTransitionDefinition.Mode.If: ok = v != 0; break;
                    case AnimatorTransitionDefinition.Mode.IfNot: ok = v == 0; break;
                    case AnimatorTransitionDefinition.Mode.Greater: ok = v > c.threshold; break;
                    case AnimatorTransitionDefinition.Mode.Less: ok = v < c.threshold; break;
                    case AnimatorTransitionDefinition.Mode.Equal: ok = (int)v == (int)c.threshold; break;
                    default: ok = (int)v != (int)c.threshold; break;
                }
                if (!ok) return false;
            }
            return true;
        }

        /// <summary>Leaves the layer's state (OnStateExit, OnStateMachineExit) and enters the new one (OnStateMachineEnter, OnStateEnter).</summary>
        void ChangeState(int i, AnimatorStateDefinition next, float normalizedTime, float transitionSeconds, bool fromAnyState)
        {
            var l = m_Layers[i];
            var old = l.state;
            if (i == 0 && m_Matching) InterruptMatchTarget(true);
            var oldMachines = old != null ? old.Machines().ToList() : new List<string>();
            var newMachines = next.Machines().ToList();
            if (old != null)
            {
                var info = Info(l);
                // OnStateExit runs at the moment the transition starts, right before the new
                // state's OnStateEnter, and the old state gets no OnStateUpdate during the fade.
                // In Unity the source state keeps updating through the transition, and OnStateExit
                // comes only when the transition finishes.
                foreach (var b in BehavioursOf(old).ToArray()) Safe(() => b.OnStateExit(this, info, i));
                for (int k = oldMachines.Count - 1; k >= 0; k--)
                    if (!newMachines.Contains(oldMachines[k]))
                        MachineCallback(l, oldMachines[k], false);
            }
            l.previous = old;
            l.state = next;
            // The state starts at the requested normalized time, and transition conditions are
            // tested against the elapsed time in seconds. A normalized time of 0.5 on a 2-second
            // state gives a time of 1 second.
            l.time = normalizedTime * next.length;
            l.transitionLeft = l.transitionLength = transitionSeconds;
            l.anyStateTransition = fromAnyState;
            foreach (var (path, component, property, value) in next.values)
            {
                var target = (path.Length == 0 ? transform : transform.Find(path))?.GetComponent(component);
                if (target != null) property.SetValue(target, value);
            }
            foreach (var path in newMachines)
                if (!oldMachines.Contains(path)) MachineCallback(l, path, true);
            var enterInfo = Info(l);
            foreach (var b in BehavioursOf(next).ToArray())
            {
                if (l.state != next || m_Destroyed) break;
                Safe(() => b.OnStateEnter(this, enterInfo, i));
            }
        }
        void MachineCallback(LayerRun l, string path, bool enter)
        {
            if (!l.def.machineBehaviours.TryGetValue(path, out var list)) return;
            int hash = StringToHash(path.Length == 0 ? l.def.name : l.def.name + "." + path);
            foreach (var t in list.ToArray())
            {
                var b = Instance(list, t);
                if (b == null) continue;
                if (enter) Safe(() => b.OnStateMachineEnter(this, hash)); else Safe(() => b.OnStateMachineExit(this, hash));
            }
        }

        static readonly Dictionary<Type, bool> s_MoveOverrides = new Dictionary<Type, bool>();
        static bool OverridesMove(StateMachineBehaviour b)
        {
            var type = b.GetType();
            if (s_MoveOverrides.TryGetValue(type, out var yes)) return yes;
            var m = type.GetMethod("OnStateMove", BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(Animator), typeof(AnimatorStateInfo), typeof(int) }, null);
            return s_MoveOverrides[type] = m != null && m.DeclaringType != typeof(StateMachineBehaviour);
        }

        /// <summary>Root motion of the base layer's state, MatchTarget, then OnStateMove / OnAnimatorMove or the transform moves.</summary>
        void MoveRoot(float dt)
        {
            var t = transform;
            Vector3 pos = t.position;
            Quaternion rot = t.rotation;
            Vector3 delta = Vector3.zero;
            Quaternion turn = Quaternion.identity;
            var l0 = m_Layers[0];
            if (l0.state != null)
            {
                var s = l0.state;
                float sdt = dt * m_Speed * s.speed;
                if (s.rootVelocityFunction != null)
                {
                    try { delta = s.rootVelocityFunction(this) * (dt * m_Speed); }
                    catch (Exception e) { Engine.ReportException(e); }
                }
                else delta = rot * (s.rootVelocity * sdt);
                if (s.rootAngularVelocity != Vector3.zero) turn = Quaternion.Euler(s.rootAngularVelocity * sdt);
            }
            Vector3 rootPos = pos + delta;
            Quaternion rootRot = rot * turn;
            bool matched = false, matchFinished = false;
            float fraction = 0f;
            Vector3 matchOnlyPos = pos;
            Quaternion matchOnlyRot = rot;
            if (m_Matching)
            {
                fraction = MatchFraction(out matchFinished);
                if (fraction > 0f)
                {
                    matched = true;
                    Match(rootPos, rootRot, fraction, out rootPos, out rootRot);
                    Match(pos, rot, fraction, out matchOnlyPos, out matchOnlyRot);
                }
                if (matchFinished) m_Matching = false;
            }
            m_RootPosition = rootPos;
            m_RootRotation = rootRot;
            m_DeltaPosition = rootPos - pos;
            m_DeltaRotation = Quaternion.Inverse(rot) * rootRot;
            m_Velocity = dt > 0f ? m_DeltaPosition / dt : Vector3.zero;
            m_DeltaRotation.ToAngleAxis(out float angle, out Vector3 axis);
            m_AngularVelocity = dt > 0f && !float.IsNaN(axis.x) ? axis * (angle * Mathf.Deg2Rad / dt) : Vector3.zero;

            bool overridden = false;
            foreach (var l in m_Layers)
                if (l.state != null && BehavioursOf(l.state).Any(OverridesMove)) { overridden = true; break; }
            var movers = gameObject.m_Components.OfType<MonoBehaviour>().Where(mb => !mb.m_Destroyed && mb.isActiveAndEnabled && Messages.Has(mb, "OnAnimatorMove")).ToArray();

            foreach (var mb in movers) Messages.Call(mb, "OnAnimatorMove");     // OnStateMove comes right after OnAnimatorMove
            if (overridden && !m_Destroyed)
            {
                for (int i = 0; i < m_Layers.Count; i++)
                {
                    var l = m_Layers[i];
                    if (l.state == null) continue;
                    int li = i;
                    foreach (var b in BehavioursOf(l.state).ToArray())
                    {
                        if (m_Destroyed) return;
                        Safe(() => b.OnStateMove(this, Info(l), li));
                    }
                }
            }
            if (overridden || movers.Length > 0 || m_Destroyed) return;
            if (m_ApplyRootMotion) { t.position = rootPos; t.rotation = rootRot; }
            else if (matched) { t.position = matchOnlyPos; t.rotation = matchOnlyRot; }
        }

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Engine.ReportException(e); }
        }
    }

    public static partial class Host
    {
        /// <summary>What the animator's IK pass asked for the head: the look-at position and weights.</summary>
        public static (Vector3 position, float weight, float body, float head, float eyes, float clamp) AnimatorLookAt(Animator animator) => animator.LookAt;
        /// <summary>What the animator's IK pass asked for a hand or foot.</summary>
        public static (Vector3 position, float positionWeight, Quaternion rotation, float rotationWeight) AnimatorIKGoal(Animator animator, AvatarIKGoal goal) => animator.IKGoal(goal);
    }
}
