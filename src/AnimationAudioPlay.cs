/*
 * Plays sound on this object's AudioSource, either after swapping in one of the two assigned clips
 * or with whatever clip it already holds.
 */
using UnityEngine;

public class AnimationAudioPlay : MonoBehaviour
{
	public AudioClip sound1;
	public AudioClip sound2;

	// Use this for initialization
	void Start()
	{
	}

	public void AudioPlaySound1()
	{
		transform.GetComponent<AudioSource>().clip = sound1;
		transform.GetComponent<AudioSource>().Play();
	}

	public void AudioPlaySound2()
	{
		transform.GetComponent<AudioSource>().clip = sound2;
		transform.GetComponent<AudioSource>().Play();
	}

	public void AudioPlayDefault()
	{
		// Plays the last clip set by either method above, or the clip assigned on the AudioSource
		// if neither has run.
		transform.GetComponent<AudioSource>().Play();
	}

	// Update is called once per frame
	void Update()
	{
	}
}
