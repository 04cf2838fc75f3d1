/*
 * Drives a character's legacy Animation component by easing the weights of walk, sprint, crawl,
 * idle, jump, trip and crawl-transition states toward targets each frame. OnEnable resolves one
 * AnimationState per configured clip, assigns layers, subscribes to the motor's airborne and
 * landing events and to the static crawl start/stop events, and zeroes every tracked weight. The
 * event handlers and coroutines mostly write target fields or start blends. LateUpdate then moves
 * each weight toward its target, projects velocity onto the four facing directions to weight the
 * locomotion sets, checks footstep markers, and finally enables only states that carry weight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LocomotionV2 : MonoBehaviour {
    /// <summary>
    /// Every clip here is resolved by name to an AnimationState in GetAnimationStates, so each must
    /// also be present on the Animation component for that lookup to find a state.
    /// </summary>
    [SerializeField]
    AnimationClips animationClips;
    AnimationState forwardState, backwardsState, leftState, rightState;
    AnimationState forwardSprintState, backwardsSprintState, leftSprintState, rightSprintState;
    AnimationState crawlForwardState, crawlBackwardsState, crawlLeftState, crawlRightState;
    AnimationState idleState, crawlIdleState;
    AnimationState jumpStartState, jumpFallingState, jumpEndState;
    AnimationState crawlToUpState, upToCrawlState;
    AnimationState crawlToUpMovingState, upToCrawlMovingState;
    AnimationState tripState;
    /// <summary>
    /// Optional extended idle variations, played one at a time by PlayRandomIdleAnimation; may be
    /// empty.
    /// </summary>
    AnimationState[] idleStates;
    
    KidController kid;
    CharacterMotor motor;

    Transform trans;
    Animation anim;

    /// <summary>
    /// Targets that LateUpdate eases the jump and trip weights toward; handlers and coroutines
    /// write these instead of the state weights.
    /// </summary>
    float jumpFallTargetWeight = 0f;
    float jumpEndTargetWeight = 0f;
    float jumpStartTargetWeight = 0f;
    float tripTargetWeight = 0f;

    /// <summary>
    /// Set while PlayRandomIdleAnimation runs so LateUpdate does not start it again every frame.
    /// </summary>
    bool isPlayingRandomIdle = false;

    [SerializeField]
    bool useRandomIdles = true;
    [SerializeField]
    float weightChangeSpeed = 1f;

    /// <summary>
    /// States whose weight LateUpdate manages, filled in OnEnable; EnableAnimationStates walks this
    /// list to switch states on or off. Idle variations are not in it.
    /// </summary>
    List<AnimationState> allAnimationStates = new List<AnimationState>();

    /// <summary>
    /// Share of a clip's length used as its fade-out time in BlendOutOfCrawl; a 2 s clip fades over
    /// 0.6 s.
    /// </summary>
    const float FadeRatio = 0.3f;
    /// <summary>
    /// Seconds of kid.idleTimer after which LateUpdate starts a random idle variation.
    /// </summary>
    [SerializeField]
    float extendedIdleAnimationDelay = 30f;

    /// <summary>
    /// Foot-contact markers per clip; each entry's state is resolved from its clip at the end of
    /// OnEnable.
    /// </summary>
    [SerializeField]
    Footstep[] footsteps = new Footstep[0];
    /// <summary>
    /// A clip must carry at least this weight before its markers raise events, so clips that are
    /// fading in or out stay silent.
    /// </summary>
    [SerializeField]
    float footstepWeightThreshold = 0.3f;
    /// <summary>
    /// Applied per foot, because lastLeft and lastRight are tracked separately, so a left and a
    /// right step can fire close together.
    /// </summary>
    [SerializeField]
    float minTimeBetweenFootsteps = 0.65f; //sec
    float lastLeft, lastRight;

    public enum MovementMode {
        Walk, Run, Crawl
    }

    public enum Foot {
        Left, Right
    }

    [System.Serializable]
    class AnimationClips {
        public AnimationClip walkForward;
        public AnimationClip walkBackwards;
        public AnimationClip walkLeft;
        public AnimationClip walkRight;

        public AnimationClip sprintForward;
        public AnimationClip sprintBackwards;
        public AnimationClip sprintLeft;
        public AnimationClip sprintRight;

        public AnimationClip crawlForward;
        public AnimationClip crawlBackwards;
        public AnimationClip crawlLeft;
        public AnimationClip crawlRight;

        public AnimationClip idle;
        public AnimationClip crawlIdle;

        public AnimationClip jumpStart;
        public AnimationClip jumpFalling;
        public AnimationClip jumpEnd;

        public AnimationClip crawlToUp;
        public AnimationClip upToCrawl;
        public AnimationClip crawlToUpMoving;
        public AnimationClip upToCrawlMoving;

        public AnimationClip trip;

        public AnimationClip[] idleAnimations;
    }

    /// <summary>
    /// leftFootTime and rightFootTime are normalized positions within one loop of the clip where
    /// that foot lands; normalizedTimeLastFrame holds the wrapped time from the previous check so a
    /// crossing between frames can be detected.
    /// </summary>
    [System.Serializable]
    public class Footstep {
        public AnimationClip clip;
        public AnimationState state;
        public MovementMode movementMode;
        [Range(0f, 1f)]
        public float leftFootTime, rightFootTime;
        [HideInInspector]
        public float normalizedTimeLastFrame;
    }

    /// <summary>
    /// Raised with the entry's configured mode, which equals the current mode because non-matching
    /// entries are skipped before any event.
    /// </summary>
    public event System.Action<MovementMode, Foot> FootstepTriggered;

    void OnDisable() {
        motor.CharacterIsFlying -= OnCharacterLeftGround;
        motor.CharacterLanded -= OnCharacterLanded;
        CrawlingController.CrawlingStarted -= OnEnterCrawl;
        CrawlingController.CrawlingStopped -= OnLeaveCrawl;
    }

    /// <summary>
    /// Order matters: component references first, then state lookup, then layers, since
    /// SetAnimationLayers reads the states and idleStates that GetAnimationStates fills.
    /// </summary>
    void OnEnable() {
        trans = transform;
        anim = GetComponent<Animation>();
        motor = GetComponent<CharacterMotor>();
        kid = GetComponent<KidController>();

        ReferenceVerifier.VerifyAllReferences(animationClips, "LocomotionV2", gameObject);
        GetAnimationStates();
        SetAnimationLayers();

        // Its weight is zeroed below along with the others, so LateUpdate then eases it in.
        anim.Play(idleState.name);

        // These handlers, the static crawl events among them, are removed again in OnDisable.
        motor.CharacterIsFlying += OnCharacterLeftGround;
        motor.CharacterLanded += OnCharacterLanded;
        CrawlingController.CrawlingStarted += OnEnterCrawl;
        CrawlingController.CrawlingStopped += OnLeaveCrawl;

        allAnimationStates.AddRange(new []{ forwardState, backwardsState, leftState, rightState });
        allAnimationStates.AddRange(new[] { forwardSprintState, backwardsSprintState, leftSprintState, rightSprintState });
        allAnimationStates.AddRange(new[] { crawlForwardState, crawlBackwardsState, crawlLeftState, crawlRightState });
        allAnimationStates.AddRange(new[] { idleState, crawlIdleState });
        allAnimationStates.AddRange(new[] { jumpStartState, jumpFallingState, jumpEndState });
        allAnimationStates.AddRange(new[] { crawlToUpState, upToCrawlState });
        allAnimationStates.AddRange(new[] { crawlToUpMovingState, upToCrawlMovingState });
        allAnimationStates.Add(tripState);

        crawlToUpMovingState.GhettoPlay();

        // Every managed state starts at zero weight and is eased toward its target, so nothing
        // pops in on enable.
        foreach (var state in allAnimationStates) {
            state.weight = 0f;
        }

        ReferenceVerifier.VerifyAllReferences(this);

        // Looked up on the same Animation component, so a footstep entry whose clip is a
        // locomotion clip reads that locomotion state's own weight and time.
        foreach (Footstep footstep in footsteps) {
            footstep.state = anim[footstep.clip.name];
        }
    }

    /// <summary>
    /// Resolves each configured clip to its AnimationState by clip name; must run before
    /// SetAnimationLayers and before anything reads the state fields.
    /// </summary>
    void GetAnimationStates() {
        forwardState = anim[animationClips.walkForward.name];
        backwardsState = anim[animationClips.walkBackwards.name];
        leftState = anim[animationClips.walkLeft.name];
        rightState = anim[animationClips.walkRight.name];
        forwardSprintState = anim[animationClips.sprintForward.name];
        backwardsSprintState = anim[animationClips.sprintBackwards.name];
        leftSprintState = anim[animationClips.sprintLeft.name];
        rightSprintState = anim[animationClips.sprintRight.name];
        crawlForwardState = anim[animationClips.crawlForward.name];
        crawlBackwardsState = anim[animationClips.crawlBackwards.name];
        crawlLeftState = anim[animationClips.crawlLeft.name];
        crawlRightState = anim[animationClips.crawlRight.name];
        idleState = anim[animationClips.idle.name];
        crawlIdleState = anim[animationClips.crawlIdle.name];
        jumpStartState = anim[animationClips.jumpStart.name];
        jumpFallingState = anim[animationClips.jumpFalling.name];
        jumpEndState = anim[animationClips.jumpEnd.name];
        crawlToUpState = anim[animationClips.crawlToUp.name];
        upToCrawlState = anim[animationClips.upToCrawl.name];
        crawlToUpMovingState = anim[animationClips.crawlToUpMoving.name];
        upToCrawlMovingState = anim[animationClips.upToCrawlMoving.name];
        tripState = anim[animationClips.trip.name];

        // Same length as idleAnimations; an empty clip array gives an empty idleStates.
        idleStates = new AnimationState[animationClips.idleAnimations.Length];
        for (int i = 0; i < idleStates.Length; i++) {
            string clipName = animationClips.idleAnimations[i].name;
            idleStates[i] = anim[clipName];
        }
    }

    /// <summary>
    /// Starts the stationary and moving versions of a crawl transition together and, each frame,
    /// blends over 0.5 s toward whichever fits the current speed (moving means faster than 0.1).
    /// When the favoured version passes IsAboutToFinish, both fade out through BlendOutOfCrawl, the
    /// coroutine waits for that fade, and both states are reset.
    /// </summary>
    IEnumerator PlayCrawlTransitionAnimation(AnimationState stationaryState, AnimationState movingState) {
        stationaryState.GhettoPlay();
        movingState.GhettoPlay();

        while (true) {
            var isMoving = motor.PlayerVelocity.magnitude > 0.1f;
            if (isMoving) {
                anim.Blend(stationaryState.name, 0f, 0.5f);
                anim.Blend(movingState.name, 1f, 0.5f);
                // Only the favoured clip's time is checked; a moving clip at normalizedTime 0.75
                // ends the loop whatever the stationary clip's time is.
                var aboutToFinish = IsAboutToFinish(movingState);
                if (aboutToFinish) {
                    yield return StartCoroutine(BlendOutOfCrawl(stationaryState, movingState));
                    break;
                }
            }
            else {
                anim.Blend(stationaryState.name, 1f, 0.5f);
                anim.Blend(movingState.name, 0f, 0.5f);
                var aboutToFinish = IsAboutToFinish(stationaryState);
                if (aboutToFinish) {
                    yield return StartCoroutine(BlendOutOfCrawl(stationaryState, movingState));
                    break;
                }
            }
            yield return null;
        }

        stationaryState.Reset();
        movingState.Reset();
    }

    /// <summary>
    /// Past 70% of the clip, the remaining 30% matches FadeRatio, so a 1 s clip at 0.7 s has 0.3 s
    /// left and fades over 0.3 s.
    /// </summary>
    static bool IsAboutToFinish(AnimationState state) {
        return state.normalizedTime > 0.7f;
    }

    /// <summary>
    /// Fades both states to zero, each over 30% of its own length, and yields until the longer fade
    /// ends; clips of 1.5 s and 2 s fade over 0.45 s and 0.6 s, so it waits 0.6 s.
    /// </summary>
    IEnumerator BlendOutOfCrawl(AnimationState stationaryState, AnimationState movingState) {
        anim.Blend(stationaryState.name, 0f, stationaryState.length * FadeRatio);
        anim.Blend(movingState.name, 0f, movingState.length * FadeRatio);
        var maxBlendOut = Mathf.Max(
            stationaryState.length * FadeRatio,
            movingState.length * FadeRatio
        );
        yield return new WaitForSeconds(maxBlendOut);
    }

    /// <summary>
    /// Crawl start plays the up-to-crawl pair; OnLeaveCrawl plays the reverse pair through the same
    /// coroutine.
    /// </summary>
    void OnEnterCrawl() {
        StartCoroutine(PlayCrawlTransitionAnimation(upToCrawlState, upToCrawlMovingState));
    }

    void OnLeaveCrawl() {
        StartCoroutine(PlayCrawlTransitionAnimation(crawlToUpState, crawlToUpMovingState));
    }

    /// <summary>
    /// Clears the start and fall targets, rewinds the landing clip and targets half weight, then
    /// after its length minus 0.2 s sets the target back to zero so the fade starts before the clip
    /// ends; a 1 s clip is targeted for 0.8 s.
    /// </summary>
    IEnumerator PlayLandingAnimation() {
        jumpStartTargetWeight = 0f;

        jumpFallTargetWeight = 0f;

        jumpEndState.time = 0f;
        jumpEndTargetWeight = 0.5f;

        var jumpEndStateLength = jumpEndState.length;
        yield return new WaitForSeconds(jumpEndStateLength - 0.2f);

        jumpEndTargetWeight = 0f;
    }

    /// <summary>
    /// A real jump fades in the jump-start clip and switches to the falling loop shortly before it
    /// ends if still airborne; walking off an edge waits 0.1 s and goes straight to the falling
    /// loop, so a brief loss of ground does not start it.
    /// </summary>
    void OnCharacterLeftGround() {
        if (motor.IsCurrentlyJumping) {
            jumpStartState.time = 0f;
            jumpStartTargetWeight = 1f;


            // Delay is the clip length minus 0.1 s, 0.8 s for a 0.9 s clip; the grounded check
            // skips the fall loop if the character has landed by then.
            DelayedExecution.AddDelayedCallback(jumpStartState.length - 0.1f, () => {
                if (!motor.IsGrounded) {
                    jumpFallingState.time = 0f;
                    jumpFallTargetWeight = 1f;
                }
            });
        }
        else {
            const float offset = 0.1f;
            DelayedExecution.AddDelayedCallback(offset, () => {
                if (!motor.IsGrounded) {
                    if (jumpFallingState == null) {
                        Debug.Log("WTFFFFFFFF");
                        OnEnable();
                    }
                    jumpFallingState.time = 0f;
                    jumpFallTargetWeight = 1f;
                }
            });
        }
    }

    /// <summary>
    /// Short hops (under 0.25 s in the air) or soft landings (vertical speed under 1.75 either way)
    /// clear all jump targets with no landing clip. A harder landing while standing plays the
    /// landing coroutine, and while crawling the fall clip is only rewound and its target cleared.
    /// 0.4 s in the air at −3 plays the landing clip.
    /// </summary>
    void OnCharacterLanded(float timeSpentInTheAir, Vector3 playerVelocity) {
        var verticalVelocity = playerVelocity.y;
        if (timeSpentInTheAir < 0.25f || Mathf.Abs(verticalVelocity) < 1.75f) {
            jumpStartTargetWeight = 0f;
            jumpFallTargetWeight = 0f;
            jumpEndTargetWeight = 0f;
        }
        else if (!CrawlingController.IsCrawling) {
            StartCoroutine(PlayLandingAnimation());
        }
        else {
            jumpFallingState.time = 0f;
            jumpFallTargetWeight = 0f;
        }
    }

    /// <summary>
    /// In the legacy system higher layers take weight first and lower layers get what is left: jump
    /// and crawl transitions on 1 sit above walk/sprint on 0, crawl on −1, and idle on −5.
    /// SyncLayer keeps the states within layer 0 and within layer −1 in step, so directional blends
    /// stay aligned.
    /// </summary>
    void SetAnimationLayers() {
        forwardState.layer = 0;
        backwardsState.layer = 0;
        leftState.layer = 0;
        rightState.layer = 0;
        forwardSprintState.layer = 0;
        backwardsSprintState.layer = 0;
        leftSprintState.layer = 0;
        rightSprintState.layer = 0;
        crawlForwardState.layer = -1;
        crawlBackwardsState.layer = -1;
        crawlLeftState.layer = -1;
        crawlRightState.layer = -1;
        idleState.layer = -5;
        crawlIdleState.layer = -5;

        foreach (AnimationState state in idleStates) {
            // Variations go one layer above base idle, −5 + 1 = −4, so a variation takes weight
            // ahead of base idle.
            state.layer = idleState.layer + 1;
        }

        jumpStartState.layer = 1;
        jumpFallingState.layer = 1;
        jumpEndState.layer = 1;
        crawlToUpState.layer = 1;
        upToCrawlState.layer = 1;
        crawlToUpMovingState.layer = 1;
        upToCrawlMovingState.layer = 1;
        
        anim.SyncLayer(0);
        anim.SyncLayer(-1);
    }

    /// <summary>
    /// ChangeWeightTowards only approaches a target, so a weight of 0.0001 or less counts as off
    /// and that state is disabled; a state that gains weight is enabled again. Runs last in
    /// LateUpdate, after all weights are set.
    /// </summary>
    void EnableAnimationStates() {
        for (int i = 0; i < allAnimationStates.Count; i++) {
            var state = allAnimationStates[i];
            state.enabled = state.weight > 0.0001f;
        }
    }

    void LateUpdate() {
        Vector3 tempMotorVelocity = motor.PlayerVelocity;
        // Speeds under 0.2 (compared squared, 0.04) count as standing, so small drift does not
        // start walk clips.
        if (tempMotorVelocity.sqrMagnitude < 0.2f * 0.2f) {
            tempMotorVelocity = Vector3.zero;
        }
        // As a share of the current max speed, so the directional targets are weights like the fixed ones.
        tempMotorVelocity /= motor.MaxVerticalSpeed;

        var forward = trans.forward;
        var backwards = -forward;
        var left = -trans.right;
        var right = -left;
        // Each dot is the velocity's share along one axis: a velocity share of 0.6 straight
        // forward gives forwardDot 0.6, backwardsDot −0.6 and 0 for both sides.
        var forwardDot = Vector3.Dot(tempMotorVelocity, forward);
        var backwardsDot = Vector3.Dot(tempMotorVelocity, backwards);
        var leftDot = Vector3.Dot(tempMotorVelocity, left);
        var rightDot = Vector3.Dot(tempMotorVelocity, right);

        // Standing splits each direction between sprint and walk by the 0/1 multiplier and eases
        // crawl to zero; the else branch drives crawl by direction and fades walk and sprint out.
        // Idle is always targeted at 1, and from its low layer it only receives weight the higher
        // layers leave.
        if (AnimationStateMachine.IsStanding) {
            float sprintMultiplier = (kid.IsSprinting ? 1 : 0);
            forwardSprintState.weight = ChangeWeightTowards(forwardSprintState.weight, forwardDot * sprintMultiplier);
            backwardsSprintState.weight = ChangeWeightTowards(backwardsSprintState.weight, backwardsDot * sprintMultiplier);
            leftSprintState.weight = ChangeWeightTowards(leftSprintState.weight, leftDot * sprintMultiplier);
            rightSprintState.weight = ChangeWeightTowards(rightSprintState.weight, rightDot * sprintMultiplier);

            float walkingMultiplier = 1f - sprintMultiplier;
            forwardState.weight = ChangeWeightTowards(forwardState.weight, forwardDot * walkingMultiplier);
            backwardsState.weight = ChangeWeightTowards(backwardsState.weight, backwardsDot * walkingMultiplier);
            leftState.weight = ChangeWeightTowards(leftState.weight, leftDot * walkingMultiplier);
            rightState.weight = ChangeWeightTowards(rightState.weight, rightDot * walkingMultiplier);

            crawlForwardState.weight = ChangeWeightTowards(crawlForwardState.weight, 0f);
            crawlBackwardsState.weight = ChangeWeightTowards(crawlBackwardsState.weight, 0f);
            crawlLeftState.weight = ChangeWeightTowards(crawlLeftState.weight, 0f);
            crawlRightState.weight = ChangeWeightTowards(crawlRightState.weight, 0f);

            idleState.weight = ChangeWeightTowards(idleState.weight, 1f);
            crawlIdleState.weight = ChangeWeightTowards(crawlIdleState.weight, 0f);
        }
        else {
            crawlForwardState.weight = ChangeWeightTowards(crawlForwardState.weight, forwardDot);
            crawlBackwardsState.weight = ChangeWeightTowards(crawlBackwardsState.weight, backwardsDot);
            crawlLeftState.weight = ChangeWeightTowards(crawlLeftState.weight, leftDot);
            crawlRightState.weight = ChangeWeightTowards(crawlRightState.weight, rightDot);

            forwardState.weight = ChangeWeightTowards(forwardState.weight, 0f);
            backwardsState.weight = ChangeWeightTowards(backwardsState.weight, 0f);
            leftState.weight = ChangeWeightTowards(leftState.weight, 0f);
            rightState.weight = ChangeWeightTowards(rightState.weight, 0f);
            forwardSprintState.weight = ChangeWeightTowards(forwardSprintState.weight, 0f);
            backwardsSprintState.weight = ChangeWeightTowards(backwardsSprintState.weight, 0f);
            leftSprintState.weight = ChangeWeightTowards(leftSprintState.weight, 0f);
            rightSprintState.weight = ChangeWeightTowards(rightSprintState.weight, 0f);

            idleState.weight = ChangeWeightTowards(idleState.weight, 0f);
            crawlIdleState.weight = ChangeWeightTowards(crawlIdleState.weight, 1f);
        }

        jumpStartState.weight = ChangeWeightTowards(jumpStartState.weight, jumpStartTargetWeight);
        jumpFallingState.weight = ChangeWeightTowards(jumpFallingState.weight, jumpFallTargetWeight);
        jumpEndState.weight = ChangeWeightTowards(jumpEndState.weight, jumpEndTargetWeight);

        tripState.weight = ChangeWeightTowards(tripState.weight, tripTargetWeight);

        // Started by name so the matching StopCoroutine can end it; once idleTimer is back under
        // the delay, or random idles are turned off, the else branch stops it and rewinds the
        // variations on every frame.
        if (useRandomIdles &&  kid.idleTimer > extendedIdleAnimationDelay) {
            if (!isPlayingRandomIdle) {
                StartCoroutine("PlayRandomIdleAnimation");
            }
        }
        else {
            StopCoroutine("PlayRandomIdleAnimation");
            StopAllIdleAnimations();
            isPlayingRandomIdle = false;
        }

        CheckForFootstepEvents();

        EnableAnimationStates();
    }

    /// <summary>
    /// Raises a footstep when a matching clip's wrapped normalized time passes a foot marker
    /// between the previous check and this one. An entry fires only if its mode matches the current
    /// one and its weight reaches the threshold, and each foot keeps its own minimum spacing.
    /// </summary>
    void CheckForFootstepEvents() {
        if (!motor.IsGrounded) {
            return;
        }

        // Sprinting takes precedence, so sprinting while crawling reports Run.
        var currentMovementMode = CrawlingController.IsCrawling ? MovementMode.Crawl : MovementMode.Walk;
        if (kid.IsSprinting) {
            currentMovementMode = MovementMode.Run;
        }

        foreach (Footstep footstep in footsteps) {
            // Times are wrapped to 0–1 so a looping clip compares within one cycle; last 0.25 and
            // now 0.40 with leftFootTime 0.3 fires the left foot. The stored time is updated
            // before the skip checks so a skipped entry keeps a current value.
            float lastFrameWrapped = Mathf.Repeat(footstep.normalizedTimeLastFrame, 1f);
            float nowWrapped = Mathf.Repeat(footstep.state.normalizedTime, 1f);
            footstep.normalizedTimeLastFrame = nowWrapped;
            
            if (currentMovementMode != footstep.movementMode) continue;
            if (footstep.state.weight < footstepWeightThreshold) continue;

            // Left and right are exclusive for an entry in one frame; if the left marker was
            // crossed, the right is not checked even when spacing blocks the left.
            if (footstep.leftFootTime > lastFrameWrapped && footstep.leftFootTime < nowWrapped) {
                var timeSinceLast = Time.time - lastLeft;
                if (timeSinceLast < minTimeBetweenFootsteps)
                    continue;
                lastLeft = Time.time;
                if (FootstepTriggered != null) {
                    FootstepTriggered(footstep.movementMode, Foot.Left);
                }
            }
            else if (footstep.rightFootTime > lastFrameWrapped && footstep.rightFootTime < nowWrapped) {
                var timeSinceLast = Time.time - lastRight;
                if (timeSinceLast < minTimeBetweenFootsteps)
                    continue;
                lastRight = Time.time;
                if (FootstepTriggered != null) {
                    FootstepTriggered(footstep.movementMode, Foot.Right);
                }
            }
        }
    }

    /// <summary>
    /// Moves a weight a fraction of the way toward the target weight each frame (exponential
    /// smoothing). With target 0.5, current 0, deltaTime 0.02 and speed 1: 0 + 0.5·0.02 = 0.01.
    /// </summary>
    float ChangeWeightTowards(float currentWeight, float targetWeight) {
        var diff = targetWeight - currentWeight;
        var progress = diff * Time.deltaTime * weightChangeSpeed;
        return currentWeight + progress;
    }

    public void ForceToOnGround() {
        jumpStartTargetWeight = 0f;
        jumpFallTargetWeight = 0f;
        jumpEndTargetWeight = 0f;
    }

    /// <summary>
    /// Started by a caller: raises the trip target to 0.3 on layer 1 and halves the kid's runSpeed
    /// for the clip's length. It then multiplies runSpeed by 2 to return it and fades the trip out.
    /// </summary>
    public IEnumerator PlayTripAnimation() {
        tripState.layer = 1;
        tripTargetWeight = 0.3f;

        var kc = GetComponent<KidController>();
        kc.runSpeed *= 0.5f;


        tripState.GhettoPlay();
        yield return new WaitForSeconds(tripState.length);
        kc.runSpeed *= 2f;

        tripTargetWeight = 0f;
    }

    /// <summary>
    /// Rewinds every variation; LateUpdate calls this each frame while not in extended idle.
    /// </summary>
    void StopAllIdleAnimations() {
        foreach (AnimationState state in idleStates) {
            state.Reset();
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper one, so every index can be chosen. It
    /// cross-fades over 0.5 s, waits the clip length, then resets idleTimer so the next variation
    /// waits a full delay. With no variations it exits before setting the flag, so LateUpdate
    /// starts it again each frame.
    /// </summary>
    IEnumerator PlayRandomIdleAnimation() {
        if (idleStates.Length == 0) {
            yield break;
        }

        isPlayingRandomIdle = true;

        AnimationState idleAnim = idleStates[Random.Range(0, idleStates.Length)];
        anim.CrossFade(idleAnim.name, 0.5f);

        yield return new WaitForSeconds(idleAnim.length);

        kid.idleTimer = 0f;
        isPlayingRandomIdle = false;
    }
}
