/*
 * Lets the player click a button once to open the elevator door. The button turns green and its
 * sound plays. After waitForDoorToOpen seconds, the door slides 0.5 units along -x over
 * timeForDoorToOpenFully seconds.
 */
using UnityEngine;
using System.Collections;

public class Level06Event08_ElevatorControlPanel : MonoBehaviour 
{
	[SerializeField] private Rigidbody door;
	[SerializeField] private Rigidbody button;
	[SerializeField] private float waitForDoorToOpen = 0.8f;
	[SerializeField] private float timeForDoorToOpenFully = 4.2f;

	private PlayerRaycaster raycaster;
	private bool hitOnce = false;

	void Start()
	{
		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
		button.GetComponent<Renderer>().material.color = Color.red;
	}

	void Update()
	{
		// hitOnce makes the button single-use, so later looks and clicks are ignored.
		if (hitOnce) { return; }
		if (door   == null) { return; }
		if (raycaster.HasHit == false) { return; }

		RaycastHit hit  = raycaster.ClosestHit;
		Rigidbody hitRb = hit.collider.attachedRigidbody;

		if (hitRb == button)
		{
			raycaster.FoundInteractableObject();
			
			// A click counts only when the raycaster also reports a close hit.
			if (InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse) && raycaster.HasCloseHit)
			{
				hitOnce = true;
				button.GetComponent<Renderer>().material.color = Color.green;
				// Started by name, so renaming the coroutine method breaks this call without a
				// compile error.
				StartCoroutine("CoroutineOpenElevatorDoor");
				
				PlayerAudioSource pas = button.GetComponent<PlayerAudioSource>();
				
				if (AudioManager.CheckAndPlay(pas) == false)
				{
					Debug.Log("Button is missing PlayerAudioSource", gameObject);	
				}
			}
		}
	}

	IEnumerator CoroutineOpenElevatorDoor()
	{
		yield return new WaitForSeconds(waitForDoorToOpen);
		
		// MoveBy is relative, so the offset applies from wherever the door currently stands.
		iTween.MoveBy(door.gameObject, new Vector3(-0.5f, 0, 0), timeForDoorToOpenFully);
	}
}
