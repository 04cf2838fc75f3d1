/*
 * Runs the kid-room doll puzzle as a state machine that Update advances from player clicks and the
 * window's open flag. Start launches WindowOpenSetup, which opens the window and after two seconds
 * arms Update. Closing the window runs WindowClosedSetup: the stool becomes pushable, the snow
 * sinks and the wind stops. Clicking the music box moves to IceMelted and sets the room Cozy, and
 * clicking the doll puts it in the inventory. On the next frame DollEventCompleted is raised and
 * CompleteEvent(false) ends the event. Other code can call CompleteEvent with true to skip
 * straight to the end, and Revert puts the snow and stool back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class LevelDLC_Event_Doll_Kidroom : EventBase {
    public enum EventState { WindowOpen, WindowClosed, IceMelted, DollPickedUp }

    /// <summary>
    /// Current puzzle step; Update switches on it, and the setup methods and CompleteEvent move it
    /// forward.
    /// </summary>
    [SerializeField] private EventState eventState;
    [SerializeField] private InventoryItem dollInventoryItem = InventoryItem.LevelDlcDollKidroom;
    [SerializeField] private Rigidbody owlDoll;
    [SerializeField] private DoorBehaviour window;
    [SerializeField] private DoorBehaviour kidRoomDoor;
    [SerializeField] private Rigidbody musicBox;
    [SerializeField] private Transform dollPositionWhenScary;
    [SerializeField] private Transform dollPositionWhenCozy;
    [SerializeField] private GameObject[] activateWhenLightsOn;
    [SerializeField] private GameObject[] deActivateWhenLightsOn;
    [SerializeField] private GameObject[] activateWhenWindowClosed;
    [SerializeField] private GameObject[] deActivateWhenWindowClosed;
    [SerializeField] private ParticleSystem[] particlesToStopWhenWindowClosed;
    [SerializeField] private float timeBetweenOwlWarmAnimation = 10f;
    [SerializeField] private Rigidbody stoolRigidbody;
    [SerializeField] private GameObject snowOnFloor;
    [SerializeField] private float snowMeltTime;
    [SerializeField] private AmbiencePlayer ambWind;
    [SerializeField] private AmbiencePlayer ambScary;
    [SerializeField] private AmbiencePlayer ambSafe;
    [SerializeField] private PlayerAudioSource audioDoll;
    [SerializeField] private PlayerAudioSource audioPickup;
    [SerializeField] private PlayerAudioSource audioWindowClose;
    [SerializeField] private PlayerAudioSource audioRadio;
    [SerializeField] private PlayerAudioSource audioSnowMelt;
    [SerializeField] private PlayerAudioSource audioIceMelt;
        
    /// <summary>
    /// Room passed to LevelDLCSerialization.SetRoomState when the music box is clicked.
    /// </summary>
    private LevelDLCSerialization.RoomType kidroom = LevelDLCSerialization.RoomType.Kidroom;
    /// <summary>
    /// Material of the music box's first child renderer, read in Start and used to restore every
    /// renderer when the highlight is removed.
    /// </summary>
    private Material originalMaterial;
    [SerializeField] private Material interactableMaterial;
    private PlayerRaycaster raycaster;
    /// <summary>
    /// Stays false until WindowOpenSetup has waited two seconds, so Update does nothing before
    /// then.
    /// </summary>
    private bool eventReady;
    private bool clickedDoll;
    private bool clickedMusicbox;

    //EVENTS
    public event Action DollEventCompleted;

    //--- Unity methods ------------------------------------------- 

    private void Start() {
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        StartCoroutine(WindowOpenSetup());
        // Falls back to looking the stool up by scene object names when it isn't assigned.
        if (stoolRigidbody == null) stoolRigidbody = GameObject.Find("Area F1 KidRoom").transform.Find("DLC_Toybox_Pushable").GetComponent<Rigidbody>();
        // Must be read before Interactable swaps in the highlight material; otherwise the
        // highlight would be stored as the original.
        originalMaterial = musicBox.GetComponentInChildren<Renderer>().sharedMaterial;
        Interactable(musicBox.gameObject, true);
        musicBox.isKinematic = true;
        stoolRigidbody.isKinematic = true;
        // The stool can't be pushed until WindowClosedSetup adds the Pushable tag back.
        stoolRigidbody.GetComponent<MultiTag>().RemoveTag(Tag.Pushable);
        // Objects that CompleteEvent hides: the doll trigger and every Icicle under the event's
        // Icicles object.
        disableWhenAutoCompleting = new List<GameObject>{
            GameObject.Find("Doll Trigger kidroom")
        };
        disableWhenAutoCompleting.AddRange(
            GameObject.Find("Event Doll Kidroom").transform
                .Find("Event Objects/Icicles")
                .GetComponentsInChildren<Icicle>()
                .Select(icicle => icicle.gameObject)
        );
    }

    private List<GameObject> disableWhenAutoCompleting;

    private void Update() {
        if (!eventReady || EventCompleted) return;
        switch (eventState) {
            case EventState.WindowOpen:
                if (!clickedDoll && raycaster.TryClickObject(owlDoll)) {
                    clickedDoll = true;
                }
                // WindowClosedSetup sets eventState to WindowClosed before its first yield, and
                // StartCoroutine runs that part at once, so this branch fires on a single frame.
                if (!window.IsOpen) {
                    StartCoroutine(WindowClosedSetup(snowMeltTime));
                    DelayedExecution.AddDelayedCallback(4, () => {
                        ScreenTextManager.PostToScreen("VA_DLC_Toy01_02", owlDoll.transform);
                    });
                }
                break;
            case EventState.WindowClosed:
                // The flag and the state change in IceMeltedSetup both stop a second click from
                // replaying the radio.
                if (!clickedMusicbox && raycaster.TryClickObject(musicBox)) {
                    clickedMusicbox = true;
                    Interactable(musicBox.gameObject, false);
                    audioRadio.PlayAll();
                    audioRadio.FadeDownAll(30, 0);
                    IceMeltedSetup();
                    // Switches the kid room to Cozy; the 5f is passed through to SetRoomState.
                    LevelDLCSerialization.SetRoomState(kidroom, LevelDLCSerialization.RoomState.Cozy, 5f);
                }
                break;
            case EventState.IceMelted:
                if (raycaster.TryClickObject(owlDoll)) {
                    PickupAndAddToInventory(owlDoll, dollInventoryItem, audioDoll);
                    DelayedExecution.AddDelayedCallback(4, () => {
                        ScreenTextManager.PostToScreen("VA_DLC_Toy01_05", owlDoll.transform);
                        ScreenTextManager.PostToScreen("VA_DLC_Toy01_06", owlDoll.transform);
                    });
                    // The next Update lands in DollPickedUp and finishes the event.
                    eventState = EventState.DollPickedUp;
                }
                break;
            case EventState.DollPickedUp:
                // Raised before CompleteEvent, because CompleteEvent deactivates this GameObject.
                DollEventCompleted(); // use this event after this method
                CompleteEvent(false);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    //--- Custom methods -------------------------------------------

    private void Interactable(GameObject go, bool interactable) {
        // Every renderer under go gets the same material, so restoring gives all of them the one
        // originalMaterial taken from the first renderer.
        foreach (Renderer rend in go.GetComponentsInChildren<Renderer>()) {
            if (interactable) {
                rend.sharedMaterial = interactableMaterial;
            }
            else {
                rend.sharedMaterial = originalMaterial;
            }
        }
    }

    /// <summary>
    /// Shows the open-window objects and opens the window, then waits two seconds before Update may
    /// react to the window's state.
    /// </summary>
    private IEnumerator WindowOpenSetup() {
        EnableArrayOfObjects(activateWhenWindowClosed, false);
        EnableArrayOfObjects(deActivateWhenWindowClosed, true);

        window.OpenDoorAuto();
        yield return new WaitForSeconds(2f);
        eventReady = true;
        eventState = EventState.WindowOpen;
    }

    /// <summary>
    /// meltTime is snowMeltTime during play and 0 when CompleteEvent auto-completes.
    /// </summary>
    private IEnumerator WindowClosedSetup(float meltTime) {
        stoolRigidbody.GetComponent<MultiTag>().AddTag(Tag.Pushable);
        EnableArrayOfObjects(activateWhenWindowClosed, true);
        EnableArrayOfObjects(deActivateWhenWindowClosed, false);
        ambWind.Deactivate();
        ambScary.Deactivate();

        audioWindowClose.PlayAll();
        // Locks the closed window so it stays shut for the rest of the event.
        window.IsLockedWithKey = true;
        foreach (ParticleSystem system in particlesToStopWhenWindowClosed) {
            system.Stop();
        }
        
        // The stool was kinematic since Start; it now responds to physics.
        stoolRigidbody.isKinematic = false;
        MeltSnow(meltTime);

        eventState = EventState.WindowClosed;
        yield return null;
    }

    private void IceMeltedSetup() {
        ScreenTextManager.PostToScreen("VA_DLC_Toy01_04", owlDoll.transform);
        owlDoll.GetComponent<Animator>().SetTrigger("WarmThenIdle");
        ambSafe.Activate();
        audioIceMelt.PlayAll();
        eventState = EventState.IceMelted;
        StartCoroutine(OwlDollWarmAnimationSometimes());
    }

    private IEnumerator OwlDollWarmAnimationSometimes() { //repeating coroutine
        // Random.Range(0,5) with ints returns 0 to 4. With the default of 10, the wait is 10 to 14
        // whole seconds.
        yield return new WaitForSeconds(timeBetweenOwlWarmAnimation+UnityEngine.Random.Range(0,5));
        owlDoll.GetComponent<Animator>().SetTrigger("WarmThenIdle");
        // The chain restarts only while the ice is melted; after pickup it triggers once more and
        // then stops.
        if (eventState == EventState.IceMelted) {
            StartCoroutine(OwlDollWarmAnimationSometimes());
        }
    }

    private void EnableArrayOfObjects(GameObject[] goArray, bool newState) {
        foreach (var g in goArray) {
            // Null or destroyed entries are skipped.
            if (g) g.SetActive(newState);
        }
    }

    private void MeltSnow(float time) {
        snowOnFloor.GetComponentInChildren<MeshCollider>().enabled = false; //So the window doesn't return.

        audioSnowMelt.PlayAll();
        audioSnowMelt.FadeDownAll(8f, 0f);
        // The snow sinks 0.75 units over the given time, easing in exponentially.
        iTween.MoveBy(snowOnFloor, iTween.Hash("y", -0.75f, "time", time, "easetype", iTween.EaseType.easeInExpo));
    }

    public void CompleteEvent(bool autoCompleteFromOtherScript = true) {
        // Guard against a second copy when the doll was already added by PickupAndAddToInventory.
        if (!Inventory.HasItem(dollInventoryItem)) Inventory.AddItem(dollInventoryItem);
        // Auto-completion replays the window-closed setup with no melt time and closes the window.
        if (autoCompleteFromOtherScript) {
            StartCoroutine(WindowClosedSetup(0));
            window.CloseDoorAuto();
        }

        ambSafe.Activate();
        kidRoomDoor.IsLockedWithKey = false;
        kidRoomDoor.IsLocked = true; //locked but doesn't require key, cause you aren't allowed to escape this easily without the doll in inventory #5MIN
        eventState = EventState.DollPickedUp;
        Interactable(musicBox.gameObject, false);
        owlDoll.gameObject.SetActive(false);
        EventCompleted = true;

        foreach (GameObject gameObject in disableWhenAutoCompleting) {
            gameObject.SetActive(false);
        }

        // Deactivating this GameObject stops Update and any running coroutines on it.
        gameObject.SetActive(false);
    }

    private void PickupAndAddToInventory(Rigidbody body, InventoryItem item, PlayerAudioSource audioSource) {
        Inventory.AddItem(item);
        // Quickly fades the doll's own audio before the pickup sound plays.
        if (audioSource != null) audioSource.FadeDownAll(0.2f, 0);
        audioPickup.PlayAll();
        body.gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts the snow back at its local origin with its collider on, and freezes the stool again.
    /// Everything else is left to the base Revert.
    /// </summary>
    public override void Revert() {
        base.Revert();
        snowOnFloor.transform.localPosition = Vector3.zero;
        snowOnFloor.GetComponentInChildren<MeshCollider>().enabled = true;
        stoolRigidbody.isKinematic = true;
    }
}
