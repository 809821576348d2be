// Stand-in for the Unity engine (UnityEngine): ParticleSystem. Nothing is drawn: a playing system emits particles at its
// emission rate (and by Emit), each lives its start lifetime, and the count, time and playing state advance each frame
// after LateUpdate. A non-looping system stops emitting after its duration and stops playing when its last particle dies.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_ConstantMin, m_ConstantMax, m_Multiplier;
            public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMin = m_ConstantMax = constant; m_Multiplier = 1f; }
            public MinMaxCurve(float min, float max) { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; m_Multiplier = 1f; }
            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
            public float constant { get => m_ConstantMax; set => m_ConstantMin = m_ConstantMax = value; }
            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
            /// <summary>The value between the two constants at lerpFactor (the constant in Constant mode).</summary>
            public float Evaluate(float time, float lerpFactor = 0.5f) => m_Mode == ParticleSystemCurveMode.Constant ? m_ConstantMax : Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Color m_ColorMin, m_ColorMax;
            public MinMaxGradient(Color color) { m_Mode = ParticleSystemGradientMode.Color; m_ColorMin = m_ColorMax = color; }
            public MinMaxGradient(Color min, Color max) { m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; m_ColorMax = max; }
            public ParticleSystemGradientMode mode { get => m_Mode; set => m_Mode = value; }
            public Color color { get => m_ColorMax; set => m_ColorMin = m_ColorMax = value; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        /// <summary>The main module: a view on the system's settings.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem s) { m_System = s; }
            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = Math.Max(0.05f, value); }
            public bool loop { get => m_System.m_Loop; set => m_System.m_Loop = value; }
            public bool playOnAwake { get => m_System.m_PlayOnAwake; set => m_System.m_PlayOnAwake = value; }
        }

        /// <summary>The emission module: a view on the system's emission settings.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem s) { m_System = s; }
            public bool enabled { get => m_System.m_EmissionEnabled; set => m_System.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => m_System.m_RateOverTime; set => m_System.m_RateOverTime = value; }
            public float rateOverTimeMultiplier { get => m_System.m_RateOverTime.constantMax; set { var c = m_System.m_RateOverTime; c.constantMax = value; if (c.mode == ParticleSystemCurveMode.Constant) c.constantMin = value; m_System.m_RateOverTime = c; } }
            public MinMaxCurve rateOverDistance { get => m_System.m_RateOverDistance; set => m_System.m_RateOverDistance = value; }
            [Obsolete("rate property is deprecated. Use rateOverTime or rateOverDistance instead.")]
            public MinMaxCurve rate { get => rateOverTime; set => rateOverTime = value; }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartDelay = 0f;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] MinMaxCurve m_StartSize = 1f;
        [SerializeField] MinMaxCurve m_StartRotation = 0f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] MinMaxCurve m_GravityModifier = 0f;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] ParticleSystemSimulationSpace m_SimulationSpace;
        [SerializeField] ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;
        [SerializeField] bool m_UseUnscaledTime;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] MinMaxCurve m_RateOverDistance = 0f;

        bool m_Playing, m_Paused, m_Emitting;
        float m_Time, m_DelayLeft, m_EmitDebt;
        /// <summary>
        /// Each particle here is only its remaining lifetime. Start speed, size, rotation, colour
        /// and gravity modifier are stored but shape no particle in this stub, whereas in Unity
        /// every particle has a position, velocity, size and colour taken from those settings.
        /// </summary>
        readonly List<float> m_Lives = new List<float>();   // remaining lifetime of each particle

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public bool isPlaying => m_Playing && !m_Paused;
        /// <summary>Seconds into the current cycle of the system.</summary>
        public float time { get => m_Time; set => m_Time = Math.Max(0f, value); }
        public float duration => m_Duration;
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

        IEnumerable<ParticleSystem> Children() => gameObject.GetComponentsInChildren<ParticleSystem>(true);
        IEnumerable<ParticleSystem> Targets(bool withChildren) => withChildren ? Children() : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var s in Targets(withChildren))
            {
                if (s.m_Paused) { s.m_Paused = false; continue; }
                if (s.m_Playing && s.m_Emitting) continue;
                s.m_Playing = true; s.m_Emitting = true; s.m_Time = 0f; s.m_EmitDebt = 0f;
                s.m_DelayLeft = s.m_StartDelay.Evaluate(0f, Random.value);
            }
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        /// <summary>Stops emitting; the particles alive die out (or are cleared with StopEmittingAndClear).</summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var s in Targets(withChildren))
            {
                s.m_Playing = false; s.m_Paused = false; s.m_Emitting = false; s.m_Time = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) s.m_Lives.Clear();
            }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var s in Targets(withChildren)) if (s.m_Playing || s.m_Lives.Count > 0) s.m_Paused = true; }
        /// <summary>Emits count particles at once (capped by maxParticles).</summary>
        public void Emit(int count)
        {
            for (int i = 0; i < count && m_Lives.Count < m_MaxParticles; i++) m_Lives.Add(m_StartLifetime.Evaluate(m_Time / m_Duration, Random.value));
        }

        internal override void EngineEnable()
        {
            if (m_PlayOnAwake) { m_Playing = true; m_Emitting = true; m_Time = 0f; m_EmitDebt = 0f; m_DelayLeft = m_StartDelay.Evaluate(0f, Random.value); }
        }
        internal override void EngineDisable()
        {
            m_Playing = false; m_Paused = false; m_Emitting = false; m_Time = 0f; m_Lives.Clear();
        }
        internal override void EngineLate()
        {
            if (m_Paused) return;
            Advance((m_UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * m_SimulationSpeed);
        }

        void Advance(float dt)
        {
            for (int i = m_Lives.Count - 1; i >= 0; i--)
            {
                m_Lives[i] -= dt;
                if (m_Lives[i] <= 0f) m_Lives.RemoveAt(i);
            }
            if (!m_Playing) return;
            if (m_DelayLeft > 0f)
            {
                float wait = Math.Min(m_DelayLeft, dt);
                m_DelayLeft -= wait; dt -= wait;
                if (dt <= 0f) return;
            }
            if (m_Emitting)
            {
                float emitTime = dt;
                if (!m_Loop && m_Time + dt >= m_Duration) { emitTime = Math.Max(0f, m_Duration - m_Time); m_Emitting = false; }
                if (m_EmissionEnabled)
                {
                    // Only rate over time makes particles in this stub. The rate over distance is
                    // kept but never emits anything, unlike Unity, which emits by that rate as the
                    // system moves through space.
                    m_EmitDebt += m_RateOverTime.Evaluate(m_Time / m_Duration, Random.value) * emitTime;
                    int n = (int)m_EmitDebt;
                    m_EmitDebt -= n;
                    Emit(n);
                }
            }
            m_Time += dt;
            if (m_Loop) { if (m_Duration > 0f) m_Time %= m_Duration; }
            else if (m_Time >= m_Duration)
            {
                m_Time = m_Duration;
                if (m_Lives.Count == 0) m_Playing = false;
            }
        }
    }
}
