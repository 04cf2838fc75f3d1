/*
 * Plays all clips of the assigned player audio source once the player's idle timer passes 10
 * seconds, and fades them down over fadetime when the timer drops back below 10.
 */
using UnityEngine;

public class AudioIdleCry : MonoBehaviour {

	public PlayerAudioSource audioSource;
	public bool fade;
	public float fadetime;

	private KidController controller;
	private bool activated;

	// Use this for initialization
	void Start ()
	{
		controller = AssetManager.Player.GetComponent<KidController>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!activated && controller.idleTimer > 10f)
		{
			activated = true;
			audioSource.PlayAll(false);
		}

		else if(activated && controller.idleTimer < 10f)
		{
			activated = false;
			audioSource.FadeDownAll(fadetime, 0f, true, false);
		}
	}


}
