/*
 * Switches off the "player" aspect of the entity under the camera's "Entity" child while the
 * player is inside this trigger, and switches it back on when they leave.
 */
using UnityEngine;
using RAIN.Entities;
using RAIN.Entities.Aspects;

public class AISafeZone : EventBase
{
	private Entity entity;
	
	public void Awake ()
	{
		gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
	}
	
	// Use this for initialization
	void Start ()
	{
		EntityRig entityRig = AssetManager.CameraBehaviour.transform.Find("Entity").GetComponent<EntityRig>();
		
		if (entityRig == null)
		{
			Debug.LogError("Could not find EntityRig in Player.", this.gameObject);
			return;
		}
		
		entity = entityRig.Entity;
	}

	protected override void PlayerEnteredTrigger()
	{
		// If Start found no rig, entity stays null and both handlers do nothing.
		if (entity != null)
			entity.GetAspect("player").IsActive = false;
	}

	protected override void PlayerExitedTrigger()
	{
		if (entity != null)
			entity.GetAspect("player").IsActive = true;
	}
	
}
