using UnityEngine;

// Class can be used to simulate attaching a mouse cursor to an object
/// <summary>
/// Puts a lever in 'holding' mode when hovering and clicking. 
/// Updates the lever physics by sending the mouse position as a force on the object
/// </summary>
public class RotationalLever : MonoBehaviour
{
    // used as a cursor
    [SerializeField] private Transform forceApplicationPoint;
    private PlayerRaycaster raycaster;
    private Rigidbody rb;
    private HingeJoint hinge;
    // local rotation of the lever before any limit offset is applied
    private Quaternion initialLocalRotation;
    // true while the lever is being held
    private bool isCurrentlyHolding;
    // reference to camera transform. Set by RigChanged
    // Used to calculate the force vector. 
    private Transform cameraTransform;
    // multiplier for vector to make lever move
    [SerializeField] private float forceMultiplier = 20f;

    public float Ratio
    {
        // Maps the hinge angle from its limit range onto -1..1, e.g. limits -30..30 and angle 15
        // gives 0.5.
        get { return Obvaria.MathUtils.ConvertRange(hinge.limits.min, hinge.limits.max, -1, 1, hinge.angle); }
    }

    private void OnEnable()
    {
        cameraTransform = AssetManager.MainCamera.transform;
        // reference to the object that makes rays from camera
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        // lever
        rb = GetComponent<Rigidbody>();
        // our lever is a hinge joint
        hinge = GetComponent<HingeJoint>();
        //set the lever automatically to the edge
        // extend the lever so it gets into the correct angle.
        Vector3 axis = hinge.axis * hinge.limits.min;
        // Adds the min-limit offset along the hinge axis to the initial local Euler angles, so the
        // lever starts resting at its minimum limit each time it is enabled.
        axis.x = initialLocalRotation.eulerAngles.x + axis.x;
        axis.y = initialLocalRotation.eulerAngles.y + axis.y;
        axis.z = initialLocalRotation.eulerAngles.z + axis.z;
        transform.localRotation = Quaternion.Euler(axis);

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
    }

    private void Awake()
    {
        initialLocalRotation = transform.localRotation;
        // Subscribed in Awake rather than OnEnable so the handler is added once per instance; the
        // camera reference is refreshed whenever the rig changes.
        Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
    }

    private void RigChanged(CameraRigReferences.RigState state)
    {
        // update camera trasnform when needed
        cameraTransform = AssetManager.MainCamera.transform;
    }

    private void FixedUpdate()
    {
        // If we are holding, then update the Physics
        if(isCurrentlyHolding)
        {
            // Forces are applied in FixedUpdate so they stay in step with physics; input polling
            // for press and release stays in Update.
            HandleInput();
        }
    }

    private void Update()
    {
        // are we already holding the cursor?
        if(isCurrentlyHolding)
        {
            // if we click and LMB is not HELD, we can stop holding
            if(InputHandler.GetKeyStateForAction(KeybindingsMapper.Action.LeftMouse) != InputHandler.KeyState.KeyHeld)
            {
                // Holding ends as soon as the left mouse is in any state other than held,
                // including the frame it is released.
                StopHolding();
            }
        }
        else
        {
            // Are we allowed to start a animation?
            if(raycaster.TryClickObject(rb) && AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.CustomAnimation))
            {
                // Holding starts only if the click hits this rigidbody and the animation state
                // machine grants the custom-animation action state; StopHolding must leave that
                // same state.
                StartHolding();
            }
        }
    }

    private void StartHolding()
    {
        isCurrentlyHolding = true;
        // disable camera movement stuff
        CustomAnimation.DisableCameraMovement();
    }

    private void StopHolding()
    {
        isCurrentlyHolding = false;
        // re-enable movement
        AnimationStateMachine.LeaveActionState(
            AnimationStateMachine.ActionState.CustomAnimation);
        // renable stuff
        CustomAnimation.EnableCameraMovement();
    }

    // applies a force to object
    private void HandleInput()
    {
        // get current mouse delta
        Vector2 delta = InputHandler.AverageMouseDelta;
        // Get the camera orientation to the mouse to find out in which direction
        // the object should move
        // - normalize - vector can be added to objects as normal 
        // force - makes it so the object goes slowly to a stop once we stop moving mouse. 
        Vector3 cameraDelta = cameraTransform.rotation * new Vector3(delta.x, delta.y, 0);
        // After normalizing, force magnitude is always forceMultiplier whatever the mouse speed; a
        // zero delta stays zero and adds no force.
        cameraDelta.Normalize();
        rb.AddForceAtPosition(cameraDelta * forceMultiplier, forceApplicationPoint.position);
    }
}
