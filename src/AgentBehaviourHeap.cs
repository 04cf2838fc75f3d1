/*
 * Forwards the agent's navigation and aggro callbacks, overridden from AgentCoreBehaviour, to one
 * active HeapState chosen from a serialized set of state objects. Awake initializes the states
 * with this agent and enters activeState, falling back to Default for any enum value without a
 * state. Later SetState calls reset and clear the old state first. Spawning places and activates
 * the object, optionally after a delay, and hands start and destination objects to the current
 * state. isSpawning and isOpeningDoor gate end-position and door callbacks, and speed setters copy
 * the speed into the mecanim animation speed.
 */
using UnityEngine;

using System;
using System.Collections;

public class AgentBehaviourHeap : AgentCoreBehaviour {
	 
	// Used to instantly reset agent to default state - don't use unless you really want to
	[HideInInspector] public bool redirected = false;
	// current state
	public HeapState.States activeState;

	[HideInInspector] public Transform mainRigTransform;
	// holds animation information
	[HideInInspector] public AgentMecanimHeap mecanim;
	// Set when spawning to assure no redirects to player
	[HideInInspector] public bool isSpawning = false;
	[HideInInspector] public bool isOpeningDoor = false;

	private Transform heapRig;
	// Allows launching delegates - no checking to stop characters from launching
	[HideInInspector] public bool shouldKillCharacter = true;

	/// <summary>
	/// GetState returns these same instances, so a state keeps its data across switches.
	/// </summary>
	[SerializeField] private HeapStates states = new HeapStates();
	private HeapState currentState;

	/// <summary>
	/// Any handler returning true suppresses the state's TargetPositionReached; every handler still
	/// runs.
	/// </summary>
	public event Func<bool> TargetPositionReachedDelegate;
	
	[System.Serializable]
	public class HeapStates
	{
		[SerializeField] private HeapStateDefault stateDefault = new HeapStateDefault();
		[SerializeField] private HeapStateRoom stateRoom = new HeapStateRoom();

		/// <summary>
		/// Initializes states
		/// </summary>
		public void InitializeStates(AgentBehaviourHeap agent)
		{
			stateDefault.Initialize(agent);
			stateRoom.Initialize(agent);
		}

		/// <summary>
		/// Returns state based on the state-enum
		/// </summary>
		/// <param name="state"></param>
		public HeapState GetState(HeapState.States state)
		{
			// Only Default and Room map to objects; other values log a warning and return null,
			// which SetState replaces with Default.
			switch (state)
			{
				case HeapState.States.Default:
					return stateDefault;
				case HeapState.States.Room:
					return stateRoom;
				default:
					Debug.LogWarning("State not yet implemented: " + state);
					break;
			}
			return null;
		}
	}
	
	/// <summary>
	/// When we want to switch between states.
	/// </summary>
	public void SetState(HeapState.States state)
	{
		// On the first call from Awake there is no state to reset or clear.
		if (currentState != null)
		{
			ResetBehaviour();
			Clear();
		}

		// An unmapped value ends in Default, and activeState is rewritten to match the state
		// actually entered.
		currentState = states.GetState(state) ?? states.GetState((HeapState.States.Default));
		Debug.Log("Get state " + currentState);
		activeState = currentState.state;
		currentState.OnEnable();
	}

	private void Awake()
	{
		base.Awake();
		states.InitializeStates(this);
		SetState(activeState);

		if (currentState == null)
		{
			Debug.LogError("Could not find desired state.", gameObject);
		}
	}

	private void Start () {
		base.Start();

		GameObject heapRigTemp = GameObjectUtils.FindChild(gameObject, "HeapRig1Hub002");
		if (heapRigTemp != null) { 
			heapRig = heapRigTemp.transform;
		}

		// An empty first target slot is filled with the player's Rigidbody.
		if ( targets.Count > 0 && targets[0] == null ) 
		{
			targets[0] = AssetManager.Player.GetComponent<Rigidbody>();
		}

		mecanim = GetComponent<AgentMecanimHeap>();
	}

	public void Update() {
		base.Update();
		currentState.Update();
		// Clears once per redirect without resetting the path, since Clear sets redirected back to
		// false.
		if (!isSpawning && redirected && shouldKillCharacter) {
			Clear(false);
		}

	}

	public void OnEnable() { 
		base.OnEnable();
	}

	/// <summary>
	/// Spawn behaviour with a delay
	/// </summary>
	public void Spawn(float spawnDelay, Transform startTransform, params GameObject[] moveToPosition)
	{
		// Repeat calls are ignored while isSpawning is set; the agent is paused during the delay.
		if ( !isSpawning ) 
		{
			isSpawning = true;
			
			SetPosition(startTransform.position);
			gameObject.SetActive(true);

			Pause();
			agent.Pause();
			
			StartCoroutine(SpawnWithDelay(spawnDelay, startTransform, moveToPosition));
		}
	}

	private IEnumerator SpawnWithDelay(float spawnDelay, Transform startTransform, GameObject[] moveToPosition)
	{
		yield return new WaitForSeconds(spawnDelay);
		currentState.Spawn(startTransform, moveToPosition);
	}

	/// <summary>
	/// Spawns the AI at the set position with a targetposition
	/// </summary>
	/// <param name="startTransform">Position AI will spawn at</param>
	/// <param name="moveToPosition">Position AI will be moving to</param>
	public void Spawn(Transform startTransform, params GameObject[] moveToPosition) {
		Debug.Log("Spawning");
		isSpawning = true;
		// Set position
		SetPosition(startTransform.position);
		gameObject.SetActive(true);
		currentState.Spawn(startTransform, moveToPosition);
	}

	// Build in functionality to receive messages from Aggro3d
	protected override void StartAggroTarget() {
		currentState.StartAggroTarget();
	}

