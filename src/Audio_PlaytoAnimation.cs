/*
 * Plays a PlayerAudioSource through AudioManager.CheckAndPlay, either on demand via PlayAudio or,
 * when startAutomaticWithDelay is set, on a cycle that Start begins.
 */
using UnityEngine;

public class Audio_PlaytoAnimation : MonoBehaviour
{

	public PlayerAudioSource audioSource;
	public AnimationClip animClip;
	public bool startAutomaticWithDelay;
	public float timedelay;

	void Start ()
	{
		if( startAutomaticWithDelay )
		{
			PlayAudioAtTime();
		}
	}

	public void PlayAudio()
	{
		AudioManager.CheckAndPlay( audioSource );
	}

	private void PlayAudioAtTime()
	{
		if( startAutomaticWithDelay )
		{
			DelayedExecution.AddDelayedCallback( timedelay, () => AudioManager.CheckAndPlay( audioSource ) );
			// The method reschedules itself every animClip.length seconds. StopAudio clears the
			// flag, so the next pass queues nothing further.
			DelayedExecution.AddDelayedCallback( animClip.length, () => PlayAudioAtTime() );
		}
	}

	public void StopAudio()
	{
		startAutomaticWithDelay = false;
	}
}
