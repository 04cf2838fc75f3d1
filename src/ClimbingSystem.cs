/*
 * Detects a climbable ledge in front of the character and runs a timed climb onto it. TryStart
 * first claims the Climb action state. CanStartClimbing then casts two forward spheres and two
 * downward rays to fill the shared climb-point fields, and rejects the attempt if a sphere cast
 * along the climb path hits something. StartClimbing runs DoClimbSequence as a coroutine: it turns
 * off physics contact and the motor, slides the body to a start position and plays the climb
 * animation. If jump is released early it reverses the animation; otherwise it applies the hip
 * offset and restores control. CalculateClimbPoints must fill the climb-point fields before any
 * start-position calculation reads them.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Obvaria;
using UnityEngine;

[Serializable, RequireComponent(typeof(Rigidbody))]
public class ClimbingSystem : MonoBehaviour
{
    /// <summary>
    /// Raised at the start of every climb sequence, before collisions and the motor are switched
    /// off.
    /// </summary>
    public event Action StartedClimb;
    /// <summary>
    /// Raised only when a climb is cancelled, as the animation starts playing backwards.
    /// </summary>
    public event Action StopClimb;

    /// <summary>
    /// True from the start of DoClimbSequence until its last step; TryStart and CanStartClimbing
    /// refuse a second climb while it is set.
    /// </summary>
    public bool IsClimbing { get; private set; }

    public SphereCastDetails upper;

    /// <summary>
    /// Climb-point state written by CalculateClimbPoints and read by the start-position
    /// calculations; the left and right points keep their earlier values when a later query fails.
    /// </summary>
    private Vector3 climbPointLeft;
    private Vector3 climbPointRight;
    private Vector3 climbPointMiddle;
    /// <summary>
    /// Horizontal normal of the plane through both climb points; the player is rotated to look
    /// along it.
    /// </summary>
    private Vector3 climbPointNormal;
    private Quaternion climbPointForward;

    /// <summary>
    /// Sideways distance of each hand cast from the body centre; 0.15 puts the two casts 0.3 apart.
    /// </summary>
    public float handLeftRightOffset = 0.15f;

    /// <summary>
    /// Seconds the iTween move and rotate take to bring the body to the start position.
    /// </summary>
    public float moveRotateIntoPlaceDuration = 0.5f;
    /// <summary>
    /// Fraction of the climb clip during which releasing jump cancels it; 0.3 of a 2 s clip gives a
    /// 0.6 s window and leaves 1.4 s afterwards.
    /// </summary>
    public float cancelableRatioOfAnimation = 0.3f;
    /// <summary>
    /// Distance the start position is stepped back from the ledge midpoint along the character's
    /// forward axis.
    /// </summary>
    public float distanceFromObject = 0.2f;
    /// <summary>
    /// Camera yaw limit in degrees, applied on both sides while climbing.
    /// </summary>
    [SerializeField] private float maxHorizontalFreeLook = 20.0f;

    private AnimationState climbAnimation;
    private AnimationState climbRepositionAnimation;
    private Animation thisAnimation;

    private bool canStartClimbing;
    private CharacterMotor motor;
    private Rigidbody rb;
    /// <summary>
    /// Hip movement from start to end of a climb in the character's local space; once rotated, it
    /// is added to the position when the climb ends and also sets the path tested for obstacles.
    /// </summary>
    [SerializeField]public Vector3 unrotatedDeltaHipPositonNormal;
    /// <summary>
    /// Set by OnJumpReleased and cleared when a sequence begins; it is read only right after the
    /// cancelable window, so a release later in the climb does not stop it.
    /// </summary>
    private bool cancelClimbing;

    private const int playerIgnoreCollisionsLayer = 9;
    private const int playerLayer = 8;

    /// <summary>
    /// Every layer except the player layer (8) and the player-ignore-collisions layer (9): ~(0x100
    /// | 0x200) clears exactly those two bits.
    /// </summary>
    private const int noPlayerRagdollMask = ~(
            (1 << playerLayer) |
            (1 << playerIgnoreCollisionsLayer)
        );

    /// <summary>
    /// Logs each of the two named clips that the Animation component does not provide.
    /// </summary>
    private void CheckForMissingAnimations()
    {
        if (climbAnimation == null)
        {
            Debug.LogError("Missing reference to animation " + "Kid_Climb");
        }

        if (climbRepositionAnimation == null)
        {
            Debug.LogError("Missing reference to animation " + "Kid_Climb_Reposition");
        }
    }


    /// <summary>
    /// Caches the animation states and components; the warning fires when the hip delta is shorter
    /// than about 0.32 units, because its squared length is compared with 0.1.
    /// </summary>
    private void OnEnable()
    {
        thisAnimation = GetComponent<Animation>();
        climbAnimation = thisAnimation["Kid_Climb"];
        climbRepositionAnimation = thisAnimation["Kid_Climb_Reposition"];
        CheckForMissingAnimations();
        climbAnimation.Reset();
        motor = GetComponent<CharacterMotor>();
        rb = GetComponent<Rigidbody>();

        if (unrotatedDeltaHipPositonNormal.sqrMagnitude < 0.1f)
        {
            Debug.LogWarning("[ClimbingSystem] You probably need to click the button in the ClimbingSystem inspector to make climbing work.");
        }

        this.VerifyAllReferences();
    }

    /// <summary>
    /// Returns true when the release was used to request cancelling an active climb, and false
    /// otherwise.
    /// </summary>
    public bool OnJumpReleased()
    {
        if (IsClimbing)
        {
            cancelClimbing = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Attempts a climb only while the motor reports a jump in progress; returns whether a climb
    /// started.
    /// </summary>
    public bool OnJumpHeld()
    {
        if (GetComponent<CharacterMotor>().IsCurrentlyJumping)
        {
            return TryStart();
        }

        return false;
    }

    /// <summary>
    /// The Climb action state is claimed before the ledge query and released again if no climb
    /// starts, so a failed attempt does not leave the state machine holding it; after a successful
    /// start, RestoreAfterClimbing releases it.
    /// </summary>
    public bool TryStart()
    {
        if (IsClimbing)
        {
            return false;
        }

        if (!AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.Climb))
        {
            return false;
        }

        if (CanStartClimbing(upper))
        {
            StartClimbing(upper);
            return true;
        }

        AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.Climb);
        return false;
    }

    /// <summary>
    /// Starts the sequence without any checks; callers run CanStartClimbing first so that the
    /// climb-point fields are current.
    /// </summary>
    public void StartClimbing(SphereCastDetails info)
    {
        StartCoroutine(DoClimbSequence(info));
    }

    /// <summary>
    /// CalculateClimbPoints must run first, because it sets canStartClimbing and the points that
    /// the obstacle test builds its path from.
    /// </summary>
    public bool CanStartClimbing(SphereCastDetails info)
    {
        if (IsClimbing)
        {
            return false;
        }

        CalculateClimbPoints(info);

        if (AreObstaclesInTheWay())
        {
            return false;
        }

        return canStartClimbing;
    }

    /// <summary>
    /// Tests the path from the start position to where the hips end up. A sphere of half the
    /// capsule radius is cast horizontally, for the horizontal length of the move, from a point 1.4
    /// times the vertical rise above the start. With a rotated delta of (0, 1, 0.5), the cast
    /// starts 1.4 above the start and travels 0.5.
    /// </summary>
    private bool AreObstaclesInTheWay()
    {
        Transform t = transform;

        Vector3 startNormal = CalculateStartPositionNormalClimb();
        Vector3 endNormal = startNormal + (t.rotation * this.unrotatedDeltaHipPositonNormal);

        Vector3 startEndNormalDistance = endNormal - startNormal;

        Vector3 verticalDistance = new Vector3(0f, startEndNormalDistance.y, 0f);
        Vector3 horizontalDistance = new Vector3(startEndNormalDistance.x, 0f, startEndNormalDistance.z);

        Ray verticalUpRay = new Ray(startNormal, verticalDistance.normalized);
        // The vertical ray only supplies the origin; the 1.4 factor places the horizontal cast
        // above the height the hips reach.
        Ray horizontalForwardCast = new Ray(verticalUpRay.origin + (verticalDistance * 1.4f), horizontalDistance.normalized);
        float sphereCastRadius = GetComponent<CapsuleCollider>().radius * 0.5f;
        int noPlayerMask = Layer.MaskIgnore(playerLayer);
        bool isObstacleInWay = Physics.SphereCast(horizontalForwardCast, sphereCastRadius, out RaycastHit rch, horizontalDistance.magnitude , noPlayerMask);

        return isObstacleInWay;
    }

    /// <summary>
    /// Sequence: collisions and motor off, tween to the start position, wait through the cancelable
    /// part of the clip. It then either reverses the clip and snaps back to the start, or waits out
    /// the rest of the clip, applies the hip delta and fades out the reposition animation.
    /// </summary>
    private IEnumerator DoClimbSequence(SphereCastDetails info)
    {
        if (StartedClimb != null)
        {
            StartedClimb();
        }

        // this disables collisions between the characters capsulecollider and the environment
        rb.detectCollisions = false;
        motor.enabled = false;

        IsClimbing = true;
        Vector3 playerStartPosition = InitializeClimbingAndCalculatePlayerPosition();

        cancelClimbing = false;
        yield return StartCoroutine(StartClimbAnimationCancelable(cancelableRatioOfAnimation));

        if (cancelClimbing)
        {
            // On cancel, the tween is stopped and the body is placed at the computed start
            // position, so an unfinished move-into-place does not leave it between points.
            yield return StartCoroutine(PlayClimbingBackwards());

            RestoreAfterClimbing();
            rb.detectCollisions = true;

            iTween.Stop(this.gameObject);

            transform.position = playerStartPosition;

            IsClimbing = false;
            yield break;
        }

        // Remaining time is the clip length times the non-cancelable fraction, e.g. 2 s × (1 −
        // 0.3) = 1.4 s.
        float remainingClimbingTime = climbAnimation.length;
        remainingClimbingTime *= 1.0f - cancelableRatioOfAnimation;
        yield return new WaitForSeconds(remainingClimbingTime);

        Vector3 unrotatedDeltaHip = unrotatedDeltaHipPositonNormal;

        Vector3 deltaHipPosition = transform.rotation * unrotatedDeltaHip;

        // Collisions come back on before the body is moved by the rotated hip delta onto the
        // ledge.
        rb.detectCollisions = true;
        transform.position += deltaHipPosition;

        var climbReposition = climbRepositionAnimation;

        thisAnimation.Play(climbReposition.name);

        RestoreAfterClimbing();

        // Forces ground contact before the fade so that locomotion resumes from the ledge surface.
        GetComponent<LocomotionV2>().ForceToOnGround();
        // Fades the reposition weight through 1.0, 0.9, …, 0.1, waiting 0.01 s at each step,
        // before resetting it.
        for (int i = 0; i < 10; ++i)
        {
            float weight = 1.0f - i * 0.1f;
            climbReposition.weight = weight;
            yield return new WaitForSeconds(0.01f);
        }
        
        climbReposition.Reset();
        IsClimbing = false;
    }

    /// <summary>
    /// With speed −1 the clip plays back from its current time to zero, which takes as many seconds
    /// as that time value.
    /// </summary>
    private IEnumerator PlayClimbingBackwards()
    {
        if (StopClimb != null)
        {
            StopClimb();
        }

        var climbAnim = climbAnimation;

        climbAnim.speed = -1.0f;
        yield return new WaitForSeconds(climbAnim.time);
    }

    /// <summary>
    /// Undoes the control and camera changes from InitializeClimbingAndCalculatePlayerPosition,
    /// re-enables the motor and releases the Climb action state claimed in TryStart.
    /// </summary>
    private void RestoreAfterClimbing()
    {
        UnInitializeClimbing();
        motor.enabled = true;
        AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.Climb);

        climbAnimation.Reset();
    }

    /// <summary>
    /// Crossfades into the clip and waits ratio × length seconds, summing frame deltas after each
    /// end of frame and stopping early as soon as cancelClimbing is set.
    /// </summary>
    private IEnumerator StartClimbAnimationCancelable(float ratioOfAnimationToWaitFor)
    {
        var anim = climbAnimation;

        thisAnimation.CrossFade(anim.name);
        float yieldDuration = anim.length * ratioOfAnimationToWaitFor;

        float durationWaited = 0.0f;
        while (durationWaited < yieldDuration)
        {
            yield return new WaitForEndOfFrame();
            if (cancelClimbing)
            {
                yield break;
            }

            durationWaited += Time.deltaTime;
        }
    }

    /// <summary>
    /// Locks physics contact and player control, limits camera yaw, and moves the body to the start
    /// position either at once or by a tween; returns that position so a cancel can snap back to
    /// it.
    /// </summary>
    private Vector3 InitializeClimbingAndCalculatePlayerPosition(bool instantlyMovePlayer = false)
    {
        rb.detectCollisions = false;
        var cameraBehaviour = AssetManager.CameraBehaviour;
        cameraBehaviour.UseMouseXForTwistBone = true;
        cameraBehaviour.minimumX = -maxHorizontalFreeLook;
        cameraBehaviour.maximumX = maxHorizontalFreeLook;
        motor.canControl.AddFlag(CanControl.Flag.ClimbingSystem);

        Quaternion lookTowardsClimbTarget = Quaternion.LookRotation(climbPointNormal, Vector3.up);
        Vector3 startPositionNormal = CalculateStartPositionNormalClimb();

        if (instantlyMovePlayer)
        {
            transform.position = startPositionNormal;
            transform.rotation = lookTowardsClimbTarget;
        }
        else
        {
            iTween.MoveTo(gameObject, startPositionNormal, moveRotateIntoPlaceDuration);
            iTween.RotateTo(gameObject, lookTowardsClimbTarget.eulerAngles, moveRotateIntoPlaceDuration);
        }

        return startPositionNormal;
    }


    /// <summary>
    /// Distances and radii for the forward sphere casts and the downward ray casts that probe a
    /// ledge.
    /// </summary>
    [Serializable]
    public class SphereCastDetails
    {
        public float sphereRadius = 0.2f;
        public float forwardCastDistance = 0.4f;
        public float downCastDistance = 0.3f;
        public float forwardSphereCastHeight = 0.5f;
        public float downRayCastHeight = 0.15f;
    }

    private Vector3 CalculateStartPositionLowClimb(Quaternion lookTowardsClimbTarget)
    {
        Vector3 startPositionLow = climbPointMiddle;
        const float additionOfRadius = 1.50f;
        startPositionLow -= lookTowardsClimbTarget * new Vector3(0f, 0f, GetComponent<CapsuleCollider>().radius * additionOfRadius);
        return startPositionLow;
    }

    /// <summary>
    /// Takes the midpoint of the two climb points at the player's height and steps it back
    /// distanceFromObject along the forward axis. It then raises the point by the ledge height
    /// minus 0.45: with the player at y 0 and the ledge at y 1.2, the start ends up at y 0.75.
    /// </summary>
    private Vector3 CalculateStartPositionNormalClimb()
    {
        var middleOfTheTwoClimbPoints = Vector3.Lerp(climbPointLeft, climbPointRight, 0.5f);

        var middleZeroY = middleOfTheTwoClimbPoints;
        middleZeroY.y = transform.position.y;
        var startPositionNormal = middleZeroY - transform.forward * distanceFromObject;

        float offsetOfMiddleFromPlayer = middleOfTheTwoClimbPoints.y - middleZeroY.y;//this is not the hip position, but this is where the delta hip will be after the climbing is finished.
        float offsetOfHips = offsetOfMiddleFromPlayer - 0.45f;
        startPositionNormal.y += offsetOfHips;
        return startPositionNormal;
    }

    private void UnInitializeClimbing()
    {
        rb.detectCollisions = true;
        motor.canControl.RemoveFlag(CanControl.Flag.ClimbingSystem);

        var cameraBehaviour = AssetManager.CameraBehaviour;
        cameraBehaviour.UseMouseXForTwistBone = false;
        cameraBehaviour.ResetHorizontalLimits();
    }


    /// <summary>
    /// Casts a sphere forward for forwardCastDistance from a point beside the body at
    /// forwardSphereCastHeight; with the defaults, the left origin is the position plus the rotated
    /// offset (−0.15, 0.5, −0.05).
    /// </summary>
    public bool TryCastSphere(bool isLeftSphere, out RaycastHit rch, out Ray rayOut, SphereCastDetails info)
    {
        Vector3 originOffset = transform.rotation * new Vector3(isLeftSphere ? -handLeftRightOffset : handLeftRightOffset, info.forwardSphereCastHeight, 0.0f);

        //since RAIN's analyze cast doesn't take into account the properties of a capsule, we move it back a bit.
        originOffset += transform.rotation * new Vector3(0f, 0f, -0.05f);

        Ray ray = new Ray(transform.position + originOffset, transform.forward);

        bool hitSomething = Physics.SphereCast(ray, info.sphereRadius, out rch, info.forwardCastDistance, noPlayerRagdollMask);

        rayOut = ray;

        return hitSomething;
    }

    /// <summary>
    /// Drops a ray from downRayCastHeight above the forward hit, nudged 0.01 forward, for
    /// downCastDistance, to find the top surface above the point the sphere touched.
    /// </summary>
    public bool TryCastDownwardsRay(bool isLeftRay, Vector3 sphereCastHitPosition, out RaycastHit rch, out Vector3 rayOrigin, SphereCastDetails info)
    {
        Vector3 downOrigin = sphereCastHitPosition + new Vector3(0f, info.downRayCastHeight, 0.0f);
        Ray ray = new Ray(downOrigin, Vector3.down);

        //move the Y cast even closer, since RAIN's analyze cast doesn't take into account the properties of a capsule, we move it back a bit.
        ray.origin += transform.rotation * new Vector3(0f, 0f, 0.01f);

        bool hitSomething = Physics.Raycast(ray, out rch, info.downCastDistance, noPlayerRagdollMask);
        rayOrigin = ray.origin;
        return hitSomething;
    }

    private Vector3 CalculateSphereCastDestination(Ray ray, float sphereCastDistance)
    {
        return ray.origin + (ray.direction * sphereCastDistance);
    }

    /// <summary>
    /// Runs the same casts as CalculateClimbPoints but without the Climbable tag check, recording
    /// every start point, end point and result and leaving the component's climb-point state
    /// untouched.
    /// </summary>
    public ClimbingQuery BuildClimbingQuery(SphereCastDetails info)
    {
        ClimbingQuery result = new ClimbingQuery();

        result.leftSphereHit = TryCastSphere(true, out var rch, out Ray rayOut, info);
        result.leftSphereStart = rayOut.origin;
        result.leftSphereEnd = CalculateSphereCastDestination(rayOut, info.downCastDistance);

        result.rightSphereHit = TryCastSphere(false, out var rch2, out rayOut, info);
        result.rightSphereStart = rayOut.origin;
        result.rightSphereEnd = CalculateSphereCastDestination(rayOut, info.downCastDistance);
        

        if (result.leftSphereHit)
        {
            // The sphere hit point is saved first because the downward ray's result overwrites
            // rch.
            Vector3 sphereHitPoint = rch.point;
            result.leftRayHit = TryCastDownwardsRay(true, rch.point, out rch, out Vector3 rayStart, info);
            result.leftRayStart = rayStart;
            result.leftRayEnd = rch.point;

            // A side counts as OK only when the top surface lies within the 0.05 tolerance of
            // ApproximatelyEqual from the sphere hit, i.e. the forward cast touched near the ledge
            // edge.
            if (result.leftRayHit && MathUtils.ApproximatelyEqual(rch.point, sphereHitPoint, 0.05f))
            {
                result.leftOK = true;
            }
        }

        if (result.rightSphereHit)
        {
            Vector3 sphereHitPoint = rch2.point;
            result.rightRayHit = TryCastDownwardsRay(false, rch2.point, out rch2, out Vector3 rayStart, info);
            result.rightRayStart = rayStart;
            result.rightRayEnd = rch2.point;

            if (result.rightRayHit && MathUtils.ApproximatelyEqual(rch2.point, sphereHitPoint, 0.05f))
            {
                result.rightOK = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Result record of BuildClimbingQuery; a side's OK flag stays false unless both casts on that
    /// side hit and agree.
    /// </summary>
    public class ClimbingQuery
    {
        public bool leftSphereHit;
        public bool rightSphereHit;
        public bool leftRayHit;
        public bool rightRayHit;
        public Vector3 leftSphereStart;
        public Vector3 leftSphereEnd;
        public Vector3 rightSphereStart;
        public Vector3 rightSphereEnd;
        public Vector3 leftRayStart;
        public Vector3 leftRayEnd;
        public Vector3 rightRayStart;
        public Vector3 rightRayEnd;
        public bool leftOK;
        public bool rightOK;
    }

    /// <summary>
    /// A side is valid only when the forward sphere hits, the downward ray hits, the ray's collider
    /// or one of its parents carries a MultiTag with the Climbable tag, and the two hit points
    /// agree within 0.05. The right side is tested only if the left one passes, and
    /// canStartClimbing is true only when both pass.
    /// </summary>
    private void CalculateClimbPoints(SphereCastDetails info)
    {
        climbPointMiddle = Vector3.zero;

        bool leftHitValidObject = false;
        bool rightHitValidObject = false;

        if (TryCastSphere(true, out RaycastHit rch, out Ray rayOut, info))
        {
            Vector3 sphereHitPoint = rch.point;
            if (TryCastDownwardsRay(true, rch.point, out rch, out Vector3 rayStart, info))
            {
                var climbableObject = TransformUtils.FindComponentInParentsAndSelf<MultiTag>(rch.transform);
                if (climbableObject != null && climbableObject.HasTag(Tag.Climbable))
                {
                    if (MathUtils.ApproximatelyEqual(rch.point, sphereHitPoint, 0.05f))
                    {
                        leftHitValidObject = true;
                        climbPointLeft = rch.point;
                    }
                }
            }
        }

        if (!leftHitValidObject)
        {
            canStartClimbing = false;
            return;
        }

        if (TryCastSphere(false, out rch, out rayOut, info))
        {
            Vector3 sphereHitPoint = rch.point;
            if (TryCastDownwardsRay(false, rch.point, out rch, out Vector3 rayStart, info))
            {
                var climbableObject = TransformUtils.FindComponentInParentsAndSelf<MultiTag>(rch.transform);
                if (climbableObject != null && climbableObject.HasTag(Tag.Climbable))
                {
                    if (MathUtils.ApproximatelyEqual(rch.point, sphereHitPoint, 0.05f))
                    {
                        rightHitValidObject = true;
                        climbPointRight = rch.point;
                    }
                }
            }
        }

        if (rightHitValidObject)
        {
            climbPointMiddle = Vector3.Lerp(climbPointLeft, climbPointRight, 0.5f);
            // The plane contains the vertical through the left point and also the right point, so
            // its normal is horizontal and perpendicular to the left–right segment; with the right
            // point along +x it is +z, pointing away from the player into the ledge.
            Plane leftToRightPlane = new Plane(climbPointLeft + Vector3.up, climbPointLeft, climbPointRight);
            climbPointMiddle.y = transform.position.y;
            // The middle is brought down to the player's height and pushed 0.15 along the normal,
            // into the ledge.
            climbPointMiddle += leftToRightPlane.normal * 0.15f;
            climbPointNormal = leftToRightPlane.normal;

            canStartClimbing = true;
            return;
        }

        canStartClimbing = false;
    }
}
