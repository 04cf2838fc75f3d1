/*
 * Spawns an AI at spawnPosition when the player enters, then sends it to moveToPosition or, if
 * that is empty, along a patrolling waypoint route, optionally pausing or resuming it afterwards.
 * The trigger fires once unless canTriggerMultipleTimes is set. With shouldOverrideCurrentSpawn
 * off, it leaves an agent that is already active alone. RevertEvent re-arms a single-use trigger.
 */
using UnityEngine;
using RAIN.Navigation.Waypoints;

public class RAINTrigger : EventBase {
	[SerializeField]
	private bool canTriggerMultipleTimes;

	[SerializeField]
	private RAINBehaviour behaviour;

	[SerializeField]
	private GameObject spawnPosition;

	[SerializeField]
	[DoNotVerifyAttribute]
	private WaypointRig waypointRig;

	[SerializeField]
	[DoNotVerifyAttribute]
	private Transform moveToPosition;

	[SerializeField]
	private bool shouldSpawnInstantly;

	[SerializeField]
	private bool shouldDespawnAtEnd;

	[SerializeField]
	private bool shouldLoop;

	[SerializeField] private bool shouldOverrideCurrentSpawn = true;

	[SerializeField] private bool shouldPauseOnSpawn;
	[SerializeField] private bool shouldResumeOnSpawn;

	private bool triggered = false;

	private void Awake() {
		// The layer decides, through the physics collision matrix, which colliders can reach this
		// trigger.
		gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
	}

	protected override void PlayerEnteredTrigger()
	{
		if(canTriggerMultipleTimes)
		{
			if(!shouldOverrideCurrentSpawn)
			{
				if (!behaviour.gameObject.activeInHierarchy) 
				{
                    Activate ();	
                    triggered = true;
				}
			}
			else
			{
				Activate ();	
				triggered = true;
			}
		}
		
		// This block runs only for a single-use trigger that has not fired. Because triggered is
		// set only when Activate runs, an attempt blocked by an active agent leaves the trigger
		// armed.
		if(!canTriggerMultipleTimes && !triggered)
		{
			if(!shouldOverrideCurrentSpawn)
			{
				if (!behaviour.gameObject.activeInHierarchy) {
                    Activate ();	
                    triggered = true;
				}
			}
			else
			{
				Activate ();	
				triggered = true;
			}
		}
	}
	
	void Activate()
	{
		if(behaviour != null)
		{
			// moveToPosition takes precedence over waypointRig. With neither set, nothing is
			// spawned, but pause or resume is still applied.
			if(moveToPosition != null)
			{
				behaviour.Spawn(spawnPosition.transform, shouldSpawnInstantly);
				behaviour.SetMoveTarget(moveToPosition, shouldDespawnAtEnd);
			}
			else if(waypointRig != null)
			{
				behaviour.Spawn(spawnPosition.transform, shouldSpawnInstantly);
				behaviour.SetPatrolRoute(waypointRig, shouldLoop, true);
			}
			
			// When both flags are set, pausing wins.
			if (shouldPauseOnSpawn) {
				behaviour.PauseAI (true);
			} else if (shouldResumeOnSpawn) {
				behaviour.PauseAI (false);
			}
		}
	}
	protected override void RevertEvent()
	{	
		// Clearing the flag lets a single-use trigger fire again.
		triggered = false;
	}
}
