/*
 * Tracks how long the player keeps sprinting and turns that into camera effects and a forced fall.
 * Update takes the sprint input each call. A sprint meter rises while the player sprints and
 * moves, and drains otherwise. The meter narrows the field of view outside VR and drives motion
 * blur. When it reaches the level-dependent limit, the kid falls into a crawl with sounds and
 * controller vibration. Ending a sprint plays a sound chosen by how long it lasted.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Obvaria;

[Serializable]
public class SprintController
{
    [SerializeField]
    private bool enableMotionBlur = true;

    //level 3 and 4 get higher duration because kid is slower move speed 
    [SerializeField]
    private float maxSprintDurationLevel0 = 5f;

    [SerializeField]
    private float maxSprintDurationLevel1 = 6f;

    [SerializeField]
    private float maxSprintDurationLevel2 = 7f;

    [SerializeField]
    private float maxSprintDurationLevel3 = 8f;

    [SerializeField]
    private float maxSprintDurationLevel4 = 9f;

    [SerializeField]
    private float maxSprintDurationLevel6 = 10f;

    private float maxSprintDuration = 5; //Temporary default begin value Changes dinamiccaly in UpdateMaxSprintDuration

    /// <summary>
    /// Seconds of sprint meter before blur starts; blur then ramps up over the rest of
    /// maxSprintDuration.
    /// </summary>
    [SerializeField]
    private float sprintBlurTimeModifier = 2f;

    [SerializeField]
    private float motionBlurMaxAmount = 0.5f;

    /// <summary>
    /// Limit on how many degrees the field of view may shift in either direction.
    /// </summary>
    [SerializeField]
    private float maxFovAdjustment = 10f;

    //Time from blur to stumble effect of camera
    [SerializeField]
    private float upToCrawlImpactTime = 0.45f;

    [SerializeField]
    private MotionBlur motionBlur;

    [SerializeField]
    private GamepadVibration.VibrationSettings kidTripControllerVibration = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1f, 0.0f, false, null);

    [SerializeField]
    private List<SprintStopSound> sprintStopSounds = new List<SprintStopSound>();
    /// <summary>
    /// Plays when a sprint lasting between minTime and maxTime seconds (inclusive) ends. The first
    /// matching entry in list order wins.
    /// </summary>
    [Serializable]
    public class SprintStopSound
    {
        public PlayerAudioSource sound;
        public float minTime = 1f;
        public float maxTime = 2f;
    }


    [HideInInspector]
    public KidController kidController;

    private CharacterMotor motor;
    /// <summary>
    /// Sprint meter in seconds. It grows while sprinting and drains at the same rate otherwise. It
    /// is kept between 0 and maxSprintDuration, except on frames where it reaches or passes the
    /// limit.
    /// </summary>
    private float sprintedDuration;

    [SerializeField]
    PlayerAudioSource fallOverSound;

    [SerializeField]
    PlayerAudioSource fallOverImpactSound;

    //not serialized because probably not smart to be able to swap it out in the middle of a run
    bool wasSprinting;
    /// <summary>
    /// Continuous sprinting time, reset to 0 on any frame without sprint movement and passed to
    /// StoppedSprinting.
    /// </summary>
    float sprintKeyHeldDuration;

    /// <summary>
    /// Compared with the squared speed, so the threshold is a speed of 0.5. Moving at 0.4 (0.16
    /// squared) doesn't count as sprinting.
    /// </summary>
    const float MinSpeedConsideredSprinting = 0.25f;

    public void OnEnable()
    {
        motor = AssetManager.Player.GetComponent<CharacterMotor>();

        foreach (var soundPair in sprintStopSounds)
        {
        }

        // Falls back to the first MotionBlur in the scene when none was assigned.
        if (motionBlur == null)
        {
            motionBlur = Find.FirstInScene<MotionBlur>();
        }
    }

    /// <summary>
    /// Recomputed on every Update. Levels without their own entry use the last completed main
    /// level, so a completed Level03 gives 8 seconds with the defaults. Any other case uses the
    /// level 0 value.
    /// </summary>
    void UpdateMaxSprintDuration()
    {
        GameProgress gameProgress = GameProgress.currentProgress;

        switch (gameProgress.currentLevel)
        {
            case GameLevel.Level00:
                maxSprintDuration = maxSprintDurationLevel0;
                break;
            case GameLevel.Level01:
                maxSprintDuration = maxSprintDurationLevel1;
                break;
            case GameLevel.Level02:
                maxSprintDuration = maxSprintDurationLevel2;
                break;
            case GameLevel.Level03:
                maxSprintDuration = maxSprintDurationLevel3;
                break;
            case GameLevel.Level04:
                maxSprintDuration = maxSprintDurationLevel4;
                break;
            case GameLevel.Level06Pre:
                maxSprintDuration = maxSprintDurationLevel6;
                break;

            default:
                if (gameProgress.lastCompletedMainLevel.Equals(GameLevel.Level04))
                {
                    maxSprintDuration = maxSprintDurationLevel4;
                }

                else if (gameProgress.lastCompletedMainLevel.Equals(GameLevel.Level03))
                {
                    maxSprintDuration = maxSprintDurationLevel3;
                }

                else if (gameProgress.lastCompletedMainLevel.Equals(GameLevel.Level02))
                {
                    maxSprintDuration = maxSprintDurationLevel2;
                }

                else if (gameProgress.lastCompletedMainLevel.Equals(GameLevel.Level01))
                {
                    maxSprintDuration = maxSprintDurationLevel1;
                }

                else if (gameProgress.lastCompletedMainLevel.Equals(GameLevel.Level00))
                {
                    maxSprintDuration = maxSprintDurationLevel0;
                }
                else
                {
                    maxSprintDuration = maxSprintDurationLevel0;
                }

                break;
        }
    }

    public void Update(bool isSprinting)
    {
        UpdateMaxSprintDuration();

        //Play sound
        if (wasSprinting && !isSprinting)
        {
            StoppedSprinting(sprintKeyHeldDuration);
        }

        bool sprintKeyHeldInThisFrame = isSprinting;

        if (this.motor.PlayerVelocity.sqrMagnitude < MinSpeedConsideredSprinting)
        {
            sprintKeyHeldInThisFrame = false;
        }

        if (sprintKeyHeldInThisFrame)
        {
            sprintedDuration += Time.deltaTime;
            this.sprintKeyHeldDuration += Time.deltaTime;
        }
        else
        {
            sprintedDuration -= Time.deltaTime;
            this.sprintKeyHeldDuration = 0f;
        }

        if (Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.EnabledVRDevice.None)
        {
            // A sprint meter of 3 seconds gives an offset of 6, putting the field of view 6
            // degrees below the setting. The offset is clamped to ±maxFovAdjustment.
            float fovOffset = Mathf.Clamp(sprintedDuration * 2f, -this.maxFovAdjustment, this.maxFovAdjustment);
            AssetManager.MainCamera.fieldOfView = Settings.FieldOfView - fovOffset;
        }

        // Reaching the limit returns early, which skips the clamp, the blur update and the
        // wasSprinting update for that frame. FallOver does nothing while already crawling.
        if (sprintedDuration >= maxSprintDuration)
        {
            FallOver();
            return;
        }
        else
        {
            sprintedDuration = Mathf.Clamp(sprintedDuration, 0, maxSprintDuration);

            if (motionBlur)
            {
                motionBlur.enabled = enableMotionBlur;
            }

            if (enableMotionBlur)
            {
                ChangeMotionBlurAmount();
            }
        }

        wasSprinting = isSprinting;
    }

    void StoppedSprinting(float duration)
    {
        foreach (var soundPair in this.sprintStopSounds)
        {
            if (soundPair.minTime <= duration && soundPair.maxTime >= duration)
            {
                soundPair.sound.PlayAll();
                break;
            }
        }
    }

    /// <summary>
    /// Blur stays at 0 until the meter passes sprintBlurTimeModifier. After that, ConvertRange
    /// receives blurTime with a source range from 0 to maxSprintDuration minus the modifier, and a
    /// target range from 0 to motionBlurMaxAmount.
    /// </summary>
    void ChangeMotionBlurAmount()
    {
        float blurTime = sprintedDuration - sprintBlurTimeModifier;

        float amount = 0f;

        if (blurTime > 0)
        {
            amount = MathUtils.ConvertRange(0f, maxSprintDuration - sprintBlurTimeModifier, 0f, motionBlurMaxAmount, blurTime);
        }

        if (motionBlur)
        {
            motionBlur.blurAmount = amount;

            // The Animation on the blur object is enabled only when the computed amount is exactly
            // 0.
            motionBlur.GetComponent<Animation>().enabled = (amount == 0);
            motionBlur.enabled = true;
        }
    }

    /// <summary>
    /// The fall sound, the vibration and the delayed impact sound (after upToCrawlImpactTime) play
    /// only when the kid isn't already crawling and crawling actually starts.
    /// </summary>
    void FallOver()
    {
        if (!CrawlingController.IsCrawling)
        {
            if (kidController.Crawling.TryStartCrawling())
            {
                fallOverSound.NewRandomizedClipAndPlay();
                GamepadVibration.SetVibration(kidTripControllerVibration);
                DelayedExecution.AddDelayedCallback(upToCrawlImpactTime, () => { fallOverImpactSound.NewRandomizedClipAndPlay(); });
            }
        }
    }
}
