using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The heap's normal behaviour: it rises at its spawn point, walks the given route, chases what
/// it sees (AgentCoreBehaviour does the chasing), kills the player on reaching them, looks around
/// where it lost them, pushes unlocked doors open and despawns at the end of its route.
/// </summary>
[Serializable]
public class HeapStateDefault : HeapState
{
	/// <summary>
	/// Seconds the heap stays still at its spawn point before it moves.
	/// </summary>
	[SerializeField]
	protected float spawnTime = 2f;
	/// <summary>
	/// Speed change given to a door the heap walks into.
	/// </summary>
	[SerializeField]
	protected float doorPushForce = 2f;
	/// <summary>
	/// Seconds before the heap takes on another door.
	/// </summary>
	[SerializeField]
	protected float doorOpenTime = 1.5f;
	/// <summary>
	/// Damage dealt when the heap reaches the player, as much as the other creatures deal for a
	/// kill.
	/// </summary>
	[SerializeField]
	protected int killDamage = 100;

	/// <summary>
	/// Bumped by Clear, so that coroutines started before it stop.
	/// </summary>
	private int version;

	public override States state
	{
		get { return States.Default; }
	}

	protected override AgentBehaviourHeap heap { get; set; }

	public override void Initialize(AgentBehaviourHeap heap)
	{
		this.heap = heap;
	}

	public override void OnEnable()
	{
	}

	public override void Update()
	{
	}

	public override void Spawn(Transform startTransform, params GameObject[] moveToPosition)
	{
		heap.SetPosition(startTransform.position);
		heap.SetRotation(startTransform.rotation);
		// A new spawn may kill again, and walks at the normal speed the event set.
		heap.shouldKillCharacter = true;
		heap.SetMovementSpeed(heap.normalSpeed);
		if (heap.agent != null && moveToPosition != null && moveToPosition.Length > 0)
		{
			heap.agent.SetPath(moveToPosition);
		}

		heap.StartCoroutine(FinishSpawn(version));
	}

	private IEnumerator FinishSpawn(int spawnVersion)
	{
		heap.Pause();
		if (spawnTime > 0f)
		{
			yield return new WaitForSeconds(spawnTime);
		}

		if (spawnVersion != version)
		{
			yield break;
		}

		heap.Continue();
		if (heap.agent != null)
		{
			heap.agent.Continue();
		}
		// Nothing else clears the flag that AgentBehaviourHeap sets for the spawn.
		heap.isSpawning = false;
	}

	public override void StartAggroTarget()
	{
	}

	public override void ReacquiredAggroTarget()
	{
	}

	public override void GhostTargetAggro()
	{
	}

	public override void TargetPositionReached()
	{
		GameObject player = AssetManager.Player;
		if (!heap.shouldKillCharacter || player == null || heap.target != player.GetComponent<Rigidbody>() || SpawnManager.IsDead)
		{
			return;
		}

		// One kill at a time; Clear allows the next one.
		heap.shouldKillCharacter = false;
		heap.Pause();

		AgentMecanimHeap mecanim = Mecanim;
		if (mecanim != null)
		{
			mecanim.SetCustomState(AgentMecanimHeap.CustomState.Kill);
		}

		CharacterCameraFX playerFx = player.GetComponent<CharacterCameraFX>();
		if (playerFx != null)
		{
			playerFx.AfflictDmg(killDamage);
		}
	}

	public override void GhostTargetPositionReached()
	{
		AgentMecanimHeap mecanim = Mecanim;
		if (mecanim != null)
		{
			mecanim.SetCustomState(AgentMecanimHeap.CustomState.LookAround);
		}
	}

	public override void StopAggroTarget()
	{
	}

	public override void OnEndpositionReached()
	{
		heap.Deactivate();
	}

	public override void OnDoorFound(DoorBehaviour doorBehaviour)
	{
		Rigidbody door = doorBehaviour != null ? doorBehaviour.GetComponent<Rigidbody>() : null;
		if (door == null || doorBehaviour.IsLocked || door.isKinematic)
		{
			// A locked door stays shut; the heap is free to look for another.
			heap.isOpeningDoor = false;
			return;
		}

		door.AddForce(heap.transform.forward * doorPushForce, ForceMode.VelocityChange);
		heap.StartCoroutine(FinishOpeningDoor(version));
	}

	private IEnumerator FinishOpeningDoor(int doorVersion)
	{
		yield return new WaitForSeconds(doorOpenTime);
		if (doorVersion == version)
		{
			heap.isOpeningDoor = false;
		}
	}

	/// <summary>
	/// Also runs on a state that was never enabled, so it only resets flags.
	/// </summary>
	public override void Clear()
	{
		version++;
		if (heap == null)
		{
			return;
		}

		heap.isSpawning = false;
		heap.isOpeningDoor = false;
	}

	protected AgentMecanimHeap Mecanim
	{
		get { return heap.mecanim != null ? heap.mecanim : heap.GetComponent<AgentMecanimHeap>(); }
	}
}
