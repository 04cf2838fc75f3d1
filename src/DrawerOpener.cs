/*
 * Lets the player grab a drawer-tagged rigidbody found by the player's raycast and pull it open.
 * While no drawer is held, Update runs CheckForDrawer each frame to pick the target and set
 * CanStart. OnMousePressed records the hit point in both the drawer's and the player's local
 * frames, makes the drawer non-kinematic and raises StartedOpeningDrawer. FixedUpdate then pushes
 * the drawer each physics step, either toward the grab point (GravityGun) or along the mouse
 * motion (AmnesiaStyle). StopInteractingWithDrawer restores the drawer's kinematic flag, and
 * Update ends the grab only after the left mouse button is released.
 */
using System;
using UnityEngine;

public class DrawerOpener : MonoBehaviour {
    private Rigidbody drawer;
    private ConfigurableJoint drawerJoint;

    /// <summary>
    /// Target grab point in the player's local space; each successful press overwrites it with the
    /// hit point, so the pull starts at zero offset.
    /// </summary>
    private Vector3 wantedPoint = new Vector3(0, .7f, .5f);
    /// <summary>
    /// Grab point with the drawer's rotation removed, so RayHitPositionOnDrawer can follow the
    /// drawer as it slides or turns.
    /// </summary>
    private Vector3 unrotatedLocalPointOnDrawer;
    private bool canStart;
    private bool isActive;
    [SerializeField]
    private float forceMultiplier = 5f;
    [SerializeField]
    private float playerMovementForceMultiplier = 20;
    [SerializeField]
    private bool usePlayerMovement = true;
    /// <summary>
    /// Kinematic state saved on press and put back by StopInteractingWithDrawer.
    /// </summary>
    private bool originalIsKinematic;

    [SerializeField]
    private OpenMode openMode;

    private CameraBehaviour cameraBehaviour;
    private PlayerRaycaster playerRaycaster;
    private CharacterMotor motor;
    private Transform mainCamera;

    public event Action<Rigidbody> StartedOpeningDrawer;

    public bool IsActive { get { return isActive; } }
    public bool CanStart { get { return canStart; } }

    private Vector3 RayHitPositionOnDrawer {
        get {
            // Re-applies the drawer's current pose to the stored point, e.g. drawer at (1,0,0),
            // unrotated, local point (0,0,0.2) gives world (1,0,0.2).
            return drawer.position + drawer.rotation * unrotatedLocalPointOnDrawer;
        }
    }
    private Vector3 OffsetFromWantedPosition {
        get {
            // This is zero right after a press and grows as the player moves or turns away from
            // where the drawer was grabbed.
            Vector3 wantedWorldPoint = transform.position + transform.rotation * wantedPoint;
            return wantedWorldPoint - RayHitPositionOnDrawer;
        }
    }

    void Start() {
        cameraBehaviour = AssetManager.CameraBehaviour;
        playerRaycaster = GetComponent<PlayerRaycaster>();
        motor = GetComponent<CharacterMotor>();
        mainCamera = AssetManager.MainCamera.transform;
    }

    /// <summary>
    /// Set when a grab stops; it blocks FixedUpdate forces and OnMouseReleased until Update sees
    /// the left mouse button up.
    /// </summary>
    private bool waitForMouseRelease;

    public bool OnMousePressed() {
        // The short-circuit means the DrawerOpen action state is only requested once a close hit
        // exists and CheckForDrawer has accepted a drawer.
        if (!playerRaycaster.HasCloseHit || !canStart || !AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.DrawerOpen)) {
            return false;
        }

        RaycastHit hit = playerRaycaster.ClosestHit;
        Vector3 rayHitPosition = hit.point - drawer.position;
        unrotatedLocalPointOnDrawer = Quaternion.Inverse(drawer.rotation) * rayHitPosition;
        // Both points come from the same world hit, so OffsetFromWantedPosition is zero on the
        // first physics step.
        wantedPoint = Quaternion.Inverse(transform.rotation) * (hit.point - transform.position);

        // The flags added here are removed by Update once the button is released.
        if (openMode == OpenMode.AmnesiaStyle) {
            cameraBehaviour.canControlCameraHorizontal.AddFlag(128);
            cameraBehaviour.canControlCameraVertical.AddFlag(128);
        }

