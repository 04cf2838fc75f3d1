// Stand-in for UnityEngine's audio: sources keep the books of playing (isPlaying and time for the clip's length); no sound.
namespace UnityEngine
{
    /// <summary>
    /// Only Stereo and Mode5point1 are declared, with Unity's values; Unity's enum has further
    /// modes such as Mono and Mode7point1.
    /// </summary>
    public enum AudioSpeakerMode
    {
        Stereo = 2,
        Mode5point1 = 5
    }

    public enum AudioRolloffMode
    {
        /// <summary>
        /// Only Linear is declared; Unity's enum also has Logarithmic as 0, the value a rolloffMode
        /// left at its default holds here.
        /// </summary>
        Linear = 1
    }

    public enum AudioReverbPreset
    {
        Off = 0
    }

    public class AudioClip : Object
    {
        // Settable, as assets are not here; 1 s unless set.
        public float length = 1f;

        public AudioClip()
        {
        }
    }

    public class AudioSource : Behaviour
    {
        internal bool m_Playing;
        internal bool m_Paused;
        internal float m_Time;
        internal float m_OneShotLeft;

        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool bypassEffects;
        public bool bypassListenerEffects;
        public int priority = 128;
        public bool playOnAwake = true;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused || m_OneShotLeft > 0f; }
        }

        public float time
        {
            get { return m_Time; }
            set { m_Time = Mathf.Clamp(value, 0f, ClipLength); }
        }

        // Plays from the current time (0 after Stop or the clip's end), so a set time or a pause is resumed.
        public void Play()
        {
            if ((object)clip == null)
            {
                return;
            }
            m_Playing = true;
            m_Paused = false;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_OneShotLeft = 0f;
        }

        public void Pause()
        {
            if (m_Playing)
            {
                m_Paused = true;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if ((object)clip == null)
            {
                return;
            }
            float seconds = pitch != 0f ? clip.length / Mathf.Abs(pitch) : clip.length;
            m_OneShotLeft = Mathf.Max(m_OneShotLeft, seconds);
        }

        // Plays the clip on a new object at the position, destroyed when the clip has played.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if ((object)clip == null)
            {
                return;
            }
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Destroy(go, clip.length);
        }

        float ClipLength
        {
            get { return (object)clip != null ? clip.length : 0f; }
        }

        internal override void EngineAwake()
        {
            if (playOnAwake && (object)clip != null)
            {
                Play();
            }
        }

        // Audio runs on real time, as in Unity: Time.timeScale does not slow it; AudioListener.pause holds it.
        internal override void EngineUpdate(float scaledDeltaTime)
        {
            if (AudioListener.pause)
            {
                return;
            }
            float deltaTime = Time.unscaledDeltaTime;
            if (m_OneShotLeft > 0f)
            {
                m_OneShotLeft = Mathf.Max(0f, m_OneShotLeft - deltaTime);
            }
            if (!m_Playing || m_Paused)
            {
                return;
            }
            float length = ClipLength;
            m_Time += deltaTime * pitch;
            if (loop)
            {
                if (length > 0f)
                {
                    m_Time = Mathf.Repeat(m_Time, length);
                }
            }
            else if (m_Time >= length || m_Time < 0f)
            {
                m_Playing = false;
                m_Time = 0f;
            }
        }
    }

    public class AudioListener : Behaviour
    {
        static float s_Volume = 1f;

        public static float volume
        {
            get { return s_Volume; }
            set { s_Volume = value; }
        }

        public static bool pause;

        internal static void ResetStatics()
        {
            s_Volume = 1f;
            pause = false;
        }
    }

    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
    }

    public static class AudioSettings
    {
        static AudioSpeakerMode s_SpeakerMode = AudioSpeakerMode.Stereo;

        public static AudioSpeakerMode speakerMode
        {
            get { return s_SpeakerMode; }
        }

        public static int outputSampleRate
        {
            // Fixed in this stub; Unity reports the rate of the audio output device.
            get { return 48000; }
        }

        public static AudioSpeakerMode driverCapabilities
        {
            // Fixed in this stub; Unity reports what the audio driver supports.
            get { return AudioSpeakerMode.Mode5point1; }
        }

        public static AudioConfiguration GetConfiguration()
        {
            AudioConfiguration config = new AudioConfiguration();
            config.speakerMode = s_SpeakerMode;
            return config;
        }

        public static bool Reset(AudioConfiguration config)
        {
            s_SpeakerMode = config.speakerMode;
            // Only stores the speaker mode and returns true; Unity restarts the audio system and
            // returns false when that fails.
            return true;
        }

        internal static void ResetStatics()
        {
            s_SpeakerMode = AudioSpeakerMode.Stereo;
        }
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
        public float highpassResonanceQ = 1f;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
        public float lowpassResonanceQ = 1f;
    }

    public class AudioReverbFilter : Behaviour
    {
        public AudioReverbPreset reverbPreset;
        public float dryLevel;
        public float room;
        public float roomHF;
        public float roomLF;
        public float decayTime = 1f;
        public float decayHFRatio = 0.5f;
        public float reflectionsLevel;
        public float reflectionsDelay;
        public float reverbLevel;
        public float reverbDelay;
        public float hfReference = 5000f;
        public float lfReference = 250f;
        public float diffusion = 100f;
        public float density = 100f;
    }
}
