/*
 * Detects climbable ledges in front of the player on every physics step and runs the climb
 * sequence. FixedUpdate probes each HeightSegment through CanStartClimbing, which runs a box
 * overlap, two diagonal raycasts, forward and downward sphere casts and a headroom check in turn.
 * The probe stores the ledge points and the canCurrentlyStart flag on the segment. LateUpdate
 * fades a hands-up pose in for the first startable segment, and TryStartClimbing, which Update
 * retries for a short window, enters the Climb action state and starts DoClimb. DoClimb moves the
 * player into place, plays a random clip with an early window for backing out, then shifts the
 * transform by a precomputed hip offset and blends out a reposition clip.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

#endregion

public class Climbing : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// One climb variant. The climbing clip lifts the body, and the reposition clip is played after
    /// the transform has been shifted. The optional hands-up clip is an arm overlay. OnEnable
    /// resolves the three states by clip name.
    /// </summary>
    [Serializable]
    public class AnimationSet
    {
        public AnimationClip climbingClip;
        public AnimationClip climbingRepositionClip;
        public AnimationClip ableToClimbClip;
        [HideInInspector]
        public AnimationState climbingState;
        [HideInInspector]
        public AnimationState climbingRepositionState;
        [HideInInspector]
        public AnimationState ableToClimbState;
        public PlayerAudioSource sound;
        /// <summary>
        /// Hip displacement from the end of the reposition clip to the end of the climbing clip, in
        /// player-local space. DoClimb translates the player by it between the two clips.
        /// </summary>
        [NonSerialized, HideInInspector]
        public Vector3 unrotatedDeltaHip;
    }


    /// <summary>
    /// One probe volume in player-local space: it begins startHeight above the pivot, is height
    /// tall and width wide, and runs from depthStart to depthStart + depth forward.
    /// </summary>
    [Serializable]
    public class HeightSegment
    {
        public float height = 0.2f;
        public float width = 0.5f;
        public float startHeight;
        public AnimationSet[] animations;
        /// <summary>
        /// Fraction of the climbing clip's playback time in which the backward key aborts the
        /// climb. For example, 0.25 with a 2 s clip at speed 1 gives a 0.5 s window.
        /// </summary>
        [Range(0, 1)]
        public float maxCancelTime;
        public bool allowCancelling = true;
        public bool startAutomatically;
        /// <summary>
        /// Rewritten on every FixedUpdate from the result of CanStartClimbing.
        /// </summary>
        [NonSerialized, HideInInspector]
        public bool canCurrentlyStart;
        /// <summary>
        /// Ledge-top points from the downward sphere casts. They are written only when the probe
        /// gets past that stage, so they can be stale. MovePlayerInFrontOfClimbable reads them.
        /// </summary>
        [NonSerialized, HideInInspector]
        public Vector3 hitPointLeft;
        [NonSerialized, HideInInspector]
        public Vector3 hitPointRight;
        /// <summary>
        /// FixedUpdate clears this while it runs its own probe and then restores it.
        /// </summary>
        public bool enabledEditorVisualization;
    }


    /// <summary>
    /// The first stage that failed in CanStartClimbing, listed in the order the checks run.
    /// </summary>
    public enum Result
    {
        CanStart,
        NoGeometryFound,
        NoRaycastHit,
        RaycastHitNotClimbable,
        NoSphereCastHit,
        NoDownSphereCastHit,
        BlockersFound
    }


    public event Action StartedClimb;
    public event Action StoppedClimb;
    public event Action FinishedClimb;

    /// <summary>
    /// Static, so it is shared by every instance. It blocks new climbs while DoClimb runs.
    /// </summary>
    public static bool isCurrentlyClimbing = false;

    /// <summary>
    /// Layer mask passed to every probe query in this class except the ground ray in
    /// MovePlayerInFrontOfClimbable.
    /// </summary>
    private readonly int obstacleCheckIgnoreLayers = Layer.MaskIgnore(new int[]
    {
        8, 17,
        10, 2, 9,
        13, 22
    });

    public List<HeightSegment> heights = new List<HeightSegment>();
    /// <summary>
    /// Forward offset of the probe volume from the player. The depth field below is its length.
    /// </summary>
    public float depthStart = 0.05f;
    public float depth = 0.4f;
    /// <summary>
    /// How far back from the ledge midpoint the player is placed before climbing.
    /// </summary>
    public float distanceFromPointsToPlayer = 0.2f;

    private SphereCollider playerFeetCollider;
    private CapsuleCollider playerCollider;
    private Animation playerAnimation;
    private Transform playerTransform;
    private CharacterMotor motor;
    private Rigidbody playerRB;
    private TeddyLight3 teddyLight;
    private Coroutine disableTeddyLightCorutine;
    /// <summary>
    /// Latched by Update because DoClimb polls it only once per frame. DoClimb clears it when its
    /// first cancel window opens.
    /// </summary>
    private bool gotBackwardsKeyPress;
    /// <summary>
    /// Height above the destination at which the ground ray starts. With the 0.4 ray length, the
    /// correction covers from 0.2 up to 0.2 down.
    /// </summary>
    private const float MaxHeightCorrection = 0.2f;
    /// <summary>
    /// Set when the light had to be switched off to enter Climb, so DoClimb can wait for it and
    /// turn it back on afterwards.
    /// </summary>
    private bool wasTeddyLightAutoDisabledBeforeClimbing;
    /// <summary>
    /// Time.time of the last TryStartClimbing call. Update keeps retrying until
    /// attemptAutoClimbDuration has passed after it.
    /// </summary>
    private float lastAutoClimbActivated;

    /// <summary>
    /// Length of the move into place, which is also the first cancel window.
    /// </summary>
    [SerializeField]
    private float tweenDuration = 0.2f;
    [SerializeField]
    private float blendOutOfRepositionDuration = 0.3f;
    /// <summary>
    /// Weight change per second of the hands-up overlay. At 1, a full fade takes 1 s.
    /// </summary>
    [SerializeField]
    private float handsUpFadeSpeed = 1f;
    [SerializeField]
    private float attemptAutoClimbDuration = 0.2f;

    #endregion

    /// <summary>
    /// Caches components and resolves AnimationState objects by clip name, so every segment needs a
    /// climbing clip and a reposition clip. It then measures the hip offsets.
    /// </summary>
    private void OnEnable()
    {
        playerFeetCollider = gameObject.GetComponentInChildren<SphereCollider>();
        playerCollider = gameObject.GetComponent<CapsuleCollider>();
        playerTransform = gameObject.GetComponent<Transform>();
        motor = gameObject.GetComponent<CharacterMotor>();
        playerRB = gameObject.GetComponent<Rigidbody>();
        teddyLight = gameObject.GetComponent<TeddyLight3>();

        // The mixing transforms limit the hands-up state to these shoulder bones and their
        // children, so the pose layers onto the arms only.
        Transform leftShoulder = playerTransform.Find("Reference/Hip/Spine1/Spine2/Spine3/Spine4/Ribcage/LeftShoulder");
        Transform rightShoulder = playerTransform.Find("Reference/Hip/Spine1/Spine2/Spine3/Spine4/Ribcage/RightShoulder");

        playerAnimation = gameObject.GetComponent<Animation>();
        foreach (var height in heights)
        {
            foreach (var anim in height.animations)
            {
                anim.climbingState = playerAnimation[anim.climbingClip.name];
                anim.climbingRepositionState = playerAnimation[anim.climbingRepositionClip.name];
                if (anim.ableToClimbClip != null)
                {
                    anim.ableToClimbState = playerAnimation[anim.ableToClimbClip.name];
                    anim.ableToClimbState.AddMixingTransform(leftShoulder);
                    anim.ableToClimbState.AddMixingTransform(rightShoulder);
                    // Kept enabled and playing so that LateUpdate's weight fade alone decides how
                    // visible it is.
                    anim.ableToClimbState.enabled = true;
                    anim.ableToClimbState.speed = 1f;
                }
            }
        }

        // Samples each clip on the live object, so the character is left posed at the end of the
        // last climbing clip.
        CalculateOffSpotAnimationOffsets();
    }

    /// <summary>
    /// The Conditional attribute removes calls to this method outside editor builds. It logs every
    /// missing clip or unresolved state per segment.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    private void ErrorCheck()
    {
        foreach (var height in heights)
        {
            if (height.animations.Length == 0)
            {
                Debug.LogError("No climbing animations!");
            }
            foreach (var anim in height.animations)
            {
                if (anim.climbingClip == null)
                {
                    Debug.LogError("Missing climbing animation!");
                }
                if (anim.climbingRepositionClip == null)
                {
                    Debug.LogError("Missing climbing reposition animation!");
                }
                if (anim.climbingState == null)
                {
                    Debug.LogError(string.Format("Climbing animation '{0}' not found on player.", anim.climbingClip.name));
                }
                if (anim.climbingRepositionState == null)
                {
                    Debug.LogError(string.Format("Climbing Reposition animation '{0}' not found on player.", anim.climbingRepositionClip.name));
                }
            }
        }
    }

    /// <summary>
    /// For each variant, samples the last frame of the reposition clip and then of the climbing
    /// clip, and records the hip difference. For example, a climbing end at (0, 1.6, 0.5) and a
    /// reposition end at (0, 0.9, 0) give (0, 0.7, 0.5) before rotation.
    /// </summary>
    private void CalculateOffSpotAnimationOffsets()
    {
        Transform hip = playerTransform.Find("Reference/Hip");

        foreach (var height in heights)
        {
            foreach (var anim in height.animations)
            {
                AnimationClip unrotatedDispClip = anim.climbingClip;
                AnimationClip rotatedDispClip = anim.climbingRepositionClip;

                rotatedDispClip.SampleAnimation(gameObject, rotatedDispClip.length);
                Vector3 rotatedEndHipPos = hip.position;

                unrotatedDispClip.SampleAnimation(gameObject, unrotatedDispClip.length);
                Vector3 unrotatedEndHipPos = hip.position;
                Vector3 deltaHip = unrotatedEndHipPos - rotatedEndHipPos;
                // Removing the current facing stores the delta in local space, so it can be
                // reapplied at any facing.
                anim.unrotatedDeltaHip = Quaternion.Inverse(playerTransform.rotation) * deltaHip;
            }
        }
    }

    /// <summary>
    /// True if any collider in the masked layers overlaps the box. The size is not scaled by the
    /// transform. Example: startHeight 0.5, height 0.2, depthStart 0.05 and depth 0.4 give a local
    /// centre of (0, 0.6, 0.25).
    /// </summary>
    private bool BoxOverlap(HeightSegment height)
    {
        Vector3 size = new Vector3(height.width, height.height, depth);

        Vector3 localCenter = Vector3.up * (height.startHeight + height.height * 0.5f);
        localCenter.z += depthStart + depth * 0.5f;

        Vector3 center = transform.TransformPoint(localCenter);

        Collider[] colliders = GeometryUtils.InaccurateOverlapBox(center, size, obstacleCheckIgnoreLayers);
        bool hasHit = colliders.Length != 0;

        return hasHit;
    }

    /// <summary>
    /// Casts from the near top corner of the segment down to the far bottom corner, at the left
    /// edge (side -1) or the right edge (+1). It hits the front edge of a ledge whose top lies
    /// within the segment. Example: width 0.5, side +1 runs from local (0.25, 0.7, 0.05) to (0.25,
    /// 0.5, 0.45).
    /// </summary>
    private bool DiagonalRaycast(HeightSegment height, float side, out RaycastHit hit)
    {
        Vector3 localPoint = Vector3.up * (height.startHeight + height.height);
        localPoint.z += depthStart;
        localPoint.x = height.width * 0.5f * side;
        Vector3 start = transform.TransformPoint(localPoint);

        Vector3 localEnd = Vector3.up * (height.startHeight);
        localEnd.z += depthStart + depth;
        localEnd.x = height.width * 0.5f * side;
        Vector3 end = transform.TransformPoint(localEnd);

        Vector3 localDir = Vector3.Normalize(localEnd - localPoint);
        Vector3 dir = transform.TransformDirection(localDir);
        float distance = Vector3.Distance(start, end);

        bool hasHit = Physics.Raycast(start, dir, out hit, distance, obstacleCheckIgnoreLayers);

        return hasHit;
    }

    /// <summary>
    /// Casts straight forward from the segment's side edge, at the height of the diagonal hit, to
    /// find the ledge's front face. The reach is the distance to that hit. On a miss it reports
    /// Vector3.zero.
    /// </summary>
    private bool SphereCast(HeightSegment height, float side, Vector3 raycastHitPoint, out Vector3 sphereCastHitPosition)
    {
        float sphereCastRadius = 0.05f;
        Vector3 direction = transform.forward;

        Vector3 start = new Vector3(height.width * 0.5f * side, 0, depthStart);
        start = transform.TransformPoint(start);
        start.y = raycastHitPoint.y;

        float distance = Vector3.Distance(start, raycastHitPoint);
        RaycastHit hit;
        bool hasHit = Physics.SphereCast(start, sphereCastRadius, direction, out hit, distance, obstacleCheckIgnoreLayers);
        sphereCastHitPosition = hasHit ? hit.point : Vector3.zero;
        return hasHit;
    }

    /// <summary>
    /// Starts 0.6 times height above the front-face hit and sweeps down 1.2 times height, so it
    /// also reaches 0.6 times height below. Example: height 0.2 covers 0.12 above to 0.12 below. It
    /// finds the ledge top.
    /// </summary>
    private bool SphereCastDown(Vector3 horizontalSphereCastHit, out Vector3 hitPosition, HeightSegment height)
    {
        const float sphereCastRadius = 0.05f;
        float distance = height.height * 1.2f;
        RaycastHit hit;

        Vector3 start = horizontalSphereCastHit + Vector3.up * (distance * 0.5f);
        bool hasHit = Physics.SphereCast(start, sphereCastRadius, Vector3.down, out hit, distance, obstacleCheckIgnoreLayers);
        hitPosition = hasHit ? hit.point : Vector3.zero;
        return hasHit;
    }

    /// <summary>
    /// Tests headroom above the ledge midpoint with two spheres of the capsule radius, scaled by
    /// the largest lossy scale axis. The 1.00001 factor and the extra 0.01 lift the first sphere
    /// clear of the surface it stands on. The second sphere is raised by 0.95 of the capsule height
    /// minus its diameter, using unscaled capsule values. Triggers are ignored.
    /// </summary>
    private bool TryFindObstacles(HeightSegment height, Vector3 leftSphereHitPosition, Vector3 rightSphereHitPosition)
    {
        Vector3 scale = transform.lossyScale;
        float maxScale = Mathf.Max(scale.x, scale.y, scale.z);
        float radius = playerCollider.radius * maxScale;

        Vector3 middlePoint = Vector3.Lerp(leftSphereHitPosition, rightSphereHitPosition, 0.5f);
        Vector3 start = middlePoint + Vector3.up * (radius * 1.00001f);
        start.y += 0.01f;

        Vector3 end = start;
        end.y += playerCollider.height * 0.95f - playerCollider.radius * 2f;

        var topHitColliders = Physics.OverlapSphere(start, radius, obstacleCheckIgnoreLayers).Where(col => !col.isTrigger);
        var botHitColliders = Physics.OverlapSphere(end, radius, obstacleCheckIgnoreLayers).Where(col => !col.isTrigger);

        bool topHasHit = topHitColliders.Count() != 0;
        bool botHasHit = botHitColliders.Count() != 0;

        return topHasHit || botHasHit;
    }

    /// <summary>
    /// Runs the stages in order and returns the first failure. The collider is fetched lazily
    /// because this is public and TryFindObstacles needs it even if OnEnable has not run. Hit
    /// points are stored before the headroom check, so a BlockersFound result still updates them.
    /// </summary>
    public Result CanStartClimbing(HeightSegment height)
    {
        if (playerCollider == null)
            playerCollider = GetComponent<CapsuleCollider>();

        bool boxHasHit = BoxOverlap(height);

        if (!boxHasHit)
        {
            return Result.NoGeometryFound;
        }

        RaycastHit leftRayHit;
        RaycastHit rightRayHit;
        bool leftRayHasHit = DiagonalRaycast(height, -1, out leftRayHit);
        bool rightRayHasHit = DiagonalRaycast(height, +1, out rightRayHit);

        if (!leftRayHasHit || !rightRayHasHit)
        {
            return Result.NoRaycastHit;
        }

        Component left = leftRayHit.collider;
        Component right = rightRayHit.collider;

        // When a collider belongs to a rigidbody, the tag is read from the body instead, so a
        // compound object is tagged once on its root.
        if (leftRayHit.collider.attachedRigidbody != null)
            left = leftRayHit.collider.attachedRigidbody;
        if (rightRayHit.collider.attachedRigidbody != null)
            right = rightRayHit.collider.attachedRigidbody;

        if (!left.HasTag(Tag.Climbable) || !right.HasTag(Tag.Climbable))
        {
            return Result.RaycastHitNotClimbable;
        }

        Vector3 leftSphereHitPosition, rightSphereHitPosition;

        bool leftSphereCastHasHit = SphereCast(height, -1, leftRayHit.point, out leftSphereHitPosition);
        bool rightSphereCastHasHit = SphereCast(height, +1, rightRayHit.point, out rightSphereHitPosition);

        if (!leftSphereCastHasHit || !rightSphereCastHasHit)
        {
            return Result.NoSphereCastHit;
        }

        Vector3 leftSphereDownHitPosition, rightSphereDownHitPosition;
        bool leftSphereCastDownHasHit = SphereCastDown(leftSphereHitPosition, out leftSphereDownHitPosition, height);
        bool rightSphereCastDownHasHit = SphereCastDown(rightSphereHitPosition, out rightSphereDownHitPosition, height);

        if (!leftSphereCastDownHasHit || !rightSphereCastDownHasHit)
        {
            return Result.NoDownSphereCastHit;
        }

        height.hitPointLeft = leftSphereDownHitPosition;
        height.hitPointRight = rightSphereDownHitPosition;

        bool hasBlockers = TryFindObstacles(height, leftSphereDownHitPosition, rightSphereDownHitPosition);
        if (hasBlockers)
        {
            return Result.BlockersFound;
        }

        return Result.CanStart;
    }

    /// <summary>
    /// Probes every segment on every physics step and auto-starts when the segment allows it and
    /// forward input is held. Once a climb starts, later calls in the same loop return false
    /// because DoClimb sets the static flag before its first yield.
    /// </summary>
    private void FixedUpdate()
    {
        for (int i = 0; i < heights.Count; i++)
        {
            HeightSegment height = heights[i];
            bool wasEditorVisualizationEnabled = height.enabledEditorVisualization;
            height.enabledEditorVisualization = false;
            Result result = CanStartClimbing(height);
            if (result == Result.CanStart)
            {
                height.canCurrentlyStart = true;
                if (height.startAutomatically && InputHandler.IsMovingInDirection(KeybindingsMapper.Action.MoveForward))
                {
                    TryStartClimbing();
                }
            }
            else
            {
                height.canCurrentlyStart = false;
            }
            height.enabledEditorVisualization = wasEditorVisualizationEnabled;
        }
    }

    /// <summary>
    /// The retry window lets a request succeed a frame or two later, when a segment only becomes
    /// startable on a following physics step. Example: a duration of 0.2 retries every frame for
    /// 0.2 s.
    /// </summary>
    private void Update()
    {
        if (InputHandler.IsActionPressed(KeybindingsMapper.Action.MoveBackward))
        {
            gotBackwardsKeyPress = true;
        }

        if (Time.time < lastAutoClimbActivated + attemptAutoClimbDuration)
        {
            TryStartClimbingInternal();
        }
    }

    /// <summary>
    /// Only the first segment in list order that can start fades its overlay in, and every other
    /// segment fades out. Only animations[0]'s hands-up state is driven. Example: speed 1 at 60 fps
    /// adds about 0.0167 weight per frame. When the player is not standing, weights stay frozen.
    /// </summary>
    private void LateUpdate()
    {
        if (!AnimationStateMachine.IsStanding)
            return;

        bool alreadyFoundClimbable = false;
        for (int i = 0; i < heights.Count; i++)
        {
            HeightSegment height = heights[i];
            AnimationState anim = height.animations[0].ableToClimbState;
            if (anim == null)
                continue;

            float fadeDir = -handsUpFadeSpeed * Time.deltaTime;
            if (!alreadyFoundClimbable && height.canCurrentlyStart && AnimationStateMachine.CanEnterActionState(AnimationStateMachine.ActionState.Climb))
            {
                fadeDir = handsUpFadeSpeed * Time.deltaTime;
                alreadyFoundClimbable = true;
            }
            anim.weight += fadeDir;
            anim.weight = Mathf.Clamp01(anim.weight);
        }
    }

    public bool TryStartClimbing()
    {
        lastAutoClimbActivated = Time.time;
        return TryStartClimbingInternal();
    }

    /// <summary>
    /// The first startable segment in list order wins. If Climb cannot be entered while the light
    /// is on, it starts switching the light off and tries once more. A segment that still fails is
    /// skipped.
    /// </summary>
    private bool TryStartClimbingInternal()
    {
        if (isCurrentlyClimbing)
            return false;

        if (!motor.IsGrounded)
            return false;

        foreach (HeightSegment height in heights)
        {
            if (!height.canCurrentlyStart)
            {
                continue;
            }
            // Reset for each candidate so only a segment whose entry needed the light switched off
            // leaves this set.
            wasTeddyLightAutoDisabledBeforeClimbing = false;

            if (!AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.Climb))
            {
                if (teddyLight.CurrentState == TeddyLight3.State.Enabled)
                {
                    disableTeddyLightCorutine = teddyLight.StartCoroutine(teddyLight.DisableLightNoBlock(false));
                    if (!AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.Climb))
                    {
                        continue;
                    }
                    wasTeddyLightAutoDisabledBeforeClimbing = true;
                }
                else
                {
                    continue;
                }
            }

            // Ends any earlier DoClimb or ClimbBackwards on this component. The light coroutine
            // runs on the light's own component, so it is not affected.
            StopAllCoroutines();
            StopAllClimbingAnimations();
            StartCoroutine(DoClimb(height));

            return true;
        }
        return false;
    }

    /// <summary>
    /// Places the player distanceFromPointsToPlayer back from the ledge midpoint along the
    /// horizontal perpendicular. Example: left (-0.25, 1, 1) and right (0.25, 1, 1) give alongLedge
    /// (-1, 0, 0), the cross product (0, 0, -1), and with 0.2 a point (0, 1, 0.8).
    /// </summary>
    private void MovePlayerInFrontOfClimbable(HeightSegment height, AnimationSet anim)
    {
        Vector3 middlePoint = Vector3.Lerp(height.hitPointLeft, height.hitPointRight, 0.5f);
        Vector3 alongLedge = Vector3.Normalize(height.hitPointLeft - height.hitPointRight);
        Vector3 towardPlayer = Vector3.Cross(alongLedge, Vector3.up).normalized;
        Vector3 absPlayerDestination = middlePoint + towardPlayer * distanceFromPointsToPlayer;

        // Keeps the player's current height, so the tween moves horizontally before the ground
        // correction.
        absPlayerDestination.y = playerTransform.position.y;

        // The hip offset shows where the player will be after the later translation. The ray looks
        // for ground there, and the destination height is shifted by the gap so the body lands on
        // the surface.
        Vector3 heightAdjustedDestination = absPlayerDestination + (transform.rotation * anim.unrotatedDeltaHip);
        RaycastHit heightHit;

        if (Physics.Raycast(heightAdjustedDestination + Vector3.up * MaxHeightCorrection, Vector3.down, out heightHit, 0.4f))
        {
            Debug.DrawLine(heightAdjustedDestination, heightHit.point, Color.red, 2f, false);
            absPlayerDestination.y += heightHit.point.y - heightAdjustedDestination.y;
        }

        Debug.DrawRay(middlePoint, towardPlayer * distanceFromPointsToPlayer, Color.yellow, 2f);
        Debug.DrawRay(absPlayerDestination, Vector3.up, Color.cyan, 2f);


        Vector3 lookAtHitPoints = towardPlayer * -1;
        lookAtHitPoints.y = playerTransform.position.y;

        Vector3 destinationAngle = Quaternion.LookRotation(lookAtHitPoints).eulerAngles;
        Vector3 playerAngle = playerTransform.eulerAngles;

        // Pitch and roll are kept from the player, so the tween only changes yaw.
        destinationAngle.x = playerAngle.x;
        destinationAngle.z = playerAngle.z;

        // Eulers lie in 0 to 360. The target yaw is moved to within 180 of the player's yaw so the
        // tween turns the short way instead of almost a full circle.
        destinationAngle.y = playerAngle.y + Mathf.DeltaAngle(playerAngle.y, destinationAngle.y);

        CustomAnimation.TweenPlayerToPositionAndRotation(absPlayerDestination, destinationAngle, tweenDuration, iTween.EaseType.linear);
    }

    /// <summary>
    /// Random.Range with integers excludes the upper bound, so each index from 0 to Count - 1 can
    /// be picked.
    /// </summary>
    private static T PickRandom<T>(IList<T> enumerable)
    {
        if (enumerable.Count == 0)
            throw new ArgumentOutOfRangeException("enumerable", "The list is empty.");
        int randomInt = Random.Range(0, enumerable.Count);
        return enumerable[randomInt];
    }

    /// <summary>
    /// Freezes input, camera and physics so the tween and clips alone move the transform. PostClimb
    /// undoes each step.
    /// </summary>
    private void PreClimb()
    {
        CustomAnimation.DisablePlayerMovement();
        CustomAnimation.DisableCameraMovement();
        motor.enabled = false;
        playerRB.isKinematic = true;
    }

    private void PostClimb()
    {
        CustomAnimation.EnablePlayerMovement();
        CustomAnimation.EnableCameraMovement();
        motor.enabled = true;
        playerRB.isKinematic = false;
    }

    private IEnumerator ClimbBackwards(AnimationState anim)
    {
        anim.speed = -1f;
        // Plays the clip in reverse from where it stopped and fades its weight to zero over the
        // same span, so the character slides back down as the pose blends out. If the clip is less
        // than 0.2 s in, the span is negative.
        playerAnimation.Blend(anim.name, 0f, anim.time - 0.2f);
        yield return new WaitForSeconds(anim.time - 0.2f);

        anim.Reset();
        yield break;
    }

    /// <summary>
    /// The first cancel window runs during the move into place and returns before any clip plays.
    /// The second covers maxCancelTime of the clip. Example: a 2 s clip at speed 1 with 0.25 gives
    /// 0.5 s. If the loop exits at 0.52 s, about 1.48 s remains.
    /// </summary>
    private IEnumerator DoClimb(HeightSegment height)
    {
        if (StartedClimb != null)
            StartedClimb();
        isCurrentlyClimbing = true;

        PreClimb();

        AnimationSet anim = PickRandom(height.animations);
        MovePlayerInFrontOfClimbable(height, anim);

        if (height.allowCancelling)
        {
            gotBackwardsKeyPress = false;
            float waitedDuration = 0f;
            while (waitedDuration < tweenDuration)
            {
                yield return null;
                waitedDuration = waitedDuration + Time.deltaTime;
                if (gotBackwardsKeyPress)
                {
                    if (StoppedClimb != null)
                        StoppedClimb();
                    AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.Climb);
                    PostClimb();
                    isCurrentlyClimbing = false;
                    yield break;
                }
            }
        }
        else
        {
            yield return new WaitForSeconds(tweenDuration);
        }

        anim.climbingState.Reset();
        anim.climbingState.speed = Singleton<CameraRigReferences>.Instance.State == CameraRig.State.Free ? 1f : 1f;

        // Yielding the stored Coroutine suspends until the light has finished switching off. All
        // animations are then stopped before the climb clip starts.
        if (wasTeddyLightAutoDisabledBeforeClimbing)
        {
            yield return disableTeddyLightCorutine;
            playerAnimation.Stop();
        }
        playerAnimation.Play(anim.climbingState.name);
        anim.sound.NewRandomizedClipAndPlay(false);

        if (height.allowCancelling)
        {
            float cancelableDuration = height.maxCancelTime * (anim.climbingState.length / anim.climbingState.speed);
            float waitedDuration = 0f;
            while (waitedDuration < cancelableDuration)
            {
                yield return null;
                waitedDuration = waitedDuration + Time.deltaTime;
                if (gotBackwardsKeyPress)
                {
                    if (StoppedClimb != null)
                        StoppedClimb();
                    anim.sound.FadeDownAll(0.2f, 0f, true, false);
                    // Waits for the reverse playback to finish before releasing the action state
                    // and controls.
                    yield return StartCoroutine(ClimbBackwards(anim.climbingState));
                    AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.Climb);
                    PostClimb();
                    isCurrentlyClimbing = false;
                    yield break;
                }
            }
            float remaining = anim.climbingState.length / anim.climbingState.speed - anim.climbingState.time / anim.climbingState.speed;
            yield return new WaitForSeconds(remaining);
            ResetIdleAnimation();
        }
        else
        {
            yield return new WaitForSeconds(anim.climbingState.length / anim.climbingState.speed);
        }

        Vector3 deltaHip = anim.unrotatedDeltaHip;
        // The flag and action state are released before the reposition blend, so only the blend
        // and FinishedClimb remain after this point.
        isCurrentlyClimbing = false;
        AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.Climb);

        if (wasTeddyLightAutoDisabledBeforeClimbing)
        {
            teddyLight.OnKeyPressed();
        }

        // Shifting by the local hip delta lets the reposition clip start with the hip where the
        // climbing clip ended, so the pose does not jump.
        playerTransform.Translate(deltaHip, Space.Self);

        // Reposition animation
        playerAnimation.Play(anim.climbingRepositionState.name);
        // Playing and then blending toward zero fades the reposition clip out over the blend
        // duration, handing over to the other animations.
        playerAnimation.Blend(anim.climbingRepositionState.name, 0f, blendOutOfRepositionDuration);
        yield return new WaitForSeconds(blendOutOfRepositionDuration);

        playerAnimation.Stop(anim.climbingRepositionState.name);

        if (FinishedClimb != null)
            FinishedClimb();

        // Waits one frame after FinishedClimb before movement and physics come back.
        yield return null;

        PostClimb();
    }

    /// <summary>
    /// Rewinds the idle state so idle starts from its first frame after a cancellable climb.
    /// </summary>
    private void ResetIdleAnimation()
    {
        playerAnimation["Kid_Idle_1"].time = 0f;
    }

    /// <summary>
    /// Clears both states of every variant so a new climb starts from a clean state.
    /// </summary>
    private void StopAllClimbingAnimations()
    {
        foreach (HeightSegment height in heights)
        {
            foreach (AnimationSet anim in height.animations)
            {
                anim.climbingState.Reset();
                anim.climbingRepositionState.Reset();
            }
        }
    }
}
