// Stand-in for UnityEngine's AnimationClip, AnimationEvent and WrapMode: a clip is a length, a wrap mode and events.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        ClampForever = 8
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        // Settable, as scenes and assets are not here; 1 s unless set.
        public float length = 1f;
        public WrapMode wrapMode;

        public AnimationClip()
        {
        }

        public void AddEvent(AnimationEvent evt)
        {
            if (evt != null)
            {
                m_Events.Add(evt);
            }
        }

        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public SendMessageOptions messageOptions;

        public AnimationEvent()
        {
        }
    }
}
