/*
 * Holds a piston animation frozen at startPistonPosition until StartPiston plays it after
 * pistonStartDelay; ResetPiston cancels a pending start and freezes the piston at that position
 * again. AddAnimationDelayOnTop pauses playback for addAnimationDelayOnTop seconds by having
 * Update force the speed to 0 every frame. PistonCollide shakes the camera when the player is
 * within shakeRadius, bursts the configured particles and plays this object's audio.
 */
using UnityEngine;
using System.Collections;

public class Level06_Piston : EventBase
{
	[HideInInspector]
	public float startPistonPosition;
	
	[HideInInspector]
	public float pistonStartDelay;
	
	[HideInInspector]
	public GameObject deathTrigger;

	[SerializeField]
	private Shake shake = new Shake();
	
	[SerializeField]
	private float addAnimationDelayOnTop = 1f;
	
	private bool animationPaused;

	[System.Serializable]
	private class Shake
	{
		public Vector3                  amount = Vector3.zero;
		public float                    time = 1f;
		public float                    delay;
		public bool                     useRolloff = true;
		public bool                     useCustomRolloff;
		public float                    shakeRadius = 1f;
		public ParticleSystem[]         particleSystemsToFire;
		public AnimationCurve           rolloff;
	}

	void Start()
	{
		// Enabling the clip at full weight with speed 0 shows its pose at startPistonPosition
		// without advancing it.
		var name = GetComponent<Animation>().clip.name;
		GetComponent<Animation>()[name].enabled = true;
		GetComponent<Animation>()[name].weight = 1;
		GetComponent<Animation>()[name].time = startPistonPosition;
		GetComponent<Animation>()[name].speed = 0;
	}

	void Update ()
	{
		if (animationPaused)
		{
			GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = 0;
		}
	}

	public void StartPiston()
	{
		StartCoroutine("StartPistonDelayed");
	}

	IEnumerator StartPistonDelayed()
	{
		yield return new WaitForSeconds (pistonStartDelay);
		string animationName = GetComponent<Animation>().clip.name;
		GetComponent<Animation>()[animationName].speed = 1;
		GetComponent<Animation>().Play();
	}
	
	public void ResetPiston()
	{

		// The coroutine was started by name, so this string form of StopCoroutine can stop it.
		StopCoroutine("StartPistonDelayed");

		string name = GetComponent<Animation>().clip.name;
		
		GetComponent<Animation>().Stop();
		GetComponent<Animation>()[name].time = startPistonPosition;
		GetComponent<Animation>()[name].speed = 0;
	}

	public void PistonCollide()
	{
		// With default rolloff and no curve set, a linear curve from 1 at distance 0 to 0 at
		// shakeRadius is built once and kept, so a later change to shakeRadius does not rebuild
		// it; turning rolloff off clears the curve.
		if (shake.useRolloff && !shake.useCustomRolloff && shake.rolloff == null)
	    {
			shake.rolloff = new AnimationCurve(new Keyframe(0, 1), new Keyframe(shake.shakeRadius, 0));
		}
		else if(!shake.useRolloff && shake.rolloff != null)
		{
			shake.rolloff = null;
		}

		if (Vector3.Distance(gameObject.transform.position, AssetManager.Player.gameObject.transform.position) <= shake.shakeRadius)
		{
			AssetManager.CameraBehaviour.CameraShakeAngular(1, shake.time, shake.delay, shake.rolloff);
		}

		foreach (var item in shake.particleSystemsToFire)
		{
			// Each system is cleared and then emits its maxParticles in a single burst.
			item.Clear();
			item.Emit(item.maxParticles);
		}

		AudioManager.CheckAndPlay(GetComponent<PlayerAudioSource>());
	}

	public void ActivateDeathTriggerCallback()
	{
		deathTrigger.SetActive(true);
	}
	
	public void DeactivateDeathTriggerCallback()
	{
		deathTrigger.SetActive(false);
	}

	/// <summary>
	/// Add a delay to the piston once this function is called.
	/// </summary>
	/// <returns> Don't forget to call with StartCoroutine().</returns>
	public IEnumerator AddAnimationDelayOnTop()
	{
		animationPaused = true;
		yield return new WaitForSeconds(addAnimationDelayOnTop);
		animationPaused = false;
		GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = 1;
	}
}
