/*
 * Runs the level's opening cinematic. Start moves the player's twist bone under an animated camera
 * rotator, locks the door, forces crawling, turns off movement, crawling and camera control, and
 * mutes effect audio. It then either runs the IntroEvent coroutine or jumps straight to SkipIntro.
 * IntroEvent waits, plays the intro animation, audio and optional blur, and near the end tweens
 * the twist bone back to its original parent's pose. Both the natural end and SkipIntro finish in
 * ResetPlayer, which undoes every change Start made. While isRunning is set, Update handles skip
 * input and applies depth of field each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class Level01EventIntroV2 : EventBase {
	
	[SerializeField] private CameraShake.CameraShakeData cameraShakeOnHitGround = new CameraShake.CameraShakeData(0, 0, 0);
    [SerializeField] private float endTweenOffset = 8, endTweenDuration = 1;
    [SerializeField] private GamepadVibration.VibrationSettings vibrationSettings = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1, 0, false);
    public float delay = 4;
    public bool startWithoutIntro, skippableIntro;
    public Transform twistBone;
    public PlayerAudioSource audioBeginning;
    public GameObject level01IntroAnim;
    public DoorBehaviour door;
    public AnimationClip introAnimationClip;
    public AnimationClip cameraIntroBlurring;

    private void Awake() {
        // When no twist bone is assigned, it is found by name on the player. Its CameraParentFixer
        // stays disabled from here until ResetPlayer turns it back on, which spans the whole time
        // the bone is reparented.
        if (twistBone == null) twistBone = GameObjectUtils.FindChild(AssetManager.Player, "TwistBone").transform; //Default
        twistBone.GetComponent<CameraParentFixer>().enabled = false;
        Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
    }

    /// <summary>
    /// The handler is empty, so a rig change during the intro has no effect here.
    /// </summary>
    private void RigChanged(CameraRigReferences.RigState state) {
    }

    /// <summary>
    /// This is the twist bone's parent before Start reparents it. ResetPlayer restores it,
    /// EmergencyResetCheck compares against it, and IntroEvent uses its pose as the tween target.
    /// </summary>
    private Transform originalTwistBoneParent;
    private Animation cameraAnimation;
    /// <summary>
    /// isRunning is true from the start of IntroEvent until ResetPlayer. allowSkipIntro becomes
    /// true after the initial delay and is never cleared in this class.
    /// </summary>
    private bool isRunning, allowSkipIntro;
    private Quaternion startRotation;

    private GameObject cameraParent;
    private CameraBehaviour cameraBehaviour;
    private BlurEffect blur;

    [SerializeField] private GameObject cribWeakOmniLightDisabledAfterIntro;

	void Start() {

		// Just to be safe!
		if (Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.RigState.DefaultCameraRig)
			startWithoutIntro = true;

        // Assign Variables
        cameraBehaviour = AssetManager.CameraBehaviour;
        // Moving the twist bone under this named rotator makes the intro animation carry the
        // camera. This only works because the bone's original parent was stored first.
        cameraParent = GameObjectUtils.FindChild(level01IntroAnim, "CameraParentRotator");
        originalTwistBoneParent = twistBone.parent;
        twistBone.parent = cameraParent.transform;
        cameraAnimation = AssetManager.MainCamera.GetComponent<Animation>();
        startRotation = AssetManager.Player.transform.rotation;
        blur = AssetManager.MainCamera.GetComponent<BlurEffect>();

		// Set Animation Layers
        level01IntroAnim.GetComponent<Animation>()[introAnimationClip.name].layer = 2;
        cameraAnimation[cameraIntroBlurring.name].layer = 5;

        // The door stays locked until ResetPlayer.
        door.IsLocked = true;

        AssetManager.Player.GetComponent<KidController>().Crawling.ForceStartCrawling();
        CustomAnimation.DisablePlayerMovement();
        CustomAnimation.DisablePlayerCrawling();
        CustomAnimation.DisableCameraMovement();


        // This fires 3 seconds after Start and restores the rotation captured above only if the
        // intro is still running. After a skip, or when no intro ran, it does nothing.
        DelayedExecution.AddDelayedCallback(3, () => {
            if (isRunning) AssetManager.Player.transform.rotation = startRotation; // Hot fix, force set of rotation to prevent skybox glitching
        }, false, DelayedExecution.Mode.Normal);

        AssetManager.CameraBehaviour.UseMouseXForTwistBone = true;
        twistBone.localPosition = Vector3.zero;
        twistBone.localEulerAngles = new Vector3(0, 0, 0);

		if (Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.RigState.DefaultCameraRig) {
            GameObject.Find("Eyelid_Bottom").SetActive(false);
            GameObject.Find("Eyelid_Top").SetActive(false);
		}

        // Effect volume stays at 0 for the intro, and ResetPlayer sets it back to 1.
        AudioManager.VolumeManager.Get(AudioType.Effect).SetVolume(0);
        // This enables the pause handling below. ResetPlayer clears it, so pausing after the intro
        // leaves the clip alone.
        haveStarted = true;

		// A non-default rig at Start forces startWithoutIntro, so that case always skips. The
		// coroutine is started by name because StopCoroutine("IntroEvent") in SkipIntro can only
		// stop coroutines started with a string.
		if (startWithoutIntro)
			SkipIntro ();
		else
        	StartCoroutine("IntroEvent");

        // Check References
        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
    }

    private bool haveStarted = false;

    void OnApplicationPause(bool isApplicationPaused) {
        // The resume step waits 0.1 seconds before restoring speed 1 and setting the clip time to
        // the first audio group's playback time.
        if (!haveStarted)
            return;
        // The intro animation is paused and resumed depending on application status.
        // It is brought back into sync with the intro audio when resuming.
        if (isApplicationPaused)
            level01IntroAnim.GetComponent<Animation>()[introAnimationClip.name].speed = 0.0f;
        else
            DelayedExecution.AddDelayedCallback(0.1f, () => {
                level01IntroAnim.GetComponent<Animation>()[introAnimationClip.name].speed = 1.0f;
                level01IntroAnim.GetComponent<Animation>()[introAnimationClip.name].time = audioBeginning.groups[0].GetSourceTime();
            });
    }

    /// <summary>
    /// This completes in a single step. It resets depth of field and blur, and calls ResetPlayer
    /// only if the twist bone is still away from its original parent.
    /// </summary>
    IEnumerator EmergencyResetCheck(float timeBeforeCheck) {
        if (Debug.isDebugBuild) Debug.Log("Level01 Intro: Doing \"Emergency\" Check for TwistBone");
        cameraBehaviour.ResetDoF(0);
        blur.enabled = false;

        if (twistBone.parent != originalTwistBoneParent) {
            Debug.Log("Correcting twistbone parent...");
            ResetPlayer();
        }
        yield break;
    }

    void Update() {
        if (isRunning) // Checks if intro is playing
        {
            if (allowSkipIntro) // Checks if player has been given control
            {
                // Skipping needs two presses. The first press shows the hint and sets skipTimer to
                // 2. A second press while the timer is still above 0 skips. For example, with
                // presses at 10.0 s and 11.5 s, about 0.5 remains, so the intro ends.
                if (InputHandler.IsActionPressed(KeybindingsMapper.Action.Jump)) { // Checks if skip button is pressed
					ScreenTextManager.PostToScreen ("SkipIntro", true, 0f, PostToScreenType.Hint);
                    if (skipTimer > 0) {
                        Debug.Log("END CINEMATICS");
                        SkipIntro();
                        AssetManager.Player.GetComponent<KidController>().Crawling.ForceStartCrawling();
                    }
                    skipTimer = 2;
                }
            }
            // The timer counts down only while the intro runs.
            if (skipTimer > 0) skipTimer -= Time.deltaTime;
        }

        if (isRunning) {
            // This is re-evaluated every frame, so blur follows the current setting rather than
            // the choice made once in IntroEvent.
            if (Settings.UseDOF) // Doesn't use blur
            {
                blur.enabled = false;
            } else {
                blur.enabled = true; // Uses blur
            }
            cameraBehaviour.DoF(0, 0.1f, 1);
        }
    }

    private float skipTimer;

    IEnumerator IntroEvent() {

        Singleton<CrosshairRenderer>.Instance.enabled = false; // Disable crosshair during intro

        // The crib light is on only for the intro, and ResetPlayer turns it off.
        cribWeakOmniLightDisabledAfterIntro.SetActive(true);

        isRunning = true; //Enable NotCrawling update loop
        yield return new WaitForSeconds(delay);
        allowSkipIntro = true; //Allow skipping with Space
        AssetManager.Player.GetComponent<KidController>().Crawling.ForceStartCrawling();

        // Using Dof or Blur
		if (Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.RigState.DefaultCameraRig && !Settings.UseDOF) {
            blur.enabled = true;
            cameraAnimation.Play(cameraIntroBlurring.name);
        } else {
            cameraAnimation.Stop();
        }

        AudioManager.CheckAndPlay(audioBeginning);

        level01IntroAnim.GetComponent<Animation>().Play();
        // if we are using VR, we should communicate this to the player so they know how to skip!
		if (Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.RigState.DefaultCameraRig)
			ScreenTextManager.PostToScreen ("SkipIntro", true, 0f, PostToScreenType.Hint);
        
        AnimationState introAnimationState = level01IntroAnim.GetComponent<Animation>()[introAnimationClip.name];
        // The tween is timed to end endTweenOffset seconds before the clip ends. For a 20 s clip
        // with offset 8 and duration 1, the wait is 11 s, the tween runs from 11 to 12 s, and the
        // clip still has 8 s left.
        yield return new WaitForSeconds(introAnimationState.length - endTweenOffset - endTweenDuration);

        AssetManager.Player.GetComponent<Animation>()["Kid_Crawl_Idle"].clip.SampleAnimation(AssetManager.Player, 0); // Sample animation for the target crawl idle so we have correct camera path and resets to ground not in air
        // The target is read after the crawl idle sample, so it reflects the grounded crawl pose.
        Vector3 targetPosition = originalTwistBoneParent.position;
        Vector3 targetRotationEuler = originalTwistBoneParent.eulerAngles;

        if (!CrawlingController.IsCrawling)
            AssetManager.Player.GetComponent<KidController>().Crawling.ForceStartCrawling();

        CustomAnimation.TweenTwistBoneToPositionAndRotation(targetPosition,
            targetRotationEuler,
            endTweenDuration, iTween.EaseType.easeInOutCubic);

        // ResetPlayer runs as soon as the tween has had its full duration.
        yield return new WaitForSeconds(endTweenDuration);
        ResetPlayer();
    }

    public void ShakeCameraOnHitGround()
    {
        // The angular shake and gamepad vibration both come from the serialized settings above.
        AssetManager.CameraBehaviour.CameraShakeAngular(cameraShakeOnHitGround);
        GamepadVibration.SetVibration(vibrationSettings);
    }

    public void SkipIntro() {

        // Stopping the coroutine first keeps its pending tween or reset from running after this
        // manual reset.
        StopCoroutine("IntroEvent");

        level01IntroAnim.GetComponent<Animation>()[introAnimationClip.name].speed = 1000; // Sets animation to end
        cameraAnimation.Stop(); //Stop camera animation
        audioBeginning.FadeDownAll(0.1f, 0, true, false);
        AssetManager.Player.SetActive(true); // Must set player first to active to get acces to components (e.g. ResetPlayer())
        cameraBehaviour.ResetDoF(0);
        // ResetPlayer runs last, after the animations and audio are stopped and the player is
        // active.
        ResetPlayer();
    }

    private void ResetPlayer() {

        cribWeakOmniLightDisabledAfterIntro.SetActive(false);

        Singleton<CrosshairRenderer>.Instance.enabled = true; // ReEnable crosshair

        if (Debug.isDebugBuild) Debug.Log("Level01 Intro: Starting Player Reset");

        twistBone.parent = originalTwistBoneParent;
        twistBone.localPosition = Vector3.zero;
        twistBone.localRotation = Quaternion.identity;

        if (Debug.isDebugBuild) Debug.Log("Level01 Intro: TwistBone Reset Successfully");

        // Reset Camera Behaviour
        CameraBehaviour cb = AssetManager.CameraBehaviour;
		// Camera start fading is turned off for 0.2 seconds, then switched back on by the delayed
		// callback.
		cb.CameraFadeOnStart = false;
		DelayedExecution.AddDelayedCallback (0.2f, () => {
			AssetManager.CameraBehaviour.CameraFadeOnStart = true;
		});
        cb.enabled = true;
        cb.UseMouseXForTwistBone = false;

        if (Debug.isDebugBuild) Debug.Log("Level01 Intro: CameraBehaviour Reset Successfully");

        // Reset Player Control
        CustomAnimation.EnablePlayerMovement();
        CustomAnimation.EnablePlayerCrawling();
        CustomAnimation.EnableCameraMovement();

        if (Debug.isDebugBuild) Debug.Log("Level01 Intro: Player Movement Restored");

        // Reenable Fixer
        twistBone.GetComponent<CameraParentFixer>().enabled = true;

        if (Debug.isDebugBuild) Debug.Log("Level01 Intro: Camera Fixer Enabled");

        // Disable Variables
        isRunning = haveStarted = blur.enabled = false;
        door.IsLocked = false;

        cameraBehaviour.ResetDoF(1);

        if (Debug.isDebugBuild) Debug.Log("Level01 Intro: Variables Reset (Should be 4x False): " + isRunning + haveStarted + blur.enabled + door.IsLocked);

        AudioManager.VolumeManager.Get(AudioType.Effect).SetVolume(1);
		
        // A failure here is logged and does not abort, and everything before it has already been
        // restored.
        try
        {
            Singleton<VRInterface>.Instance.ReturnControl();
        }
        catch (Exception E)
        {
            Debug.LogError("VR ERROR 4: " + E.Message);
        }

        if (Debug.isDebugBuild) Debug.Log("Level01 Intro: VR Control Returned");
    }

}
