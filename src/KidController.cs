/*
 * Turns movement keys or joystick into the motor's input direction every frame, picks crawl, run
 * or walk speed, and drives animation movement states. Update first calls GetUserInputs, which
 * compares the previous frame's moveDir to detect starting or stopping, then computes a new
 * moveDir. Sprint start and end are found by comparing with the last frame, and SprintEnded
 * carries the accumulated sprint time. OnEnable subscribes to the motor's trip event and readies
 * the crawling and sprint controllers; OnDisable unsubscribes.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(CharacterAnimations))]
public class KidController : MonoBehaviour {
    /// <summary>
    /// Also used as the decay factor applied to an axis with no input.
    /// </summary>
    public float moveAcceleration = 0.1f;

    [SerializeField]
    private bool disableStrafingWhileSprinting;

    public float runSpeed = 4.6f;
    public float walkSpeed = 1.22f;
    public float backPedalSpeedMultiplier = 0.6f;
    public float crawlSpeed = 0.5f;

    public bool IsInAir {
        get { return !motor.IsGrounded; }
    }

    public bool IsSprinting { get; private set; }

    public bool IsSprintButtonHeld {
        get { return InputHandler.IsActionHeld(KeybindingsMapper.Action.Sprint); }
    }

    [HideInInspector]
    public bool isMoving = false;

    private bool useCrawlSpeed;
    [HideInInspector]
    public bool allowSprinting = true;


    private CharacterMotor motor;

    /// <summary>
    /// Seconds since the last input; reset by mouse or key activity, crawl, jump and EnterIdle.
    /// </summary>
    [SerializeField]
    public float idleTimer;

    [HideInInspector]
    public Vector3 moveDir = Vector3.zero;

    [HideInInspector]
    public Vector3 moveMultiplier = new Vector3(1, 1, 1);

    /// <summary>
    /// Smoothed axis values kept between frames and clamped to [-1,1].
    /// </summary>
    private float horizontal = 0;
    private float vertical = 0;


    public event Action SprintStarted;
    public event Action<float> SprintEnded;
    private bool wasSprintingLastFrame;


    [SerializeField]
    private CrawlingController crawling = new CrawlingController();
    [SerializeField]
    private SprintController sprinting;
    /// <summary>
    /// Zeroed on the frame a sprint starts, so the first frame's delta is dropped.
    /// </summary>
    private float sprintDuration;

    public CrawlingController Crawling { get { return crawling; } }

    private void EnterIdle() {
        idleTimer = 0;
        AnimationStateMachine.TryEnterMovementState(AnimationStateMachine.MovementState.Idle);
    }

    private void LeaveIdle() {
        AnimationStateMachine.TryEnterMovementState(AnimationStateMachine.MovementState.Walk);
    }

    private void OnDisable() {
        motor.CharacterTripped -= OnCharacterTripped;
        moveDir = Vector3.zero;
        // Forcing true means the next GetUserInputs sees a change if moveDir is zero and enters
        // Idle.
        isMoving = true;
    }

    private void OnEnable() {
        isMoving = true;
        motor = GetComponent<CharacterMotor>();
        motor.CharacterTripped += OnCharacterTripped;
        moveDir = Vector3.zero;
        isMoving = true;

        if (crawling == null) {
            crawling = new CrawlingController();
        }
        crawling.Initialize();

        if (sprinting == null) {
            sprinting = new SprintController();
        }
        sprinting.OnEnable();
        sprinting.kidController = this;

        // Lowers run speed only in the scene with this name.
        if (SceneManager.GetActiveScene().name == "LevelMuseum") {
            UnityEngine.Debug.Log("Museum loaded, setting run speed to 3");
            runSpeed = 3f;
        }
    }

    private void OnCharacterTripped() {
        LocomotionV2 locomotionV2 = Find.FirstInScene<LocomotionV2>();
        StartCoroutine(locomotionV2.PlayTripAnimation());
    }

    public bool OnCrawlKeyPressed() {
        idleTimer = 0;
        if (GameManager.State == GameManager.SystemState.Playing) {
            // Toggles crawling and returns true only when that attempt succeeds while the game is
            // playing.
            if ((CrawlingController.IsCrawling && crawling.TryStopCrawling()) || 
                (!CrawlingController.IsCrawling && crawling.TryStartCrawling())) {
                return true;
            }
        }
        return false;
    }

    public bool OnJumpPressed() {
        bool jumped = Crawling.OnJumpPressed();
        if (jumped) {
            idleTimer = 0;
        }
        return jumped;
    }

    void GetMovement(ref float leftRight, ref float forwardBackward) {
        // Joystick values are used directly; keys add or subtract 1, so opposite keys cancel to 0.
        if (Settings.UseJoystick) {
            leftRight = InputHandler.CurrentMovementJoystick.x;
            forwardBackward = InputHandler.CurrentMovementJoystick.y;
        }
        else {
            if (InputHandler.IsMovingInDirection(KeybindingsMapper.Action.MoveLeft)) {
                leftRight--;
            }
            if (InputHandler.IsMovingInDirection(KeybindingsMapper.Action.MoveRight)) {
                leftRight++;
            }

            if (InputHandler.IsMovingInDirection(KeybindingsMapper.Action.MoveForward)) {
                forwardBackward++;
            }
            if (InputHandler.IsMovingInDirection(KeybindingsMapper.Action.MoveBackward)) {
                forwardBackward--;
            }
        }
    }

    // Update is called once per frame
    void Update() {
        GetUserInputs();

        //get movement input
        float leftRight = 0f;
        float forwardBackward = 0f;
        GetMovement(ref leftRight, ref forwardBackward);

        // With acceleration 0.1 and ratio 1, held input adds 0.1 per frame and reaches 1 after ten
        // frames.
        float timeMult = TimeUtility.DeltaTimeRatio;
        float horizontalChange = (moveAcceleration * timeMult) * leftRight;
        horizontal += horizontalChange;
        vertical += (moveAcceleration * timeMult) * forwardBackward;

        // With no input the axis is multiplied by moveAcceleration, e.g. 0.8 becomes 0.08 next
        // frame.
        if (leftRight == 0) {
            horizontal *= moveAcceleration;
        }
        if (forwardBackward == 0) {
            vertical *= moveAcceleration;
        }

        // Joystick input bypasses the smoothing above.
        if (Settings.UseJoystick) {
            horizontal = leftRight;
            vertical = forwardBackward;
        }
        horizontal = Mathf.Clamp(horizontal, -1, 1);
        vertical = Mathf.Clamp(vertical, -1, 1);

        if (disableStrafingWhileSprinting && IsSprintButtonHeld) {
            horizontal = 0;
        }

        // Backpedal slows reverse movement, e.g. vertical -1 becomes -0.6 with the default factor.
        moveDir = new Vector3(horizontal, 0f, vertical).Mul(moveMultiplier);
        if (moveDir.z < 0) {
            moveDir.z *= backPedalSpeedMultiplier;
        }

        // Only vectors longer than 1 are normalized, e.g. (1,0,1) becomes about (0.707,0,0.707);
        // smaller input keeps its size.
        if (moveDir.sqrMagnitude > 1) {
            moveDir = moveDir.normalized;
        }

        motor.inputMoveDirection = moveDir;

        bool sprinting = false;
        // isMoving was set from last frame's moveDir, and speeds stay unchanged while not moving.
        if (isMoving) {
            if (useCrawlSpeed || CrawlingController.IsCrawling) {
                motor.MaxVerticalSpeed = crawlSpeed;
            }
            else {
                // Sprinting needs the state machine to accept Run; otherwise the walk state and
                // speed are used.
                if (allowSprinting && IsSprintButtonHeld &&  
                    AnimationStateMachine.TryEnterMovementState(AnimationStateMachine.MovementState.Run)) {
                    sprinting = true;
                    sprintDuration += Time.deltaTime;
                    motor.MaxVerticalSpeed = runSpeed;
                }
                else {
                    AnimationStateMachine.TryEnterMovementState(AnimationStateMachine.MovementState.Walk);
                    motor.MaxVerticalSpeed = walkSpeed;
                }
            }
        }

        IsSprinting = sprinting;
        // Events fire only on the frame the state changes.
        if (!wasSprintingLastFrame && sprinting) {
            if (SprintStarted != null) {
                SprintStarted.Invoke();
            }
            sprintDuration = 0;
        }
        if (wasSprintingLastFrame && !sprinting) {
            if (SprintEnded != null) {
                SprintEnded.Invoke(sprintDuration);
            }
        }
        wasSprintingLastFrame = sprinting;

        if (InputHandler.CurrentMouseDelta.x != 0 || InputHandler.CurrentMouseDelta.y != 0 || Input.anyKey) {
            idleTimer = 0;
        }

        // The sprint controller is told a sprint is usable only when not crawling.
        bool isUseableSprint = sprinting && !CrawlingController.IsCrawling;
        this.sprinting.Update(isUseableSprint);
    }

    [Conditional("UNITY_EDITOR")]
    private void ErrorCheck() {
    }

    private void GetUserInputs() {
        idleTimer += Time.deltaTime;
        
        // Animation states are requested only when moving starts or stops, not every frame.
        bool wasMoving = isMoving;
        isMoving = moveDir != Vector3.zero;

        if (CrawlingController.IsCrawling) {
            if (isMoving && isMoving != wasMoving) {
                AnimationStateMachine.TryEnterMovementState(AnimationStateMachine.MovementState.Crawl);
            } else if (!isMoving && isMoving != wasMoving) {
                AnimationStateMachine.TryEnterMovementState(AnimationStateMachine.MovementState.CrawlIdle);
            }
        }
        else if (isMoving && isMoving != wasMoving) {
            AnimationStateMachine.TryEnterMovementState(AnimationStateMachine.MovementState.Walk);
        }
        else if (!isMoving && isMoving != wasMoving) {
            AnimationStateMachine.TryEnterMovementState(AnimationStateMachine.MovementState.Idle);
        }
    }
}
