/*
 * Tracks whether the player's rigidbody is inside this trigger. On each frame the action key
 * registers while it is inside, a message is logged.
 */
using UnityEngine;

public class Level06Event05_TapeRecorder : MonoBehaviour
{
	private Rigidbody player;
	private bool isPlayerInsideTrigger;

	void Start ()
	{
		player = AssetManager.Player.GetComponent<Rigidbody>();
		Debug.LogWarning("hello i am script. pls fix me");
	}

	void OnTriggerEnter(Collider collider)
	{
		// Matches by attached rigidbody, so any collider belonging to the player counts.
		if (collider.attachedRigidbody == player)
		{
			isPlayerInsideTrigger = true;
		}
	}
	
	void OnTriggerExit(Collider collider)
	{
		if (collider.attachedRigidbody == player)
		{
			isPlayerInsideTrigger = false;
		}
	}
	
	void Update ()
	{
		if (isPlayerInsideTrigger)
		{
			if (InputHandler.IsActionPressed(KeybindingsMapper.Action.ActionKey))
			{
				Debug.Log("gj babby");
			}
		}
		
	}
}
