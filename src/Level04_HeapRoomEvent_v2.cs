/*
 * Runs a heap chase across several rooms and places a key once enough rooms have been visited.
 * StartEventTrigger sets the heap to its room state, applies both speeds and, after
 * initialAddedSpawnDelay, spawns it once between random spawn and path points. Rooms are counted
 * through two paths: trigger names containing a Rooms value, and the player starting to open a
 * door or drawer listed in an unvisited room. When the shared count reaches keySpawnsOnRoomNumber,
 * the key appears at that room's spawn point and the door and drawer handlers are detached.
 * RevertEvent hides the heap, undoes the key step, clears all room flags and reverts every listed
 * door.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class Level04_HeapRoomEvent_v2 : EventBase
{
    /// <summary>
    /// Inspector toggle: while it is true, Update calls Revert every frame, and RevertEvent sets it
    /// back to false.
    /// </summary>
    [SerializeField]
    private bool reset = false;

    [SerializeField]
    private AgentBehaviourHeap heap = null;
    [SerializeField]
    private float heapNormalSpeed = 0.15f;
    [SerializeField]
    private float heapAggroSpeed = 0.35f;
    [SerializeField]
    private float initialAddedSpawnDelay = 10.0f;
    [SerializeField]
    private float spawnDelay = 10.0f;
    [SerializeField]
    private Transform heapSpawnPoint = null;
    [SerializeField]
    private HeapSpawnRooms heapPath = new HeapSpawnRooms();

    [SerializeField]
    private GameObject dropletKey = null;
    /// <summary>
    /// Compared by exact equality in CheckIfKeyShouldSpawn, so with 4 the key appears in the fourth
    /// distinct room counted.
    /// </summary>
    [SerializeField]
    private int keySpawnsOnRoomNumber = 4;

    [SerializeField]
    private List<EventRoom> rooms = new List<EventRoom>();

    /// <summary>
    /// Shared by the trigger path and the door path, so a room entered by trigger and another
    /// opened by door both add to the same total.
    /// </summary>
    private int numberOfRoomsEntered = 0;

    private DoorOpener doorOpener;
    private DrawerOpener drawerOpener;

    /// <summary>
    /// Names are matched as substrings of trigger names in EnteredTrigger, so they must appear in
    /// the trigger object names.
    /// </summary>
    private enum Rooms
    {
        Room_1,
        Room_2,
        Room_3,
        Room_4,
    }

    [Serializable]
    private class EventRoom
    {
        /// <summary>
        /// Set when the room is first counted and cleared only by RevertEvent, so each entry counts
        /// at most once.
        /// </summary>
        [HideInInspector]
        public bool activated = false;
        public Rooms roomName = Rooms.Room_1;
        public Transform spawnpoint = null;
        /// <summary>
        /// RevertEvent calls DoorBehaviour.Revert on each door's parent transform, so every listed
        /// door needs a parent carrying that component.
        /// </summary>
        public Rigidbody[] doors = null;
    }

    [Serializable]
    private class FlickerAnimation
    {
        public Animation animation = null;
        public String name = "default";
    }

    [Serializable]
    private class HeapSpawnRooms
    {
        public GameObject[] spawnPoints = null;
        public GameObject[] pathPoints = null;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        dropletKey.SetActive(false);
        doorOpener = AssetManager.Player.GetComponent<DoorOpener>();
        // The drawer event reuses the door handler, so a drawer counts only if its rigidbody is
        // listed in some room's doors array.
        doorOpener.StartedOpeningDoor += OnStartedOpeningDoor;
        drawerOpener = AssetManager.Player.GetComponent<DrawerOpener>();
        drawerOpener.StartedOpeningDrawer += OnStartedOpeningDoor;

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
    }

    private void Start()
    {
        heap.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (reset)
        {
            Revert();
        }
    }

    public void StartEventTrigger()
    {
        Debug.Log("Start HeapRoom event.");
        heap.SetState(HeapState.States.Room);

        heap.SetNormalSpeed(heapNormalSpeed, true);
        heap.SetAggroSpeed(heapAggroSpeed, true);

        StartCoroutine(FirstSpawnHeap());
    }

    public void EnteredTrigger(string triggerName)
    {
        // Once the threshold is reached, trigger entries stop counting and the key cannot be moved
        // by later rooms.
        if (numberOfRoomsEntered >= keySpawnsOnRoomNumber)
        {
            return;
        }

        var values = Enum.GetValues(typeof(Rooms)).Cast<Rooms>();

        foreach (var roomValue in values)
        {
            // For example, a trigger named "Enter Room_3" maps to Room_3. The loop stops at the
            // first matching value even when that room was already visited.
            if (triggerName.Contains(roomValue.ToString()))
            {
                // Several entries may share a room name; the first unvisited one is taken, so each
                // can be counted once in list order.
                var unvisitedRooms = rooms.Where(r => !r.activated && r.roomName == roomValue).ToArray();
                var room = unvisitedRooms.Any() ? unvisitedRooms[0] : null;
                if (room != null)
                {
                    Debug.Log("Entered room " + roomValue.ToString());
                    room.activated = true;
                    ++numberOfRoomsEntered;
                    CheckIfKeyShouldSpawn(room);
                }

                break;
            }
        }
    }

    private void OnStartedOpeningDoor(Rigidbody door)
    {
        Debug.Log("Check if can open door. " + door.name);

        // There is no threshold check here because CheckIfKeyShouldSpawn detaches this handler
        // when the count is reached.
        var unvisitedRooms = rooms.Where(r => !r.activated && r.doors.Contains(door)).ToArray();
        var room = unvisitedRooms.Any() ? unvisitedRooms[0] : null;

        if (room == null)
        {
            return;
        }

        Debug.Log("Opening door!");
        ++numberOfRoomsEntered;
        room.activated = true;
        CheckIfKeyShouldSpawn(room);
    }

    private void CheckIfKeyShouldSpawn(EventRoom room)
    {
        if (numberOfRoomsEntered != keySpawnsOnRoomNumber)
        {
            return;
        }

        dropletKey.SetActive(true);
        dropletKey.transform.position = room.spawnpoint.position;
        // Detaching here keeps later door openings from counting; RevertEvent reattaches only in
        // that reached-threshold case.
        doorOpener.StartedOpeningDoor -= OnStartedOpeningDoor;
        drawerOpener.StartedOpeningDrawer -= OnStartedOpeningDoor;
    }

    private IEnumerator FirstSpawnHeap()
    {
        Debug.Log("Start first spawn.");
        yield return new WaitForSeconds(initialAddedSpawnDelay);
        SpawnHeap();
    }

    private void SpawnHeap()
    {
        Debug.Log("Try spawn.");
        // With either array empty, nothing spawns and the heap stays hidden.
        if (!heapPath.pathPoints.Any() || !heapPath.spawnPoints.Any())
        {
            return;
        }

        Debug.Log("Spawn.");

        //Select spawn point
        int randomSpawn = Random.Range(0, heapPath.spawnPoints.Length);
        // The end point is chosen independently and may be the same as the start point.
        int endSpawn = Random.Range(0, heapPath.spawnPoints.Length);
        int firstPath = Random.Range(0, heapPath.pathPoints.Length);
        int secondPath;

        // Rerolls until the two path points differ. For example, with 3 points and firstPath 1, it
        // loops until 0 or 2 comes up; with a single point the length test ends the loop at once.
        do
        {
            secondPath = Random.Range(0, heapPath.pathPoints.Length);
        }
        while (firstPath == secondPath && heapPath.pathPoints.Length > 1);

        heap.Spawn(
            spawnDelay,
            heapPath.spawnPoints[randomSpawn].transform,
            heapPath.pathPoints[firstPath],
            heapPath.pathPoints[secondPath],
            heapPath.spawnPoints[endSpawn]);
    }

    protected override void RevertEvent()
    {
        // Stops a pending FirstSpawnHeap so the heap cannot appear after a revert.
        StopAllCoroutines();

        reset = false;
        heap.ResetBehaviour();
        heap.gameObject.SetActive(false);

        // Only past the threshold were the key shown and the handlers removed. Adding handlers in
        // any other case would subscribe them twice.
        if (numberOfRoomsEntered >= keySpawnsOnRoomNumber)
        {
            dropletKey.SetActive(false);
            doorOpener.StartedOpeningDoor += OnStartedOpeningDoor;
            drawerOpener.StartedOpeningDrawer += OnStartedOpeningDoor;
        }

        numberOfRoomsEntered = 0;

        foreach (EventRoom room in rooms)
        {
            room.activated = false;
            if (room.doors.Length > 0)
            {
                foreach (Rigidbody door in room.doors)
                {
                    door.transform.parent.GetComponent<DoorBehaviour>().Revert();
                }
            }
        }
    }
}
