/*
 * Runs an opening sequence in three stages: a snowy area, a freeze, then waking in a bed. Start
 * hides the teddy light and mesh and fades the camera. If a save with the kid room finished is
 * loading, or the event is already complete, it stops there; otherwise it places the player in the
 * snow. EnteringDollAreaTrigger starts the chain: the freeze sequence ends by starting
 * ExitSnowIntro, which starts StartBedIntro, which ends in CompleteIntroEvents and ResetPlayer.
 * Update reads two shared flags, objectsFollowPlayer and EventCompleted, and moves the snow
 * objects only while the first is set and the second is not.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelDLC_Event_Intro : EventBase
{
    #region ---------------Variables for DlC START--------------- (VARIABLES FOR DLC START)

    #region -------------- PUBLIC VARIABLES ------------- (PUBLIC VARIABLES)

    [SerializeField]
    private Transform playerStartPosSnowIntro;

    [SerializeField]
    private Transform playerStartPosBedIntro;

    [SerializeField]
    private Animator cribDuvet;

    [SerializeField]
    private Animator[] dolls;

    [SerializeField]
    private Animator mainAnimation;

    [SerializeField]
    private CameraShake.CameraShakeData icicleFortressCameraShake;

    /// <summary>
    /// Length of the ExitSnowIntro fade, which also waits this long before the bed intro, and of
    /// the fade that starts the bed intro.
    /// </summary>
    [SerializeField]
    private float cameraFadeOutTime;

    /// <summary>
    /// Colour used by the delayed fade in Start and by the fades in ExitSnowIntro and
    /// StartBedIntro.
    /// </summary>
    [SerializeField]
    private Color cameraFadeOutColor = Color.white;

    [SerializeField]
    private float cameraFadeInTime;

    [SerializeField]
    private ParticleSystem coldBreathParticlePrefab;

    /// <summary>
    /// Root whose position Update copies from the player each frame of the snow intro; its child
    /// renderers are shown and hidden by EnableSnowAndLight and DisableSnowAndLight.
    /// </summary>
    [SerializeField]
    private Transform objectsFollowingPlayerInSnowyIntro;

    /// <summary>
    /// Each entry gets the player's position and rotation every frame of the snow intro, has its
    /// child particle emission toggled, and is deactivated by CompleteIntroEvents.
    /// </summary>
    [SerializeField]
    private Transform[] objectsParentedToPlayerInSnowyIntro;

    [SerializeField]
    private Light introDirectionalLight;

    [SerializeField]
    private AmbiencePlayer ambSnow;

    [SerializeField]
    private PlayerAudioSource audioAmb;

    [SerializeField]
    private PlayerAudioSource audioIce;

    [SerializeField]
    private PlayerAudioSource audioFlash;

    [SerializeField]
    private PlayerAudioSource audioKidStand;

    [SerializeField]
    private PlayerAudioSource musicAmb;

    [SerializeField]
    private PlayerAudioSource musicMelody;

    [SerializeField]
    private PlayerAudioSource audioHeatWave;

    [SerializeField]
    private GameObject audioSteps;

    private ParticleSystem[] particleSystemsToDisable;

    #endregion

    #region -------------- PRIVATE VARIABLES ------------- (PRIVATE VARIABLES)

    [SerializeField]
    private Timing timing;

    /// <summary>
    /// Delays in seconds for StartOutsideFreezeSequence, all measured from its start: the second
    /// wait is ice minus heatGone, so with the defaults the flash plays at 1 s, the ice at 6 s and
    /// the exit begins at 11 s.
    /// </summary>
    [Serializable]
    class Timing
    {
        public float heatGone = 1.0f;
        public float ice = 6f;
        public float afterIceWaitBeforeLoad = 5f;
    }

    /// <summary>
    /// Looked up once on the player in Start; the cold breath instance is parented to it.
    /// </summary>
    private Transform twistBone;
    private CameraBehaviour cameraBehaviour;
    private Quaternion startRotation;

    private bool objectsFollowPlayer;
    /// <summary>
    /// Created in StartSnowIntro and destroyed in CompleteIntroEvents.
    /// </summary>
    private GameObject coldBreath;

    #endregion

    #endregion /////////////////////////////Variables for DlC END///////////////////////////// (VARIABLES FOR DLC END)

    ////////////////////////////////DlC Intro Methods START//////////////////////////////// (METHODS FOR DLC START)

    private void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
    }

    private IEnumerator Start()
    {
        // Snaps to white with a zero duration; the delayed callback then fades to
        // cameraFadeOutColor over five seconds, starting three seconds later.
        AssetManager.CameraBehaviour.FadeCameraTo(Color.white, 0, 0, 0.5f, iTween.EaseType.easeInOutCubic);
        DelayedExecution.AddDelayedCallback(3.0f, () => AssetManager.CameraBehaviour.FadeCameraTo(cameraFadeOutColor, 5.0f, 0,0, iTween.EaseType.easeInOutCubic));
        AssetManager.Player.GetComponent<TeddyLight3>().canBeUsed = false;
        GameObjectUtils.FindChild(AssetManager.Player, "TeddyMesh").GetComponent<Renderer>().enabled = false;

        // Runs on its own, so Start carries on without waiting the 0.1 s.
        StartCoroutine(SetLocalizationLevel());

        if (twistBone == null)
        {
            twistBone = GameObjectUtils.FindChild(AssetManager.Player, "TwistBone").transform;
        }

        // A save with the kid room finished marks the event done and skips all snow setup, which
        // also makes Update return early.
        if (GameStateSerializer.IsCurrentlyLoading && GameStateSerializer.CurrentlyLoadingSerializer.dataToSerialize.levelDlcState.kidroomCompleted)
        {
            EventCompleted = true;
            yield break;
        }

        if (EventCompleted == true)
        {
            yield break;
        }

        // Dolls idle until the freeze sequence sets their Freeze trigger.
        foreach (Animator doll in dolls)
        { doll.SetTrigger("IdleOnSpot"); }

        if (Debug.isDebugBuild == true)
        {
            Debug.Log("Continuing start");
        }

        StartSnowIntro();
    }

    private IEnumerator SetLocalizationLevel()
    {
        yield return new WaitForSeconds(0.1f);
        LocalizationManager.SetLevel(Application.loadedLevelName);
    }

    private void Update()
    {
        if (EventCompleted == true)
        {
            return;
        }

        if(objectsFollowPlayer == true)
        {
            // Only the root's position is copied here; the entries below take both position and
            // rotation.
            objectsFollowingPlayerInSnowyIntro.transform.position = player.position;

            for(int i = 0; i < objectsParentedToPlayerInSnowyIntro.Length; i++)
            {
                objectsParentedToPlayerInSnowyIntro[i].rotation = AssetManager.Player.transform.rotation;
                objectsParentedToPlayerInSnowyIntro[i].position = AssetManager.Player.transform.position;
            }
        }
    }

    #region ---------------- SNOW INTRO EVENTS ------------------ (SNOW INTRO EVENTS)

    /// <summary>
    /// Public entry point that starts the freeze chain; each call starts a new chain.
    /// </summary>
    public void EnteringDollAreaTrigger()
    {
        StartCoroutine(StartOutsideFreezeSequence());
    }

    public IEnumerator StartOutsideFreezeSequence()
    {
        mainAnimation.Play("Safezone Disappears");

        yield return new WaitForSeconds(timing.heatGone);
        audioFlash.PlayAll();

        // Waits the remainder, so the ice lands timing.ice seconds after the start.
        yield return new WaitForSeconds(timing.ice - timing.heatGone);
        // Music fades to silence but keeps playing.
        musicAmb.FadeDownAll(3, 0, stop: false);
        musicMelody.FadeDownAll(5, 0, stop: false);
        audioIce.PlayAll();
        foreach (Animator doll in dolls)
        { doll.SetTrigger("Freeze"); }

        yield return new WaitForSeconds(timing.afterIceWaitBeforeLoad);

        StartCoroutine(ExitSnowIntro());
    }
    public IEnumerator ExitSnowIntro()
    {
        // A late call after completion does nothing.
        if (EventCompleted == true)
        {
            yield break;
        }

        ambSnow.Deactivate();
        audioFlash.PlayAll();

        AssetManager.CameraBehaviour.FadeCameraTo(cameraFadeOutColor, cameraFadeOutTime, 0, 0.5f, iTween.EaseType.easeInOutCubic);
        yield return new WaitForSeconds(cameraFadeOutTime);

        StartCoroutine(StartBedIntro());
    }
    #endregion

    #region ------------------ SNOW LEVEL-------------------------- (SNOW INTRO FUNCTIONS)

    /// <summary>
    /// Stops emission on every particle system under the player-parented objects, hides every
    /// renderer under the following root and turns off the intro light; EnableSnowAndLight undoes
    /// each step.
    /// </summary>
    private void DisableSnowAndLight()
    {
        foreach (Transform t in objectsParentedToPlayerInSnowyIntro)
        {
            foreach (ParticleSystem parts in t.GetComponentsInChildren<ParticleSystem>())
            {
                parts.enableEmission = false;
            }
        }

        foreach (Renderer rend in objectsFollowingPlayerInSnowyIntro.GetComponentsInChildren<Renderer>())
        {
            rend.enabled = false;
        }

        introDirectionalLight.enabled = false;
    }

    private void EnableSnowAndLight()
    {
        foreach (Transform t in objectsParentedToPlayerInSnowyIntro)
        {
            foreach (ParticleSystem parts in t.GetComponentsInChildren<ParticleSystem>())
            {
                parts.enableEmission = true;
            }
        }

        foreach (Renderer rend in objectsFollowingPlayerInSnowyIntro.GetComponentsInChildren<Renderer>())
        {
            rend.enabled = true;
        }

        introDirectionalLight.enabled = true;
    }

    private void StartSnowIntro()
    {
        introDirectionalLight.enabled = true;

        MovePlayer(playerStartPosSnowIntro);

        // Parented to twistBone so it moves with that bone; the local offset and tilt place it
        // relative to the bone.
        coldBreath = Instantiate(coldBreathParticlePrefab.gameObject);
        coldBreath.transform.parent = twistBone;
        coldBreath.transform.localPosition = new Vector3(0, -0.045f, 0.03f);
        coldBreath.transform.localEulerAngles = new Vector3(-6, 0, 0);

        objectsFollowPlayer = true;
        EnableSnowAndLight();
    }

    #endregion

    #region ------------------ BED INTRO------------------------------ (BED INTRO)

    private IEnumerator StartBedIntro()
    {
        DisableSnowAndLight();

        // Set first, so Update stops moving the snow objects and any later ExitSnowIntro returns
        // at once.
        EventCompleted = true;
        objectsFollowPlayer = false;
        MovePlayer(playerStartPosBedIntro);

        CustomAnimation.DisablePlayerMovement();

        CameraBehaviour cb = AssetManager.CameraBehaviour;
        // Three seconds pass before the camera fades again.
        yield return new WaitForSeconds(3.0f);

        AssetManager.CameraBehaviour.FadeCameraTo(cameraFadeOutColor, cameraFadeOutTime, 0, 0, iTween.EaseType.easeInOutCubic);

        // Camera angles stay limited while the wake-up plays and are reset once its length has
        // passed.
        cb.SetAngleLimits(-45, 45, -60, 60);
        cb.overridePlayerRotationX = false;

        AnimationState respawnAnim = AssetManager.Player.GetComponent<Animation>()["DLCawakening"];
        respawnAnim.layer = 666;

        // StopSameLayer stops only other clips on the layer set just above.
        AssetManager.Player.GetComponent<Animation>().Play(respawnAnim.name, PlayMode.StopSameLayer);

        cribDuvet.SetTrigger("BedsheetOff");

        // Stand-up sounds at 4.3, 5.0 and 6.3 s after this point, independent of the coroutine's
        // own waits.
        DelayedExecution.AddDelayedCallback(4.3f, () => audioKidStand.NewRandomizedClipAndPlay());
        DelayedExecution.AddDelayedCallback(5.0f, () => audioKidStand.NewRandomizedClipAndPlay());
        DelayedExecution.AddDelayedCallback(6.3f, () => audioKidStand.NewRandomizedClipAndPlay());

        // Waits the full clip length before giving back camera freedom.
        yield return new WaitForSeconds(respawnAnim.length);

        cb.ResetHorizontalLimits();
        cb.ResetVerticalLimits();

        CompleteIntroEvents();
    }

    private void CompleteIntroEvents()
    {
        // Stops any coroutine of this component still running; it is reached from the last line of
        // StartBedIntro, so that coroutine loses nothing.
        StopAllCoroutines();
        MovePlayer(playerStartPosBedIntro);

        audioSteps.SetActive(false);

        audioAmb.FadeDownAll(5, 0, stop: false);

        Destroy(coldBreath);

        objectsFollowPlayer = false;
        DisableSnowAndLight();

        mainAnimation.SetTrigger("Stop");

        for (int i = 0; i < objectsParentedToPlayerInSnowyIntro.Length; i++)
        {
            objectsParentedToPlayerInSnowyIntro[i].gameObject.SetActive(false);
        }

        EventCompleted = true;
        ResetPlayer();
    }

    private void ResetPlayer()
    {
        CustomAnimation.EnablePlayerMovement();
        CustomAnimation.EnableCameraMovement();

        AnimationState respawnAnim = AssetManager.Player.GetComponent<Animation>()["Kid_WakeUp"];
        respawnAnim.layer = -1;
        AnimationState idleAnim = AssetManager.Player.GetComponent<Animation>()["Kid_Idle_1"];

        AssetManager.Player.GetComponent<Animation>().Play(idleAnim.name);

        GameObjectUtils.FindChild(AssetManager.Player, "Kid").GetComponent<Renderer>().enabled = true;

        // A failure in ReturnControl is logged and not rethrown.
        try
        {
            Singleton<VRInterface>.Instance.ReturnControl();
        }
        catch (Exception ex)
        {
            Debug.LogError("VR ERROR 4: " + ex.Message);
        }
    }

    /// <summary>
    /// Copies the target's world position and rotation onto the player.
    /// </summary>
    private void MovePlayer(Transform t)
    {
        Transform player = AssetManager.Player.transform;
        player.position = t.position;
        player.rotation = t.rotation;
    }

    #endregion

    /////////////////////////////////////DlC Intro Methods END///////////////////////////////// (METHODS FOR DLC END)
}
