// Stand-in for UnityEngine's joints (Joint, HingeJoint, FixedJoint, ConfigurableJoint) and their settings
// structs: inert, they keep what is set; nothing is constrained and no joint ever breaks.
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
    }

    public class FixedJoint : Joint
    {
    }

    // angle and velocity stay 0 unless set (tests set them to turn cranks and levers).
    public class HingeJoint : Joint
    {
        public JointLimits limits;
        public JointMotor motor;
        public bool useLimits;
        public bool useMotor;
        public float angle { get; set; }
        public float velocity { get; set; }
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