        originalIsKinematic = drawer.isKinematic;
        // Forces from AddForce in FixedUpdate only move a non-kinematic body.
        drawer.isKinematic = false;
        isActive = true;
        if (StartedOpeningDrawer != null) {
            StartedOpeningDrawer(drawer);
        }
        return true;
    }

    #region public methods

    public enum OpenMode {
        GravityGun,
        AmnesiaStyle
    }

    public bool OnMouseReleased() {
        // Returns false when a stop from FixedUpdate already ran, so the release is not handled
        // twice.
        if (!IsActive || waitForMouseRelease) {
            return false;
        }
        StopInteractingWithDrawer();
        return true;
    }

    /// <summary>
    /// isActive stays true here; Update clears it after the release, so CheckForDrawer does not
    /// replace the drawer mid-grab.
    /// </summary>
    public void StopInteractingWithDrawer() {
        AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.DrawerOpen);
        waitForMouseRelease = true;
        drawer.isKinematic = originalIsKinematic;
    }

    #endregion

    private void CheckForDrawer() {
        // Reset on each call, so a frame without a matching hit leaves no target.
        canStart = false;
        drawer = null;
        //find a drawer
        if (playerRaycaster.HasHit) {
            RaycastHit hit = playerRaycaster.ClosestHit;
            MultiTag tag = hit.collider.FindComponentInParentsAndSelf<MultiTag>(10);
            if (tag == null || !tag.HasTag(Tag.Drawer)) {
                return;
            }
            // A drawer the player is standing on is never offered.
            if (motor.IsPlayerStandingOnRigidBody(hit.rigidbody)) {
                return;
            }
            drawer = tag.GetComponent<Rigidbody>();
            drawerJoint = tag.GetComponent<ConfigurableJoint>();
            playerRaycaster.FoundInteractableObject();
            // Any hit can select a drawer, but starting needs a close hit.
            canStart = playerRaycaster.HasCloseHit;
        }
    }

    // Update is called once per frame
    void Update() {
        // Release is handled before the scan, so the same frame can already look for a new drawer.
        if (waitForMouseRelease && !InputHandler.IsActionHeld(KeybindingsMapper.Action.LeftMouse)) {
            isActive = false;
            waitForMouseRelease = false;

            if (openMode == OpenMode.AmnesiaStyle) {
                cameraBehaviour.canControlCameraHorizontal.RemoveFlag(128);
                cameraBehaviour.canControlCameraVertical.RemoveFlag(128);
            }
        }

        if (!isActive) {
            CheckForDrawer();
        }
    }

    // FixedUpdate is called once per fixed framerate frame
    void FixedUpdate() {
        if (!isActive || drawer == null || waitForMouseRelease) {
            return;
        }

        // Ends the grab if the tag is gone or something else made the drawer kinematic.
        if (!drawer.HasTag(Tag.Drawer) || drawer.isKinematic) {
            StopInteractingWithDrawer();
            return;
        }

        if (motor.IsPlayerStandingOnRigidBody(drawer)) {
            StopInteractingWithDrawer();
            return;
        }

        if (openMode == OpenMode.GravityGun) {
            //DRAW FOR DEBUG
            Debug.DrawRay(RayHitPositionOnDrawer, Vector3.up, Color.green);

            Vector3 offsetFromWantedPosition = OffsetFromWantedPosition;
            // Keeps only the offset component along the joint axis, measured in the drawer's frame;
            // e.g. local offset (1,2,3) with axis (1,0,0) gives (1,0,0).
            offsetFromWantedPosition = drawer.rotation * (Quaternion.Inverse(drawer.rotation) * offsetFromWantedPosition).Mul(drawerJoint.axis);
            // Force grows with the axis offset, e.g. 0.2 along the axis times multiplier 5 gives
            // 1.
            drawer.AddForce(offsetFromWantedPosition * forceMultiplier);
        } else if (openMode == OpenMode.AmnesiaStyle) {
            Vector2 mouseDelta = InputHandler.CurrentMouseDelta.normalized;
            Vector3 mouseDirection = new Vector3(mouseDelta.x, 0, mouseDelta.y);
            Vector3 correctDirection = drawer.rotation * drawerJoint.axis;
            // Scale is a per-component product; when the mouse direction has almost no share on
            // the joint axis, it is rotated into the frame that looks along that axis.
            if (Vector3.Scale(mouseDirection, correctDirection).sqrMagnitude < 0.01f) {
                mouseDirection = Quaternion.LookRotation(correctDirection) * mouseDirection;
            }

            Vector3 mainCamEulerAngles = mainCamera.eulerAngles;
            // Keeping only yaw maps mouse motion onto the horizontal directions the camera faces.
            mainCamEulerAngles.x = mainCamEulerAngles.z = 0;
            Quaternion mainCamYawRotation = Quaternion.Euler(mainCamEulerAngles);
            mouseDirection = mainCamYawRotation * mouseDirection;
            drawer.AddForce(mouseDirection * forceMultiplier);
        }

        if (usePlayerMovement) {
            MoveDrawerWithPlayerMovement();
        }

        drawer.velocity *= 0.9f; //air resistance 10%

        Ray ray = playerRaycaster.RaycastRay;
        Vector3 closestPointToRay = drawer.ClosestPointOnBounds(ray.origin);
        float distanceSquared = closestPointToRay.DistanceSquared(ray.origin);
        // Stops when the drawer's bounds lie beyond 1.5 times the interaction range from the ray
        // origin, e.g. range 2 gives margin 3, compared as squared distance 9.
        float margin = playerRaycaster.maxDistanceForInteraction * 1.5f;
        if (distanceSquared > margin*margin) {
            StopInteractingWithDrawer();
        }
    }

    private void MoveDrawerWithPlayerMovement() {
        drawer.AddForce(motor.PlayerVelocity * playerMovementForceMultiplier);
    }
}
