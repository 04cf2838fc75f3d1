/*
 * Wires each hide trigger to every active Level04_HeapSpawn that shares its spawnEventID, and
 * forwards player enter and exit to them through two events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HideCheckTrigger : EventBase {
	
	/// <summary>
	/// Every instance adds itself here on Awake; the list is shared by all instances.
	/// </summary>
	public static List<HideCheckTrigger> triggers = new List<HideCheckTrigger>();

	public HeapSpawnEventID spawnEventID;

    public event Action EnteredTrigger;
    public event Action ExitedTrigger;

    protected override void OnEnable()
    {
        base.OnEnable();
        // FindObjectsOfType returns only active objects, so a heap that is inactive when this
        // trigger is enabled is not subscribed.
        Level04_HeapSpawn[] heaps = FindObjectsOfType<Level04_HeapSpawn>();
        foreach (var heap in heaps)
        {
            if (spawnEventID == heap.spawnEventID)
            {
                EnteredTrigger += heap.EnteredTrigger;
                ExitedTrigger += heap.ExitedTrigger;
            }
        }
                
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Level04_HeapSpawn[] heaps = FindObjectsOfType<Level04_HeapSpawn>();
        foreach (var heap in heaps)
        {
            if (spawnEventID == heap.spawnEventID)
            {
                EnteredTrigger -= heap.EnteredTrigger;
                ExitedTrigger -= heap.ExitedTrigger;
            }
        }
    }

    void Awake()
    {
        triggers.Add(this);
    }

	protected override void PlayerEnteredTrigger ()
	{
        Debug.Log("Entered");

		// The event is null when nothing is subscribed.
		if(EnteredTrigger != null)
			EnteredTrigger();
	}

	protected override void PlayerExitedTrigger()
	{
        Debug.Log("Exit " + (ExitedTrigger != null));

		if(ExitedTrigger != null)
			ExitedTrigger();
	}
}
