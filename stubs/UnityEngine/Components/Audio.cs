// Stand-in for the Unity engine (UnityEngine): AudioClip, AudioSource and AudioListener. No sound is made: a source plays
// its clip over the clip's length (time and isPlaying advance each frame with the real frame time × pitch, stop at the
// end unless looping), one-shots run out after their clip's length, and AudioListener.pause holds every source that does
// not ignore it. A clip keeps sample data when given some (SetData, Create), else it is silence of its length.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    /// <summary>A sound asset. Missing art is a placeholder clip of silence whose length the data may give ("m_Length" or "length").</summary>
    public sealed class AudioClip : Object
    {
        [SerializeField] float m_Length = 1f;
        [SerializeField] int m_Frequency = 44100;
        [SerializeField] int m_Channels = 1;
        [SerializeField] AudioClipLoadType m_LoadType = AudioClipLoadType.DecompressOnLoad;
        [SerializeField] bool m_PreloadAudioData = true;
        [SerializeField] bool m_LoadInBackground;
        float[] m_Data;                 // interleaved samples; null while the clip is silence
        /// <summary>
        /// Every clip reports Loaded here, whatever m_PreloadAudioData says; in Unity, a clip that
        /// does not preload its data reports Unloaded until its data is loaded.
        /// </summary>
        AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;

        AudioClip() { }

        public float length => m_Length;
        public int samples => (int)Math.Round(m_Length * m_Frequency);
        public int frequency => m_Frequency;
        public int channels => m_Channels;
        public AudioClipLoadType loadType => m_LoadType;
        public AudioDataLoadState loadState => m_LoadState;

        /// <summary>Copies interleaved samples from offsetSamples (a sample frame index) into data; silence where the clip has none.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (m_LoadType != AudioClipLoadType.DecompressOnLoad && m_LoadType != AudioClipLoadType.CompressedInMemory)
            {
                Debug.LogError("AudioClip.GetData failed; AudioClip " + name + " contains no data");
                return false;
            }
            int total = samples * m_Channels;
            int start = Math.Max(0, offsetSamples) * m_Channels;
            for (int i = 0; i < data.Length; i++)
            {
                int k = start + i;
                data[i] = m_Data != null && total > 0 ? m_Data[k % total] : 0f;
            }
            return true;
        }

        /// <summary>Writes interleaved samples from offsetSamples on.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            int total = samples * m_Channels;
            if (total == 0) return false;
            if (m_Data == null || m_Data.Length != total) m_Data = new float[total];
            int start = Math.Max(0, offsetSamples) * m_Channels;
            for (int i = 0; i < data.Length; i++) m_Data[(start + i) % total] = data[i];
            return true;
        }

        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) =>
            Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (name == null) throw new NullReferenceException();
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            var clip = new AudioClip { m_Frequency = frequency, m_Channels = channels, m_Length = (float)lengthSamples / frequency };
            clip.name = name;
            // Unity calls the reader callback again for each block a streamed clip needs, while
            // this stub calls it once, with one buffer for the whole clip, and then keeps the
            // data; the stream flag and the set-position callback are ignored.
            if (pcmreadercallback != null)
            {
                var data = new float[lengthSamples * channels];
                pcmreadercallback(data);
                clip.SetData(data, 0);
            }
            return clip;
        }
    }

    /// <summary>Hears the scene. Its static pause holds every source that does not ignore it.</summary>
    public sealed class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] int m_Priority = 128;
        [SerializeField] float m_PanStereo;
        [SerializeField] float m_ReverbZoneMix = 1f;
        [SerializeField] float m_DopplerLevel = 1f;
        [SerializeField] float m_Spread;
        [SerializeField] float m_MinDistance = 1f;
        [SerializeField] float m_MaxDistance = 500f;
        [SerializeField] AudioRolloffMode m_RolloffMode;
        [SerializeField] bool m_BypassEffects, m_BypassListenerEffects, m_BypassReverbZones;

        sealed class OneShot { public AudioClip clip; public float left; public float volumeScale; }

        bool m_Playing, m_Paused;
        float m_Time;           // seconds into the clip
        float m_Delay;          // seconds before a PlayDelayed clip starts
        readonly List<OneShot> m_OneShots = new List<OneShot>();

        public AudioClip clip { get => m_Clip; set { if (m_Clip == value) return; m_Clip = value; m_Time = 0; } }
        public AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }
        public int priority { get => m_Priority; set => m_Priority = Mathf.Clamp(value, 0, 256); }
        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = Math.Max(m_MinDistance, value); }
        public bool bypassReverbZones { get => m_BypassReverbZones; set => m_BypassReverbZones = value; }
        public bool ignoreListenerPause { get; set; }

        /// <summary>True while the clip plays (also during a PlayDelayed wait) or a one-shot sounds; false when paused or stopped.</summary>
        public bool isPlaying => !m_Paused && (m_Playing || m_OneShots.Count > 0);

        /// <summary>Playing position in seconds; setting it seeks.</summary>
        public float time
        {
            get => m_Time;
            set
            {
                if (m_Clip == null) return;
                m_Time = Mathf.Clamp(value, 0f, m_Clip.length);
            }
        }
        public int timeSamples
        {
            get => m_Clip == null ? 0 : Math.Min(m_Clip.samples, (int)(m_Time * m_Clip.frequency));
            set { if (m_Clip != null) time = (float)value / m_Clip.frequency; }
        }

        /// <summary>Plays the clip from its start (a paused source resumes).</summary>
        public void Play()
        {
            if (m_Paused && m_Playing) { m_Paused = false; return; }
            m_Paused = false;
            if (m_Clip == null) { m_Playing = false; return; }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_Playing = true;
            m_Time = 0f;
            m_Delay = 0f;
        }
        public void Play(ulong delay) => PlayDelayed(delay / 44100f);
        public void PlayDelayed(float delay)
        {
            Play();
            if (m_Playing) m_Delay = Math.Max(0f, delay);
        }

        /// <summary>Plays a clip once over whatever plays; it ends after its length.</summary>
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            m_OneShots.Add(new OneShot { clip = clip, left = clip.length, volumeScale = volumeScale });
        }

        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; m_Delay = 0f; m_OneShots.Clear(); }
        public void Pause() { if (m_Playing || m_OneShots.Count > 0) m_Paused = true; }

        internal override void EngineEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }
        internal override void EngineDisable()
        {
            m_Playing = false; m_Paused = false; m_Time = 0f; m_Delay = 0f; m_OneShots.Clear();
        }

        /// <summary>After LateUpdate: playing time passes (real time, not scaled by Time.timeScale), unless paused.</summary>
        internal override void EngineLate()
        {
            if (m_Paused) return;
            if (AudioListener.pause && !ignoreListenerPause) return;
            float dt = Time.unscaledDeltaTime;
            if (m_Playing && m_Clip != null)
            {
                float step = dt;
                if (m_Delay > 0f)
                {
                    float wait = Math.Min(m_Delay, step);
                    m_Delay -= wait;
                    step -= wait;
                }
                // Unity plays the clip backwards when the pitch is negative; this stub takes the
                // absolute pitch, so time always moves forward. For example, a pitch of -2 over a
                // 0.1 s frame adds 0.2 s.
                m_Time += step * Math.Abs(m_Pitch);
                float len = m_Clip.length;
                if (m_Time >= len)
                {
                    if (m_Loop && len > 0f) m_Time %= len;
                    else { m_Playing = false; m_Time = 0f; }
                }
            }
            else if (m_Playing && m_Clip == null) m_Playing = false;
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
            {
                m_OneShots[i].left -= dt * Math.Abs(m_Pitch);
                if (m_OneShots[i].left <= 0f) m_OneShots.RemoveAt(i);
            }
        }
    }

    internal static class AudioReset
    {
#pragma warning disable CA2255 // the stand-in registers its reset hook when the assembly loads
        /// <summary>
        /// Unity has no such hook. This one puts AudioListener.pause back to false and volume back
        /// to 1 whenever the host runs its reset hooks.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Host.s_ResetHooks.Add(() => { AudioListener.pause = false; AudioListener.volume = 1f; });
#pragma warning restore CA2255
    }
}
