/*
 * Counts how long the player stays inside the trigger without leaving. Past aggroTime the creature
 * grabs the player: it appears at the kid's foot and player control is switched off. The camera
 * looks at the creature's hand, and the player is parented to the hand while the screen fades to
 * black.
 */
using UnityEngine;

public class Level03Event30_HydaWater : EventBase 
{
	[SerializeField] private GameObject hyda;
	
	[SerializeField] private Transform hydaHand;
	
	[SerializeField] private Transform kidFoot;
	
	[SerializeField] private float aggroTime = 3.0f;
	
	private float timeInsideTrigger = 0;
	
	private bool playerInsideTrigger = false;

	protected override void PlayerEnteredTrigger ()
	{
		playerInsideTrigger = true;
	}
	
	protected override void PlayerExitedTrigger()
	{
		playerInsideTrigger = false;
		// Resetting on exit means the stay must be continuous. Leaving and returning starts the
		// count again from zero.
		timeInsideTrigger = 0;
	}
	
	void Update() 
	{
		if(playerInsideTrigger) 
		{
			timeInsideTrigger += Time.deltaTime;
			
			if(timeInsideTrigger > aggroTime) 
			{
				HydaGrab();
				
				EventCompleted = true;
				
				// Cleared so Update stops counting and HydaGrab runs once.
				playerInsideTrigger = false;
			}
		}
	}
	
	void HydaGrab() 
	{
		Debug.Log("HydaGrab");
		
		// The offset is in world axes: 0.9 units along negative X and 0.35 units down from the
		// foot.
		hyda.transform.position = kidFoot.position + new Vector3(-0.9f, -0.35f, 0);
		
		hyda.GetComponent<Animation>()["Hyda_GrabFromWater_Up"].speed = 3;
		hyda.GetComponent<Animation>()["Hyda_GrabFromWater_Down"].speed = 3;
		
		hyda.GetComponent<Animation>().Play("Hyda_GrabFromWater_Up");
		
		AssetManager.Player.GetComponent<KidController>().enabled = false;
		AssetManager.Player.GetComponent<CharacterMotor>().enabled = false;
		// Kinematic so physics cannot push the player while carried.
		AssetManager.Player.GetComponent<Rigidbody>().isKinematic = true;
		
		AssetManager.CameraBehaviour.LookAtTarget(hydaHand, 20, 0.5f);
		
		// Dividing by 3 matches the tripled playback speed. A 1.5-second up clip finishes after
		// 0.5 seconds.
		DelayedExecution.AddDelayedCallback(hyda.GetComponent<Animation>()["Hyda_GrabFromWater_Up"].length/3, delegate() 
		{
			player.transform.parent = hydaHand;
			hyda.GetComponent<Animation>().Play("Hyda_GrabFromWater_Down");
			
			iTween.CameraFadeAdd(iTween.CameraTexture( Color.black ));
			iTween.CameraFadeTo(1, 0.2f);
		});
	}
}
