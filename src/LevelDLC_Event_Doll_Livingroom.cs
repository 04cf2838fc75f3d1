/*
 * Runs a living-room puzzle as a state machine. The window is opened at start. Once the player
 * closes it, the snow melts and the player can pick up a tape. Clicking the VHS player with the
 * tape selected makes the TV play a happy picture, and the doll then crawls out to be picked up.
 * Update moves eventState forward from clicks and the window state, and RunEvent polls that field
 * to run room-state and doll steps between stages. Looking at the TV after entering its trigger
 * starts a separate static and audio build-up, and CompleteEvent can jump straight to the finished
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelDLC_Event_Doll_Livingroom : EventBase {
    [SerializeField]
    private EventState eventState;

    [SerializeField]
    private float delayBeforeDollCrawlsOut = 5f;

    [SerializeField]
    private PlayerAudioSource initialFightAudio;

    [SerializeField]
    private BetterTrigger tvTrigger;
    [SerializeField]
    private TriggerWhenLookat tvLookatTrigger;

    [Serializable]
    private class TvSettings
    {
        public float delayBeforePlaying = 2f;
        public float scaryMovieDuration = 4f;
    }
    [SerializeField]
    private TvSettings tvSettings;

    [Serializable]
    private class TvFadeUpSettings
    {
        public PlayerAudioSource tvWhiteNoise;
        public PlayerAudioSource fightAudio;
        public Transform tvVolumeBar;
        public float audioFadeUpTime = 5f;
    }
    [SerializeField]
    private TvFadeUpSettings tvFadeUpEvent;
    /// <summary>
    /// Set by LookingAtTV so the TV build-up runs at most once. It also stops
    /// PlayerEnteredTvTrigger from re-arming the look check afterwards.
    /// </summary>
    private bool triggeredTvBuildup = false;

    [SerializeField]
    private GameObject snow;

    [SerializeField]
    private GameObject hydaChairEvent;

    [SerializeField]
    private Rigidbody girlDoll;
    [SerializeField]
    private Rigidbody happyVhs;
    [SerializeField]
    private Rigidbody vhsPlayer;
    [SerializeField]
    private Transform ejectPosition;

    [SerializeField]
    private DoorBehaviour window;
    [SerializeField]
    private List<ParticleSystem> particlesToStopWhenWindowClosed = new List<ParticleSystem>();

    [SerializeField]
    private PlayerAudioSource audioClear;
    [SerializeField]
    private PlayerAudioSource audioSnowMelt;
    [SerializeField]
    private AmbiencePlayer audioWind;
    [SerializeField]
    private AmbiencePlayer ambRoomAmb;
    [SerializeField]
    private PlayerAudioSource audioWindowLock;
    [SerializeField]
    private PlayerAudioSource audioVCR;
    [SerializeField]
    private PlayerAudioSource audioVolume;
    [SerializeField]
    private PlayerAudioSource audioPickup;
    [SerializeField]
    private PlayerAudioSource audioSafe;

    [SerializeField]
    private GameObject[] tvScary;
    [SerializeField]
    private GameObject[] tvHappy;
    [SerializeField]
    private GameObject[] tvStatic;
    [SerializeField]
    private GameObject[] tvBlank;

    private PlayerRaycaster raycaster;

    [Serializable]
    private class EventInventoryItems
    {
        public InventoryItem happyMovie = InventoryItem.LevelDlcHappyVhs;
        public InventoryItem doll = InventoryItem.LevelDlcDollLivingroom;
    }
    [SerializeField]
    private EventInventoryItems inventoryItem;

    [Serializable]
    private class LocalizationStrings
    {
        public string pickupResponse;
    }
    [SerializeField]
    private LocalizationStrings voice;

    public event Action DollEventCompleted;

    private Vector3 lidClosedPos;
    private MeshRenderer vhsAnimatedMesh;
    private bool isPlayerNearDoll;
    private bool voiceCooldown;
    /// <summary>
    /// Objects that CompleteEvent deactivates. They are found by name in Awake, and the icicle
    /// lookup dereferences each Find result directly, so the scene must contain that path.
    /// </summary>
    private List<GameObject> disableWhenAutoCompleting;

    public enum EventState {
        Initializing,
        WaitingForWindowClose,
        WaitingForMoviePickup,
        WaitingForInsert,
        WaitingForDollPickup,
        Complete
    }

    enum TvState {
        Off,
        Blank,
        Static,
        Scary,
        Happy
    }

    void Awake() {
        gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");

        disableWhenAutoCompleting = new List<GameObject>()
        {
            GameObject.Find("Living Room wind")
        };
        // Adds the game object of every Icicle under the event's "Event Objects/Icicles" child.
        disableWhenAutoCompleting.AddRange(GameObject.Find("Event Doll Livingroom").transform.Find("Event Objects/Icicles").GetComponentsInChildren<Icicle>().Select(icicle => icicle.gameObject));
    }

    // Use this for initialization
	void Start() {

        // Entering the TV trigger only arms the look check. The build-up itself starts from
        // LookingAtTV.
        tvTrigger.Entered += PlayerEnteredTvTrigger;
        tvLookatTrigger.LookingAt += LookingAtTV;

        // Takes the first child transform named "VHS" and casts its renderer to MeshRenderer.
        // First throws if no such child exists. This mesh is shown only while the insert animation
        // plays.
        vhsAnimatedMesh = (MeshRenderer)vhsPlayer.GetComponentsInChildren<Transform>().First(go => go.name == "VHS").GetComponent<Renderer>();
        // The volume bar starts at zero height, and VolumeBar later grows it to full.
        tvFadeUpEvent.tvVolumeBar.localScale = new Vector3(1, 0, 1);

        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();

        TV(TvState.Off);

        // White noise starts silent and the fight audio starts at half volume, so FadeTvUp can
        // cross-fade between them.
        tvFadeUpEvent.tvWhiteNoise.SetVolumeAll(0f);
        tvFadeUpEvent.fightAudio.SetVolumeAll(0.5f);

        StartCoroutine(WindowOpenSetup());

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
        StartCoroutine(RunEvent());
    }

    void LookingAtTV()
    {
        // Runs at most once, and never after completion.
        if (triggeredTvBuildup || EventCompleted) return;
        // Disarms the look trigger so it stops reporting.
        tvLookatTrigger.check = false;
        triggeredTvBuildup = true;
        Debug.Log("Triggered TV buildup");
        TV(TvState.Static);
        StartCoroutine(FadeTvUp());
    }

    private IEnumerator WindowOpenSetup()
    {
        window.OpenDoorAuto();
        yield return null;
    }

    /// <summary>
    /// Snow sinks over 5 seconds by default. CompleteEvent passes 0, so the snow drops at once.
    /// </summary>
    private IEnumerator WindowClosedSetup(float snowMeltDuration = 5f)
    {
        ActivateParticleArray(particlesToStopWhenWindowClosed, false);
        window.IsLocked = true;
        MeltSnow(snow, snowMeltDuration);
        yield return null;
    }
    /// <summary>
    /// Sound half of closing the window, started in the same frame as WindowClosedSetup.
    /// </summary>
    private IEnumerator WindowClosedSound()
    {
        audioSnowMelt.PlayAll();
        audioSnowMelt.FadeDownAll(3f, 0f, true, false);
        audioWindowLock.PlayAll();
        audioWind.Deactivate();
        yield return null;
    }

    private void MeltSnow(GameObject snowGameObject, float time = 5f, Rigidbody rigidbodyToUnfreeze = null)
    {
        // The collider is disabled before the move, so the sinking snow no longer collides.
        snowGameObject.GetComponent<Collider>().enabled = false;
        // Moves the snow down by 0.75 units relative to where it is, over the given time, with
        // cubic easing.
        iTween.MoveBy(snowGameObject, iTween.Hash(
                "y", -0.75f,
                "time", time,
                "easetype", iTween.EaseType.easeInOutCubic));
        // An optional body is made non-kinematic so physics takes over once the snow starts
        // melting.
        if (rigidbodyToUnfreeze != null)
        {
            rigidbodyToUnfreeze.isKinematic = false;
        }
    }
    /// <summary>
    /// Plays every system when newState is true and stops every one when it is false. The two
    /// branches are exclusive.
    /// </summary>
    private void ActivateParticleArray(IEnumerable<ParticleSystem> systems, bool newState)
    {
        if (newState)
        {
            foreach (ParticleSystem particle in systems)
            {
                particle.Play();
            }
        }

        if (!newState)
        {
            foreach (ParticleSystem particle in systems)
            {
                particle.Stop();
            }
        }
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        base.PlayerEnteredTriggerOnce();
        StartCoroutine(RunEvent());
    }

    protected override void PlayerEnteredTrigger()
    {
        base.PlayerEnteredTrigger();
        // Voice lines play at most once per 30 seconds. The cooldown flag is set at once, and the
        // two lines are posted at the doll 2 and 4 seconds after entry.
        if (!voiceCooldown && !EventCompleted)
        {
            StartCoroutine(VoiceCooldown(30));
            DelayedExecution.AddDelayedCallback(2f, () =>
            {
                ScreenTextManager.PostToScreen("VA_DLC_Toy03_02", girlDoll.transform, false, 0f, false, false);
            });
            DelayedExecution.AddDelayedCallback(4f, () =>
            {
                ScreenTextManager.PostToScreen("VA_DLC_Toy03_00", girlDoll.transform, false, 0f, false, false);
            });
        }
    }

    /// <summary>
    /// Keeps voiceCooldown true for the given number of seconds.
    /// </summary>
    private IEnumerator VoiceCooldown(int seconds)
    {
        voiceCooldown = true;
        yield return new WaitForSeconds(seconds);
        voiceCooldown = false;
        yield return null;
    }
    
    private void PlayerEnteredTvTrigger(Collider collider)
    {
        // Arms the look check only for the player and only before the build-up has run.
        if (IsPlayer(collider) && !triggeredTvBuildup)
        {
            tvLookatTrigger.check = true;
        }
    }

	// Update is called once per frame
    void Update()
    {
        // Stages advance only while the player is inside the event trigger. After completion,
        // Update does nothing.
        if (EventCompleted || !IsPlayerInTrigger) return;
        switch (eventState)
        {
            case EventState.WaitingForWindowClose:

                // Closing the window moves straight to the next stage. The two coroutines lock the
                // window, melt the snow and play the sounds.
                if (!window.IsOpen)
                {
                    StartCoroutine(WindowClosedSetup());
                    StartCoroutine(WindowClosedSound());
                    eventState = EventState.WaitingForMoviePickup;
                }


                break;

            case EventState.WaitingForMoviePickup:

                // A click on the tape adds it to the inventory, hides it and shows the inventory
                // hint for 2 seconds. One repeat of the hint is scheduled 30 seconds later.
                if (raycaster.TryClickObject(happyVhs))
                {
                    Inventory.AddItem(inventoryItem.happyMovie);
                    audioPickup.NewRandomizedClipAndPlay();
                    happyVhs.gameObject.SetActive(false);
                    eventState = EventState.WaitingForInsert;
                    ScreenTextManager.PostToScreen("Inventory", true, 2f, PostToScreenType.Hint, false, false);
                    StartCoroutine(RepeatInventoryHint(30f));
                }

                break;

            case EventState.WaitingForInsert:
                if (raycaster.TryClickObject(vhsPlayer))
                {
                    // The click does nothing unless the tape is the selected inventory item. The
                    // state is not changed here: TvHappy sets WaitingForDollPickup after its
                    // delays.
                    if (Inventory.IsItemCurrentlySelected(inventoryItem.happyMovie))
                    {
                        vhsPlayer.GetComponent<Animation>().Play("VHS_Animation");
                        initialFightAudio.FadeDownAll(1f, 0f, true, false);
                        vhsAnimatedMesh.enabled = true;
                        ambRoomAmb.Deactivate();
                        // Hides the animated mesh again once the clip's length has elapsed.
                        DelayedExecution.AddDelayedCallback(vhsPlayer.GetComponent<Animation>().GetClip("VHS_Animation").length, () =>
                            {
                                vhsAnimatedMesh.enabled = false; 
                            });
                        
                        Inventory.RemoveItem(inventoryItem.happyMovie);
                        StartCoroutine(TvHappy());
                        // White noise from the TV build-up is cut when the tape goes in.
                        tvFadeUpEvent.tvWhiteNoise.StopAll(false);
                    }
                }

                break;

            case EventState.WaitingForDollPickup:
                // Picking up the doll sets Complete, which lets RunEvent leave its last wait.
                if (raycaster.TryClickObject(girlDoll))
                {
                    Inventory.AddItem(inventoryItem.doll);
                    girlDoll.gameObject.SetActive(false);
                    eventState = EventState.Complete;
                }
                break;

            case EventState.Complete:

                break;
        }
    }

    


    /// <summary>
    /// Posts the hint again only if the tape has not been inserted by the time the wait ends.
    /// </summary>
    IEnumerator RepeatInventoryHint(float seconds) {
        yield return new WaitForSeconds(seconds);
        if (eventState == EventState.WaitingForInsert) {
            ScreenTextManager.PostToScreen("Inventory", true, 0f, PostToScreenType.Hint, false, false);
        }
    }

    IEnumerator RunEvent() {
        eventState = EventState.WaitingForWindowClose;

        // Each loop waits one frame at a time until another method changes eventState.
        while (eventState == EventState.WaitingForWindowClose) {
            yield return null;
        }
        while (eventState == EventState.WaitingForMoviePickup) {
            yield return null;
        }
        while (eventState == EventState.WaitingForInsert) {
            yield return null;
        }

        // Reached once the tape is in and TvHappy has moved the state on. The living room is then
        // marked Cozy.
        LevelDLCSerialization.SetRoomState(LevelDLCSerialization.RoomType.Livingroom, LevelDLCSerialization.RoomState.Cozy, 2f);

        // After delayBeforeDollCrawlsOut seconds (5 by default), the doll's Animator gets
        // "CrawlThenIdle". The doll is already clickable during this wait.
        DelayedExecution.AddDelayedCallback(delayBeforeDollCrawlsOut, () =>
            {
                girlDoll.GetComponent<Animator>().SetTrigger("CrawlThenIdle");
            });

        while (eventState == EventState.WaitingForDollPickup) {
            yield return null;
        }

        // CompleteEvent runs the full finishing routine, then DollEventCompleted is raised for
        // listeners.
        CompleteEvent();
        DollEventCompleted();
    }

    /// <summary>
    /// Turns on one group of screen objects and turns off every other group. Off turns all four
    /// groups off.
    /// </summary>
    private void TV(TvState state)
    {
        switch (state)
        {
            case TvState.Off:
                Activate(tvBlank, false);
                Activate(tvHappy, false);
                Activate(tvScary, false);
                Activate(tvStatic, false);
                break;
            case TvState.Blank:
                Activate(tvBlank, true);
                Activate(tvHappy, false);
                Activate(tvScary, false);
                Activate(tvStatic, false);
                break;
            case TvState.Static:
                Activate(tvStatic, true);
                Activate(tvBlank, false);
                Activate(tvHappy, false);
                Activate(tvScary, false);
                break;
            case TvState.Happy:
                Activate(tvHappy, true);
                Activate(tvBlank, false);
                Activate(tvScary, false);
                Activate(tvStatic, false);
                break;
            case TvState.Scary:
                Activate(tvScary, true);
                Activate(tvBlank, false);
                Activate(tvHappy, false);
                Activate(tvStatic, false);
                break;
            default:
                break;
        }
    }
    private void Activate(GameObject[] objects, bool active)
    {
        foreach (GameObject obj in objects)
        {
            obj.SetActive(active);
        }
    }

    /// <summary>
    /// On a click on body, this adds the item, plays the pickup sound, fades audioSafe out over 25
    /// seconds, inverts flag through ref, hides the body and returns true. Otherwise it returns
    /// false.
    /// </summary>
    private bool PickupAndAddToInventory(Rigidbody body, InventoryItem item, ref bool flag)
    {
        if (raycaster.TryClickObject(body))
        {
            Inventory.AddItem(item);
            audioPickup.NewRandomizedClipAndPlay();
            audioSafe.FadeDownAll(25f, 0f, true, false);
            flag = !flag;
            body.gameObject.SetActive(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Cross-fade: fight audio rises over 3 seconds. After 2 seconds it fades down over
    /// audioFadeUpTime while white noise fades up over the same span and the volume bar grows.
    /// </summary>
    private IEnumerator FadeTvUp()
    {
        Debug.Log("Starting TV fade");
        tvFadeUpEvent.fightAudio.FadeUpAll(3f, 0f, false, true);
        yield return new WaitForSeconds(2f);
        tvFadeUpEvent.fightAudio.FadeDownAll(tvFadeUpEvent.audioFadeUpTime, 0f, true, false);
        tvFadeUpEvent.tvWhiteNoise.FadeUpAll(tvFadeUpEvent.audioFadeUpTime, 0f, false, true);
        StartCoroutine(VolumeBar());
        yield return new WaitForSeconds(tvFadeUpEvent.audioFadeUpTime);
    }

    private IEnumerator VolumeBar()
    {
        tvFadeUpEvent.tvVolumeBar.gameObject.SetActive(true);
        audioVolume.PlayAll();

        float transitionTime = tvFadeUpEvent.audioFadeUpTime;

        float startTime = Time.time;
        float endTime = startTime + transitionTime;
        float t = 0f;

        while (Time.time < endTime)
        {
            // Adds deltaTime / transitionTime each frame, so the bar's y scale reaches about 1 at
            // endTime. With transitionTime 5 and 0.02-second frames, that is 0.004 per frame over
            // 250 frames.
            t = t + (1 / (transitionTime / Time.deltaTime));
            tvFadeUpEvent.tvVolumeBar.localScale = new Vector3(1f, t, 1f);
            yield return null;
        }
        // The bar holds at full for 2 seconds, then its sound stops and it hides.
        yield return new WaitForSeconds(2f);
        audioVolume.StopAll(false);
        tvFadeUpEvent.tvVolumeBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys the iTween component on go when one is attached.
    /// </summary>
    private void RemoveExistingItweenIfExists(GameObject go)
    {
        if (go.GetComponent<iTween>())
        {
            Destroy(go.GetComponent<iTween>());
        }
    }

    /// <summary>
    /// Shows blank for delayBeforePlaying, then the scary picture with a warbling camera effect for
    /// scaryMovieDuration, then static while the effect fades over 2 seconds.
    /// </summary>
    private IEnumerator TvScary()
    {
        TV(TvState.Blank);
        yield return new WaitForSeconds(tvSettings.delayBeforePlaying);

        TV(TvState.Scary);
        AssetManager.CameraBehaviour.ScaryFx(0.2f, ScaryFXDistortAndOverlay.DistortionType.Warbling);
        yield return new WaitForSeconds(tvSettings.scaryMovieDuration);

        TV(TvState.Static);
        AssetManager.CameraBehaviour.DisableScaryFx(2f);
    }

    /// <summary>
    /// With default settings, the happy picture and the doll stage start 0.75 + 2 = 2.75 seconds
    /// after insertion, and the doll's voice line follows 2 seconds later.
    /// </summary>
    private IEnumerator TvHappy()
    {
        audioVCR.PlayAll();
        yield return new WaitForSeconds(.75f);

        TV(TvState.Blank);
        yield return new WaitForSeconds(tvSettings.delayBeforePlaying);

        TV(TvState.Happy);
        audioSafe.PlayAll();
        eventState = EventState.WaitingForDollPickup;
        DelayedExecution.AddDelayedCallback(2f, () =>
        {
            ScreenTextManager.PostToScreen("VA_DLC_Toy03_03", girlDoll.transform, false, 0f, false, false);
        });

        yield return null;
    }

    private bool IsPlayer(Collider col)
    {
        // The collider counts as the player when its attached rigidbody is the player's rigidbody.
        if (col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>()) return true;
        return false;
    }

    /// <summary>
    /// Forces the finished state from any stage. It closes the window, swaps the tape for the doll
    /// in the inventory, applies the window-closed setup with an instant melt, hides the doll and
    /// chair event, shows the happy TV and deactivates the gathered objects and then this object.
    /// </summary>
    public void CompleteEvent()
    {
        // Stops running fades and RunEvent loops first. WindowClosedSetup is started afterwards
        // and does all its work before its first yield, so it still takes effect.
        StopAllCoroutines();
        eventState = EventState.Complete;
        window.CloseDoorAuto();
        if (Inventory.HasItem(inventoryItem.happyMovie))
        {
            Inventory.RemoveItem(inventoryItem.happyMovie);
        }

        happyVhs.gameObject.SetActive(false);
        Inventory.AddItem(inventoryItem.doll);
        StartCoroutine(WindowClosedSetup(0f));
        girlDoll.gameObject.SetActive(false);
        hydaChairEvent.SetActive(false);
        TV(TvState.Happy);
        tvFadeUpEvent.tvVolumeBar.gameObject.SetActive(false);
        EventCompleted = true;
        foreach (GameObject go in disableWhenAutoCompleting)
        {
            go.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    public override void Revert()
    {
        base.Revert();
    }
}
