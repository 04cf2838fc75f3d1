/*
 * Keeps the save state of the DLC level: which of the five doll events are done, each room's mood,
 * and where the player stood when the last one was solved. Awake finds the five doll events and
 * builds one Scary entry per RoomType. Start then either merges a save being loaded and schedules
 * LoadLevel, or saves at once, and subscribes to each event's completion. A completion sets its
 * flag, records the player's position, rotation and active area, refreshes hints and unlocked
 * objects, and saves five seconds later. Room moods are read and changed through static methods
 * that go through LevelLoader.Instance and raise RoomStateChanged.
 */
using MoreMountains.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelDLCSerialization : LevelLoader
{
    //Level events, sorted in root to see quickly what dollevents are available
    [SerializeField]
    private LevelDLC_Event_Doll_Attic attic;
    /// <summary>
    /// Set active when the attic event is completed and inactive otherwise, both after a load and
    /// after each completion; the four arrays below follow the same rule for their rooms.
    /// </summary>
    [SerializeField]
    private GameObject[] objectsToEnableAfterAttic;
    [SerializeField]
    private LevelDLC_Event_Doll_Kidroom kidroom;
    [SerializeField]
    private GameObject[] objectsToEnableAfterKidroom;
    [SerializeField]
    private LevelDLC_Event_Doll_Kitchen kitchen;
    [SerializeField]
    private GameObject[] objectsToEnableAfterKitchen;
    [SerializeField]
    private LevelDLC_Event_Doll_Livingroom livingroom;
    [SerializeField]
    private GameObject[] objectsToEnableAfterLivingroom;
    [SerializeField]
    private LevelDLC_Event_Doll_Basement basement;
    [SerializeField]
    private GameObject[] objectsToEnableAfterBasement;

    /// <summary>
    /// Hints for rooms not yet solved; the more rooms are done, the more of each unsolved room's
    /// list is switched on, see CheckAndActivateHints.
    /// </summary>
    [SerializeField]
    private List<GameObject> atticHints = new List<GameObject>();
    [SerializeField]
    private List<GameObject> kidroomHints = new List<GameObject>();
    [SerializeField]
    private List<GameObject> kitchenHints = new List<GameObject>();
    [SerializeField]
    private List<GameObject> livingroomHints = new List<GameObject>();
    [SerializeField]
    private List<GameObject> basementHints = new List<GameObject>();

    /// <summary>
    /// The whole saved state; Start may replace it with the loaded one, and GetSerializableState
    /// hands out this same object.
    /// </summary>
    [SerializeField]
    private LevelState levelState = new LevelState();

    /// <summary>
    /// Static wrapper over the instance event below; it casts LevelLoader.Instance, so subscribing
    /// only works once the current loader is this class.
    /// </summary>
    public static event Action<RoomType, RoomState, float> RoomStateChangedStatic
    {
        add { (LevelLoader.Instance as LevelDLCSerialization).RoomStateChanged += value; }
        remove { (LevelLoader.Instance as LevelDLCSerialization).RoomStateChanged -= value; }
    }

    /// <summary>
    /// Raised by SetRoomState with the room, its new mood and a fade time; LoadLevel raises it for
    /// every room with a fade of zero.
    /// </summary>
    public event Action<RoomType, RoomState, float> RoomStateChanged;

    /// <summary>
    /// Reads from the room list filled in Awake; a load keeps the default entry of every room the
    /// save lacks, so every RoomType is found.
    /// </summary>
    public static RoomState GetRoomState(RoomType roomType)
    {
        return (LevelLoader.Instance as LevelDLCSerialization).levelState.roomStates.Find(
            (Room room) => { return (room.type == roomType); }).state;
    }

    /// <summary>
    /// Changes the stored mood first and then raises RoomStateChanged, so a listener that calls
    /// GetRoomState already sees the new value. The attic event calls this with Cozy when it
    /// completes.
    /// </summary>
    public static void SetRoomState(RoomType roomType, RoomState roomState, float fadeTime)
    {
        (LevelLoader.Instance as LevelDLCSerialization).levelState.roomStates.Find(
            (Room room) => { return (room.type == roomType); }).state = roomState;

        (LevelLoader.Instance as LevelDLCSerialization).RoomStateChanged(roomType, roomState, fadeTime);
    }

    public LevelState CurrentLevelState { get => levelState; }

    public override GameLevel CurrentLevel => GameLevel.LevelDlc;

    #region Unity functions

    void Start()
    {
        GameProgress.currentProgress.currentLevel = CurrentLevel;

        // do load state on start since level must be fully loaded and initialized!
        if (GameStateSerializer.IsCurrentlyLoading)
        {
            // Replaces the list of default rooms built in Awake with the saved one, so restored
            // moods win over the Scary defaults; a room the save does not hold keeps its default.
            LevelState savedState = GameStateSerializer.CurrentlyLoadingSerializer.dataToSerialize.levelDlcState;
            // For example, a save holding only Attic as Cozy ends up with Attic Cozy plus the
            // sixteen other room types as Scary from Awake.
            savedState.roomStates.AddRange(levelState.roomStates.Where(room => !savedState.roomStates.Exists(saved => saved.type == room.type)));
            levelState = savedState;
            // Only the replay of events and player position is deferred; levelState is already
            // swapped, so GetRoomState answers from the save at once.
            DelayedExecution.AddDelayedCallback(0f, LoadLevel, false, DelayedExecution.Mode.Normal);
        }
        else
        {
            // A fresh start saves at once rather than waiting for the first completed doll event.
            SaveProgress();
        }

        // Listen to events
        attic.DollEventCompleted += AtticCompleted;
        kidroom.DollEventCompleted += KidroomCompleted;
        kitchen.DollEventCompleted += KitchenCompleted;
        livingroom.DollEventCompleted += LivingroomCompleted;
        basement.DollEventCompleted += BasementCompleted;

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);

        if (ScenePreloaded != null)
        {
            ScenePreloaded(GameLevel.LevelDlc);
        }
    }

    /// <summary>
    /// Runs before Start, so the default room list exists before Start merges a loaded save into
    /// it; every RoomType, Intro included, starts Scary.
    /// </summary>
    private void Awake()
    {
        // Get events
        attic = FindObjectOfType<LevelDLC_Event_Doll_Attic>();
        kidroom = FindObjectOfType<LevelDLC_Event_Doll_Kidroom>();
        kitchen = FindObjectOfType<LevelDLC_Event_Doll_Kitchen>();
        livingroom = FindObjectOfType<LevelDLC_Event_Doll_Livingroom>();
        basement = FindObjectOfType<LevelDLC_Event_Doll_Basement>();

        foreach (RoomType item in Enum.GetValues(typeof(RoomType)))
        {
            levelState.roomStates.Add(new Room() { state = RoomState.Scary, type = item });
        }

        // Awake calls the base OnEnable itself; ScenePreloaded is raised here and again at the end
        // of Start.
        base.OnEnable();
        if (ScenePreloaded != null)
        {
            ScenePreloaded(CurrentLevel);
        }
    }

    private void Update()
    {
    }
    #endregion

    #region Serailisation

    /// <summary>
    /// Replays each saved completion in the same order, then puts the player back at the last
    /// solved puzzle and restores moods, hints and the objects each solved room turns on.
    /// </summary>
    private void LoadLevel()
    {
        // CompleteEvent is called with no argument; for the attic that is its auto-complete path,
        // which melts the snow at once and hides scene objects instead of playing the closing
        // sequence.
        if (levelState.atticCompleted)
        {
            attic.CompleteEvent();
        }
        if (levelState.kidroomCompleted)
        {
            kidroom.CompleteEvent();
        }
        if (levelState.kitchenCompleted)
        {
            kitchen.CompleteEvent();
        }
        if (levelState.livingroomCompleted)
        {
            livingroom.CompleteEvent();
        }
        if (levelState.basementCompleted)
        {
            basement.CompleteEvent();
        }

        // Null until some doll event has been solved, so a save made before that leaves the player
        // where the scene put them.
        if (levelState.lastSolvedPuzzlePos != null)
        {
            AssetManager.Player.transform.position = levelState.lastSolvedPuzzlePos.Value;
            CrawlingController crawlingController = AssetManager.Player.GetComponent<KidController>().Crawling;
            // If the saved spot is too low to stand, the player is put into crawling.
            if (!crawlingController.CanStandUp())
            {
                crawlingController.TryStartCrawling();
            }
        }
        if (levelState.lastPlayerRotation != null)
        {
            AssetManager.Player.transform.eulerAngles = levelState.lastPlayerRotation.Value;
        }
        // The trigger is matched by GameObject name, taking the first one found; if none matches,
        // area activation is left as it is.
        if (!string.IsNullOrEmpty(levelState.activeAreaTrigger))
        {
            TriggerSetActiveAreas triggerSetActiveAreas = FindObjectsOfType<TriggerSetActiveAreas>().FirstOrDefault((TriggerSetActiveAreas t) => (t.name == levelState.activeAreaTrigger));
            if (triggerSetActiveAreas != null)
            {
                triggerSetActiveAreas.InvokeArea(true);
            }
        }

        // These run after the event replay: SetAllRoomStates raises every saved mood again with no
        // fade, after the replayed events have set theirs with a fade.
        SetAllRoomStates();
        UpdateDollEventHints();
        ActivateObjectsAfterEventComplete();

        // Raised last, once player, moods, hints and objects are all restored.
        if (SceneLoaded != null)
        {
            SceneLoaded(CurrentLevel);
        }
    }

    /// <summary>
    /// Raises RoomStateChanged for every room in the list, so listeners get each room's mood, Scary
    /// defaults included.
    /// </summary>
    private void SetAllRoomStates()
    {
        foreach (Room item in levelState.roomStates)
        {
            SetRoomState(item.type, item.state, 0);
        }
    }

    /// <summary>
    /// Called both after a load and after every completion, so it also deactivates the objects of
    /// rooms not yet solved.
    /// </summary>
    private void ActivateObjectsAfterEventComplete()
    {
        CheckAndActivateObjects(levelState.atticCompleted, objectsToEnableAfterAttic);
        CheckAndActivateObjects(levelState.kidroomCompleted, objectsToEnableAfterKidroom);
        CheckAndActivateObjects(levelState.kitchenCompleted, objectsToEnableAfterKitchen);
        CheckAndActivateObjects(levelState.livingroomCompleted, objectsToEnableAfterLivingroom);
        CheckAndActivateObjects(levelState.basementCompleted, objectsToEnableAfterBasement);
    }

    /// <summary>
    /// Activates objects certain objects when a doll event is completed. Will check if dollEvent is completed and activate all objects in list, otherwise deactivate.
    /// </summary>
    private void CheckAndActivateObjects(bool dollEventCompleted, GameObject[] objects)
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(dollEventCompleted);
        }
    }

    /// <summary>
    /// Activates objects certain objects when a doll event is completed. Will check if dollEvent is completed and activate all objects in list, otherwise deactivate.
    /// Used for hints that there are many lists up to after all doll events are completed.
    /// </summary>
    private void UpdateDollEventHints()
    {
        // Counts the five flags; the count decides how many hints each unsolved room shows.
        int completedEvents = 0;
        if (levelState.atticCompleted)
        {
            completedEvents++;
        }
        if (levelState.kidroomCompleted)
        {
            completedEvents++;
        }
        if (levelState.kitchenCompleted)
        {
            completedEvents++;
        }
        if (levelState.livingroomCompleted)
        {
            completedEvents++;
        }
        if (levelState.basementCompleted)
        {
            completedEvents++;
        }

        CheckAndActivateHints(levelState.atticCompleted, completedEvents, atticHints);
        CheckAndActivateHints(levelState.kidroomCompleted, completedEvents, kidroomHints);
        CheckAndActivateHints(levelState.kitchenCompleted, completedEvents, kitchenHints);
        CheckAndActivateHints(levelState.livingroomCompleted, completedEvents, livingroomHints);
        CheckAndActivateHints(levelState.basementCompleted, completedEvents, basementHints);

        // Only a count of exactly four unlocks the attic door, so it opens when one doll event is
        // left; a fifth completion makes no call here.
        if (completedEvents == 4)
        {
            FindObjectOfType<LevelDLC_Event_DoorToAttic>().Unlock();
        }
    }

    /// <summary>
    /// Activates doll event hints
    /// </summary>
    private void CheckAndActivateHints(bool dollEventCompleted, int numberOfCompletedEvents, List<GameObject> hints)
    {
        // Solved rooms' hints are left as they are; hints are only ever switched on here, never
        // off.
        if (!dollEventCompleted)
        {
            // The count is capped at the list size minus one, so this never turns on the last
            // hint. For example, 2 done with 5 hints turns on hints 0 and 1; 4 done with 3 hints
            // turns on 0 and 1; an empty list gives a cap of -1 and turns on nothing.
            for (int i = 0; i < Mathf.Clamp(numberOfCompletedEvents, 0, hints.Count - 1); i++)
            {
                hints[i].SetActive(true);
            }
        }
    }

    //UH OHHH WET CODE
    private void AtticCompleted()
    {
        levelState.atticCompleted = true;
        StartCoroutine(AreaCompleted());
    }

    private void KidroomCompleted()
    {
        levelState.kidroomCompleted = true;
        StartCoroutine(AreaCompleted());
    }

    private void KitchenCompleted()
    {
        levelState.kitchenCompleted = true;
        StartCoroutine(AreaCompleted());
    }

    private void LivingroomCompleted()
    {
        levelState.livingroomCompleted = true;
        StartCoroutine(AreaCompleted());
    }

    private void BasementCompleted()
    {
        levelState.basementCompleted = true;
        StartCoroutine(AreaCompleted());
    }

    /// <summary>
    /// Runs without pausing up to the wait, so position, rotation, hints, objects and area name are
    /// recorded in the same frame as the completion; the save follows five seconds later. If a
    /// second event completes in that time, each coroutine saves on its own.
    /// </summary>
    private IEnumerator AreaCompleted()
    {
        //Save the position and rotation from the last area solved
        levelState.lastSolvedPuzzlePos = AssetManager.Player.transform.position;
        levelState.lastPlayerRotation = AssetManager.Player.transform.eulerAngles;

        UpdateDollEventHints();
        ActivateObjectsAfterEventComplete();

        // Stores only the area trigger's name; LoadLevel finds the trigger again by that name.
        levelState.activeAreaTrigger = Singleton<AreaObjectsManager>.Instance.LastActivatedAreaTriggerName;
               
        yield return new WaitForSeconds(5f);
        SaveProgress();
    }

    private void SaveProgress()
    {
        GameFileSerializer.SaveCurrentGame();
    }

    /// <summary>
    /// Returns the field itself, not a copy, so the caller sees later changes and its own edits
    /// reach this level.
    /// </summary>
    public LevelState GetSerializableState()
    {
        return levelState;
    }

    /// <summary>
    /// Only swaps in the given state: unlike the load in Start it adds no default rooms and replays
    /// nothing, so GetRoomState finds only the rooms the given state holds.
    /// </summary>
    public void RestoreSerializedState(LevelState levelState)
    {
        this.levelState = levelState;
    }

    #endregion

    /// <summary>
    /// Five completion flags, one per doll event, plus room moods, the active area's name and the
    /// last solved spot.
    /// </summary>
    [Serializable]
    public class LevelState
    {
        public bool atticCompleted;
        public bool kidroomCompleted;
        public bool kitchenCompleted;
        public bool livingroomCompleted;
        public bool basementCompleted;
        public string activeAreaTrigger;
        public List<Room> roomStates = new List<Room>();
        /// <summary>
        /// Null until the first doll event is solved; LoadLevel skips restoring position and
        /// rotation while they are null.
        /// </summary>
        public Vector3? lastSolvedPuzzlePos;
        public Vector3? lastPlayerRotation;
    }

    /// <summary>
    /// One mood per room type; GetRoomState and SetRoomState use the first entry whose type
    /// matches.
    /// </summary>
    [Serializable]
    public class Room
    {
        public RoomType type;
        public RoomState state;
    }

    [Serializable]
    public enum RoomState
    {
        Scary,
        Cozy,
        SomethingElse
    }

    /// <summary>
    /// Awake makes one default Room for each value here, so a new value gets a Scary entry and
    /// keeps it through loads of saves that lack it.
    /// </summary>
    [Serializable]
    public enum RoomType
    {
        Attic,
        Basement,
        Diningroom,
        EntranceHall,
        Guestroom,
        Hallway,
        Kidroom,
        Kitchen,
        Livingroom,
        MomsChillout,
        Office,
        Outside,
        ParentsBedroom,
        StairsDown,
        StairsUp,
        StorageAttic,
        Intro,
    }

    /// <summary>
    /// Raises SceneReset for this level if anyone listens; nothing in this class resets levelState.
    /// </summary>
    public void Reset()
    {
        if (SceneReset != null)
        {
            SceneReset(CurrentLevel);
        }
    }
}
