// Stand-in for UnityEngine.Video: a VideoPlayer's clock runs from Play and it reaches its end when the clip's length has passed.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0
    }

    public enum VideoAudioOutputMode
    {
        None = 0
    }

    public class VideoClip : Object
    {
        // Settable, as the video files are not here.
        public double length;
        public uint width = 1920;
        public uint height = 1080;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        internal bool m_Playing;
        internal double m_Time;

        public bool playOnAwake = true;
        public VideoSource source;
        public VideoAudioOutputMode audioOutputMode;
        public bool isLooping;
        public VideoClip clip;
        public RenderTexture targetTexture;

        public event EventHandler loopPointReached;

        public Texture texture
        {
            get { return targetTexture; }
        }

        public void Prepare()
        {
        }

        public void Play()
        {
            m_Playing = true;
        }

        internal override void EngineAwake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        // On real time: at the clip's end (a clip of no length ends at the first step) loopPointReached is raised;
        // a looping player starts over, another one stops.
        internal override void EngineUpdate(float deltaTime)
        {
            if (!m_Playing)
            {
                return;
            }
            m_Time += Time.unscaledDeltaTime;
            double length = (object)clip != null ? clip.length : 0.0;
            if (m_Time < length)
            {
                return;
            }
            m_Time = 0.0;
            if (!isLooping)
            {
                m_Playing = false;
            }
            EventHandler handler = loopPointReached;
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
