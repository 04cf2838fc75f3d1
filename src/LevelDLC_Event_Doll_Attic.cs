/*
 * Runs the attic doll event: when the player enters the trigger, the window blows open, the doll
 * falls with sound, particles and a text line, and closing the window melts the snow, unlocks the
 * door and marks the event done. Update watches for the window closing after the fall and then
 * runs WindowClosedSetup, which raises DollEventCompleted, and CompleteEvent, which sets the final
 * scene state and makes the attic Cozy through LevelDLCSerialization. Called with its default
 * argument, CompleteEvent instead skips the sequence, melts the snow at once and does not raise
 * the event; a load replays a solved attic this way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelDLC_Event_Doll_Attic : EventBase {

    [SerializeField]
    private Animator bunnyDollAnimator;
    [SerializeField]
    private GameObject snow;
    [SerializeField]
    private DoorBehaviour door;
    [SerializeField]
    private DoorBehaviour window;
    [SerializeField]
    private LocalizationStrings localizationStrings = new LocalizationStrings();
    [SerializeField]
    private GameObject[] gameobjectsToEnableOnEventComplete;
    [SerializeField]
    private ParticleSystem[] particlesToPlayWhenWindowOpens;
    [SerializeField]
    private ParticleSystem[] particlesToStopWhenWindowClosed;
    [SerializeField]
    private GameObject[] renderersToEnableOnEventComplete;
    [SerializeField]
    private List<DoorBehaviour> doorsToOpenOnEventComplete = new List<DoorBehaviour>();
    [SerializeField]
    private List<DoorBehaviour> doorsToCloseOnEventComplete = new List<DoorBehaviour>();
    [SerializeField]
    private List<LevelDLC_Event_Generic_Flashback> flashbackEvents = new List<LevelDLC_Event_Generic_Flashback>();
    [SerializeField]
    private AudioStuff audios = new AudioStuff();

    /// <summary>
    /// Looked up by name in Awake, since GameObject.Find only returns active objects; auto-complete
    /// deactivates them all.
    /// </summary>
    GameObject[] disableWhenAutoCompleting;
    /// <summary>
    /// Set in Start and cleared by RevertEvent; while false, Update does nothing.
    /// </summary>
    bool eventActive = false;
    /// <summary>
    /// Set half a second into BunnyFall; Update only watches the window after this.
    /// </summary>
    bool bunnyDollFallen = false;
    /// <summary>
    /// Set when the window is closed after the fall, so the closing runs once; RevertEvent sets it
    /// too, which keeps that check from firing again.
    /// </summary>
    bool snowMelted = false;

    /// <summary>
    /// Raised only by the player's own solve, through WindowClosedSetup; LevelDLCSerialization
    /// listens to record and save progress.
    /// </summary>
    public event Action DollEventCompleted;

    void Awake()
    {
        disableWhenAutoCompleting = new GameObject[] {
            GameObject.Find("Upstairs"),
            GameObject.Find("downstairs"),
            GameObject.Find("Door?"),
            GameObject.Find("tension1"),
            GameObject.Find("tension2")
        };

        StartCoroutine(DisableFlashbackEvents());
    }

    /// <summary>
    /// Hides the flashback events one second after Awake; CompleteEvent turns them back on. A
    /// CompleteEvent call within that second stops this coroutine through StopAllCoroutines.
    /// </summary>
    IEnumerator DisableFlashbackEvents()
    {
        yield return new WaitForSeconds(1f);
        foreach (LevelDLC_Event_Generic_Flashback item in flashbackEvents)
        {
            if (item == null)
            {
                Debug.LogError("Flashback event missing! Abnormal scene startup.");
                continue;
            }
            item.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start () {
        // The door stays locked until the window is closed or the event is completed.
        eventActive = true;
        door.IsLocked = true;

        // Stops the particles that play while the window is open; PlayParticleSystems only touches
        // that list.
        PlayParticleSystems(false);

        foreach (GameObject gameObject in gameobjectsToEnableOnEventComplete)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only starts the fall while the event is not done, so a replayed solve does not run it again.
    /// </summary>
    protected override void PlayerEnteredTriggerOnce()
    {
        if (!EventCompleted)
        {
            StartCoroutine(BunnyFall());
        }
    }

    /// <summary>
    /// Timeline: window, wind and particles at once, the doll falls at 0.5 s, its sounds and the
    /// screen text at 1.5 s, and those sounds fade over 3 s from 2.5 s. CompleteEvent's
    /// StopAllCoroutines cuts it short.
    /// </summary>
    IEnumerator BunnyFall()
    {
        window.OpenDoorAuto();

        audios.windGust.PlayAll();
        audios.dollSobs.FadeDownAll(1f, 0f);

        foreach (ParticleSystem particle in particlesToPlayWhenWindowOpens)
        {
            particle.Play();
        }

        audios.ambWind.Activate();

        yield return new WaitForSeconds(0.5f);

        bunnyDollFallen = true;
        bunnyDollAnimator.SetTrigger("PlayFallAnimation");

        //Particles
        PlayParticleSystems(true);

        yield return new WaitForSeconds(1f);

        audios.dollJump.NewRandomizedClipAndPlay();

        audios.dollScreamOrCry.NewRandomizedClipAndPlay();

        audios.dollFalls.NewRandomizedClipAndPlay();

        ScreenTextManager.PostToScreen(localizationStrings.atticDollFallResponse, bunnyDollAnimator.transform);

        yield return new WaitForSeconds(1f);

        audios.dollScreamOrCry.FadeDownAll(3f, 0f);
        audios.dollFalls.FadeDownAll(3f, 0f);
    }

    /// <summary>
    /// Plays or stops only particlesToStopWhenWindowClosed; the window-open list is started in
    /// BunnyFall.
    /// </summary>
    private void PlayParticleSystems(bool play)
    {
        if (play)
        {
            for (int i = 0; i < particlesToStopWhenWindowClosed.Length; i++)
            {
                particlesToStopWhenWindowClosed[i].Play();
            }
        }
        else
        {
            for (int i = 0; i < particlesToStopWhenWindowClosed.Length; i++)
            {
                particlesToStopWhenWindowClosed[i].Stop();
            }
        }
    }

    // Update is called once per frame
    void Update () {
        if (!eventActive)
            return;

        // Runs each frame from the fall until completion. WindowClosedSetup runs up to its first
        // yield at once, so DollEventCompleted is raised and snowMelted set before
        // CompleteEvent(false) marks the event done, which ends this branch.
        if (bunnyDollFallen && !EventCompleted)
        {
            if (!window.IsOpen && !snowMelted)
            {
                StartCoroutine(WindowClosedSetup(5f));

                CompleteEvent(false);

                audios.audioDoorOpens.PlayAll();
            }
            // Applied every frame here, so a change of audio language during this stretch is heard
            // on the next frame.
            SetAudioLanguageVolume();
        }
    }

    /// <summary>
    /// Plays one voice set at full volume and mutes the other; any language other than these two
    /// leaves the volumes as they are.
    /// </summary>
    private void SetAudioLanguageVolume()
    {
        string language = Settings.SelectedAudioLanguage;
        if (language == "Norwegian")
        {
            audios.lastArgument.SetVolumeAll(0f);
            audios.ambRoomArguement.volume = 0f;

            audios.lastArgumentNorwegian.SetVolumeAll(1f);
            audios.ambRoomArguementNorwegian.volume = 1f;
        }
        if (language == "English")
        {
            audios.lastArgument.SetVolumeAll(1f);
            audios.ambRoomArguement.volume = 1f;

            audios.lastArgumentNorwegian.SetVolumeAll(0f);
            audios.ambRoomArguementNorwegian.volume = 0f;
        }
    }

    /// <summary>
    /// Starts a random clip in the selected language; for other languages nothing plays.
    /// </summary>
    private void StartFinalArgument()
    {
        string language = Settings.SelectedAudioLanguage;
        if (language == "Norwegian")
        {
            audios.lastArgumentNorwegian.NewRandomizedClipAndPlay();
        }
        if (language == "English")
        {
            audios.lastArgument.NewRandomizedClipAndPlay();
        }
    }

    /// <summary>
    /// Shared by the player's solve with a 5 s melt and by auto-complete with an instant melt. It
    /// unlocks the door, melts the snow, switches the ambience and starts the final argument three
    /// seconds later; only the player's solve raises DollEventCompleted.
    /// </summary>
    IEnumerator WindowClosedSetup(float snowMeltTime, bool isAutoCompleting = false)
    {
        AudioManager.CheckAndPlay(audios.audioWindowClose);
        window.IsLockedWithKey = true;
        PlayParticleSystems(false);

        door.IsLocked = false;
        MeltSnow(snow, snowMeltTime);

        audios.audioWindowClose.PlayAll();
        audios.ambWind.Deactivate();
        audios.ambSnow.Deactivate();
        audios.audioDoorOpens.PlayAll();
        DelayedExecution.AddDelayedCallback(3f, () => StartFinalArgument());

        audios.audioSnowMelt.PlayAll();
        audios.audioSnowMelt.FadeDownAll(8f, 0f);

        snowMelted = true;

        if (!isAutoCompleting)
        {
            DollEventCompleted();
        }

        yield return null;
    }

    /// <summary>
    /// Autocomplete the event from another scripts, so this event knows that user has solved the puzzle.
    /// </summary>
    public void CompleteEvent(bool autoCompleteFromOtherScript = true)
    {
        // With the default true, running coroutines are stopped first, so a fall in progress or
        // the pending flashback hiding cannot undo the state set below.
        if (autoCompleteFromOtherScript)
        {
            StopAllCoroutines();
            StartCoroutine(WindowClosedSetup(0f, true));

            foreach (GameObject gameObject in disableWhenAutoCompleting)
            {
                gameObject.SetActive(false);
            }
        }

        //Close door if previously open.
        window.CloseDoorAuto();
        // Locks the window as well as closing it, so it can no longer be opened after the solve.
        window.Openable = false;
        window.IsLockedWithKey = true;

        //Whatever... increase level state variable
        LevelDLCSerialization.SetRoomState(LevelDLCSerialization.RoomType.Attic, LevelDLCSerialization.RoomState.Cozy, 0.5f);

        door.IsLocked = false;

        foreach (GameObject gameObject in gameobjectsToEnableOnEventComplete)
        {
            gameObject.SetActive(true);
        }

        // Doors here get a non-kinematic rigidbody so they can swing open; the close list below
        // does the opposite and skips missing entries.
        foreach (DoorBehaviour door in doorsToOpenOnEventComplete)
        {
            door.IsLockedWithKey = false;
            door.IsLocked = false;
            door.GetComponent<Rigidbody>().isKinematic = false;
            door.OpenDoorAuto();
        }

        foreach (DoorBehaviour door in doorsToCloseOnEventComplete)
        {
            if (!door)
                continue;

            door.IsLockedWithKey = true;
            door.IsLocked = true;
            door.GetComponent<Rigidbody>().isKinematic = true;
            door.CloseDoorAuto();
        }

        foreach (LevelDLC_Event_Generic_Flashback flashbackEvent in flashbackEvents)
        {
            flashbackEvent.gameObject.SetActive(true);
        }

        PlayParticleSystems(false);
        EnableFootprintsOutside(true);

        // The doll is hidden and EventCompleted set last, which stops the Update check and a later
        // trigger entry.
        bunnyDollAnimator.gameObject.SetActive(false);
        EventCompleted = true;
    }

    /// <summary>
    /// Toggles MeshRenderers under each listed object; GetComponentsInChildren without arguments
    /// skips inactive children.
    /// </summary>
    private void EnableFootprintsOutside(bool enable)
    {
        for (int i = 0; i < renderersToEnableOnEventComplete.Length; i++)
        {
            GameObject go = renderersToEnableOnEventComplete[i];
            MeshRenderer[] meshRenderers = go.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mr in meshRenderers)
            {
                mr.enabled = enable;
            }
        }
    }

    /// <summary>
    /// Undoes the scene changes of the solve; eventActive false stops Update, and snowMelted true
    /// keeps the window check from firing again.
    /// </summary>
    protected override void RevertEvent()
    {
        base.RevertEvent();
        EventCompleted = false;
        eventActive = false;
        snowMelted = true;

        // Raises the snow by 0.75 on world Y and restores full scale, and turns the collider back
        // on that MeltSnow disabled.
        snow.transform.position += Vector3.up * 0.75f;
        snow.transform.localScale = Vector3.one;

        snow.GetComponentInChildren<MeshCollider>().enabled = true;
        PlayParticleSystems(false);

        foreach (GameObject gameObject in gameobjectsToEnableOnEventComplete)
        {
            gameObject.SetActive(false);
        }

        EnableFootprintsOutside(false);
    }

    /// <summary>
    /// Disables the collider at once so the player can pass, then tweens the snow by -0.75 on z and
    /// to half height over the given time; auto-complete passes a time of 0.
    /// </summary>
    void MeltSnow(GameObject snowGameObject, float time = 5f, Rigidbody rigidbodyToUnfreeze = null)
    {
        snowGameObject.GetComponentInChildren<MeshCollider>().enabled = false;
        iTween.MoveBy(snowGameObject, iTween.Hash("z", -0.75f, "time", time, "easetype", iTween.EaseType.easeInOutCubic));
        iTween.ScaleTo(snowGameObject, iTween.Hash("y", 0.5f, "time", time, "easetype", iTween.EaseType.easeInOutCubic));
        if (rigidbodyToUnfreeze != null)
        {
            rigidbodyToUnfreeze.isKinematic = false;
        }
    }

    /// <summary>
    /// Holds the key string passed to ScreenTextManager when the doll falls.
    /// </summary>
    [Serializable]
    public class LocalizationStrings
    {
        public string atticDollFallResponse = "DLC_WIP_AtticDollFallResponse";
    }

    /// <summary>
    /// Audio references set in the inspector; SetAudioLanguageVolume balances the Norwegian and
    /// English argument pairs.
    /// </summary>
    [Serializable]
    public class AudioStuff
    {
        [SerializeField]
        public PlayerAudioSource audioDoorOpens;
        [SerializeField]
        public PlayerAudioSource audioWindowClose;
        [SerializeField]
        public PlayerAudioSource audioSnowMelt;
        [SerializeField]
        public PlayerAudioSource dollSobs;
        [SerializeField]
        public PlayerAudioSource dollJump;
        [SerializeField]
        public PlayerAudioSource dollFalls;
        [SerializeField]
        public PlayerAudioSource windGust;
        [SerializeField]
        public PlayerAudioSource lastArgument;
        [SerializeField]
        public PlayerAudioSource lastArgumentNorwegian;
        [SerializeField]
        public PlayerAudioSource audioSlap;
        [SerializeField]
        public PlayerAudioSource dollScreamOrCry;
        [SerializeField]
        public AmbiencePlayer ambWind;
        [SerializeField]
        public AmbiencePlayer ambSnow;
        [SerializeField]
        public AmbiencePlayer ambRoomArguement;
        [SerializeField]
        public AmbiencePlayer ambRoomArguementNorwegian;
    }
}
