using UnityEngine;

/// <summary>
/// Controls Level 6b's chain of lights in the dark forest: each light trigger hands over its
/// Light when the player reaches it, and the chain plays its on and off sounds through here. Each
/// scene needs exactly one.
/// </summary>
public class Level06bEvent01_Lights : MonoBehaviour
{
	public AudioClip lightOnSound;
	public AudioClip lightOffSound;

	private Light lastReachedLight;

	/// <summary>
	/// Switches on the light the player reached, with the on sound from its AudioSource.
	/// </summary>
	public void PlayerEnteredTrigger(Light reachedLight)
	{
		if (reachedLight == null || reachedLight == lastReachedLight)
		{
			return;
		}

		lastReachedLight = reachedLight;
		if (!reachedLight.enabled)
		{
			reachedLight.enabled = true;
			PlayTurnOnSound(reachedLight.GetComponent<AudioSource>());
		}
	}

	public void PlayTurnOnSound(AudioSource source)
	{
		Play(source, lightOnSound);
	}

	public void PlayTurnOffSound(AudioSource source)
	{
		Play(source, lightOffSound);
	}

	private static void Play(AudioSource source, AudioClip clip)
	{
		if (source != null && clip != null)
		{
			source.PlayOneShot(clip);
		}
	}
}
