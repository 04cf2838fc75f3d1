/*
 * The first time the player enters, the door animation plays with a creak. Once the clip's length
 * has passed, the creak gives way to the closing sound.
 */
using UnityEngine;

public class Level03Event10_HallwayIntroDoor : EventBase 
{
	[SerializeField] private Animation door;
	
	[SerializeField] private PlayerAudioSource creekSoundSource;
	
	[SerializeField] private PlayerAudioSource closeSoundSource;
	
	protected override void PlayerEnteredTriggerOnce ()
	{
		door.Play();
		creekSoundSource.PlayAll(false);
		
		// Scheduled for when the door animation clip ends.
		DelayedExecution.AddDelayedCallback(door.clip.length, delegate() 
		{
			closeSoundSource.PlayAll(false);
			creekSoundSource.StopAll(false);
		});
	}
}