	protected override void ReacquiredAggroTarget() {
		Debug.Log("Reacquired Aggro Target");
		currentState.ReacquiredAggroTarget();
	}

	protected override void GhostTargetAggro() {
		Debug.Log("Ghost target Aggro");
		currentState.GhostTargetAggro();
	}

	protected override void TargetPositionReached() {
		Debug.Log("Target position reached.");
		bool state = true;

		if (TargetPositionReachedDelegate != null)
		{
			// GetInvocationList reads every handler's result; invoking the event directly would
			// return only the last one.
			foreach (var handler in TargetPositionReachedDelegate.GetInvocationList())
			{
				var eventState = (bool) handler.DynamicInvoke();
				if (eventState)
				{
					state = false;
				}
			}
		}

		if (state)
		{
			currentState.TargetPositionReached();
		}
	}
	
	protected override void GhostTargetPositionReached() {
		Debug.Log("Ghost position reached.");
		currentState.GhostTargetPositionReached();
	}

	protected override void StopAggroTarget() {
		Debug.Log("Aggro stopped.");
		currentState.StopAggroTarget();
	}

	protected override void OnEndpositionReached() {
		if ( isSpawning ) { return; }
		Debug.Log("Targeted endposition reached.");
		currentState.OnEndpositionReached();
	}

	protected override void OnDoorFound(DoorBehaviour doorBehaviour)
	{
		// isOpeningDoor is set here, so further door callbacks are ignored until something clears
		// it.
		if (isOpeningDoor || isSpawning)
		{
			return;
		}
		
		isOpeningDoor = true;
		currentState.OnDoorFound(doorBehaviour);
	}

	/// <summary>
	/// Each frame matches the root to mainRigTransform's position (rotation weight 0) over
	/// normalized time 0 to 1, until layer 0 leaves the SpawnCloset bottom state; MatchTarget runs
	/// before the check, so at least once.
	/// </summary>
	IEnumerator MatchTargetPosition() {
		if ( mainRigTransform == null ) { yield break; }
		Debug.Log (Time.time + ": Start Match target");
		string stateName = AgentMecanimHeap.CustomState.SpawnCloset.ToString();
		Animator animator = mecanim.animator;
		int state = Animator.StringToHash(string.Format("{0}.{1}", stateName, string.Format("Heap_{0}Bot", stateName)));
		while (true)
		{
			AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
			
			animator.MatchTarget(mainRigTransform.position, mainRigTransform.rotation, AvatarTarget.Root, 
				new MatchTargetWeightMask(Vector3.one, 0f), 0f, 1.0f);
			if (currentState.fullPathHash != state) { break; }
			yield return null;
		}
		Debug.Log (Time.time + ": Break out Match target");
	}

	/// <summary>
	/// resetPath false keeps the current path, which the redirect handling in Update relies on.
	/// </summary>
	public void Clear(bool resetPath = true) {
		// no methods launched before spawn
		if (currentState == null) { return; }
		Debug.Log("Clearing");
		redirected = false;
		Continue();
		ResetSpeed();
		currentState.Clear();
		shouldKillCharacter = true;
		if (resetPath && agent != null) { agent.ResetPath(); }
	}
	
	/// <summary>
	/// Hides the base method; with no mecanim component even the base speed reset is skipped.
	/// </summary>
	private new void ResetSpeed()
	{
		// craetion error
		if (mecanim == null) { return; }
		
		base.ResetSpeed(); 
		mecanim.animationSpeed = normalSpeed;
	}

	public void Deactivate() {
		ResetBehaviour();
		Clear();
		gameObject.SetActive(false);
	}
	
	public new void SetAggroSpeed(float speed, bool setAsDefault = false) {
		base.SetAggroSpeed(speed, setAsDefault);
		mecanim.animationSpeed = speed;
	}

	public new void SetNormalSpeed(float speed, bool setAsDefault = false) {
		base.SetNormalSpeed(speed, setAsDefault);
		mecanim.animationSpeed = speed;
	}
	
    /// <summary>
    /// Returns false beyond a squared distance of 20 (about 4.5 units). Points half a unit either
    /// side of the body, and of the rig when found, are projected; any one with viewport x in
    /// (0,1), y in (-1,2) and depth over 0.1 counts as visible.
    /// </summary>
    public bool IsWithinCameraView()
    {
        if (Vector3Extension.DistanceSquared(AssetManager.Player.transform.position, transform.position) > 20f) { return false; }

		Vector3 position1 = AssetManager.MainCamera.WorldToViewportPoint(transform.position + (transform.right * 0.5f));
		Vector3 position2 = AssetManager.MainCamera.WorldToViewportPoint(transform.position - (transform.right * 0.5f));

		bool isInView = (position1.x > 0f && position1.x < 1f && position1.y > -1f && position1.y < 2f && position1.z > 0.1f ||
				position2.x > 0f && position2.x < 1f && position2.y > -1f && position2.y < 2f && position2.z > 0.1f);

		// Apparently, the closer we get to the position, the less accurate the visibility is.
		if (heapRig != null) {
			Vector3 positionRig1 = AssetManager.MainCamera.WorldToViewportPoint(heapRig.transform.position + (transform.right * 0.5f));
        	Vector3 positionRig2 = AssetManager.MainCamera.WorldToViewportPoint(heapRig.transform.position - (transform.right * 0.5f));
		
        	isInView = isInView || 
			(positionRig1.x > 0f && positionRig1.x < 1f && positionRig1.y > -1f && positionRig1.y < 2f && positionRig1.z > 0.1f ||
			 positionRig2.x > 0f && positionRig2.x < 1f && positionRig2.y > -1f && positionRig2.y < 2f && positionRig2.z > 0.1f);
		}

		return isInView;
	}
}
