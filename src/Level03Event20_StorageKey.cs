/*
 * Lets the player pick up a key by clicking it and then unlock a door by clicking the door. Both
 * clicks go through the player's raycaster and need a close hit while the left mouse action is
 * pressed. Picking up the key destroys it, plays the key sound and stops its ambient loop.
 */
using UnityEngine;

public class Level03Event20_StorageKey : EventBase 
{
	[SerializeField] private Rigidbody key;
	[SerializeField] private DoorBehaviour door;
	
	[SerializeField] private PlayerAudioSource audioKey;
	[SerializeField] private PlayerAudioSource audioKeyamb;
	
	private bool hasKey = false;
	
	private PlayerRaycaster playerRaycaster;
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		playerRaycaster = player.GetComponent<PlayerRaycaster>();
	}

	/// <summary>
	/// Empty override, so entering the trigger starts nothing. Everything runs from Update.
	/// </summary>
	protected override void PlayerEnteredTriggerOnce ()
	{
	}
	
	void Update() 
	{	
		if(playerRaycaster.HasHit)
		{
			// hasKey is checked first, so the destroyed key is never compared after pickup.
			if(!hasKey && playerRaycaster.ClosestHit.collider.attachedRigidbody == key) 
			{
				playerRaycaster.FoundInteractableObject();
				
				if(playerRaycaster.HasCloseHit && 
				InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse))
				{
					
					Destroy(key.gameObject);
					
					hasKey = true;
					
					audioKey.PlayAll(false);
					audioKeyamb.StopAll(false);
				}
				
				// Looking at the key ends this frame's handling, whether or not it was clicked.
				return;
			}
			
			if(hasKey) 
			{
				// The door is matched through the Rigidbody on its own GameObject.
				if(playerRaycaster.ClosestHit.collider.attachedRigidbody == door.GetComponent<Rigidbody>()) 
				{
					if(playerRaycaster.HasCloseHit && 
					InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse))
					{
						
						door.IsLockedWithKey = false;
					}
				}
			}
		}
	}
}
