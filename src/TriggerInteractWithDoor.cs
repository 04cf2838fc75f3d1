/*
 * Opens or closes a set of doors on player entry or exit. toggleOnce chooses which hooks act: the
 * Once overrides when it is true, the plain ones when it is false. onTriggerEnter and
 * onTriggerExit choose the events. Each firing runs ActivateTrigger.
 */
using UnityEngine; 

public class TriggerInteractWithDoor : EventBase
{
    [System.Serializable]
	enum Action{
		Open,
		Close
	}

	[SerializeField] private DoorBehaviour[] doorsToAffect;
	[SerializeField] private bool animateDoor = true;
	[SerializeField] private bool toggleOnce = true;	
	[SerializeField] private bool onTriggerEnter = true;	
	[SerializeField] private bool onTriggerExit = false;

	[SerializeField] private Action doorAction = Action.Open;
	[SerializeField] private bool unlockDoorOnOpen = true;
	[SerializeField] private bool lockDoorOnClose = false;

	protected override void PlayerEnteredTrigger()
	{
		// Fires on every entry when repeat toggling is allowed and enter is enabled.
		if(toggleOnce == false && onTriggerEnter == true)
			ActivateTrigger();
	}

	protected override void PlayerEnteredTriggerOnce()
	{		
		// With toggleOnce set, the first entry fires when onTriggerEnter is true.
		if(toggleOnce == true && onTriggerEnter == true)
			ActivateTrigger();
	}

	protected override void PlayerExitedTrigger()
	{
		// With toggleOnce off, every exit fires when onTriggerExit is true.
		if(toggleOnce == false && onTriggerExit == true)
			ActivateTrigger();
	}

	protected override void PlayerExitedTriggerOnce()
	{		
		// Both enter and exit may be enabled, so one trigger can act on a door when the player
		// enters and again when the player leaves.
		if(toggleOnce == true && onTriggerExit == true)
			ActivateTrigger();
	}
	
	void ActivateTrigger()
	{		
		// Open unlocks doors and makes their rigidbodies non-kinematic before any OpenDoorAuto
		// call; Close locks them and makes them kinematic. The lock flags and animateDoor act
		// independently, so with animateDoor off a door only changes its lock and physics state.
		switch (doorAction)
        {
			case Action.Open:
				for(int i = 0; i < doorsToAffect.Length; i++)
				{
					if(unlockDoorOnOpen)
					{
						doorsToAffect[i].IsLockedWithKey = false; 
						doorsToAffect[i].IsLocked = false; 				
						doorsToAffect[i].GetComponent<Rigidbody>().isKinematic = false;
					}
					if(animateDoor)
					{
						doorsToAffect[i].OpenDoorAuto();
					}
				} break;
			case Action.Close:
				for(int i = 0; i < doorsToAffect.Length; i++)
				{
					if(lockDoorOnClose)
					{
						doorsToAffect[i].IsLockedWithKey = true; 
						doorsToAffect[i].IsLocked = true; 
						doorsToAffect[i].GetComponent<Rigidbody>().isKinematic = true;	
					}
					if(animateDoor)
					{
						doorsToAffect[i].CloseDoorAuto();
					}
				} break;	
		}
	}
}
