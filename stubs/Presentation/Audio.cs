// Stand-in for UnityEngine.AudioSource, AudioClip, AudioSettings (AudioModule) and UnityEngine.Audio mixers: playback is bookkeeping in real time.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private AudioMixerGroup m_OutputGroup;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_BypassEffects;
        [SerializeField] private bool m_BypassListenerEffects;
        [SerializeField] private bool m_BypassReverbZones;
        [SerializeField] private int m_Priority = 128;
        [SerializeField] private float m_PanStereo;
        [SerializeField] private float m_SpatialBlend;
        [SerializeField] private float m_ReverbZoneMix = 1f;

        // Playback state: delay left before the clip starts, then the position in the clip (seconds).
        [NonSerialized] private bool playing, paused;
        [NonSerialized] private float delayLeft, position;
        [NonSerialized] internal AudioClip lastOneShot;
        [NonSerialized] internal float lastOneShotVolume;
        [NonSerialized] internal int oneShotCount;
        // The clips of the one-shots played, in order (the host empties it when it shows the screen).
        [NonSerialized] internal readonly List<AudioClip> oneShots = new List<AudioClip>();

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputGroup; } set { m_OutputGroup = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool bypassEffects { get { return m_BypassEffects; } set { m_BypassEffects = value; } }
        public bool bypassListenerEffects { get { return m_BypassListenerEffects; } set { m_BypassListenerEffects = value; } }
        public bool bypassReverbZones { get { return m_BypassReverbZones; } set { m_BypassReverbZones = value; } }
        public int priority { get { return m_Priority; } set { m_Priority = Mathf.Clamp(value, 0, 256); } }
        public float panStereo { get { return m_PanStereo; } set { m_PanStereo = Mathf.Clamp(value, -1f, 1f); } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }
        public float reverbZoneMix { get { return m_ReverbZoneMix; } set { m_ReverbZoneMix = Mathf.Clamp(value, 0f, 1.1f); } }

        // True from Play/PlayDelayed/PlayScheduled (delay included) until Stop, Pause or the clip's end.
        public bool isPlaying
        {
            get { return playing; }
        }

        // Play after Pause resumes where it was paused.
        public void Play()
        {
            if (paused)
            {
                paused = false;
                playing = m_Clip != null;
                return;
            }
            Begin(0f);
        }

        public void PlayDelayed(float delay)
        {
            paused = false;
            Begin(delay);
        }

        // time is on the AudioSettings.dspTime clock.
        public void PlayScheduled(double time)
        {
            paused = false;
            Begin((float)Math.Max(0.0, time - AudioSettings.dspTime));
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // Nothing is played: the clip and volume scale are only recorded for the host, and a
            // null clip is dropped without a count.
            if (clip == null) return;
            lastOneShot = clip;
            lastOneShotVolume = volumeScale;
            oneShotCount++;
            oneShots.Add(clip);
        }

        public void Stop()
        {
            playing = paused = false;
            delayLeft = position = 0f;
        }

        public void Pause()
        {
            if (!playing) return;
            playing = false;
            paused = true;
        }

        private void Begin(float delay)
        {
            if (m_Clip == null)
            {
                Stop();
                return;
            }
            playing = true;
            delayLeft = Math.Max(0f, delay);
            position = 0f;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        // Audio runs in real time: unaffected by Time.timeScale, sped up by pitch.
        private void Update()
        {
            if (!playing) return;
            float dt = Time.unscaledDeltaTime;
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft >= 0f) return;
                dt = -delayLeft;
                delayLeft = 0f;
            }
            float length = m_Clip != null ? m_Clip.length : 0f;
            // A negative pitch advances the position just as a positive one does, whereas Unity
            // plays the clip in reverse.
            position += dt * Math.Abs(m_Pitch);
            if (position < length) return;
            if (m_Loop && length > 0f) position %= length;
            else Stop();
        }
    }

    public class AudioClip : Object
    {
        internal int samples, channels, frequency;

        private AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream argument is ignored here; in Unity it decides whether the clip is
            // streamed.
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }

        // Seconds.
        public float length
        {
            get { return (float)samples / frequency; }
        }

        public bool LoadAudioData()
        {
            // Always true, since there is no audio data to load; Unity actually loads the clip's
            // samples.
            return true;
        }
    }

    public static class AudioSettings
    {
        // The audio clock: real time since start, in seconds.
        public static double dspTime
        {
            // Unity counts this clock from the samples the audio system has processed; here it is
            // Time.unscaledTime.
            get { return Time.unscaledTime; }
        }
    }
}

namespace UnityEngine.Audio
{
    // Exposed parameters by name.
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        internal AudioMixer(string name)
        {
            this.name = name;
        }

        public bool SetFloat(string name, float value)
        {
            // Any name is accepted and true is returned, whereas Unity returns false for a
            // parameter the mixer does not expose.
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            // A name reads false until SetFloat has stored it, while Unity gives an exposed
            // parameter's current value from the start.
            return parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(string name)
        {
            this.name = name;
        }
    }
}
