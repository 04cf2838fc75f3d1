/*
 * Runs the parent-bedroom event. The player clicks the bed blanket and drags the duvet open by
 * moving the mouse along a set world direction. Once the drag passes a ratio, the event completes:
 * the TV goes off, the cupboard lights come on, the audio changes, and timed coroutines close the
 * closet door, rattle and open the hallway door, spawn blockers and post dialogue. Update starts
 * and ends the drag and handles the TV remote click, and FixedUpdate turns mouse movement into
 * duvet progress while the drag is held. ActivateBedDuvet is called by the bedroom enter trigger,
 * and AutoComplete jumps straight to the spawned end state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Level01MainEventParentRoom : EventBase {

    // CupBoardDoor
    [SerializeField]
    GameObject walkinClosetDoor;

    [SerializeField]
    float endWalkinCloseteDoor;

    [SerializeField]
    iTween.EaseType easeType = iTween.EaseType.linear;

    [SerializeField]
    float rotateTime = 1.8f;

    // duvetGameObject
    [SerializeField]
    GameObject duvetGameobject;

    [SerializeField]
    Animation duvet;

    [SerializeField]
    AnimationClip duvetMove;

    [SerializeField]
    AnimationClip duvetOpen;

    /// <summary>
    /// State of the open clip, cached in OnEnable and scrubbed by hand in FixedUpdate instead of
    /// playing freely.
    /// </summary>
    AnimationState duvetOpenState;

    /// <summary>
    /// Only the normalized form of this vector is used, so its length does not matter. Update draws
    /// it as a debug ray from this object.
    /// </summary>
    [SerializeField]
    Vector3 direction = new Vector3(-0.7f, 0, -0.7f);

    /// <summary>
    /// The normalized clip time the drag must exceed to complete the event.
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    float manualDuvetOpenRatio = 0.5f;

    [SerializeField]
    PlayerAudioSource duvetMoveAudio;

    [SerializeField]
    GameObject hallwayDoorHandle;

    [SerializeField]
    PlayerAudioSource bassWhenMomsNotFound;

    [SerializeField]
    PlayerAudioSource audioBedBlanket;

    [SerializeField]
    PlayerAudioSource audioClock;

    [SerializeField]
    PlayerAudioSource audioMomsbreath;

    [SerializeField]
    PlayerAudioSource audioMotherGone;

    [SerializeField]
    PlayerAudioSource audioRain01;

    [SerializeField]
    PlayerAudioSource audioHeartBeat;

    [SerializeField]
    PlayerAudioSource audioniceMusic;

    [SerializeField]
    PlayerAudioSource audioHallwayDoorHandle;

    [SerializeField]
    PlayerAudioSource audioHallwayNoise;

    [SerializeField]
    List<GameObject> spawnObjects = new List<GameObject>();

    [SerializeField]
    List<GameObject> objectsToDisable = new List<GameObject>();

    [SerializeField]
    Rigidbody bedBlanket;

    PlayerRaycaster raycaster;

    ColoredCrosshair coloredCrosshair;

    [SerializeField]
    private GameObject lightningEventLivingRoom;

    [SerializeField]
    GameObject stairsRoomFakeWall;

    [SerializeField]
    GameObject stairsRoomDoor;

    [SerializeField]
    Light cupboardLight;

    [SerializeField]
    Light cupboardLightAmbient;

    [SerializeField]
    GameObject tv;

    [SerializeField]
    Material tvOffMaterial;

    [SerializeField]
    GameObject motherHumEvent;
    
    [SerializeField]
    Level01EventOpenCupboardDoor cupboardDoorOpener;

    [SerializeField]
    Rigidbody tvRemote;

    [SerializeField]
    DoorBehaviour kitchenDoor;

    /// <summary>
    /// Makes the remote click work once, separately from the duvet drag.
    /// </summary>
    bool tvRemoteClicked = false;

    /// <summary>
    /// Drag progress, kept in 0..1 and written straight into the open clip's normalized time.
    /// </summary>
    float duvetDrag = 0f;

    bool isClickingDuvet = false;

    /// <summary>
    /// Raised in the same fixed step in which the duvet passes the ratio.
    /// </summary>
    public event Action EventCompletedCallback;

    protected override void OnEnable()
    {
        base.OnEnable();

        raycaster = player.GetComponent<PlayerRaycaster>();
        coloredCrosshair = AssetManager.CameraBehaviour.GetComponent<ColoredCrosshair>();

        // Looks the state up by clip name, so duvetOpen must be a clip on the duvet Animation.
        duvetOpenState = duvet[duvetOpen.name];

        // Sets the starting look: cupboard lights dark, the cupboard door opener hidden until
        // SpawnBlockers shows it, and the duvet shader ratio at 0. The shader value is set on the
        // shared material, so every renderer using that material sees it.
        cupboardLight.intensity = 0f;
        cupboardLightAmbient.intensity = 0f;

        cupboardDoorOpener.transform.parent.gameObject.SetActive(false);
        duvetGameobject.GetComponent<Renderer>().sharedMaterial.SetFloat("_Ratio", 0f);

        // Falls back to finding the kitchen door by object names in the scene when none is
        // assigned.
        if (kitchenDoor == null) {
            kitchenDoor = GameObject.Find("Modules Kitchen").transform.
                Find("01_Module_Door_WithFrame_L").FindComponentInChildrenAndSelf<DoorBehaviour>(10);
        }
    }

    void FixedUpdate()
    {
        // Progress only changes while the blanket is held and the event is still open.
        if (EventCompleted || !isClickingDuvet)
            return;
        
        Vector2 mouseDelta = InputHandler.CurrentMouseDelta;

        // Mouse x becomes the player's right and mouse y becomes forward, then both are rotated
        // into world space. The mouse motion that opens the duvet therefore depends on which way
        // the player faces.
        Vector3 dir = AssetManager.Player.transform.rotation * new Vector3(mouseDelta.x, 0, mouseDelta.y);
        float dot = Vector3.Dot(dir.normalized, direction.normalized);

        // The dot is in -1..1, so each fixed step moves progress by at most 0.01, and dragging the
        // wrong way closes the duvet again. With motion fully along the direction, going from 0
        // past 0.5 takes about 50 steps.
        duvetDrag += dot * 0.01f;
        duvetDrag = Mathf.Clamp01(duvetDrag);

        duvetOpenState.normalizedTime = duvetDrag;
        
        // Speed 0 holds the pose at the set normalized time, so the drag alone drives the clip.
        duvetOpenState.enabled = true;
        duvetOpenState.weight = 1f;
        duvetOpenState.speed = 0f;
        // Doubling makes the shader ratio reach 1 when the drag reaches 0.5.
        duvetGameobject.GetComponent<Renderer>().sharedMaterial.SetFloat("_Ratio", duvetDrag * 2);
        
        if (duvetOpenState.normalizedTime > manualDuvetOpenRatio)
        {
            // Lets the clip play on by itself from wherever the drag left it.
            duvetOpenState.speed = 1f;

            EventCompleted = true;

            ToggleGameObjects();

            AudioManager.CheckAndPlay(audioBedBlanket);

            audioRain01.FadeDownAll(3f, 0f, stop: true);
            audioMomsbreath.FadeDownAll(1f, 0f, stop: true);
            audioHeartBeat.LoopAll(true);
            audioHeartBeat.FadeUpAll(2f, 0f, play: false);
            audioniceMusic.FadeDownAll(2f, 0f, stop: true);

            // Both coroutines run side by side; the build-up schedules everything else.
            StartCoroutine(CoroutineBuildUp());
            StartCoroutine(TeddyTalk());

            if (EventCompletedCallback != null)
                EventCompletedCallback();
        }
    }

    void Update()
    {
        if (isClickingDuvet)
        {
            // While the blanket is held, the crosshair shows a held object, and releasing the left
            // mouse button gives control back to the camera.
            coloredCrosshair.isHoldingObject = true;
            if (InputHandler.IsActionReleased(KeybindingsMapper.Action.LeftMouse))
            {
                isClickingDuvet = false;
                CustomAnimation.EnableCameraMovement();
            }
        }
        else if (!EventCompleted)
        {
            // A drag can only start on the blanket and only before completion. Camera movement is
            // turned off so the mouse moves the duvet instead of the view.
            if (raycaster.TryClickObject(bedBlanket))
            {
                isClickingDuvet = true;
                CustomAnimation.DisableCameraMovement();
            }
        }

        if (!tvRemoteClicked)
        {
            if (raycaster.TryClickObject(tvRemote))
            {
                TurnOffTv();
                tvRemoteClicked = true;
            }
        }

        Debug.DrawRay(transform.position, direction);
    }

    public void ActivateBedDuvet()
    {
        duvet.Play(duvetMove.name);
        AudioManager.CheckAndPlay(duvetMoveAudio);
        AssetManager.CameraBehaviour.CameraShakeAngular(0.1f, 1, 0);
    }

    /// <summary>
    /// Sets the timeline from completion: the bass plays at once, the closet door starts closing
    /// after 0.6 s, the hallway sequence runs, the clock loops and fades in from 3 s over 16 s, and
    /// the mother-gone audio plays at 8 s. The method itself ends after one frame, while started
    /// coroutines and delayed callbacks carry on.
    /// </summary>
    IEnumerator CoroutineBuildUp()
    {
        AudioManager.CheckAndPlay(bassWhenMomsNotFound);
        StartCoroutine(CoroutineCloseDoors());
        StartCoroutine(ShakeDoorHandle());
        DelayedExecution.AddDelayedCallback(3f, () => { audioClock.LoopAll(true); audioClock.FadeUpAll(16f, 0f, play: false); });
        DelayedExecution.AddDelayedCallback(8f, () => AudioManager.CheckAndPlay(audioMotherGone));
        yield return null;
    }

    IEnumerator TeddyTalk()
    {
        // Posts two localized lines two seconds apart.
        ScreenTextManager.PostToScreen("VA_01_Teddy_06");
        yield return new WaitForSeconds(2f);
        ScreenTextManager.PostToScreen("VA_01_Teddy_07");
        yield return null;
    }

    IEnumerator CoroutineCloseDoors()
    {
        yield return new WaitForSeconds(0.6f);

        // Rotates the closet door to the target local z angle. When it finishes, iTween calls
        // CameraShake by name on this object.
        iTween.RotateTo(walkinClosetDoor.gameObject, iTween.Hash("z", endWalkinCloseteDoor,
            "islocal",
            true,
            "easetype", this.easeType,
            "time", rotateTime,
            "oncompletetarget", this.gameObject,
            "oncomplete", "CameraShake"));
        // Scheduled rotateTime after the rotation starts, so the blockers appear about when the
        // door has closed.
        DelayedExecution.AddDelayedCallback(rotateTime, SpawnBlockers);
    }

    /// <summary>
    /// Called by name when the closet door has closed.
    /// </summary>
    void CameraShake()
    {
        AssetManager.CameraBehaviour.CameraShakeAngular(new global::CameraShake.CameraShakeData(1, 1, 0));
    }

    void SpawnBlockers()
    {
        // Turns the house into its post-event layout. Called from the door timeline and from
        // AutoComplete.
        spawnObjects.ForEach(obj => obj.SetActive(true));
        objectsToDisable.ForEach(obj => obj.SetActive(false));

        lightningEventLivingRoom.SetActive(true);

        stairsRoomFakeWall.SetActive(false);
        stairsRoomDoor.SetActive(true);

        cupboardDoorOpener.transform.parent.gameObject.SetActive(true);
    }

    IEnumerator ShakeDoorHandle()
    {
        global::CameraShake.CameraShakeData camerashakeData = new global::CameraShake.CameraShakeData(0, 0, 0);
        camerashakeData.amount = 1;
        camerashakeData.delay = 0;
        camerashakeData.duration = 1;
        // The roll-off curve rises from 0 to 1 at mid-duration and falls back to 0, so each shake
        // swells and fades.
        camerashakeData.rollof = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

        // Timeline from the start of this coroutine: hallway noise at 2 s, then handle rattles
        // with shake and distortion at 4 s, 6 s and 6.5 s. A final rattle comes at 8.5 s, when the
        // door is unlocked and swung open; the effects fade out at 9.5 s.
        yield return new WaitForSeconds(2f);
        AudioManager.CheckAndPlay(audioHallwayNoise);
        yield return new WaitForSeconds(2f);
        AudioManager.CheckAndPlay(audioHallwayDoorHandle);
        hallwayDoorHandle.GetComponent<Animation>().Play("DoorHandleSingle");
        AssetManager.CameraBehaviour.CameraShakeAngular(camerashakeData);
        AssetManager.CameraBehaviour.ScaryFx(ScaryFXDistortAndOverlay.DistortionType.DoorHandle, 0.8f); 
        yield return new WaitForSeconds(1f);
        AssetManager.CameraBehaviour.DisableScaryFx(0.8f);
        yield return new WaitForSeconds(1f);
        AudioManager.CheckAndPlay(audioHallwayDoorHandle);
        hallwayDoorHandle.GetComponent<Animation>().Play("DoorHandleSingle");
        AssetManager.CameraBehaviour.CameraShakeAngular(camerashakeData);
        AssetManager.CameraBehaviour.ScaryFx(ScaryFXDistortAndOverlay.DistortionType.DoorHandle, 0.8f);
        yield return new WaitForSeconds(0.5f);
        hallwayDoorHandle.GetComponent<Animation>().Play("DoorHandleSingle");
        AssetManager.CameraBehaviour.CameraShakeAngular(camerashakeData);
        AssetManager.CameraBehaviour.DisableScaryFx(0.8f);
        yield return new WaitForSeconds(2f);
        AssetManager.CameraBehaviour.ScaryFx(ScaryFXDistortAndOverlay.DistortionType.ShakingDoor, 0.8f);
        AssetManager.CameraBehaviour.CameraShakeAngular(camerashakeData);
        AudioManager.CheckAndPlay(audioHallwayDoorHandle);
        hallwayDoorHandle.GetComponent<Animation>().Play("DoorHandleSingle");
        audioHallwayDoorHandle.FadeDownAll(3f, 0f, stop: true);
        // The DoorBehaviour sits on the handle's parent. Clearing all three lock flags lets it
        // move, and the spin of -2.5 about y swings it open under physics.
        var doorBehaviour = hallwayDoorHandle.transform.parent.GetComponent<DoorBehaviour>();
        doorBehaviour.Openable = true;
        doorBehaviour.IsLockedWithKey = false;
        doorBehaviour.IsLocked = false;
        doorBehaviour.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, -2.5f, 0);
        // Turns on the hum event that waits in the hallway.
        motherHumEvent.SetActive(true);
        yield return new WaitForSeconds(1f);

        AssetManager.CameraBehaviour.DisableScaryFx(2);
    }

    void ToggleGameObjects()
    {
        // Runs on duvet completion: cupboard lights come on and the TV goes dark.
        cupboardLight.intensity = 2f;
        cupboardLightAmbient.intensity = 1f;

        TurnOffTv();
    }

    private void TurnOffTv() {
        // Deactivates every light object under the TV and swaps in the off material. Reached from
        // the remote click and from duvet completion, so it can run twice.
        Light[] lights = tv.GetComponentsInChildren<Light>();
        foreach (Light light in lights) {
            light.gameObject.SetActive(false);
        }

        tv.GetComponent<Renderer>().sharedMaterial = tvOffMaterial;
    }

    public void AutoComplete()
    {
        // Jumps to the end layout and marks the event complete without the audio, coroutines or
        // callback.
        SpawnBlockers();
        EventCompleted = true;
    }
}
