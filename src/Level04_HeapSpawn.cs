/*
 * Spawns a shared heap and sends it toward whichever object raised a matching HeapSpawnObject
 * event, falling back to the player when that target cannot be reached on the nav graph. Each such
 * event also deactivates the listed objects. Update despawns the heap if it stands still too long
 * while not attacking. EnteredTrigger and ExitedTrigger switch the first aspect of the player's
 * entity off and on.
 */
using UnityEngine;
using System.Collections.Generic;
using Obvaria;
using RAIN.Entities;

public class Level04_HeapSpawn : EventBase {

	[SerializeField]
	public HeapSpawnEventID spawnEventID;

	[SerializeField]
	private RAINBehaviourHeap heap;
	
	[SerializeField]
	private EntityRig playerEntity;
	[SerializeField]
	private Transform spawnPoint;

	[SerializeField]
	private List<GameObject> objectsToDisable = new List<GameObject>();

    //User variables.
	private float _positionCheckInterval = 1f;
	private float _timeSinceCheck;
	private int _strikes;
	private Vector3 _stayPosition = new Vector3();

    private bool heapIsSpawned;

    public void DoCollision(GameObject position)
    {
        OnCollision(position);
    }

	public void Update()
	{
		if(heap.isActiveAndEnabled && !heap.IsAttackingPlayer()) 
		{
			_timeSinceCheck+= Time.deltaTime;

			// The position is sampled once per interval (1 s). A move under 0.3 units since the
			// last sample adds a strike, and any larger move clears the count.
			if(_timeSinceCheck > _positionCheckInterval)
			{
				if((_stayPosition - heap.transform.position).magnitude < 0.3f)
				{
					_strikes++;
				} else {
					_strikes = 0;
				}
				_stayPosition = heap.transform.position;
				_timeSinceCheck = 0;
			}
			
			// Six still samples in a row, about six seconds, trigger the reset.
			if(_strikes > 5) 
			{
				heap.VariableResetAndDespawn();
				Debug.Log("Despawning heap due to standing still for too long while chasing player (FAILSAFE)");
				_strikes = 0;
			}
		}
	}

	void OnCollision(GameObject position)
	{
		// The heap is spawned when it is inactive or this manager has not spawned it yet. An
		// active heap that was already spawned here is only given a new target.
		if(!heap.gameObject.activeInHierarchy || (heap.gameObject.activeInHierarchy && !heapIsSpawned) )
		{
			heap.Spawn(spawnPoint);
		}

		// SetMoveTarget returns false when the heap is off the nav graph or no graph point near
		// the target is found.
		if(!heap.SetMoveTarget(position.transform))
		{
			heap.SetMoveTarget(AssetManager.Player.transform);
		}

		// Clearing the counters gives the failsafe a full window for each new target.
		_strikes = 0;
		_timeSinceCheck = 0;
		heapIsSpawned = true;
		foreach(GameObject g in objectsToDisable)
		{
			g.SetActive(false);
		}
	}
	
	public void EnteredTrigger()
	{
		playerEntity.Entity.Aspects[0].IsActive = false;
		Debug.Log("Entered!");
	}
	
	public void ExitedTrigger()
	{
		playerEntity.Entity.Aspects[0].IsActive = true;
		Debug.Log("Exited!");
	}
}
