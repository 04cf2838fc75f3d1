// Stand-in for UnityEngine's Animator (Mecanim): parameters round-trip; the current state is the last one entered.
// A controller (Unity's is an editor asset, so a scene gives its data with StandIn.Driver.AddAnimatorState) holds states,
// each with its clip's length, and transitions "enter S when bool P is true" or "enter S when int P equals V". On each
// animator update a transition whose condition holds enters its state unless the layer is in it already (the first
// such in the order given). Play and CrossFade enter a state directly. A state lasts its clip's length (1 s for a state
// given no length): normalizedTime grows by deltaTime × speed ÷ length, and on the animator update after it reaches 1
// the layer is in no named state, as a one-shot state's exit leaves it (so code polling the state sees it up to
// normalizedTime 1). GetCurrentAnimatorClipInfo gives the state's clip with that length.
// MatchTarget moves and turns the root (the transform) by the weight mask, from where it stands once the state reaches
// startNormalizedTime to the target at targetNormalizedTime; a call while a match runs is ignored, and a change of
// state ends the match.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1
    }

    public enum AvatarTarget
    {
        Root = 0,
        RightHand = 5
    }

    public struct MatchTargetWeightMask
    {
        public Vector3 positionXYZWeight;
        public float rotationWeight;

        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
        {
            this.positionXYZWeight = positionXYZWeight;
            this.rotationWeight = rotationWeight;
        }
    }

    public class Avatar : Object
    {
        internal Avatar()
        {
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime;

        // Matches the name as played, its last part ("Layer.State" played, "State" asked) and the reverse.
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(m_Name) || name == null)
            {
                return false;
            }
            return name == m_Name || ShortName(m_Name) == name || ShortName(name) == m_Name;
        }

        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public int fullPathHash
        {
            get { return string.IsNullOrEmpty(m_Name) ? 0 : Animator.StringToHash(m_Name); }
        }

        public int nameHash
        {
            get { return fullPathHash; }
        }

        static string ShortName(string name)
        {
            int dot = name.LastIndexOf('.');
            return dot < 0 ? name : name.Substring(dot + 1);
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;

        public AnimationClip clip
        {
            get { return m_Clip; }
        }
    }

    // A controller's transition: enter state when the bool parameter is true (value null) or the int one equals value.
    internal class AnimatorTransition
    {
        internal int parameter;
        internal int? value;
        internal string state;
    }

    public class Animator : Behaviour
    {
        internal Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        internal Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        internal Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        internal string m_State;
        internal float m_StateTime;
        internal AnimationClip m_StateClip;
        internal Avatar m_Avatar = new Avatar();

        // The controller: states' clip lengths, and transitions.
        internal Dictionary<string, float> m_Lengths = new Dictionary<string, float>();
        internal List<AnimatorTransition> m_Transitions = new List<AnimatorTransition>();

        // The running match: target, weights, normalized times and the root's start once the match has begun.
        string m_MatchState;
        Vector3 m_MatchPosition;
        Quaternion m_MatchRotation;
        MatchTargetWeightMask m_MatchMask;
        float m_MatchStart;
        float m_MatchEnd;
        bool m_MatchBegun;
        Vector3 m_MatchFromPosition;
        Quaternion m_MatchFromRotation;

        public float speed = 1f;

        public Avatar avatar
        {
            get { return m_Avatar; }
            set { m_Avatar = value; }
        }

        public static int StringToHash(string name)
        {
            // FNV-1a: stable across runs and processes.
            unchecked
            {
                uint hash = 2166136261;
                if (name != null)
                {
                    for (int i = 0; i < name.Length; i++)
                    {
                        hash = (hash ^ name[i]) * 16777619;
                    }
                }
                return (int)hash;
            }
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[StringToHash(name)] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            m_Bools.TryGetValue(StringToHash(name), out value);
            return value;
        }

        public void SetTrigger(string name)
        {
            m_Bools[StringToHash(name)] = true;
        }

        public void SetInteger(string name, int value)
        {
            m_Ints[StringToHash(name)] = value;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            m_Floats[id] = value;
        }

        // The damped form moves the value toward the target over dampTime, as Unity does.
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float current;
            m_Floats.TryGetValue(id, out current);
            if (dampTime > 0f && deltaTime > 0f)
            {
                value = Mathf.Lerp(current, value, deltaTime / (dampTime + deltaTime));
            }
            m_Floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float value;
            m_Floats.TryGetValue(id, out value);
            return value;
        }

        public void Play(string stateName)
        {
            EnterState(stateName);
        }

        public void CrossFade(string stateName, float transitionDuration)
        {
            EnterState(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Name = m_State;
            info.m_NormalizedTime = m_StateTime;
            return info;
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if ((object)m_StateClip == null)
            {
                m_StateClip = new AnimationClip();
            }
            m_StateClip.name = m_State ?? "";
            m_StateClip.length = StateLength();
            AnimatorClipInfo info = new AnimatorClipInfo();
            info.m_Clip = m_StateClip;
            return new AnimatorClipInfo[] { info };
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
        {
            if (m_State == null || m_MatchState != null)
            {
                return;
            }
            m_MatchState = m_State;
            m_MatchPosition = matchPosition;
            m_MatchRotation = Quaternion.Normalize(matchRotation);
            m_MatchMask = weightMask;
            m_MatchStart = startNormalizedTime;
            m_MatchEnd = targetNormalizedTime;
            m_MatchBegun = false;
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetIKRotationWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
        }

        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
        {
        }

        // No root motion: the root stays where the transform is.
        public Vector3 rootPosition
        {
            get { return transform.position; }
        }

        public Quaternion rootRotation
        {
            get { return transform.rotation; }
        }

        public Vector3 deltaPosition
        {
            get { return Vector3.zero; }
        }

        void EnterState(string stateName)
        {
            m_State = stateName;
            m_StateTime = 0f;
            m_MatchState = null;
        }

        float StateLength()
        {
            foreach (KeyValuePair<string, float> state in m_Lengths)
            {
                if (GetCurrentAnimatorStateInfo(0).IsName(state.Key))
                {
                    return state.Value;
                }
            }
            return 1f;
        }

        bool Holds(AnimatorTransition transition)
        {
            if (transition.value == null)
            {
                bool on;
                return m_Bools.TryGetValue(transition.parameter, out on) && on;
            }
            int value;
            return m_Ints.TryGetValue(transition.parameter, out value) && value == transition.value.Value;
        }

        internal override void EngineUpdate(float deltaTime)
        {
            if (m_State != null && m_StateTime >= 1f)
            {
                m_State = null;
                m_StateTime = 0f;
                m_MatchState = null;
            }
            else if (m_State != null)
            {
                m_StateTime += deltaTime * speed / StateLength();
            }
            foreach (AnimatorTransition transition in m_Transitions)
            {
                if (Holds(transition) && m_State != transition.state)
                {
                    EnterState(transition.state);
                    break;
                }
            }
            if (m_MatchState != null && m_StateTime >= m_MatchStart)
            {
                Match();
            }
        }

        void Match()
        {
            Transform root = transform;
            if (!m_MatchBegun)
            {
                m_MatchBegun = true;
                m_MatchFromPosition = root.position;
                m_MatchFromRotation = root.rotation;
            }
            float t = m_MatchEnd > m_MatchStart ? Mathf.Clamp01((m_StateTime - m_MatchStart) / (m_MatchEnd - m_MatchStart)) : 1f;
            Vector3 w = m_MatchMask.positionXYZWeight;
            Vector3 p = root.position;
            Vector3 from = m_MatchFromPosition;
            p.x = w.x > 0f ? from.x + (m_MatchPosition.x - from.x) * t * w.x : p.x;
            p.y = w.y > 0f ? from.y + (m_MatchPosition.y - from.y) * t * w.y : p.y;
            p.z = w.z > 0f ? from.z + (m_MatchPosition.z - from.z) * t * w.z : p.z;
            root.position = p;
            if (m_MatchMask.rotationWeight > 0f)
            {
                root.rotation = Quaternion.Slerp(m_MatchFromRotation, m_MatchRotation, t * m_MatchMask.rotationWeight);
            }
            if (t >= 1f)
            {
                m_MatchState = null;
            }
        }

        internal override void EngineCloned(Component original)
        {
            Animator source = (Animator)original;
            m_Floats = new Dictionary<int, float>(source.m_Floats);
            m_Ints = new Dictionary<int, int>(source.m_Ints);
            m_Bools = new Dictionary<int, bool>(source.m_Bools);
            m_Lengths = new Dictionary<string, float>(source.m_Lengths);
            m_Transitions = new List<AnimatorTransition>(source.m_Transitions);
            m_StateClip = null;
        }
    }
}
