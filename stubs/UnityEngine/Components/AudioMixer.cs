// Stand-in for the Unity engine (UnityEngine.Audio): AudioMixer, its groups and snapshots. No sound: a mixer keeps its
// exposed parameters, and a snapshot transition moves them from their values to the snapshot's over the time given.
// The mixer is asset data: the host (or a JSON asset) gives its groups, snapshots and exposed parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    public class AudioMixer : Object
    {
        [SerializeField] List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        [SerializeField] List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] AudioMixerUpdateMode m_UpdateMode;

        /// <summary>Exposed parameters: their snapshot-driven values and the values scripts set (SetFloat until ClearFloat).</summary>
        readonly Dictionary<string, float> m_Defaults = new Dictionary<string, float>();
        readonly Dictionary<string, float> m_Overrides = new Dictionary<string, float>();
        Dictionary<string, float> m_From = new Dictionary<string, float>();
        Dictionary<string, float> m_To;
        float m_TransitionStart, m_TransitionTime;
        AudioMixerSnapshot m_Snapshot;

        protected AudioMixer() { }
        /// <summary>Host side: a mixer with its master group and one snapshot ("Snapshot").</summary>
        public AudioMixer(string name)
        {
            this.name = name;
            AddGroup("Master");
            AddSnapshot("Snapshot");
        }

        public AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }

        // ---- host side
        public AudioMixerGroup AddGroup(string name)
        {
            var g = new AudioMixerGroup { name = name, m_AudioMixer = this };
            m_Groups.Add(g);
            return g;
        }
        /// <summary>Host side: a snapshot; the first one is where the mixer starts.</summary>
        public AudioMixerSnapshot AddSnapshot(string name)
        {
            var s = new AudioMixerSnapshot { name = name, m_AudioMixer = this };
            m_Snapshots.Add(s);
            if (m_Snapshot == null) m_Snapshot = s;
            return s;
        }
        /// <summary>The snapshot last transitioned to (the first snapshot at the start).</summary>
        public AudioMixerSnapshot currentSnapshot => m_Snapshot ?? m_Snapshots.FirstOrDefault();
        /// <summary>How far the last snapshot transition has gone, 0 to 1.</summary>
        public float transitionProgress
        {
            get
            {
                if (m_To == null || m_TransitionTime <= 0f) return 1f;
                return Mathf.Clamp01((Now - m_TransitionStart) / m_TransitionTime);
            }
        }

        float Now => m_UpdateMode == AudioMixerUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;

        // ---- the game's side

        /// <summary>Sets an exposed parameter; false when there is none of that name.</summary>
        public bool SetFloat(string name, float value)
        {
            if (!m_Defaults.ContainsKey(name)) return false;
            m_Overrides[name] = value;
            return true;
        }
        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            if (!m_Defaults.ContainsKey(name)) return false;
            if (m_Overrides.TryGetValue(name, out value)) return true;
            value = SnapshotValue(name);
            return true;
        }

        float SnapshotValue(string name)
        {
            float target = m_To != null && m_To.TryGetValue(name, out var t) ? t : ValueIn(currentSnapshot, name);
            if (m_To == null) return target;
            float from = m_From.TryGetValue(name, out var f) ? f : target;
            return Mathf.Lerp(from, target, transitionProgress);
        }
        float ValueIn(AudioMixerSnapshot s, string name) =>
            s != null && s.m_Values.TryGetValue(name, out var v) ? v : (m_Defaults.TryGetValue(name, out var d) ? d : 0f);

        /// <summary>Blends to the weighted mix of snapshots over timeToReach seconds.</summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null || weights == null || snapshots.Length != weights.Length) throw new ArgumentException("snapshots and weights must have the same length");
            var from = m_Defaults.Keys.ToDictionary(k => k, SnapshotValue);
            var to = new Dictionary<string, float>();
            float total = weights.Sum();
            foreach (var k in m_Defaults.Keys)
            {
                float sum = 0f;
                for (int i = 0; i < snapshots.Length; i++) sum += ValueIn(snapshots[i], k) * weights[i];
                to[k] = total > 0 ? sum / total : ValueIn(currentSnapshot, k);
            }
            m_From = from; m_To = to;
            m_TransitionStart = Now; m_TransitionTime = Math.Max(0f, timeToReach);
            int heaviest = 0;
            for (int i = 1; i < weights.Length; i++) if (weights[i] > weights[heaviest]) heaviest = i;
            if (snapshots.Length > 0) m_Snapshot = snapshots[heaviest];
        }
    }

    public class AudioMixerGroup : Object
    {
        [SerializeField] internal AudioMixer m_AudioMixer;
        internal AudioMixerGroup() { }
    }

    public class AudioMixerSnapshot : Object
    {
        [SerializeField] internal AudioMixer m_AudioMixer;
        internal readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        internal AudioMixerSnapshot() { }
        /// <summary>Makes this the mixer's snapshot, blending its parameters in over timeToReach seconds.</summary>
        public void TransitionTo(float timeToReach)
        {
            if (m_AudioMixer == null) { Debug.LogWarning("AudioMixerSnapshot '" + name + "' belongs to no AudioMixer."); return; }
            m_AudioMixer.TransitionToSnapshots(new[] { this }, new[] { 1f }, timeToReach);
        }
    }
}
