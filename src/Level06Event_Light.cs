/*
 * Switches on four lights one second apart, the first together with its spot, when the player's
 * rigidbody first enters the trigger. Each light plays its own sound. Start disables them all.
 */
using UnityEngine;
using System.Collections;

public class Level06Event_Light : MonoBehaviour {
	
	[SerializeField]
	Light light1;
	[SerializeField]
	Light light1_spot;
	[SerializeField]
	Light light2;
	[SerializeField]
	Light light3;	
	[SerializeField]
	Light light4;
	[SerializeField]
	PlayerAudioSource light1Audio;
	[SerializeField]
	PlayerAudioSource light2Audio;
	[SerializeField]
	PlayerAudioSource light3Audio;
	[SerializeField]
	PlayerAudioSource light4Audio;

	
	Rigidbody player;
	
	bool hasBeenTriggered = false;	
	
	// Use this for initialization
	void Start () {
		light1.enabled = light1_spot.enabled = light2.enabled = light3.enabled = light4.enabled = false;
		player = AssetManager.Player.GetComponent<Rigidbody>();
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (hasBeenTriggered)
			return;
		
		if (collider.attachedRigidbody != player)
			return;
		
		StartCoroutine(RunEvent());
	}
	
	IEnumerator RunEvent()
	{
		// The flag is set before the first wait, so entries during the three seconds of waits
		// can't start a second run.
		if(hasBeenTriggered == false)
		{
			hasBeenTriggered = true;
			
			light1.enabled = true;
			light1_spot.enabled = true;
			AudioManager.CheckAndPlay(light1Audio);
			
			yield return new WaitForSeconds(1f);
		
			light2.enabled = true;
			AudioManager.CheckAndPlay(light2Audio);
			
			yield return new WaitForSeconds(1f);
		
			light3.enabled = true;
			AudioManager.CheckAndPlay(light3Audio);
			
			yield return new WaitForSeconds(1f);
			
			light4.enabled = true;
			AudioManager.CheckAndPlay(light4Audio);
		}
	}
}
