// Stand-in for UnityEngine's Rigidbody (physics is inert but for velocity, gravity and forces), ForceMode,
// RigidbodyConstraints and RigidbodyInterpolation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        /// <summary>
        /// Only the rotation freezes are named here; Unity's enum also has None,
        /// FreezePositionX/Y/Z, FreezePosition and FreezeAll.
        /// </summary>
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }

    public enum RigidbodyInterpolation
    {
        /// <summary>
        /// Only Interpolate is named; Unity also has None and Extrapolate. The setting has no
        /// effect here, as Integrate writes the transform straight from the velocity.
        /// </summary>
        Interpolate = 1
    }

    public class Rigidbody : Component
    {
        private Vector3 m_Velocity;
        private Vector3 m_AngularVelocity;
        private bool m_IsKinematic;
        private bool m_Sleeping;
        private float m_RestTime;
        // Changes waiting for the next physics step: velocity changes (impulses) and accelerations (forces).
        private Vector3 m_PendingVelocity;
        private Vector3 m_PendingAcceleration;
        private Vector3 m_PendingAngularVelocity;
        private Vector3 m_PendingAngularAcceleration;

        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public float maxAngularVelocity = 7f;
        /// <summary>
        /// Stays at the local origin unless set; Unity works it out from the attached colliders.
        /// </summary>
        public Vector3 centerOfMass;
        /// <summary>
        /// Kept only as a value: Integrate never tests for contacts, so turning it off changes
        /// nothing.
        /// </summary>
        public bool detectCollisions = true;

        public Rigidbody()
        {
            Physics.Register(this);
        }

        internal override void EngineAwake()
        {
            Physics.Register(this);
        }

        internal override void EngineCloned(Component original)
        {
            Physics.Register(this);
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set
            {
                m_Velocity = value;
                if (value.sqrMagnitude > 0f)
                {
                    m_Sleeping = false;
                }
            }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set
            {
                m_AngularVelocity = value;
                if (value.sqrMagnitude > 0f)
                {
                    m_Sleeping = false;
                }
            }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set
            {
                if (m_IsKinematic && !value)
                {
                    m_Sleeping = false;
                }
                m_IsKinematic = value;
            }
        }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set
            {
                if (value)
                {
                    constraints |= RigidbodyConstraints.FreezeRotation;
                    m_AngularVelocity = Vector3.zero;
                }
                else
                {
                    constraints &= ~RigidbodyConstraints.FreezeRotation;
                }
            }
        }

        /// <summary>
        /// Reads and writes the transform at once; in Unity, setting the body's position updates
        /// the transform only after the next physics step.
        /// </summary>
        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public Vector3 worldCenterOfMass
        {
            get { return transform.TransformPoint(centerOfMass); }
        }

        /// <summary>
        /// Moves the transform at once, whether or not the body is kinematic; Unity applies
        /// MovePosition during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// As with MovePosition, the rotation is set at once rather than in the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic)
            {
                return;
            }
            m_Sleeping = false;
            switch (mode)
            {
                case ForceMode.Force:
                    m_PendingAcceleration += force / SafeMass;
                    break;
                case ForceMode.Acceleration:
                    m_PendingAcceleration += force;
                    break;
                case ForceMode.Impulse:
                    m_PendingVelocity += force / SafeMass;
                    break;
                case ForceMode.VelocityChange:
                    m_PendingVelocity += force;
                    break;
            }
        }

        public void AddForce(float x, float y, float z)
        {
            AddForce(new Vector3(x, y, z), ForceMode.Force);
        }

        public void AddRelativeForce(Vector3 force)
        {
            AddForce(transform.TransformDirection(force), ForceMode.Force);
        }

        // Torque acts on a unit inertia scaled by the mass (no inertia tensor here).
        public void AddTorque(Vector3 torque)
        {
            AddTorque(torque, ForceMode.Force);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (m_IsKinematic)
            {
                return;
            }
            m_Sleeping = false;
            switch (mode)
            {
                case ForceMode.Force:
                    m_PendingAngularAcceleration += torque / SafeMass;
                    break;
                case ForceMode.Acceleration:
                    m_PendingAngularAcceleration += torque;
                    break;
                case ForceMode.Impulse:
                    m_PendingAngularVelocity += torque / SafeMass;
                    break;
                case ForceMode.VelocityChange:
                    m_PendingAngularVelocity += torque;
                    break;
            }
        }

        public void AddTorque(float x, float y, float z, ForceMode mode)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        public void AddRelativeTorque(Vector3 torque)
        {
            AddTorque(transform.TransformDirection(torque), ForceMode.Force);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForce(force, ForceMode.Force);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), ForceMode.Force);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
        }

        // Pushes away from the explosion (shifted down by upwardsModifier), fading linearly to nothing at the radius;
        // a radius of 0 means full force at any distance.
        private void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 center = worldCenterOfMass;
            Vector3 origin = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
            Vector3 offset = center - origin;
            float distance = (center - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = offset.sqrMagnitude > 1e-12f ? offset / offset.magnitude : Vector3.up;
            AddForce(direction * (explosionForce * falloff), mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Vector3 min, max;
            if (!Physics.BodyBounds(this, out min, out max))
            {
                return position;
            }
            return Physics.Clamp(position, min, max);
        }

        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            List<RaycastHit> hits = Physics.Sweep(this, direction, maxDistance);
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit hit in hits)
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public RaycastHit[] SweepTestAll(Vector3 direction, float maxDistance)
        {
            return Physics.Sweep(this, direction, maxDistance).ToArray();
        }

        public void Sleep()
        {
            m_Sleeping = true;
            m_RestTime = 0f;
            m_Velocity = Vector3.zero;
            m_AngularVelocity = Vector3.zero;
            ClearPending();
        }

        public void WakeUp()
        {
            m_Sleeping = false;
        }

        public bool IsSleeping()
        {
            return m_Sleeping;
        }

        private float SafeMass
        {
            get { return mass > 0f ? mass : 1f; }
        }

        private void ClearPending()
        {
            m_PendingVelocity = Vector3.zero;
            m_PendingAcceleration = Vector3.zero;
            m_PendingAngularVelocity = Vector3.zero;
            m_PendingAngularAcceleration = Vector3.zero;
        }

        // One fixed step: gravity and the forces gathered since the last step change the velocity, drag slows it,
        // then the transform moves by it. Nothing collides.
        internal void Integrate(float dt, Vector3 gravity)
        {
            if (m_IsKinematic)
            {
                ClearPending();
                return;
            }
            if (m_Sleeping)
            {
                ClearPending();
                return;
            }
            bool pushed = m_PendingVelocity.sqrMagnitude > 0f || m_PendingAcceleration.sqrMagnitude > 0f
                || m_PendingAngularVelocity.sqrMagnitude > 0f || m_PendingAngularAcceleration.sqrMagnitude > 0f;

            Vector3 v = m_Velocity + m_PendingVelocity + m_PendingAcceleration * dt;
            if (useGravity)
            {
                v += gravity * dt;
            }
            v *= Mathf.Clamp01(1f - drag * dt);

            Vector3 w = m_AngularVelocity + m_PendingAngularVelocity + m_PendingAngularAcceleration * dt;
            w *= Mathf.Clamp01(1f - angularDrag * dt);
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            float maxW = maxAngularVelocity;
            if (maxW >= 0f && w.sqrMagnitude > maxW * maxW)
            {
                w = w / w.magnitude * maxW;
            }
            // Position freezes (2, 4, 8) are honoured by value: scenes may set them.
            int bits = (int)constraints;
            if ((bits & 2) != 0) v.x = 0f;
            if ((bits & 4) != 0) v.y = 0f;
            if ((bits & 8) != 0) v.z = 0f;

            m_Velocity = v;
            m_AngularVelocity = w;
            ClearPending();

            if (v.sqrMagnitude > 0f)
            {
                transform.position = transform.position + v * dt;
            }
            float speed = w.magnitude;
            if (speed > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * transform.rotation;
            }

            // As in the engine, a body falls asleep once it has rested for a while (0.4 s), not at once.
            if (!pushed && 0.5f * (v.sqrMagnitude + w.sqrMagnitude) < Physics.sleepThreshold)
            {
                m_RestTime += dt;
                if (m_RestTime >= 0.4f)
                {
                    m_Sleeping = true;
                    m_RestTime = 0f;
                }
            }
            else
            {
                m_RestTime = 0f;
            }
        }
    }
}
