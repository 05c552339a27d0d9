// Stand-in for the game engine (not the engine; renders nothing, plays no sound): audio sources, blank clips, listeners.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Holds only a name and sizes, with no sample data, unlike Unity's AudioClip, which stores
    /// samples and offers GetData and SetData.
    /// </summary>
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? samples / (float)frequency : 0f;
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        [SerializeField] float m_Volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        [NonSerialized] bool m_Playing;
        [NonSerialized] double m_StartTime;
        /// Stand-in only: the last clip given to PlayOneShot and how many one-shots were played.
        [NonSerialized] public AudioClip lastOneShot;
        [NonSerialized] public int oneShotCount;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        /// True after Play until Stop, or until a non-looping clip's length has elapsed (unscaled time).
        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                // Playback here is only a flag and a start time, so isPlaying ends once the clip's
                // length has passed on the unscaled clock, whereas Unity reports its real playback
                // state.
                if (!loop && clip != null && Time.s_Unscaled - m_StartTime >= clip.length) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null) return;
            m_Playing = true; m_StartTime = Time.s_Unscaled;
        }
        public void Stop() => m_Playing = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            lastOneShot = clip; oneShotCount++;
        }
        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineDisable() => Stop();
    }

    public sealed class AudioListener : Behaviour { }
}
