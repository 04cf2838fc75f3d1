/*
 * Each frame, sets haveBeenActivated once the player's raycaster closely hits this object's
 * rigidbody while the left-mouse action is pressed; after that the check stops.
 */
using UnityEngine;

public class ImaginationKeyPickup : MonoBehaviour 
{
    public bool haveBeenActivated;

	PlayerRaycaster raycaster;

	void Start () 
	{
	    raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
	}
    
	void Update () 
	{
        if (haveBeenActivated)
	        return;

		if (!raycaster.HasHit)
			return;

		RaycastHit rch = raycaster.ClosestHit;
		Rigidbody rb = rch.collider.attachedRigidbody;

		if (rb != GetComponent<Rigidbody>())
			return;

		// Reported before the click check, so aiming alone flags the object as interactable.
		raycaster.FoundInteractableObject();

		if (!InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse))
			return;

	    if (!raycaster.HasCloseHit)
	        return;

		haveBeenActivated = true;
	}
}
