// Stand-in for UnityEngine.AI's NavMeshAgent, OffMeshLinkData and OffMeshLinkType: with no navmesh, the agent
// walks straight toward its destination at its speed; off-mesh links never occur.
using System;

namespace UnityEngine.AI
{
    public enum OffMeshLinkType
    {
        LinkTypeManual = 0
    }

    public struct OffMeshLinkData
    {
        internal Vector3 m_StartPos;
        internal Vector3 m_EndPos;
        internal OffMeshLinkType m_LinkType;

        public Vector3 startPos
        {
            get { return m_StartPos; }
        }

        public Vector3 endPos
        {
            get { return m_EndPos; }
        }

        public OffMeshLinkType linkType
        {
            get { return m_LinkType; }
        }
    }

    public class NavMeshAgent : Behaviour
    {
        private Vector3 m_Destination;
        private bool m_HasPath;
        private bool m_Stopped;
        private Vector3 m_Velocity;
        private Vector3 m_DesiredVelocity;
        private bool m_UpdatePosition = true;
        // Where the agent is while it does not write the transform (updatePosition false).
        private Vector3 m_SimulatedPosition;
        internal bool m_IsOnOffMeshLink;
        internal OffMeshLinkData m_CurrentOffMeshLinkData;

        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updateRotation = true;
        public bool autoTraverseOffMeshLink = true;

        /// <summary>
        /// In this stub it always returns true and takes effect at once. Unity returns false when
        /// the agent cannot request a path, for example when it is off a navmesh.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : AgentPosition; }
            set { SetDestination(value); }
        }

        public Vector3 pathEndPosition
        {
            get { return m_HasPath ? m_Destination : AgentPosition; }
        }

        public float remainingDistance
        {
            get { return m_HasPath ? (m_Destination - AgentPosition).magnitude : 0f; }
        }

        public bool pathPending
        {
            // Always false in this stub. In Unity a path can still be pending for some frames
            // after SetDestination.
            get { return false; }
        }

        public bool isOnNavMesh
        {
            // Always true in this stub. Unity reports false when the agent is not placed on a
            // navmesh.
            get { return true; }
        }

        public Vector3 velocity
        {
            get { return isActiveAndEnabled ? m_Velocity : Vector3.zero; }
            set { m_Velocity = value; }
        }

        public Vector3 desiredVelocity
        {
            get { return isActiveAndEnabled ? m_DesiredVelocity : Vector3.zero; }
        }

        public bool updatePosition
        {
            get { return m_UpdatePosition; }
            set
            {
                if (m_UpdatePosition == value)
                {
                    return;
                }
                if (value)
                {
                    transform.position = m_SimulatedPosition;
                }
                else
                {
                    m_SimulatedPosition = transform.position;
                }
                m_UpdatePosition = value;
            }
        }

        public bool isOnOffMeshLink
        {
            get { return m_IsOnOffMeshLink; }
        }

        public OffMeshLinkData currentOffMeshLinkData
        {
            get { return m_CurrentOffMeshLinkData; }
        }

        public void Stop()
        {
            m_Stopped = true;
            m_Velocity = Vector3.zero;
            m_DesiredVelocity = Vector3.zero;
        }

        public void Resume()
        {
            m_Stopped = false;
        }

        public void CompleteOffMeshLink()
        {
            m_IsOnOffMeshLink = false;
        }

        /// <summary>
        /// Does nothing in this stub. In Unity it switches the current off-mesh link on or off.
        /// </summary>
        public void ActivateCurrentOffMeshLink(bool activated)
        {
        }

        // As in Unity, an agent switched off and on again starts unstopped (AgentLocomotion.SetPath relies on it).
        internal override void EngineEnabledChanged()
        {
            if (m_Enabled)
            {
                m_Stopped = false;
            }
        }

        private Vector3 AgentPosition
        {
            get { return m_UpdatePosition ? transform.position : m_SimulatedPosition; }
        }

        internal override void EngineUpdate(float deltaTime)
        {
            m_Velocity = Vector3.zero;
            m_DesiredVelocity = Vector3.zero;
            if (!m_HasPath || m_Stopped || deltaTime <= 0f)
            {
                return;
            }
            Vector3 position = AgentPosition;
            Vector3 toGoal = m_Destination - position;
            float distance = toGoal.magnitude;
            if (distance <= stoppingDistance || distance < 1e-5f)
            {
                return;
            }
            Vector3 direction = toGoal / distance;
            float step = Math.Min(speed * deltaTime, distance);
            // Velocity jumps straight to speed in this stub, without the acceleration a Unity
            // agent applies.
            m_DesiredVelocity = direction * speed;
            m_Velocity = direction * (step / deltaTime);
            Vector3 next = position + direction * step;
            if (m_UpdatePosition)
            {
                transform.position = next;
            }
            else
            {
                m_SimulatedPosition = next;
            }
            Vector3 flat = new Vector3(direction.x, 0f, direction.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }
}
