/*
 * Plays the attached particle system and the dust sound again and again, after a random wait of
 * minTime to maxTime seconds each time.
 */
using UnityEngine;
using System.Collections;

public class DustFallingParticlesTimed : MonoBehaviour
{
	[SerializeField]
	private PlayerAudioSource audioDust;
	public float minTime = 10f;
	public float maxTime = 30f;

	// Use this for initialization
	void Start()
	{
		StartCoroutine("DustFalling");
	}

	IEnumerator DustFalling()
	{
		yield return new WaitForSeconds(Random.Range(minTime, maxTime));
		GetComponent<ParticleSystem>().Play();
		AudioManager.CheckAndPlay(audioDust);
		// Each run starts a fresh coroutine by name, so the waits chain on until the object stops
		// running coroutines.
		StartCoroutine("DustFalling");
	}

	// Update is called once per frame
	void Update()
	{
	}
}
