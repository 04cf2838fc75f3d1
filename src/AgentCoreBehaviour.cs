/*
 * Tracks targets for an agent that moves with AgentLocomotion. Update starts a TargetAction
 * coroutine whenever none is running. Each run picks a visible target and steers toward it, then
 * waits about 1/updateFrequency seconds before clearing isRunning so the next Update can start
 * another. When sight is lost, CheckForTarget can use a kinematic "ghost" rigidbody at the last
 * known position for timeBeforeIgnoreGhost seconds. Subclasses react through the empty virtual
 * hooks, which fire on aggro changes, on arrival and on the locomotion events subscribed in
 * OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Obvaria;
using Obvaria.BehaviourTree;
using UnityEngine;
using Random = UnityEngine.Random;

[AddComponentMenu("Obvaria/AI/Behaviours/Core")]
[RequireComponent(typeof(AgentLocomotion))]
public class AgentCoreBehaviour : MonoBehaviour 
{
	/// <summary>
	/// Holds the last target seen and the time it was seen. position uses the ghost first, then the
	/// target, and otherwise returns a vector whose y is negative infinity.
	/// </summary>
	[Serializable]
	public class AgentsLastKnownPosition
	{
		public GameObject gameObject;
		public GameObject ghostObject;
		public float time;
		
		public Vector3 position
		{
			get
			{
				if (ghostObject != null)
					return ghostObject.transform.position;
				
				return gameObject != null
					? gameObject.transform.position
					: new Vector3(0, float.NegativeInfinity, 0);
			}
		}

		/// <summary>
		/// Clears the target reference and destroys the ghost but keeps time.
		/// </summary>
		public void Reset()
		{
			gameObject = null;
			Destroy(ghostObject);
		}
	}

	/// <summary>
	/// A timeBeforeIgnoreGhost of zero or less turns ghosts off in CheckAndSetGhostPosition.
	/// </summary>
	[Serializable]
	public class GhostObject
	{
		public GameObject gameObject;
		public float timeBeforeIgnoreGhost = 8.0f;
	}

	private MonoBehaviour safeScript;
	/// <summary>
	/// Target checks per second. A value of zero or less falls back to 10, and 10 gives a 0.1 s
	/// wait between checks.
	/// </summary>
	public float updateFrequency = 10.0f;
	public bool checkForDoors = false;
	public float normalSpeed = 1.0f;
	public float aggroSpeed = 1.5f;
	public List<Rigidbody> targets = new List<Rigidbody>();
	/// <summary>
	/// The front range applies to targets less than 90 degrees from forward and the rear range to
	/// the rest. The larger of the two is also the first coarse distance cut.
	/// </summary>
	public float aggroDistanceFront = 10.0f;
	public float aggroDistanceRear = 4.0f;
	public float maxForwardAngle = 90.0f;

	private bool pauseBehaviour;
	public bool ignoreLineOfSight;
	public GameObject raycastFromPosition;
	
	public GhostObject ghostObjectSettings = new GhostObject();
	protected AgentsLastKnownPosition agentsLastKnownPosition = new AgentsLastKnownPosition();

	[HideInInspector]
	public bool hasReachedTarget = false;
	[HideInInspector]
	public AgentLocomotion agent;
	[HideInInspector]
	public Rigidbody target = null;
	protected Rigidbody previousTarget = null;
	protected bool isRunning = false;
	/// <summary>
	/// Set together with pauseBehaviour by Pause and Continue, and it makes TargetAction return at
	/// once.
	/// </summary>
	protected bool targetActionIsPaused = false;

	protected int defaultLayer;

	protected CharacterCameraFX playerAction = null;
	
	/// <summary>
	/// Captured in Awake so that ResetSpeed and ResetAggroDistance can restore them. A setAsDefault
	/// call can overwrite the speed defaults.
	/// </summary>
	private float defaultNormalSpeed;
	private float defaultAggroSpeed;
	private float defaultAggroDistanceFront;
	private float defaultAggroDistanceRear;
	/// <summary>
	/// Target position at the previous TargetFound, used to skip reissuing the destination when the
	/// target has moved less than 0.001.
	/// </summary>
	private Vector3 prevPos;

	/// <summary>
	/// Until Time.time passes this, TargetAction resets the target instead of searching. The value
	/// -1 allows searching from the start.
	/// </summary>
	private float restartBehaviourTime = -1.0f;
	
	public void Awake()
	{
		// Coroutines run on the agent itself.
		safeScript = this;

		defaultNormalSpeed = normalSpeed;
		defaultAggroSpeed = aggroSpeed;
		defaultAggroDistanceFront = aggroDistanceFront;
		defaultAggroDistanceRear = aggroDistanceRear;
		defaultLayer = gameObject.layer;

		agent = gameObject.GetComponent<AgentLocomotion>();
	}

	public void Start()
	{
		playerAction = AssetManager.Player.GetComponent<CharacterCameraFX>();
	}

	public void Update()
	{
		if (!gameObject.activeInHierarchy)
			return;

		// Pausing stops the agent and clears isRunning. Resuming only continues the agent, and the
		// next check starts below.
		if (pauseBehaviour && !agent.IsPaused)
		{
			isRunning = false;
			agent.Pause();
		}
		else if (!pauseBehaviour && agent.IsPaused)
			agent.Continue();

		// A new check starts only after the previous coroutine has finished its wait.
		if (!isRunning && !pauseBehaviour)
			safeScript.StartCoroutine(TargetAction());
	}

	/// <summary>
	/// Drops any target state from before the disable and subscribes to locomotion events.
	/// OnDisable removes the same handlers so that re-enabling does not subscribe twice.
	/// </summary>
	public void OnEnable()
	{
		target = null;
		previousTarget = null;

		if (agentsLastKnownPosition != null)
			agentsLastKnownPosition.Reset();

		if (playerAction != null)
			playerAction.aggroedEnemies.Remove(gameObject);

		if (agent != null)
		{
			agent.ClearTempDestinationOverride();
			agent.GoToNextNode += OnGetNextNode;
			agent.LastNodeReachedLooping += OnLastNodeReachedLooping;
			agent.OverridePositionReached += OverridePositionReached;
			agent.EndNodeReached += OnEndpositionReached;
		}
	
		isRunning = false;
	}

	public void OnDisable()
	{
		if (agent != null)
		{
			agent.GoToNextNode -= OnGetNextNode;
			agent.LastNodeReachedLooping -= OnLastNodeReachedLooping;
			agent.OverridePositionReached -= OverridePositionReached;
			agent.EndNodeReached -= OnEndpositionReached;
		}
	}
	
	public virtual void SetMovementSpeed(float speed)
	{
		agent.SetMovementSpeed(speed);
	}

	/// <summary>
	/// With setAsDefault the new value also survives ResetSpeed, and SetNormalSpeed works the same
	/// way.
	/// </summary>
	public void SetAggroSpeed(float speed, bool setAsDefault = false)
	{
		aggroSpeed = speed;
		if (setAsDefault)
			defaultAggroSpeed = speed;
	}

	public void SetNormalSpeed(float speed, bool setAsDefault = false)
	{
		normalSpeed = speed;
		if (setAsDefault)
			defaultNormalSpeed = speed;
	}
	
	public void SetPosition(Vector3 position)
	{
		agent.SetPosition(position);
	}
	
	public void SetRotation(Quaternion rotation)
	{
		agent.SetRotation(rotation);
	}
	
	public void Pause()
	{
		targetActionIsPaused = true;
		pauseBehaviour = true;
	}
	
	public void Continue()
	{
		targetActionIsPaused = false;
		pauseBehaviour = false;
	}

	public void ResetTarget()
	{
		hasReachedTarget = false;
		target = null;
		previousTarget = null;
		agentsLastKnownPosition.Reset();
	}

	public void ResetSpeed()
	{
		normalSpeed = defaultNormalSpeed;
		aggroSpeed = defaultAggroSpeed;
	}

	public void ResetAggroDistance()
	{
		aggroDistanceFront = defaultAggroDistanceFront;
		aggroDistanceRear = defaultAggroDistanceRear;
	}

	public void ResetBehaviour()
	{
		// Blocks target search until the respawn wait and the death screen fade have both passed.
		// For example, at Time.time 30 with 3 s and 1 s, targets are ignored until 34.
		restartBehaviourTime = Time.time + SpawnManager.getInstance.waitToRespawn + SpawnManager.getInstance.fadeInDeathScreen;
		
		Continue();
		ResetTarget();

		if (playerAction != null)
			playerAction.aggroedEnemies.Remove(gameObject);

		ResetSpeed();
		ResetAggroDistance();
		agent.Reset();
		SetMovementSpeed(normalSpeed);
		Debug.LogWarning("Resetting");
	}

	protected IEnumerator TargetAction()
	{
		if (isRunning || targetActionIsPaused)
			yield break;

		isRunning = true;

		if (restartBehaviourTime <= Time.time)
		{
			target = CheckForTarget();
			if (target != null)
			{
				TargetFound();
			}
			else if (target != previousTarget)
			{
				ClearTarget();
			}
		}
		else
		{
			ResetTarget();
		}

		CheckForDoor();
		// With updateFrequency 4 the coroutine waits 0.25 s of frames before allowing the next
		// check.
		var waitTime = Time.time + 1.0f / (updateFrequency > 0.0f ? updateFrequency : 10.0f);
		do
		{
			yield return null;
		} while (Time.time < waitTime);
		isRunning = false;
	}

	private void TargetFound()
	{
		// Picks a hook by comparing with previousTarget. No previous target means a fresh aggro.
		// Moving from the ghost to a real target means ReacquiredAggroTarget, and switching onto
		// the ghost means GhostTargetAggro. Keeping the same target calls no hook.
		if (previousTarget == null)
			StartAggroTarget();
		else if (agentsLastKnownPosition.ghostObject != null && agentsLastKnownPosition.ghostObject.GetComponent<Rigidbody>() == previousTarget && agentsLastKnownPosition.ghostObject.GetComponent<Rigidbody>() != target)
			ReacquiredAggroTarget();
		else if (agentsLastKnownPosition.ghostObject != null && previousTarget != agentsLastKnownPosition.ghostObject.GetComponent<Rigidbody>() && target == agentsLastKnownPosition.ghostObject.GetComponent<Rigidbody>())
			GhostTargetAggro();
		previousTarget = target;
		
		agent.IsChasing(true);
		SetMovementSpeed(aggroSpeed);
		// Redirects the agent only when the squared distance exceeds agent.stoppingDistance and
		// the target has moved since the last check.
		if (Vector3Extension.DistanceSquared(gameObject.transform.position, target.transform.position) > agent.stoppingDistance && !MathUtils.ApproximatelyEqual(target.transform.position, prevPos, 0.001f))
			agent.SetTempDestinationOverride(target.gameObject, 0.0f, true);

		// Registers this agent in the player's aggroedEnemies only when the target is the player,
		// and never twice.
		if (playerAction && target == AssetManager.Player.GetComponent<Rigidbody>() && !playerAction.aggroedEnemies.Contains(gameObject))
			playerAction.aggroedEnemies.Add(gameObject);

		prevPos = target.transform.position;
		Debug.DrawLine((raycastFromPosition != null ? raycastFromPosition.transform.position : gameObject.transform.position), target.transform.position, Color.yellow, 0.2f);
	}

	private void ClearTarget()
	{
		Debug.Log("Clear target");
		previousTarget = null;
		agent.ClearTempDestinationOverride();
		agent.IsChasing(false);
		SetMovementSpeed(normalSpeed);
		if (playerAction && playerAction.aggroedEnemies.Count > 0 && playerAction.aggroedEnemies.Contains(gameObject))
			playerAction.aggroedEnemies.Remove(gameObject);

		StopAggroTarget();
	}

	protected Rigidbody CheckForTarget()
	{
		Rigidbody returnTarget = null;
		// Null entries are skipped but are not removed from targets.
		var targetsTemp = targets.FindAll(g => g != null);
		float aggroDistance = aggroDistanceFront > aggroDistanceRear ? aggroDistanceFront : aggroDistanceRear;

		foreach (var rb in targetsTemp)
		{
			if (!rb.gameObject.activeInHierarchy)
				continue;

			if (Vector3Extension.DistanceSquared(gameObject.transform.position, rb.transform.position) >= aggroDistance * aggroDistance)
				continue;

			if (!CheckIfWithinAggroDistance(aggroDistance, rb.transform.position))
				continue;

			var objectHit = CheckForLineOfSight(rb);
			
			// The first visible target wins and ends the loop, so earlier list entries have
			// priority.
			if (GetObjectHit(objectHit, ref returnTarget, rb))
				break;
				
			// Restores the layer that CheckForLineOfSight changed when that target was not seen.
			ChangeLayerToDefault();
		}

		// May replace a null result with the ghost rigidbody.
		CheckAndSetGhostPosition(ref returnTarget);

		return returnTarget;
	}

	private bool CheckIfWithinAggroDistance(float aggroDistance, Vector3 rigidbodyPosition)
	{
		Vector3 targetDir = rigidbodyPosition - gameObject.transform.position;
		Vector3 forward = gameObject.transform.forward;
		float angle = Vector3.Angle(targetDir, forward);

		// For a target 120 degrees off forward with a rear range of 4, a target 5 units away fails
		// here even though it passed the 10-unit coarse cut.
		aggroDistance = angle < 90.0f ? aggroDistanceFront : aggroDistanceRear;

		return Vector3Extension.DistanceSquared(gameObject.transform.position, rigidbodyPosition) <= aggroDistance * aggroDistance;
	}

	private bool CheckForLineOfSight(Rigidbody rb)
	{
		var canSeeObject = false;

		if (!ignoreLineOfSight)
		{
			// Aims at the target's position raised by its collider's half height, and it expects a
			// Collider on the rigidbody's object.
			var targetPosition = rb.gameObject.transform.position + new Vector3(0.0f, rb.gameObject.GetComponent<Collider>().bounds.extents.y);
			Debug.DrawLine((raycastFromPosition != null ? raycastFromPosition.transform.position : gameObject.transform.position), targetPosition, Color.yellow, 0.2f);
			// Puts the agent on layer 11, the same layer passed to Layer.MaskIgnore, so the
			// agent's own colliders are not part of the cast. Callers restore the layer
			// afterwards.
			ChangeLayerToIgnore();
			RaycastHit hit;
			int raycastMask = Layer.MaskIgnore(11, 2);
			Physics.Linecast((raycastFromPosition != null ? raycastFromPosition.transform.position : gameObject.transform.position), targetPosition, out hit, raycastMask);

			// The target counts as seen only when the first collider hit belongs to its rigidbody.
			// Anything in between blocks sight.
			canSeeObject = hit.collider != null && hit.collider.attachedRigidbody == rb;
		}
		else
			canSeeObject = true;
		
		return canSeeObject;
	}

	private bool GetObjectHit(bool objectHit, ref Rigidbody returnTarget, Rigidbody hitRb)
	{
		if (!objectHit)
			return false;

		returnTarget = hitRb;
		ChangeLayerToDefault();
		
		agentsLastKnownPosition.gameObject = returnTarget.gameObject;
		agentsLastKnownPosition.time = Time.time;

		// A real sighting makes any ghost obsolete.
		if (agentsLastKnownPosition.ghostObject != null)
			Destroy(agentsLastKnownPosition.ghostObject);

		// Moves the seen target to the front so it is checked first next time. Index 0 needs no
		// change.
		if (targets.IndexOf(hitRb) > 0)
		{
			targets.Remove(returnTarget);
			targets.Insert(0, returnTarget);
		}

		return true;
	}

	private void CheckAndSetGhostPosition(ref Rigidbody returnTarget)
	{
		if (ghostObjectSettings.timeBeforeIgnoreGhost <= 0.0f)
			return;
		
		// Stays 0 when a real target was found or nothing was ever seen, which skips both branches
		// below.
		float distanceFromLastKnownPosition = 0;
		if (returnTarget == null && agentsLastKnownPosition.gameObject != null)
			distanceFromLastKnownPosition = Vector3Extension.DistanceSquared(gameObject.transform.position, agentsLastKnownPosition.position);

		// Uses the ghost while the last known position is farther than half of stoppingDistance
		// and the sighting is recent. For example, seen at 10 s with an 8 s limit, the ghost
		// serves until 18 s.
		if (!MathUtils.ApproximatelyEqual(distanceFromLastKnownPosition, 0, 0.00001f) && distanceFromLastKnownPosition > agent.stoppingDistance * 0.5f && Time.time < agentsLastKnownPosition.time + ghostObjectSettings.timeBeforeIgnoreGhost)
		{
			// Created once, where the lost target stands at the first check that misses it, and it
			// stays there.
			if (agentsLastKnownPosition.ghostObject == null)
			{
				if (ghostObjectSettings.gameObject != null)
				{
					agentsLastKnownPosition.ghostObject = (GameObject) Instantiate(ghostObjectSettings.gameObject, agentsLastKnownPosition.gameObject.transform.position, agentsLastKnownPosition.gameObject.transform.rotation);
					agentsLastKnownPosition.ghostObject.name = "Ghost Object";

					var rb = agentsLastKnownPosition.ghostObject.GetComponent<Rigidbody>();
					if (rb == null)
						rb = agentsLastKnownPosition.ghostObject.AddComponent<Rigidbody>();
					// Kinematic keeps physics from moving the ghost, and the Rigidbody lets it be
					// returned as a target.
					rb.isKinematic = true;
				}
				else
				{
					agentsLastKnownPosition.ghostObject = new GameObject("Ghost Object");
					agentsLastKnownPosition.ghostObject.transform.position = agentsLastKnownPosition.gameObject.transform.position;
					var rb = agentsLastKnownPosition.ghostObject.GetComponent<Rigidbody>();
					if (rb == null)
						rb = agentsLastKnownPosition.ghostObject.AddComponent<Rigidbody>();
					rb.isKinematic = true;
				}
			}

			returnTarget = agentsLastKnownPosition.ghostObject.GetComponent<Rigidbody>();
		}
		else if (!MathUtils.ApproximatelyEqual(distanceFromLastKnownPosition, 0, 0.00001f))
		{
			// Forgets the last position once the agent is within half of stoppingDistance or the
			// time limit has passed.
			if (distanceFromLastKnownPosition < agent.stoppingDistance * 0.5f || Time.time > agentsLastKnownPosition.time + ghostObjectSettings.timeBeforeIgnoreGhost)
			{
				Debug.Log(Time.time + ": Reset position: " + agentsLastKnownPosition.position);
				agentsLastKnownPosition.Reset();
			}
		}
	}

	protected void CheckForDoor()
	{
		if (!checkForDoors)
			return;

		ChangeLayerToIgnore();
		RaycastHit hit;
		int mask = Layer.MaskIgnore(11, 2);
		// Casts a 0.3-radius sphere one unit forward, with the same layer swap and mask as the
		// line of sight check.
		if (raycastFromPosition != null)
			Physics.SphereCast(raycastFromPosition.transform.position, 0.3f, raycastFromPosition.transform.forward, out hit, 1.0f, mask);
		else
			Physics.SphereCast(gameObject.transform.position, 0.3f, gameObject.transform.forward, out hit, 1.0f, mask);

		if (hit.collider == null)
		{
			ChangeLayerToDefault();
			return;
		}

		// A collider without an attached rigidbody throws here. The exception is logged so the
		// layer is still restored below.
		try
		{
			var door = hit.collider.attachedRigidbody.gameObject.GetComponent<DoorBehaviour>();
			if (door != null)
				OnDoorFound(door);
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}

		ChangeLayerToDefault();
	}

	/// <summary>
	/// Both layer helpers compare only the root's layer before rewriting every child.
	/// </summary>
	private void ChangeLayerToDefault()
	{
		if (gameObject.layer == defaultLayer)
			return;
		
		gameObject.layer = defaultLayer;
		TransformUtils.ForEachChild(transform, (t) => { t.gameObject.layer = defaultLayer; } );
	}

	private void ChangeLayerToIgnore()
	{
		if (gameObject.layer == 11)
			return;
		
		gameObject.layer = 11;
		TransformUtils.ForEachChild(transform, (t) => { t.gameObject.layer = 11; } );
	}

	/// <summary>
	/// Called when locomotion reaches its override destination. A listed real target leads to
	/// TargetPositionReached and the ghost to GhostTargetPositionReached.
	/// </summary>
	private void OverridePositionReached()
	{
		if (target != null && targets.Contains(target))
		{
			hasReachedTarget = true;
			TargetPositionReached();
		}
		else if (agentsLastKnownPosition.ghostObject != null && target == agentsLastKnownPosition.ghostObject.GetComponent<Rigidbody>())
			GhostTargetPositionReached();
	}
	
	/// <summary>
	/// The hooks below are empty here and exist for subclasses to override.
	/// </summary>
	protected virtual void StartAggroTarget()
	{
	}

	protected virtual void ReacquiredAggroTarget()
	{
	}

	protected virtual void GhostTargetAggro()
	{
	}

	protected virtual void TargetPositionReached()
	{
	}

	protected virtual void GhostTargetPositionReached()
	{
	}

	protected virtual void StopAggroTarget()
	{
	}
	
	protected virtual void OnGetNextNode()
	{
	}
	
	protected virtual void OnLastNodeReachedLooping()
	{
	}
	
	protected virtual void OnEndpositionReached()
	{
	}

	protected virtual void OnDoorFound(DoorBehaviour doorBehaviour)
	{
	}
}
