/*
 * Carries the player down a slide along a sampled CurvedPath once they enter the trigger.
 * StartSliding turns the player toward the start of the path, disables the collider, and sets
 * currentRatio to 0. FixedUpdate then advances the ratio along the path, faster on steeper parts,
 * and moves the player there each physics step. When the ratio reaches 1, StopSliding hands the
 * last step's motion back as velocity. EndOfSlide then levels the player's pitch and restores the
 * camera. God mode is on during the slide and is cleared by the next landing or by a one-second
 * fallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Obvaria;

public class Level02Event_Slide : EventBase {
    /// <summary>
    /// Slow ramps the speed up from rest. Normal runs at full speed once the turn finishes. Instant
    /// starts moving along the path while the initial turn is still running.
    /// </summary>
    private enum StartSlideMode {
        Slow,
        Normal,
        Instant
    }

    private CharacterMotor motor;
    private CapsuleCollider playerCollider;
    private Animation playerAnimation;
    /// <summary>
    /// Layer 100 and looping are set in OnEnable so the slide pose overrides lower animation layers
    /// for the whole ride.
    /// </summary>
    private AnimationState slideAnimation;

    [SerializeField]
    private PlayerAudioSource audioPlayerFalls;

    // If the player falls on the slide this variable describes the character's approximate velocity
    private float easeStart = 1;
    [SerializeField]
    private float slideSpeed = 0.4f;
    [SerializeField]
    private StartSlideMode startSlideMode = StartSlideMode.Normal;
    [SerializeField]
    private float startPrepTime = 0.5f;

    [SerializeField]
    private Transform lookAtStart;

    [SerializeField]
    private GamepadVibration.VibrationSettings slideVibrationSettings = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1, 0, false, null);
    [SerializeField]
    private GamepadVibration.VibrationSettings hitGroundVibrationSettings = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1.0f, 0, false, null);

    // The path approximately describes the travel path of the player
    private bool isActive;
    [SerializeField]
    private CurvedPath slidePath;
    /// <summary>
    /// A value of -1 keeps ShouldMovePlayer false until a slide starts. The value stops counting as
    /// moving once it reaches 1.
    /// </summary>
    private float currentRatio = -1;
    private bool ShouldMovePlayer {
        get { return currentRatio >= 0 && currentRatio < 1; }
    }

    private bool crashLanded;

    public bool IsPlayerCurrentlySliding {
        get { return isActive; }
    }

    protected override void OnEnable() {
        base.OnEnable();

        motor = player.GetComponent<CharacterMotor>();
        playerCollider = player.GetComponent<CapsuleCollider>();
        playerAnimation = player.GetComponent<Animation>();
        slideAnimation = playerAnimation["Kid_Slide"];
        slideAnimation.layer = 100;
        slideAnimation.wrapMode = WrapMode.Loop;
    }

    /// <summary>
    /// A landing during the slide restores full speed and is remembered. A landing after the slide
    /// ends god mode and unsubscribes, so this handler runs for only one landing.
    /// </summary>
    private void CharacterLanded(float timeSpentInAir, Vector3 landingVelocity) {
        if (ShouldMovePlayer) {
            easeStart = 1;
            crashLanded = true;
        } else {
            SpawnManager.GodMode = false;
            motor.CharacterLanded -= CharacterLanded;
        }
    }

    protected override void PlayerEnteredTrigger() {
        if (isActive) {
            return;
        }

        StartCoroutine(StartSliding());
    }

    IEnumerator StartSliding() {
        isActive = true;
        SpawnManager.GodMode = true;
        motor.CharacterLanded += CharacterLanded;

        playerAnimation.CrossFade(slideAnimation.name, startPrepTime);
        // The collider is turned off so contacts do not fight the path-driven movement.
        // StopSliding turns it back on.
        playerCollider.enabled = false;
        player.isKinematic = true;

        // After an earlier crash landing, easeStart keeps its value of 1 instead of restarting
        // from 0.
        if (!crashLanded) {
            easeStart = 0;
        }
        if (startSlideMode == StartSlideMode.Instant) {
            currentRatio = 0.0f;
        }

        Vector3 slide0 = slidePath.Sample(0);
        // The facing is taken from two samples a short step apart near the start of the path.
        Vector3 slide1 = slidePath.Sample(0.01f);
        Vector3 normal = (Vector3.Normalize(slide1 - slide0));
        Vector3 initialPlayerRotation = Quaternion.LookRotation(normal).eulerAngles;

        Coroutine tween = StartCoroutine(CoroutineUtilities.TweenRotation(player.transform, initialPlayerRotation, startPrepTime));
        CameraBehaviour cb = AssetManager.CameraBehaviour;
        cb.overridePlayerRotationX = true;
        cb.LookAtTarget2 = lookAtStart;
        cb.SetAngleLimitsOverTime(startPrepTime, -45, 45, 0, 60);
        yield return tween;

        player.isKinematic = false;
        cb.LookAtTarget2 = null;
        cb.UseMouseXForTwistBone = true;
        cb.overridePlayerRotationX = false;

        AudioManager.CheckAndPlay(audioPlayerFalls);
        GamepadVibration.SetVibration(slideVibrationSettings);
        // Instant mode already set the ratio before the turn began.
        if (startSlideMode != StartSlideMode.Instant) {
            currentRatio = 0.0f;
        }
    }

    IEnumerator EndOfSlide() {
        GamepadVibration.StopVibration();

        DelayedExecution.AddDelayedCallback(0.35f, () => {
            GamepadVibration.SetVibration(hitGroundVibrationSettings);
        });

        Vector3 playerRotation = player.transform.eulerAngles;
        float time = Time.time;
        float duration = 0.5f;
        // The pitch eases to 0 over 0.5 s while the yaw is kept and the roll is cleared.
        while ((time + duration) > Time.time) {
            float ratio = MathUtils.ConvertRange(0, duration, 0, 1, Time.time - time);
            Vector3 rotation = new Vector3(Mathf.Lerp(playerRotation.x, 0, ratio), playerRotation.y, 0);
            player.transform.eulerAngles = rotation;
            yield return null;
        }

        CameraBehaviour cb = AssetManager.CameraBehaviour;
        cb.UseMouseXForTwistBone = false;
        cb.ResetHorizontalLimits();
        cb.ResetVerticalLimits();

        // If no landing cleared god mode within a second, it is turned off here along with the
        // landing handler.
        DelayedExecution.AddDelayedCallback(1.0f, () => {
            if (SpawnManager.GodMode) {
                motor.CharacterLanded -= CharacterLanded;
                SpawnManager.GodMode = false;
            }
        });

        isActive = false;

        if (audioPlayerFalls != null) {
            audioPlayerFalls.FadeDownAll(1.0f, 0);
        }
    }

    private void FixedUpdate() {
        if (!ShouldMovePlayer) {
            return;
        }

        // Only Slow mode keeps the gradual ramp. The other modes force full speed.
        if (startSlideMode != StartSlideMode.Slow) {
            easeStart = 1;
        }

        Vector3 slide0 = slidePath.Sample(currentRatio);
        // The look-ahead uses the base step, without friction, to find the local slope direction.
        float nextRatio = currentRatio + Time.fixedDeltaTime * slideSpeed * easeStart;
        Vector3 slide1 = slidePath.Sample(nextRatio);
        Vector3 slide2 = slidePath.Sample(nextRatio + Time.fixedDeltaTime);
        Vector3 normal = (slide2 - slide1).normalized;
        float slopiness = Mathf.Abs(normal.y);
        Debug.DrawLine(slide1, slide2, Color.Lerp(Color.green, Color.red, slopiness), 10);

        // The multiplier below slows down the player on the flatter parts of the track to create more of a sense of momentum.
        float frictionMultiplier = MathUtils.ConvertRange(0, 1, 0.5f, 1, slopiness);
        currentRatio += Time.fixedDeltaTime * slideSpeed * frictionMultiplier * easeStart;

        // Only yaw follows the path, so the player faces along the slide without tilting.
        Vector3 flattenedNormal = normal;
        flattenedNormal.y = 0;
        float flattenedAngle = Quaternion.LookRotation(flattenedNormal).eulerAngles.y;
        Vector3 playerRotation = player.transform.eulerAngles;
        playerRotation.y = flattenedAngle;
        player.transform.eulerAngles = playerRotation;
        player.MovePosition(slide1);
        // The velocity is zeroed so only MovePosition moves the body while sliding.
        player.velocity = Vector3.zero;

        if (easeStart < 1) {
            // In Slow mode, starting from 0 at friction 1 and a 0.02 s step, easeStart reaches
            // full speed after about 50 steps.
            easeStart += frictionMultiplier * Time.fixedDeltaTime;
        } else {
            easeStart = 1;
        }

        if (currentRatio >= 1) {
            Vector3 travelledDistanceLastFrame = slide1 - slide0;
            // The last step's displacement divided by the step time becomes the exit velocity, so
            // the player keeps momentum off the end.
            player.velocity = travelledDistanceLastFrame * (1 / Time.fixedDeltaTime);
            StopSliding();
        }
    }

    private void StopSliding() {
        // The slide animation's weight fades to 0 over 0.5 s, and the animation is disabled after
        // a second.
        playerAnimation.Blend(slideAnimation.name, 0.0f, 0.5f);
        DelayedExecution.AddDelayedCallback(1.0f, () => {
            slideAnimation.enabled = false;
        });

        playerCollider.enabled = true;
        StartCoroutine(EndOfSlide());
    }
}
