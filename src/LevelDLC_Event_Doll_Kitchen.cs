/*
 * Runs the kitchen doll event, in which Update and the RunEvent coroutine share eventState. Update
 * reacts to player input while the player is in the trigger: closing the windows, clicking the
 * radio and picking up the doll. RunEvent waits on the state values and plays the timed
 * consequences. Both windows start open. Each one's closed setup runs once, melting its snow;
 * window 1 also frees the chair, and window 2 removes the player blockers. With both shut, the
 * radio becomes clickable, doors and drawers unfreeze, and the room turns Cozy. The doll then
 * jumps down to be picked up. CompleteEvent finishes the event normally or, when called with true,
 * forces the finished layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class LevelDLC_Event_Doll_Kitchen : EventBase {
    /// <summary>
    /// Initializing lasts one second until RunEvent sets WindowsOpen; Update ignores it.
    /// </summary>
    public enum EventState { Initializing, WindowsOpen, RadioTime, WaitingForDollPickup, Complete }

    [SerializeField] private EventState eventState;
    [SerializeField] private InventoryItems inventory = new InventoryItems();
    [SerializeField] private Rigidbody catDoll;
    [SerializeField] private DoorBehaviour window1;
    [SerializeField] private DoorBehaviour window2;
    [SerializeField] private Rigidbody chair;
    [SerializeField] private Rigidbody radio;
    private Material originalRadioMaterial;
    [SerializeField] private Material interactableRadioMaterial;
    [SerializeField] private GameObject window1Snow;
    [SerializeField] private GameObject window2Snow;
    [SerializeField] private Collider window2SnowBlockPushableCollider;
    [SerializeField] private Collider[] playerBlockerCollider;
    [SerializeField] private GameObject[] activateWhenWindow1Closed;
    [SerializeField] private GameObject[] deActivateWhenWindow1Closed;
    [SerializeField] private GameObject[] activateWhenWindow2Closed;
    [SerializeField] private GameObject[] deActivateWhenWindow2Closed;
    [SerializeField] private ParticleSystem[] particlesToStopWhenWindow1Closed;
    [SerializeField] private ParticleSystem[] particlesToStopWhenWindow2Closed;
    [SerializeField] private ParticleSystem dripParticles;
    [SerializeField] private GameObject[] unfreezeWhenCozy;
    [SerializeField] private AudioStuff audios = new AudioStuff();

    /// <summary>
    /// Each window's closed setup runs only once.
    /// </summary>
    private bool window1Closed, window2Closed;
    private PlayerRaycaster raycaster;
    /// <summary>
    /// Found by name in Start and deactivated by CompleteEvent.
    /// </summary>
    private GameObject kitchenMom;

    //--- Unity methods -------------------------------------------

    //EVENTS
    public event Action DollEventCompleted;

    /// <summary>
    /// Starts the entry voice lines the first time the player enters the trigger.
    /// </summary>
    protected override void PlayerEnteredTriggerOnce() {
        base.PlayerEnteredTriggerOnce();
        StartCoroutine(EnteredKitchenArea());
    }

    private IEnumerator EnteredKitchenArea() {
        yield return new WaitForSeconds(2.7f);
        ScreenTextManager.PostToScreen("VA_DLC_Toy02_00", catDoll.transform);
        yield return new WaitForSeconds(7f);
        ScreenTextManager.PostToScreen("VA_DLC_Toy02_01", catDoll.transform);
    }
    
    
    private IEnumerator WindowClosedVoice() {
        yield return new WaitForSeconds(5f);
        ScreenTextManager.PostToScreen("VA_DLC_Toy03_00", catDoll.transform);
    }

    private List<GameObject> disableWhenAutoCompleting;

    private void Awake() {
        // Moves this object to the layer named Collide_Player_Only, looked up by name.
        gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
        // Objects hidden only when CompleteEvent auto-completes: the first wind object and every
        // Icicle under Kitchen Icicles.
        disableWhenAutoCompleting = new List<GameObject>{
            GameObject.Find("Kitchen Wind 1")
        };
        disableWhenAutoCompleting.AddRange(
            GameObject.Find("Event Doll Kitchen").transform
                .Find("Event Objects/Kitchen Icicles")
                .GetComponentsInChildren<Icicle>()
                .Select(icicle => icicle.gameObject)
        );
    }

    private void Start() {
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        originalRadioMaterial = radio.GetComponentInChildren<MeshRenderer>().sharedMaterial;
        kitchenMom = GameObject.Find("Event Mom Kitchen Flash");

        // && binds tighter than ||. Setup is skipped when the event is already completed, or when
        // a save being loaded marks the kitchen as completed.
        if (EventCompleted || GameStateSerializer.IsCurrentlyLoading && GameStateSerializer.CurrentlyLoadingSerializer.dataToSerialize.levelDlcState.kitchenCompleted) {
            return;
        }
        chair.isKinematic = true;
        dripParticles.Stop();
        Interactable(radio.GetComponentInChildren<MeshRenderer>(), true);
        StartCoroutine(Window1OpenSetup());
        StartCoroutine(Window2OpenSetup());
        // Doors and drawers are frozen half a second later instead of immediately.
        DelayedExecution.AddDelayedCallback(0.5f, () => FreezeDoorsAndDrawers(true));
        StartCoroutine(RunEvent());
        // Checks this component's references once the event has been set up.
        ReferenceVerifier.VerifyAllReferences(this);
    }

    private IEnumerator Window1OpenSetup() {
        EnableArrayOfObjects(activateWhenWindow1Closed, false);
        EnableArrayOfObjects(deActivateWhenWindow1Closed, true);
        window1.OpenDoorAuto();
        yield return null;
    }

    private IEnumerator Window1ClosedSetup(float snowMeltingDuration = 5) {
        EnableArrayOfObjects(activateWhenWindow1Closed, true);
        EnableArrayOfObjects(deActivateWhenWindow1Closed, false);
            
        // Stops the window's particles, such as blowing snow, once it is shut.
        ActivateParticleArray(particlesToStopWhenWindow1Closed, false);

        audios.audioWindowLock.PlayAll();
        audios.audioWind1.Deactivate();
        // Locks the window so it stays shut.
        window1.IsLocked = true;
        // The chair is passed in so the melt also releases it from kinematic.
        MeltSnow(window1Snow, chair, snowMeltingDuration);
        window1Closed = true;
        yield return null;
    }

    private IEnumerator Window2OpenSetup() {
        EnableArrayOfObjects(activateWhenWindow2Closed, false);
        EnableArrayOfObjects(deActivateWhenWindow2Closed, true);
        // Player blockers stay enabled while window 2 is open; Window2ClosedSetup turns them off.
        for (int i = 0; i < playerBlockerCollider.Length; i++) {
            playerBlockerCollider[i].enabled = true;
        }
        window2.OpenDoorAuto();
        yield return null;
    }

    private IEnumerator Window2ClosedSetup(float snowMeltingDuration = 5) {
        EnableArrayOfObjects(activateWhenWindow2Closed, true);
        EnableArrayOfObjects(deActivateWhenWindow2Closed, false);

        audios.audioWindowLock.PlayAll();
        audios.audioWind2.Deactivate();
        window2.IsLocked = true;
        ActivateParticleArray(particlesToStopWhenWindow2Closed, false);
        // Stops the snow under window 2 from blocking pushable objects.
        window2SnowBlockPushableCollider.enabled = false;

        for (int i = 0; i < playerBlockerCollider.Length; i++) {
            playerBlockerCollider[i].enabled = false;
        }

        window2Closed = true;
        MeltSnow(window2Snow, timeInSeconds: snowMeltingDuration);
        yield return null;
    }

    /// <summary>
    /// When freeze is true, doors are locked and made kinematic and drawers lose their Drawer tag;
    /// false reverses this. Items with neither a door nor a drawer component are left alone.
    /// </summary>
    private void FreezeDoorsAndDrawers(bool freeze) {
        foreach (var item in unfreezeWhenCozy) {
            if (item.GetComponent<DoorBehaviour>()) {
                item.GetComponent<DoorBehaviour>().IsLocked = freeze;
                item.GetComponent<Rigidbody>().isKinematic = freeze;
            } else if (item.GetComponent<Drawer>()) {
                // A drawer with no MultiTag in its children is skipped, logging an error only in
                // debug builds.
                if (!item.GetComponentInChildren<MultiTag>()) {
                    if (Debug.isDebugBuild) Debug.LogError("MAKE SURE KITCHEN AREA OBJECT IS ENABLED FROM THE BEGINNING PLZ - Kim");
                    continue;
                }
                if (freeze) {
                    item.GetComponentInChildren<MultiTag>().RemoveTag(Tag.Drawer);
                } else {
                    // Adds the tag only if it is missing, so unfreezing twice can't add it twice.
                    if (!item.GetComponentInChildren<MultiTag>().HasTag(Tag.Drawer)) item.GetComponentInChildren<MultiTag>().AddTag(Tag.Drawer);
                }
            }
        }
    }

    private void Interactable(Renderer r, bool interactable) {
        if (interactable) {
            r.sharedMaterial = interactableRadioMaterial;
        }
        else {
            r.sharedMaterial = originalRadioMaterial;
        }
    }

    private void Update() {
        // Nothing advances while the player is outside the trigger.
        if (!IsPlayerInTrigger) return;
        if (EventCompleted) return;
        switch (eventState) {
            case EventState.WindowsOpen:
                if (!window1Closed && !window1.IsOpen)
                    StartCoroutine(Window1ClosedSetup(5));
                // Window 2's setup also waits for window 1 to be shut. If window 2 closes first,
                // both setups start on the frame window 1 closes.
                if (!window2Closed && !window2.IsOpen && !window1.IsOpen)
                    StartCoroutine(Window2ClosedSetup(5f));
                // Both windows shut: the ambience is swapped for radio static and the faucet, and
                // RunEvent moves past its first wait.
                if (!window2.IsOpen && !window1.IsOpen) {
                    audios.ambKitchen.Deactivate();
                    audios.audioRadioStatic.PlayAll();
                    audios.audioFaucet.PlayAll();
                    eventState = EventState.RadioTime;
                }
                break;
            case EventState.RadioTime:
                // Click also plays the pickup sound and shakes the radio.
                if (Click(radio)) {
                    eventState = EventState.WaitingForDollPickup;
                    audios.audioRadio.PlayAll();
                    audios.audioRadioStatic.FadeDownAll(1f, 0f);
                    audios.audioRadio.FadeDownAll(30, 0f);
                    audios.audioHeat.PlayAll();
                    audios.audioSafe.PlayAll();
                    Interactable(radio.GetComponentInChildren<MeshRenderer>(), false);
                }
                break;
            case EventState.WaitingForDollPickup:
                // The doll can be taken as soon as the radio is clicked, even before its jump
                // animation.
                if (raycaster.TryClickObject(catDoll)) {
                    AudioManager.CheckAndPlay(audios.audioPickup);
                    audios.audioSafe.FadeDownAll(20, 0f);
                    catDoll.gameObject.SetActive(false);
                    eventState = EventState.Complete;
                }
                break;
        }
    }

    /// <summary>
    /// Timed half of the event. Each while loop waits one frame at a time until Update changes
    /// eventState.
    /// </summary>
    private IEnumerator RunEvent() {
        yield return new WaitForSeconds(1);
        eventState = EventState.WindowsOpen;
        while (eventState == EventState.WindowsOpen) yield return null;
        StartCoroutine(WindowClosedVoice());
        // Doors and drawers unfreeze once both windows are closed.
        FreezeDoorsAndDrawers(false);
        while (eventState == EventState.RadioTime) yield return null;
        // Runs after the radio click; the 2 is passed through to SetRoomState.
        LevelDLCSerialization.SetRoomState(LevelDLCSerialization.RoomType.Kitchen, LevelDLCSerialization.RoomState.Cozy, 2);

        yield return new WaitForSeconds(2);
        audios.audioIceMelt.PlayAll();
        dripParticles.Play();
        yield return new WaitForSeconds(3);
        audios.audioDollOpenscloset.PlayAll();
        catDoll.GetComponent<Animator>().SetTrigger("JumpDownThenIdle");
        audios.audioDollJump.PlayAll();
        DelayedExecution.AddDelayedCallback(0.8f, () => {
            audios.audioDollLand.NewRandomizedClipAndPlay();
            ScreenTextManager.PostToScreen("VA_DLC_Toy02_06", catDoll.transform);
        });
        // Keeps Complete if the doll was already picked up during the five seconds of waits above.
        if (eventState != EventState.Complete) eventState = EventState.WaitingForDollPickup;
        while (eventState == EventState.WaitingForDollPickup) yield return null;
        // Raised before CompleteEvent, because CompleteEvent deactivates this GameObject.
        DollEventCompleted();
        CompleteEvent(false);
    }

    private void EnableArrayOfObjects(IEnumerable<GameObject> goArray, bool newState) {
        foreach (GameObject g in goArray) {
            if (g) g.SetActive(newState);
        }
    }

    /// <summary>
    /// Plays every system if newState is true, and stops every one if it is false.
    /// </summary>
    private void ActivateParticleArray(IEnumerable<ParticleSystem> systems, bool newState) {
        if (newState) {
            foreach (ParticleSystem system in systems) {
                system.Play();
            }
        }
        if (!newState) {
            foreach (ParticleSystem system in systems) {
                system.Stop();
            }
        }
    }

    private bool Click(Rigidbody rb) {
        bool clicked = raycaster.TryClickObject(rb);
        if (clicked) {
            AudioManager.CheckAndPlay(audios.audioPickup);
            // Shakes the scale by 0.05 on each axis for half a second.
            iTween.ShakeScale(rb.gameObject, iTween.Hash("amount", Vector3.one * 0.05f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutBack));
        }
        return clicked;
    }

    /// <summary>
    /// Turns off the snow's collider, then slides it 0.75 units along -z while scaling its z to
    /// 0.35 over timeInSeconds. The object is hidden after a fixed 5.5 seconds, whatever the
    /// duration.
    /// </summary>
    private void MeltSnow(GameObject snowGameObject, Rigidbody rigidbodyToUnfreeze = null, float timeInSeconds = 5f) {
        snowGameObject.GetComponentInChildren<MeshCollider>().enabled = false;
            
        iTween.MoveBy(snowGameObject, iTween.Hash("z", -0.75f, "time", timeInSeconds, "easetype", iTween.EaseType.easeInOutCubic));
        iTween.ScaleTo(snowGameObject, iTween.Hash("z", 0.35f, "time", timeInSeconds, "easetype", iTween.EaseType.easeInOutCubic));

        audios.audioSnowMelt.PlayAll();
        audios.audioSnowMelt.FadeDownAll(8f, 0f);
        audios.audioDollSobs.PlayAll();

        if (rigidbodyToUnfreeze != null) {
            rigidbodyToUnfreeze.isKinematic = false;
        }
        // Hiding doesn't depend on timeInSeconds, so a zero-time melt in CompleteEvent still
        // leaves the snow visible for 5.5 seconds.
        DelayedExecution.AddDelayedCallback(5.5f, () => {
            snowGameObject.SetActive(false);
        });
    }

    /// <summary>
    /// With true, forces the end layout: windows closed, closed setups run with no melt time,
    /// leftover wind and icicles hidden, and the radio highlight removed. Both calls then mark the
    /// event complete, hide the doll, add it to the inventory, and hide the kitchen mom and this
    /// object.
    /// </summary>
    public void CompleteEvent(bool autoCompleteFromOtherScript = true) {
        if (autoCompleteFromOtherScript) {
            window1.CloseDoorAuto();
            window2.CloseDoorAuto();
            StartCoroutine(Window1ClosedSetup(0));
            StartCoroutine(Window2ClosedSetup(0));

            foreach (var gameObject in disableWhenAutoCompleting) {
                gameObject.SetActive(false);
            }

            Interactable(radio.GetComponentInChildren<MeshRenderer>(), false);
        }
        EventCompleted = true;
        eventState = EventState.Complete;
        dripParticles.Play();
        catDoll.gameObject.SetActive(false);
        Inventory.AddItem(inventory.doll);
        kitchenMom.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Serializable wrapper so the doll's inventory item can be set in the Inspector.
    /// </summary>
    [Serializable]
    public class InventoryItems {
        public InventoryItem doll = InventoryItem.LevelDlcDollKitchen;
    }

    [Serializable]
    public class AudioStuff {
        public PlayerAudioSource audioPickup; //Generic sfx
        public PlayerAudioSource audioWindowLock; //Generic sfx
            
        public PlayerAudioSource audioDollSobs;
        public AmbiencePlayer audioWind1, audioWind2;
        public PlayerAudioSource audioDollOpenscloset;
        public PlayerAudioSource audioDollJump;
        public PlayerAudioSource audioDollLand;
        public PlayerAudioSource audioRadio;
        public PlayerAudioSource audioRadioStatic;
        public PlayerAudioSource audioSnowMelt;
        public PlayerAudioSource audioIceMelt;
        public PlayerAudioSource audioHeat;
        public AmbiencePlayer ambKitchen;
        public PlayerAudioSource audioSafe;
        public PlayerAudioSource audioFaucet;
    }
}
