/*
 * Plays a splash sound the first time the player enters the trigger, and stops it when the event
 * is reverted.
 */
using UnityEngine;

public class Level03Event02_WaterSplash : EventBase 
{
	[SerializeField] private PlayerAudioSource splashSound;
	
	protected override void PlayerEnteredTriggerOnce()
	{
		print(splashSound.name);
		splashSound.PlayAll(false);
	}
	
	protected override void RevertEvent()
	{
		splashSound.StopAll(false);
	}
}
