// Stand-in for UnityEngine's legacy Animation and AnimationState: states play, fade, stop and fire clip events; no pose.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The default clip, played by Play() and, with playAutomatically, when the component wakes.
        public AnimationClip clip;
        public bool playAutomatically = true;

        internal List<AnimationState> m_States = new List<AnimationState>();

        // The state of that name. Scenes are not written, so a name the code asks for that was never added gets a
        // state of its own with a default clip (1 s), instead of null; GetClip still tells added clips apart.
        public AnimationState this[string name]
        {
            get { return GetState(name, true); }
        }

        public bool isPlaying
        {
            get
            {
                for (int i = 0; i < m_States.Count; i++)
                {
                    if (m_States[i].enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = GetState(name, false);
            return state != null && state.enabled;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = GetState(name, false);
            if (state != null && !state.m_Implicit)
            {
                return state.clip;
            }
            if ((object)clip != null && clip.name == name)
            {
                return clip;
            }
            return null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if ((object)clip == null || newName == null)
            {
                return;
            }
            AnimationState state = GetState(newName, false);
            if (state == null)
            {
                state = new AnimationState(this, clip, newName);
                m_States.Add(state);
            }
            else
            {
                state.clip = clip;
            }
            state.m_Implicit = false;
        }

        public bool Play()
        {
            if ((object)clip == null)
            {
                return false;
            }
            return Play(clip.name, PlayMode.StopSameLayer);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>
        /// A name that was never added still plays here, on a state that GetState makes for it, and
        /// gives true, while Unity's Play returns false for an animation it cannot find.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = GetState(animation, true);
            if (state == null)
            {
                return false;
            }
            StopOthers(state, mode, 0f);
            state.m_Fading = false;
            state.weight = 1f;
            state.Start();
            return true;
        }

        public void CrossFade(string animation)
        {
            CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState state = GetState(animation, true);
            if (state == null)
            {
                return;
            }
            StopOthers(state, mode, fadeLength);
            if (!state.enabled)
            {
                state.weight = fadeLength > 0f ? 0f : 1f;
            }
            state.FadeTo(1f, fadeLength, false);
            state.Start();
        }

        public void Blend(string animation, float targetWeight)
        {
            Blend(animation, targetWeight, 0.3f);
        }

        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState state = GetState(animation, true);
            if (state == null)
            {
                return;
            }
            if (!state.enabled)
            {
                state.weight = 0f;
            }
            state.FadeTo(targetWeight, fadeLength, false);
            state.Start();
        }

        public void Stop()
        {
            for (int i = 0; i < m_States.Count; i++)
            {
                m_States[i].Halt();
            }
        }

        public void Stop(string name)
        {
            AnimationState state = GetState(name, false);
            if (state != null)
            {
                state.Halt();
            }
        }

        /// <summary>
        /// Empty here, while Unity's SyncLayer makes the states on that layer play in step, so each
        /// state here keeps its own time and speed.
        /// </summary>
        public void SyncLayer(int layer)
        {
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(m_States).GetEnumerator();
        }

        void StopOthers(AnimationState playing, PlayMode mode, float fadeLength)
        {
            for (int i = 0; i < m_States.Count; i++)
            {
                AnimationState other = m_States[i];
                if (other == playing || !other.enabled)
                {
                    continue;
                }
                if (mode == PlayMode.StopAll || other.layer == playing.layer)
                {
                    if (fadeLength > 0f)
                    {
                        other.FadeTo(0f, fadeLength, true);
                    }
                    else
                    {
                        other.Halt();
                    }
                }
            }
        }

        internal AnimationState GetState(string name, bool create)
        {
            if (name == null)
            {
                return null;
            }
            for (int i = 0; i < m_States.Count; i++)
            {
                if (m_States[i].name == name)
                {
                    return m_States[i];
                }
            }
            if (!create)
            {
                return null;
            }
            AnimationClip stateClip = clip;
            bool isImplicit = false;
            if ((object)stateClip == null || stateClip.name != name)
            {
                stateClip = new AnimationClip();
                stateClip.name = name;
                isImplicit = true;
            }
            AnimationState state = new AnimationState(this, stateClip, name);
            state.m_Implicit = isImplicit;
            m_States.Add(state);
            return state;
        }

        internal override void EngineAwake()
        {
            if (playAutomatically && (object)clip != null)
            {
                Play();
            }
        }

        internal override void EngineCloned(Component original)
        {
            Animation source = (Animation)original;
            m_States = new List<AnimationState>();
            for (int i = 0; i < source.m_States.Count; i++)
            {
                AnimationState from = source.m_States[i];
                AnimationState copy = new AnimationState(this, from.clip, from.name);
                copy.m_Implicit = from.m_Implicit;
                copy.layer = from.layer;
                copy.speed = from.speed;
                copy.m_WrapMode = from.m_WrapMode;
                m_States.Add(copy);
            }
        }

        internal override void EngineUpdate(float deltaTime)
        {
            List<AnimationState> states = new List<AnimationState>(m_States);
            for (int i = 0; i < states.Count; i++)
            {
                states[i].Advance(deltaTime);
            }
        }

        // Sends an event of a clip to this object; a receiver that takes one argument gets the int parameter.
        internal void FireEvent(AnimationEvent animationEvent)
        {
            GameObject go = gameObject;
            if (IsAlive(go) && !string.IsNullOrEmpty(animationEvent.functionName))
            {
                go.SendMessage(animationEvent.functionName, animationEvent.intParameter, animationEvent.messageOptions);
            }
        }
    }

    // One clip on an Animation. enabled means playing: time advances by deltaTime × speed each frame.
    public class AnimationState
    {
        internal readonly Animation m_Animation;
        internal bool m_Implicit;
        internal WrapMode? m_WrapMode;
        internal bool m_Fading;
        internal float m_TargetWeight;
        internal float m_FadeSpeed;
        internal bool m_StopWhenFadedOut;
        // The next step fires events at the current time as well (the state just started).
        internal bool m_JustStarted;

        public AnimationClip clip;
        public string name;
        public bool enabled;
        public float time;
        public float speed = 1f;
        public float weight;
        public int layer;

        internal AnimationState(Animation animation, AnimationClip clip, string name)
        {
            m_Animation = animation;
            this.clip = clip;
            this.name = name;
        }

        public float length
        {
            get { return (object)clip != null ? clip.length : 0f; }
        }

        public float normalizedTime
        {
            get
            {
                float l = length;
                return l > 0f ? time / l : 0f;
            }
            set { time = value * length; }
        }

        public WrapMode wrapMode
        {
            get
            {
                if (m_WrapMode.HasValue)
                {
                    return m_WrapMode.Value;
                }
                return (object)clip != null ? clip.wrapMode : WrapMode.Default;
            }
            set { m_WrapMode = value; }
        }

        /// <summary>
        /// Ignored here, while in Unity it limits the state to animating that transform (and, with
        /// recursive, its children); here there is no pose for it to limit anyway.
        /// </summary>
        public void AddMixingTransform(Transform mix)
        {
        }

        public void AddMixingTransform(Transform mix, bool recursive)
        {
        }

        internal void Start()
        {
            if (!enabled)
            {
                m_JustStarted = true;
            }
            enabled = true;
        }

        internal void Halt()
        {
            enabled = false;
            time = 0f;
            m_Fading = false;
            m_JustStarted = false;
        }

        internal void FadeTo(float target, float fadeLength, bool stopWhenFadedOut)
        {
            m_TargetWeight = target;
            m_StopWhenFadedOut = stopWhenFadedOut;
            if (fadeLength <= 0f)
            {
                weight = target;
                m_Fading = false;
                if (stopWhenFadedOut && target <= 0f)
                {
                    Halt();
                }
                return;
            }
            m_FadeSpeed = 1f / fadeLength;
            m_Fading = true;
        }

        internal void Advance(float deltaTime)
        {
            if (!enabled)
            {
                return;
            }
            if (m_Fading)
            {
                weight = Mathf.MoveTowards(weight, m_TargetWeight, m_FadeSpeed * deltaTime);
                if (weight == m_TargetWeight)
                {
                    m_Fading = false;
                    if (m_StopWhenFadedOut && m_TargetWeight <= 0f)
                    {
                        Halt();
                        return;
                    }
                }
            }
            bool inclusive = m_JustStarted;
            m_JustStarted = false;
            float from = time;
            time += deltaTime * speed;
            FireEvents(from, time, inclusive);
            if (!enabled)
            {
                return;
            }
            WrapMode mode = wrapMode;
            if (mode == WrapMode.Loop || mode == WrapMode.ClampForever)
            {
                return;
            }
            if ((speed > 0f && time >= length) || (speed < 0f && time <= 0f))
            {
                Halt();
            }
        }

        void FireEvents(float from, float to, bool inclusive)
        {
            if ((object)clip == null || clip.m_Events.Count == 0 || from == to && !inclusive)
            {
                return;
            }
            float l = length;
            bool loop = wrapMode == WrapMode.Loop && l > 0f;
            AnimationEvent[] events = clip.m_Events.ToArray();
            for (int i = 0; i < events.Length && enabled; i++)
            {
                float at = Mathf.Clamp(events[i].time, 0f, l);
                if (!loop)
                {
                    if (Passes(at, from, to, inclusive))
                    {
                        m_Animation.FireEvent(events[i]);
                    }
                    continue;
                }
                float low = Math.Min(from, to);
                float high = Math.Max(from, to);
                for (float k = (float)Math.Floor(low / l) - 1f; k * l <= high; k++)
                {
                    if (Passes(at + k * l, from, to, inclusive))
                    {
                        m_Animation.FireEvent(events[i]);
                    }
                }
            }
        }

        static bool Passes(float at, float from, float to, bool inclusive)
        {
            if (to >= from)
            {
                return (at > from || inclusive && at == from) && at <= to;
            }
            return (at < from || inclusive && at == from) && at >= to;
        }
    }
}
