/*
 * Runs the room event in which the heap appears after a delay and a key is handed out for opening
 * doors. Entering the trigger starts a wait of spawnTime, cut to spawnTimeOpenCloset once any
 * listed door is open. SpawnHeap then hides the heap's meshes while the lights flicker, shows it
 * facing the player and activates it; while active, Update lets it move only while it is inside
 * the camera view. Separately, door and drawer openings are counted, and the
 * itemSpawnsOnDoorNumber-th distinct listed door reveals dropletKey. RevertEvent puts all of this
 * back, including the door subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level04_HeapRoomEvent : EventBase {

	/// <summary>
	/// Inspector switch: Update calls Revert while it is set, and RevertEvent clears it.
	/// </summary>
	[SerializeField] private bool reset;

	[SerializeField] private AgentBehaviourHeap 						heap;
	[SerializeField] private Transform 									heapSpawnPoint;
	[SerializeField] private float 										heapAggroSpeed = 0.35f;
	[SerializeField] private float 										spawnTime = 15f;
	[SerializeField] private float 										spawnTimeOpenCloset = 3f;
	[SerializeField] private List<FlickerAnimation>						lightFlickerAnimations;
	[SerializeField] private string										defaultFlickerAnimationName = string.Empty;
	[SerializeField] private GameObject									dropletKey;
	[SerializeField] private int										itemSpawnsOnDoorNumber = 4;
	[SerializeField] private List<EventDoor>							doors;
	/// <summary>
	/// Counts distinct listed doors opened, each at most once until a revert.
	/// </summary>
	private int 														numDoorsOpened;

	private DoorOpener 													doorOpener;
	private DrawerOpener												drawerOpener;
	
	private float														activationTime;
	private bool														isActivated;

	private GameObject													heapMesh;
	private Coroutine													heapRoutine;

	protected override void OnEnable () {
		base.OnEnable();
		dropletKey.SetActive(false);

		doorOpener = AssetManager.Player.GetComponent<DoorOpener>();
		doorOpener.StartedOpeningDoor += OnStartedOpeningDoor;

		drawerOpener = AssetManager.Player.GetComponent<DrawerOpener>();
		drawerOpener.StartedOpeningDrawer += OnStartedOpeningDoor;

		foreach (EventDoor eventDoor in doors) {
		}

		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
	}

	void Update () {
		if (reset) {
			Revert();
		}

		if (!isActivated) {
			return;
		}

		// In view, the heap keeps moving; out of view it is paused and turned to face the player
		// at its own height, so it does not tilt.
		if (heap.IsWithinCameraView()) {
			heap.Continue();
		} else {
			heap.Pause();
			Vector3 lookPos = AssetManager.Player.transform.position;
			lookPos.y = heap.transform.position.y;
			heap.transform.LookAt(lookPos);
		}
	}

	protected override void PlayerEnteredTriggerOnce () {
		heapRoutine = StartCoroutine(WaitBeforeActivatingHeap());
	}

	IEnumerator WaitBeforeActivatingHeap () {
		// Triggered at t = 100, the heap is due at 115, and a door opened by t = 105 moves that to
		// 108. At t = 113 the 3 s cutoff would fall at 116, later than 115, so 115 stays.
		// accountedForCloset makes the cut happen only once.
		activationTime = Time.time + spawnTime;

		bool accountedForCloset = false;
		while (Time.time < activationTime) {
			if (!accountedForCloset && numDoorsOpened > 0 && activationTime > Time.time + spawnTimeOpenCloset) {
				accountedForCloset = true;
				activationTime = Time.time + spawnTimeOpenCloset;
			}
			yield return new WaitForEndOfFrame();
		}
		// heapRoutine now points at the spawn stage, so RevertEvent stops whichever stage is
		// running.
		heapRoutine = StartCoroutine(SpawnHeap());
	}

	IEnumerator SpawnHeap () {
		Debug.Log("Spawn Heap");

		heap.ResetBehaviour();
		heap.transform.position = heapSpawnPoint.position;
		heap.gameObject.SetActive(true);
		// Spawned paused and invisible, so nothing happens until the flicker ends.
		heap.Pause();

		heapMesh = GameObjectUtils.FindChild(heap.gameObject, "Heap_Mesh");
		GameObject eyeMesh = GameObjectUtils.FindChild(heap.gameObject, "HeapRig1Hub002");

		if (heapMesh != null) {
			heapMesh.SetActive(false);
		} else {
			Debug.LogWarning("Could not find Heaps mesh. Looked for 'Heap_Mesh'.");
		}

		if (eyeMesh != null) {
			eyeMesh.SetActive(false);
		} else {
			Debug.LogWarning("Could not find Heaps mesh. Looked for 'HeapRig1Hub002'.");
		}
		// Waits for the longest flicker clip; with an empty list the wait is 0 and the heap
		// appears at once.
		float waitTime = FlickerLights();

		yield return new WaitForSeconds(waitTime);

		heap.transform.LookAt(AssetManager.Player.transform);
		if (heapMesh != null) {
			heapMesh.SetActive(true);
		}
		if (eyeMesh != null) {
			eyeMesh.SetActive(true);
		}
		
		heap.aggroSpeed = heapAggroSpeed;
		heap.aggroDistanceFront = 20f;
		heap.aggroDistanceRear = 20f;
		heap.Continue();
		isActivated = true;
	}

	float FlickerLights () {
		float length = 0f;

		foreach (FlickerAnimation anim in lightFlickerAnimations) {
			// An empty name, or "default" in any letter case, picks defaultFlickerAnimationName.
			string name = string.IsNullOrEmpty(anim.name) || string.Equals(anim.name, "default", System.StringComparison.OrdinalIgnoreCase) ? defaultFlickerAnimationName : anim.name;
			anim.animation.Play(name);
			if (anim.animation[name].length > length) {
				length = anim.animation[name].length;
			}
		}

		return length;
	}

	void OnStartedOpeningDoor (Rigidbody door) {

		Debug.Log("Check if can open door. " + door.name);
		// Only an unopened listed door counts, so reopening a door or opening an unlisted one is
		// ignored; drawers share this handler.
		int index = doors.FindIndex(eventDoor => eventDoor.door == door && !eventDoor.isOpened);
		if (index == -1) {
			return;
		}
		Debug.Log("Opening door!");

		numDoorsOpened++;
		doors[index].isOpened = true;

		// Only the exact count passes. With the default 4, the fourth door reveals the key at that
		// door's spawn point and the handlers are removed, so no further openings count.
		if (numDoorsOpened != itemSpawnsOnDoorNumber) {
			return;
		}

		dropletKey.SetActive(true);
		dropletKey.transform.position = doors[index].spawnPoint.position;
		doorOpener.StartedOpeningDoor -= OnStartedOpeningDoor;
		drawerOpener.StartedOpeningDrawer -= OnStartedOpeningDoor;
	}

	protected override void RevertEvent () {
		reset = false;
		isActivated = false;
		if (heapRoutine != null) {
			StopCoroutine(heapRoutine);
			heapRoutine = null;
		}

		heap.ResetBehaviour();
		heap.gameObject.SetActive(false);
		heapMesh = null;
		// The handlers were removed only once the count reached the target, so they are added back
		// only then, which avoids a double subscription.
		if (numDoorsOpened >= itemSpawnsOnDoorNumber) {
			dropletKey.SetActive(false);
			doorOpener.StartedOpeningDoor += OnStartedOpeningDoor;
			drawerOpener.StartedOpeningDrawer += OnStartedOpeningDoor;
		}
		numDoorsOpened = 0;

		foreach (EventDoor eventDoor in doors) {
			eventDoor.isOpened = false;
			// Each door's parent holds a Drawer, whose Revert puts the door back.
			eventDoor.door.transform.parent.GetComponent<Drawer>().Revert();
		}
	}

	[System.Serializable]
	class EventDoor {
		public Rigidbody door;
		public Transform spawnPoint;
		/// <summary>
		/// Runtime state only, hidden from the inspector.
		/// </summary>
		[HideInInspector]
		public bool isOpened;
	}

	[System.Serializable]
	class FlickerAnimation {
		public Animation animation;
		public string name = "default";
	}
}
