// Stand-in for UnityEngine's AnimationClip, AnimationEvent and WrapMode: a clip is a length, a wrap mode and events,
// and (for the clip data a scene's assets would hold) localPosition curves that SampleAnimation applies.
using System;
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

        // Only Transform "localPosition.x/y/z" curves are kept; they are the clip data SampleAnimation poses.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            int axis = "xyz".IndexOf(propertyName[propertyName.Length - 1]);
            if (type == typeof(Transform) && propertyName.StartsWith("localPosition.") && axis >= 0)
            {
                m_Curves.Add(new KeyValuePair<string, KeyValuePair<int, AnimationCurve>>(relativePath, new KeyValuePair<int, AnimationCurve>(axis, curve)));
            }
        }

        public void SampleAnimation(GameObject go, float time)
        {
            foreach (var binding in m_Curves)
            {
                Transform t = string.IsNullOrEmpty(binding.Key) ? go.transform : go.transform.Find(binding.Key);
                if (t != null)
                {
                    Vector3 p = t.localPosition;
                    p[binding.Value.Key] = binding.Value.Value.Evaluate(time);
                    t.localPosition = p;
                }
            }
        }

        readonly List<KeyValuePair<string, KeyValuePair<int, AnimationCurve>>> m_Curves = new List<KeyValuePair<string, KeyValuePair<int, AnimationCurve>>>();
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
