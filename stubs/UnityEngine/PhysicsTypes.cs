// Stand-in for UnityEngine's physics data: RaycastHit, Collision, ContactPoint, PhysicMaterial,
// PhysicMaterialCombine and Cloth (inert).
using System;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;

        public Vector3 point
        {
            get { return m_Point; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
        }

        public float distance
        {
            get { return m_Distance; }
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Rigidbody rigidbody
        {
            get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
        }

        // The body's transform when the collider belongs to one, else the collider's.
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null)
                {
                    return body.transform;
                }
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Collider m_ThisCollider;

        public Vector3 point
        {
            get { return m_Point; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
        }

        public Collider thisCollider
        {
            get { return m_ThisCollider; }
        }
    }

    // What the receiver of OnCollisionEnter/Stay/Exit learns about the other side.
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts;

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Rigidbody rigidbody
        {
            get { return m_Rigidbody; }
        }

        public GameObject gameObject
        {
            get
            {
                if (m_Rigidbody != null)
                {
                    return m_Rigidbody.gameObject;
                }
                return m_Collider != null ? m_Collider.gameObject : null;
            }
        }

        public Vector3 relativeVelocity
        {
            get { return m_RelativeVelocity; }
        }

        public ContactPoint[] contacts
        {
            get { return m_Contacts; }
        }
    }

    /// <summary>
    /// This enum has only two of Unity's four members. PhysicMaterial's combine fields start at 0,
    /// which Unity names Average and which has no name here.
    /// </summary>
    public enum PhysicMaterialCombine
    {
        Minimum = 2,
        Maximum = 3
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
        public float bounciness;
        public PhysicMaterialCombine frictionCombine;
        public PhysicMaterialCombine bounceCombine;

        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// This Cloth only holds randomAcceleration and simulates nothing, unlike Unity's Cloth.
    /// </summary>
    public class Cloth : Component
    {
        public Vector3 randomAcceleration;
    }
}
