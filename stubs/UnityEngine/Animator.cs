// Stand-in for UnityEngine's Animator (Mecanim): parameters round-trip; the current state is the last one played.
// A state entered by Play or CrossFade ends once its clip has played through: its clip lasts 1 s, normalizedTime grows
// by deltaTime × speed, and on the animator update after it reaches 1 the layer is in no named state, as a one-shot
// state's exit leaves it (so code polling the state sees it up to normalizedTime 1).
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

    public class Animator : Behaviour
    {
        internal Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        internal Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        internal Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        internal string m_State;
        internal float m_StateTime;
        internal AnimationClip m_StateClip;
        internal Avatar m_Avatar = new Avatar();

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
            AnimatorClipInfo info = new AnimatorClipInfo();
            info.m_Clip = m_StateClip;
            return new AnimatorClipInfo[] { info };
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
        {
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
        }

        // The state's clip lasts 1 s: normalizedTime grows by deltaTime × speed; a state played through ends.
        internal override void EngineUpdate(float deltaTime)
        {
            if (m_State != null && m_StateTime >= 1f)
            {
                m_State = null;
                m_StateTime = 0f;
            }
            else if (m_State != null)
            {
                m_StateTime += deltaTime * speed;
            }
        }

        internal override void EngineCloned(Component original)
        {
            Animator source = (Animator)original;
            m_Floats = new Dictionary<int, float>(source.m_Floats);
            m_Ints = new Dictionary<int, int>(source.m_Ints);
            m_Bools = new Dictionary<int, bool>(source.m_Bools);
            m_StateClip = null;
        }
    }
}
