/*
 * While this object's AudioSource is playing, pitch and volume are re-randomized every frame
 * around the values captured at Start.
 */
using UnityEngine;

public class Audio_Generative : MonoBehaviour
{

	public float minTime01;
	public float maxTime01;

	public float minTime02;
	public float maxTime02;

	public float pitchRange;
	public float volRange;

	public AudioSource object01;
	public AudioSource object02;

	private float defaultVolume;
	private float defaultPitch;

	void Start ()
	{
		defaultPitch = GetComponent<AudioSource>().pitch;
		defaultVolume = GetComponent<AudioSource>().volume;

	}

	void Update ()
	{

		if( GetComponent<AudioSource>().isPlaying )
		{
			// Offsets are added to the stored defaults, not to the current values, so they never
			// accumulate; for example, pitch 1 with pitchRange 0.1 stays within 0.9 to 1.1.
			GetComponent<AudioSource>().pitch = defaultPitch + Random.Range( -pitchRange, pitchRange );
			GetComponent<AudioSource>().volume = defaultVolume + Random.Range( -volRange, volRange );
		}
	
	}
}
