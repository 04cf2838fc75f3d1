/*
 * Plays a crow screech and tweens the crow away the first time the player enters the trigger;
 * reverting stops both and returns the crow to where it started.
 */
using UnityEngine;

public class Level03Event01_BushCrow : EventBase 
{
	[SerializeField] private PlayerAudioSource crowScreechSound;
	[SerializeField] private Transform crow;

	private Vector3 originalCrowPosition;
	
	void Start ()
	{
		// Stored once so RevertEvent can undo the tween's movement.
		originalCrowPosition = crow.position;
	}

	protected override void PlayerEnteredTriggerOnce ()
	{
		crowScreechSound.PlayAll(false);
		
		Vector3 flySpeed = new Vector3(1.0f, 1.0f, 0.4f);
		
		// Moves the crow by (5, 5, 2) from its current position over 10 seconds.
		iTween.MoveBy(crow.gameObject, flySpeed * 5, 10);
	}
	
	protected override void RevertEvent ()
	{
		iTween.Stop(crow.gameObject);
		crowScreechSound.StopAll(false);
		crow.position = originalCrowPosition;
	}
	
}
