/*
 * Lets the player pick up, carry, rotate and throw one tagged rigidbody in front of the camera.
 * While nothing is held, Update asks PlayerRaycaster each frame for the closest hit and records a
 * grabbable body and whether it is close enough to start. MousePressed then attaches a
 * ConfigurableJoint for rotation, moves the object's colliders to another layer and stores the
 * object's center of mass in camera space. FixedUpdate pushes the object toward that
 * camera-relative point and steers the joint's target rotation. ReleaseObject undoes every one of
 * these changes; it runs on button release, on a throw, on a call to StopHoldingObject, when the
 * object drifts too far or when it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using Obvaria;
using UnityEngine.Rendering;

public class GravityGunSingular : MonoBehaviour
{
    /// <summary>
    /// Read from the GravityGunNoRotate tag at grab time; when true, Update and FixedUpdate skip
    /// rotation input and joint target updates.
    /// </summary>
    private bool doNotRotateObject;

    public Vector3 wantedOffsetLocalSpace = new Vector3(0, 0, 0.5f);
    /// <summary>
    /// Used by both AddForce calls in MoveObject, not by the throw.
    /// </summary>
    [SerializeField]
    private ForceMode forceMode;
    /// <summary>
    /// Scales the position error into a force, e.g. an object 0.2 m from its hold point gets 0.2 *
    /// 150 = 30 before clamping.
    /// </summary>
    public float objectHoldingForceMultiplier = 150;
    /// <summary>
    /// Upper bound on that force's magnitude, applied before mass scaling.
    /// </summary>
    public float maxObjectHoldingForce = 300f;
    public float throwForceMultiplier = 350;
    /// <summary>
    /// Degrees of object rotation per unit of mouse delta while the action key is held.
    /// </summary>
    public float rotateSensitivity = 1;
    public float maxGrabDistance = 1;
    /// <summary>
    /// Compared squared against the center-of-mass distance each physics step; beyond it the object
    /// is dropped.
    /// </summary>
    public float maxDistanceToObject = 1f;
    /// <summary>
    /// Applied to the held body for the duration of the hold; the body's own setting is saved and
    /// restored on release.
    /// </summary>
    public RigidbodyInterpolation interpolation = RigidbodyInterpolation.Interpolate;
    /// <summary>
    /// These three values are passed to the camera's depth-of-field call when a grab starts.
    /// </summary>
    [SerializeField]
    private float dofFadeTime = 1f;
    [SerializeField]
    private float dofStartDistance = .2f;
    [SerializeField]
    private float dofEndDistance = 3f;
    

    public bool CanStart
    {
        get
        {
            return canStart;
        }
    }
    /// <summary>
    /// Returns null whenever nothing is held, even though pickupObject may still hold a hovered
    /// candidate.
    /// </summary>
    public Rigidbody CurrentObject
    {
        get
        {
            if (!isActive)
            {
                return null;
            }
            return pickupObject;
        }
    }

    public event System.Action<Rigidbody> PickedUpObject;
    public event System.Action ReleasedObject;

    /// <summary>
    /// Serves two roles: the hovered candidate while idle, written by CheckForInteractiveObject,
    /// and the held body while active.
    /// </summary>
    public Rigidbody pickupObject;
    private RaycastHit raycast;

    /// <summary>
    /// Rotation of the camera at grab time; RotateObject also multiplies mouse rotation into it, so
    /// manual rotation builds up across frames.
    /// </summary>
    private Quaternion initialCameraRotation;
    private GameObject player;
    private RigidbodyInterpolation originalInterpolation;
    /// <summary>
    /// Only the root object's layer is recorded, and on release every child collider is reset to
    /// this one value.
    /// </summary>
    private int originalLayer;
    /// <summary>
    /// Colliders of the held object are moved to this layer for the whole hold.
    /// </summary>
    private const int PlayerIgnoreCollisionsLayer = 9;
    private Transform cameraTransform;
    /// <summary>
    /// Bodies the player was standing on that were frozen by MoveObject; each is unfrozen when the
    /// player stops touching it or when the object is released.
    /// </summary>
    List<Rigidbody> rigidbodiesMadeKinematic = new List<Rigidbody>();

    private PlayerRaycaster playerRaycaster;
    private CharacterMotor motor;

    /// <summary>
    /// Has no effect if nothing is held.
    /// </summary>
    public void StopHoldingObject()
    {
        if (isActive)
        {
            ReleaseObject();
        }
    }

    /// <summary>
    /// Needs AssetManager.Player to exist; it adds a forwarder to the player so that the player's
    /// collision exits can unfreeze bodies in rigidbodiesMadeKinematic.
    /// </summary>
    void Start()
    {
        player = AssetManager.Player;
        playerRaycaster = player.GetComponent<PlayerRaycaster>();
        motor = player.GetComponent<CharacterMotor>();
        cameraBehaviour = AssetManager.CameraBehaviour;
        PhysicsEventForwarder playerColForwarder = player.AddComponent<PhysicsEventForwarder>();
        playerColForwarder.CollisionExit += PlayerCollisionExit;

        cameraTransform = AssetManager.MainCamera.transform;
    }

    /// <summary>
    /// Keeps cameraTransform pointing at the current main camera whenever the camera rig is
    /// swapped.
    /// </summary>
    private void Awake()
    {
        CameraRigReferences.Instance.OnRigChanged += RigChanged;
    }

    private void RigChanged(CameraRigReferences.RigState state)
    {
        cameraTransform = AssetManager.MainCamera.transform;
    }

    /// <summary>
    /// The Conditional attribute removes every call to this method unless UNITY_EDITOR is defined.
    /// It warns for each camera that is not uniformly scaled or whose lossy scale is neither 1 nor
    /// 0.8 within 0.0001.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void SanityCheck()
    {
        foreach (Camera camera in AssetManager.AllCameras)
        {
            if (camera == null)
            {
                continue;
            }

            if( !camera.transform.IsUniformlyScaled() )
            {
                Debug.LogWarning(string.Format("Camera '{0}' is not uniformly scaled!", camera.name), camera.gameObject);
            }

            Vector3 lossyScale = camera.transform.lossyScale;
            bool isVRScale = MathUtils.ApproximatelyEqual(lossyScale, Vector3.one * 0.8f, 0.0001f);
            bool isNonVRScale = MathUtils.ApproximatelyEqual(lossyScale, Vector3.one, 0.0001f);
            if (!isVRScale && !isNonVRScale)
            {
                Debug.LogWarning(string.Format("Camera '{0}'s scale is not 1 (scale={1}).", camera.name, lossyScale.ToString("N5")), camera.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns true when the release was handled here, so the caller can treat the input as
    /// consumed.
    /// </summary>
    public bool OnLeftMouseReleased()
    {
        if (isActive)
        {
            ReleaseObject();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pushes the object along the camera's forward direction with the default force mode before
    /// releasing it, e.g. 350 along forward with the default multiplier. The Sticky component is
    /// added only when the scene's console flag asks for it.
    /// </summary>
    public bool OnRightMousePressed()
    {
        if (isActive)
        {
            Vector3 forceToAdd = cameraTransform.forward;
            forceToAdd *= throwForceMultiplier;

            pickupObject.AddForce(forceToAdd);

            var consoleCommands = Find.FirstInScene<ConsoleCommands>();
            if( consoleCommands != null && consoleCommands.stickyThrownObjects )
            {
                pickupObject.gameObject.AddComponent<Sticky>();
            }

            ReleaseObject();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs canStart, which is set only by CheckForInteractiveObject on a close hit, so
    /// pickupObject is non-null here. It fails without side effects if the animation state machine
    /// refuses the GravityGun action state.
    /// </summary>
    public bool MousePressed()
    {
        if (!canStart)
        {
            return false;
        }
        if (!AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.GravityGun))
        {
            return false;
        }

        AssetManager.CameraBehaviour.DoF(dofFadeTime, dofStartDistance, dofEndDistance);
        GameObject manipulatedObject = pickupObject.gameObject;

        // After ReleaseObject destroys the component, the field compares equal to null, so the
        // next grab adds a fresh one.
        if (targetScript == null)
        {
            targetScript = manipulatedObject.AddComponent<GravityGunTargetScript>();
        }

        // The joint has no connected body, so it only drives the angle; position is handled by the
        // forces in MoveObject.
        targetJoint = manipulatedObject.AddComponent<ConfigurableJoint>();
        targetJoint.configuredInWorldSpace = true;
        targetJoint.rotationDriveMode = RotationDriveMode.XYAndZ;

        JointDrive angularDrive = new JointDrive
        {
            mode = JointDriveMode.Position,
            positionSpring = rotationSpring,
            positionDamper = rotationDamper,
            maximumForce = maxRotationForce,
        };
        targetJoint.angularXDrive = angularDrive;
        targetJoint.angularYZDrive = angularDrive;

        originalInterpolation = pickupObject.interpolation;
        pickupObject.interpolation = interpolation;

        doNotRotateObject = pickupObject.HasTag(Tag.GravityGunNoRotate);
        originalLayer = manipulatedObject.layer;

        // Pillows are handled through their parent: all colliders under the parent change layer,
        // and the pillow keeps its parent.
        bool isPillow = pickupObject.HasTag(Tag.Pillow);
        var iterationObject = isPillow ? manipulatedObject.transform.parent.gameObject : manipulatedObject;
        foreach (var coll in iterationObject.GetComponentsInChildren<Collider>())
        {
            coll.gameObject.layer = PlayerIgnoreCollisionsLayer;
        }

        initialCameraRotation = cameraTransform.rotation;
        // The offset is stored in camera space so the hold point follows the camera, e.g. an
        // object 1.5 m straight ahead gives an offset near (0, 0, 1.5).
        centerOfMassOffset = cameraTransform.InverseTransformPoint(pickupObject.worldCenterOfMass);

        // Heavier objects slow the mouse: by the default curve, up to 1 kg gives 1 and 5 kg gives
        // 0.6.
        float cameraSpeedModifier = objectMassToCameraSpeed.Evaluate(pickupObject.mass);
        AssetManager.CameraBehaviour.SetMouseSpeedModifier(cameraSpeedModifier);

        // Set before the event fires so that handlers already see CurrentObject.
        isActive = true;

        if (PickedUpObject != null)
        {
            PickedUpObject(pickupObject);
        }

        // Non-pillow objects are detached from any parent so they move on their own while held.
        if (manipulatedObject != null && !isPillow)
        {
            manipulatedObject.transform.parent = null;
        }
        return true;
    }

    /// <summary>
    /// Re-anchors the hold point to wherever the object is now, relative to the camera.
    /// </summary>
    public void RecalculateCenterOfMassOffset()
    {
        centerOfMassOffset = cameraTransform.InverseTransformPoint(pickupObject.worldCenterOfMass);
    }

    /// <summary>
    /// pickupObject is set for any grabbable hit, far or near, but canStart is true only for a
    /// close hit; with no grabbable hit, both are cleared.
    /// </summary>
    private void CheckForInteractiveObject()
    {
        if (playerRaycaster.HasHit)
        {
            raycast = playerRaycaster.ClosestHit;
            if (CanGrab(raycast.collider))
            {
                pickupObject = raycast.collider.attachedRigidbody;
                playerRaycaster.FoundInteractableObject();
                canStart = playerRaycaster.HasCloseHit;
                return;
            }
        }
        pickupObject = null;
        canStart = false;
    }

    /// <summary>
    /// Grabbing needs an attached rigidbody that carries the GravityGunPickup tag and is not
    /// kinematic.
    /// </summary>
    public bool CanGrab(Collider collider)
    {
        Rigidbody pickupObject = collider.attachedRigidbody;
        if (pickupObject != null && pickupObject.HasTag(Tag.GravityGunPickup) && !pickupObject.isKinematic)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// While something rotatable is held, pressing the action key locks both camera axes so the
    /// mouse delta goes to RotateObject instead; releasing the key unlocks them.
    /// </summary>
    void Update()
    {
        if (!isActive)
        {
            CheckForInteractiveObject();
            return;
        }
        else if (pickupObject != null && !doNotRotateObject)
        {
            if(InputHandler.IsActionPressed(KeybindingsMapper.Action.ActionKey))
            {
            cameraBehaviour.canControlCameraHorizontal.AddFlag(CameraBehaviour.CameraControlLockMasks.GravityGunSingular);
            cameraBehaviour.canControlCameraVertical.AddFlag(CameraBehaviour.CameraControlLockMasks.GravityGunSingular);
            }else if(InputHandler.IsActionReleased(KeybindingsMapper.Action.ActionKey))
            {
                cameraBehaviour.canControlCameraVertical.RemoveFlag(CameraBehaviour.CameraControlLockMasks.GravityGunSingular);
                cameraBehaviour.canControlCameraHorizontal.RemoveFlag(CameraBehaviour.CameraControlLockMasks.GravityGunSingular);
            }
        }
    }

    /// <summary>
    /// All movement runs here, in step with physics; a held object that has been destroyed triggers
    /// a release.
    /// </summary>
    public void FixedUpdate()
    {
        if (!isActive)
        {
            return;
        }
        if (pickupObject == null)
        {
            ReleaseObject();
            return;
        }

        Vector3 wanted = CalculatedWantedObjectPosition();
        Vector3 pickupObjWorldCenter = pickupObject.worldCenterOfMass;
        // E.g. with maxDistanceToObject 1, an object snagged 1.2 m from its hold point gives 1.44
        // > 1 and is dropped.
        if (Vector3Extension.DistanceSquared(wanted, pickupObjWorldCenter) > maxDistanceToObject * maxDistanceToObject)
        {
            Debug.Log("Gravity gun dropping object, too far away");
            ReleaseObject();
            return;
        }

        MoveObject(wanted);
        // Cutting velocity each step damps the motion that the spring-like force would otherwise
        // build up.
        pickupObject.velocity *= 0.5f;
        pickupObject.angularVelocity *= 0.75f;

        if (!doNotRotateObject)
        {
            if (InputHandler.IsActionHeld(KeybindingsMapper.Action.ActionKey))
            {
                RotateObject();
            }

            // Camera rotation since the grab, including any mouse rotation folded into
            // initialCameraRotation; the joint is driven to its inverse.
            Quaternion cameraDistance = cameraTransform.rotation * Quaternion.Inverse(initialCameraRotation);
            ChangeObjectRotation(cameraDistance);
        }
    }

    void ChangeObjectRotation(Quaternion wantedRotation)
    {
        Quaternion targetRotation = Quaternion.Inverse(wantedRotation);
        targetJoint.targetRotation = targetRotation;
    }

    /// <summary>
    /// Force is proportional to the distance between the center of mass and the target, e.g. error
    /// 0.4 m * 150 = 60 (under the 300 cap). A 0.5 kg body gets 30, while any body of 1 kg or more
    /// keeps the full 60.
    /// </summary>
    void MoveObject(Vector3 wantedPosition)
    {
        Vector3 ourCenterOfMass = pickupObject.worldCenterOfMass;
        Vector3 wDiff = wantedPosition - ourCenterOfMass;

        wDiff *= objectHoldingForceMultiplier;
        wDiff = Vector3.ClampMagnitude(wDiff, maxObjectHoldingForce);

        // Scale works to weigh objects
        float massScaling = Mathf.Min(1, pickupObject.mass);
        wDiff *= massScaling;

        RaycastHit hit;
        // When pushing upward and something lies within 0.05 m above, the upward part is capped at
        // 9.8.
        if (wDiff.y > 0 && pickupObject.SweepTest(Vector3.up, out hit, 0.05f))
        {
            wDiff.y = Mathf.Clamp(wDiff.y, float.MinValue, 9.8f);
        }

        // The sweep length is the force magnitude times the step, e.g. 300 * 0.02 = 6 m. A
        // non-kinematic body the grounded player stands on that lies in the path is frozen, so
        // pushing into it does not move the player's footing.
        float sweepTestDistance = wDiff.magnitude * Time.fixedDeltaTime;
        if (motor.IsGrounded && pickupObject.SweepTest(wDiff, out hit, sweepTestDistance) && hit.rigidbody != null
           && motor.IsPlayerStandingOnRigidBody(hit.rigidbody) && !hit.rigidbody.isKinematic)
        {
            hit.rigidbody.isKinematic = true;
            rigidbodiesMadeKinematic.Add(hit.rigidbody);
        }

        pickupObject.AddForce(wDiff, forceMode);
        pickupObject.AddForce(-wDiff * -0.1f, forceMode);

        /* The above forces are based off our object's world center of mass, so don't apply any torque */
    }

    /// <summary>
    /// Unfreezes a body that MoveObject froze as soon as the player stops touching it.
    /// </summary>
    void PlayerCollisionExit(Collision col)
    {
        if (col.rigidbody != null && rigidbodiesMadeKinematic.Contains(col.rigidbody))
        {
            rigidbodiesMadeKinematic.Remove(col.rigidbody);
            col.rigidbody.isKinematic = false;
        }
    }

    /// <summary>
    /// Horizontal mouse movement yaws and vertical movement pitches (negated) the stored rotation,
    /// which FixedUpdate then turns into the joint target.
    /// </summary>
    void RotateObject()
    {
        Vector2 mouse = InputHandler.CurrentMouseDelta * rotateSensitivity;
        initialCameraRotation *= Quaternion.Euler(-mouse.y, mouse.x, 0);
    }

    /// <summary>
    /// Can be called with pickupObject already null, as FixedUpdate does; the object-specific
    /// restore is then skipped, while camera, animation and frozen-body state are still reset. The
    /// event fires last, after all state is restored.
    /// </summary>
    private void ReleaseObject()
    {
        if (targetScript != null)
        {
            Destroy(targetScript);
        }
        if (targetJoint != null)
        {
            Destroy(targetJoint);
        }
        if (pickupObject != null)
        {
            pickupObject.interpolation = originalInterpolation;
            bool isPillow = pickupObject.HasTag(Tag.Pillow);
            var iterationObject = isPillow ? pickupObject.transform.parent.gameObject : pickupObject.gameObject;
            foreach (var coll in iterationObject.GetComponentsInChildren<Collider>())
            {
                coll.gameObject.layer = originalLayer;
            }

            // Also restores the root layer, which for a pillow is not under the parent that the
            // loop walked.
            pickupObject.gameObject.layer = originalLayer;

            if (!isPillow)
            {
                pickupObject.transform.parent = null;
            }
        }

        AssetManager.CameraBehaviour.SetMouseSpeedModifier(1f);
        foreach (var frozenBody in rigidbodiesMadeKinematic)
        {
            if (frozenBody != null)
            {
                frozenBody.isKinematic = false;
            }
        }
        // Cleared so that a later collision exit does not touch bodies already unfrozen here.
        rigidbodiesMadeKinematic.Clear();

        pickupObject = null;
        isActive = false;
        cameraBehaviour.canControlCameraVertical.RemoveFlag(CameraBehaviour.CameraControlLockMasks.GravityGunSingular);
        cameraBehaviour.canControlCameraHorizontal.RemoveFlag(CameraBehaviour.CameraControlLockMasks.GravityGunSingular);
        AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.GravityGun);
        AssetManager.CameraBehaviour.ResetDoF(0.1f);

        if (ReleasedObject != null)
        {
            ReleasedObject();
        }
    }

    /// <summary>
    /// Spring, damper and force cap of the joint's angular drive built in MousePressed.
    /// </summary>
    [SerializeField]
    private float rotationSpring = 1;
    [SerializeField]
    private float rotationDamper;
    [SerializeField]
    private float maxRotationForce = 1;
    [SerializeField]
    private AnimationCurve objectMassToCameraSpeed = new AnimationCurve(
        new Keyframe(0, 1),
        new Keyframe(1f, 1),
        new Keyframe(5f, 0.6f)
    );
    private bool isActive;
    private GravityGunTargetScript targetScript;
    private ConfigurableJoint targetJoint;
    private CameraBehaviour cameraBehaviour;

    /// <summary>
    /// Maps the stored camera-space offset to a world point using the camera's current pose.
    /// </summary>
    public Vector3 CalculatedWantedObjectPosition()
    {
        return cameraTransform.TransformPoint(centerOfMassOffset);
    }

    /// <summary>
    /// MousePressed overwrites originalLayer, so this only takes effect when called during a hold,
    /// before release.
    /// </summary>
    public void OverrideLayerReset(int layerToResetTo)
    {
        originalLayer = layerToResetTo;
    }

    private Vector3 centerOfMassOffset;
    /// <summary>
    /// True only when the hovered grabbable hit is also a close hit; it gates MousePressed.
    /// </summary>
    private bool canStart;


}
