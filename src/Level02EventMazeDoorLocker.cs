/*
 * On every physics step, both maze doors are locked with key while the gate blocker is among the
 * colliders EventBase tracks as overlapping, and unlocked once it leaves.
 */
using UnityEngine;

public class Level02EventMazeDoorLocker : EventBase
{
	[SerializeField] private Collider gateBlocker;
	[SerializeField] private DoorBehaviour leftDoor;
	[SerializeField] private DoorBehaviour rightDoor;

	void FixedUpdate()
	{
		bool gateBlocked = overlappingColliders.Contains(gateBlocker);
		leftDoor.IsLockedWithKey = gateBlocked;
		rightDoor.IsLockedWithKey = gateBlocked;
	}
}
