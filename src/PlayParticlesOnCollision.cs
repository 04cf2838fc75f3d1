using UnityEngine;
using System.Collections;

/// <summary>
/// A snowball that bursts into particles and plays a sound when it hits something hard enough, then
/// removes itself.
/// </summary>
public class PlayParticlesOnCollision : MonoBehaviour {

	private ParticleSystem particles;
	
	[SerializeField]
	private PlayerAudioSource snowImpactSound;
	
	// Use this for initialization
	void Start ()
	{
		//stores the sister system of particles as a field
		particles = GetComponent<ParticleSystem>();
	}
	
	//Trigger without collider:  OnCollisionEnter() when rigidbody
	private void OnCollisionEnter(Collision coll)
	{
		//Checks if the snowball is moving with more than 1.5
		//and checks if the "particles" isn't set as null
		if(coll.relativeVelocity.magnitude > 1.5f && particles != null)
		{
			//when the snowball hit something, it will Start the particles sister emission
			particles.Play();
			
			//Audiosource function "AudioManager.CheckAndPlay" where we put "snowImpactSound" inside
			AudioManager.CheckAndPlay(snowImpactSound);
			
			//sets the Snowball's mesh renderer (the visual object for the snowball) as deactivated. Dissapears.
			GetComponent<Renderer>().enabled = false;
			
			//setting a timer for destroying the snowball but after the particle emission (the sister) has finished emitting (takes a second)
			StartCoroutine(DestroySnowball(1.0f));
		}
	}
	
	private IEnumerator DestroySnowball (float waitTime)
	{
		//the wait timing where you set by yourself in the above function
		yield return new WaitForSeconds(waitTime); //WaitTime is "1.0f";
		
		//destroys the gameObject entirely
		Destroy(gameObject);
	}
}
