// Stand-in for UnityEngine's joints (Joint, HingeJoint, FixedJoint, ConfigurableJoint) and their settings
// structs. Limits, motors, drives and breakTorque are kept as set and do nothing. The engine's part, in each physics
// step after the bodies moved (Physics.Step):
// - A joint begins when it awakes (or when its connectedBody changes): it notes its body's rotation and the world
//   place of its anchor, both relative to the connected body (or the world).
// - A joint with a finite breakForce holds its body's anchor at that place: the body is put back and stopped. The
//   force it takes is the body's mass * the distance it was pulled off / fixedDeltaTime^2; once that exceeds
//   breakForce, OnJointBreak(force) goes to the joint's GameObject and the joint is destroyed at once.
// - HingeJoint.angle is the body's turn about the joint's axis (in the body's own space) since the joint began,
//   relative to the connected body (or the world), in degrees from -180 to 180 (a turn by Quaternion.AngleAxis(a,
//   axis) reads a); velocity is its change over the last physics step, in degrees a second.
using System;

namespace UnityEngine
{
    public struct JointLimits
    {
        public float min;
        public float max;
    }

    public struct JointMotor
    {
        public float force;
        public float targetVelocity;
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public struct SoftJointLimitSpring
    {
        public float spring;
        public float damper;
    }

    public enum JointDriveMode
    {
        Position = 1
    }

    public struct JointDrive
    {
        public JointDriveMode mode;
        public float positionSpring;
        public float positionDamper;
        public float maximumForce;
    }

    public enum ConfigurableJointMotion
    {
        Locked = 0,
        Limited = 1
    }

    public enum RotationDriveMode
    {
        XYAndZ = 0
    }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 axis = new Vector3(1f, 0f, 0f);
        public Vector3 anchor;
        public bool autoConfigureConnectedAnchor = true;
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;

        private Rigidbody m_Against;
        private Quaternion m_StartRotation = Quaternion.identity;
        private Vector3 m_HeldAnchor;

        internal override void EngineAwake()
        {
            Begin();
            Physics.Register(this);
        }

        internal override void EngineCloned(Component original)
        {
            Physics.Register(this);
        }

        private void Begin()
        {
            m_Against = connectedBody;
            m_StartRotation = Relative(transform.rotation);
            Vector3 held = transform.TransformPoint(anchor);
            m_HeldAnchor = (object)m_Against != null ? m_Against.transform.InverseTransformPoint(held) : held;
        }

        private Quaternion Relative(Quaternion rotation)
        {
            return (object)m_Against != null ? Quaternion.Inverse(m_Against.transform.rotation) * rotation : rotation;
        }

        // The body's turn since the joint began, in the body's own space.
        internal Quaternion Turn()
        {
            return Quaternion.Inverse(m_StartRotation) * Relative(transform.rotation);
        }

        internal virtual void Step(float dt)
        {
            if (!ReferenceEquals(m_Against, connectedBody))
            {
                Begin();
            }
            Rigidbody body = GetComponent<Rigidbody>();
            if (float.IsPositiveInfinity(breakForce) || body == null || body.isKinematic)
            {
                return;
            }
            Vector3 held = (object)m_Against != null ? m_Against.transform.TransformPoint(m_HeldAnchor) : m_HeldAnchor;
            Vector3 pull = held - transform.TransformPoint(anchor);
            float force = body.mass * pull.magnitude / (dt * dt);
            if (force > breakForce)
            {
                gameObject.SendMessage("OnJointBreak", force, SendMessageOptions.DontRequireReceiver);
                DestroyImmediate(this);
                return;
            }
            transform.position = transform.position + pull;
            body.velocity = Vector3.zero;
        }
    }

    public class FixedJoint : Joint
    {
    }

    public class HingeJoint : Joint
    {
        public JointLimits limits;
        public JointMotor motor;
        public bool useLimits;
        public bool useMotor;
        private float m_LastAngle;
        private float m_Velocity;

        public float angle
        {
            get
            {
                Quaternion turn = Turn();
                Vector3 a = axis.normalized;
                float along = turn.x * a.x + turn.y * a.y + turn.z * a.z;
                return Mathf.DeltaAngle(0f, 2f * Mathf.Atan2(along, turn.w) * Mathf.Rad2Deg);
            }
        }

        public float velocity
        {
            get { return m_Velocity; }
        }

        internal override void Step(float dt)
        {
            base.Step(dt);
            float now = angle;
            m_Velocity = Mathf.DeltaAngle(m_LastAngle, now) / dt;
            m_LastAngle = now;
        }
    }

    public class ConfigurableJoint : Joint
    {
        public Vector3 secondaryAxis = new Vector3(0f, 1f, 0f);
        public ConfigurableJointMotion xMotion;
        public ConfigurableJointMotion yMotion;
        public ConfigurableJointMotion zMotion;
        public ConfigurableJointMotion angularXMotion;
        public ConfigurableJointMotion angularYMotion;
        public ConfigurableJointMotion angularZMotion;
        public SoftJointLimit linearLimit;
        public SoftJointLimitSpring linearLimitSpring;
        public bool configuredInWorldSpace;
        public RotationDriveMode rotationDriveMode;
        public JointDrive angularXDrive;
        public JointDrive angularYZDrive;
        public JointDrive xDrive;
        public JointDrive yDrive;
        public JointDrive zDrive;
        public Quaternion targetRotation = Quaternion.identity;
    }
}
