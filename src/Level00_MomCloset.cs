/*
 * Starts the ending once any listed door is open while the player stands in the trigger. Entry
 * sets each door's doorOpenRotation to 5, and FixedUpdate polls every physics step. On success,
 * EventCompleted stops the polling, and a coroutine sets doorOpenRotation to 0.6, starts part 3 of
 * the cinematic and activates the closet back if one is assigned.
 */
using System.Collections;
using UnityEngine;

public class Level00_MomCloset : EventBase
{
	[SerializeField]
	private DoorBehaviour[] doorsNeededToBeOpened;
	[SerializeField]
	private Level00Cinematic_Intro endingCinematic;
	[SerializeField]
	private GameObject closetBack;

	protected override void PlayerEnteredTriggerOnce()
	{
		base.PlayerEnteredTriggerOnce();

		for (int i = 0; i < doorsNeededToBeOpened.Length; i++)
		{
			doorsNeededToBeOpened[i].doorOpenRotation = 5;
		}
	}

	private void FixedUpdate()
	{
		if (EventCompleted == false)
		{
			bool anyDoorOpened = false;
			for (int i = 0; i < doorsNeededToBeOpened.Length; i++)
			{
				if (doorsNeededToBeOpened[i].IsOpen == true)
				{
					// Any single open door counts; with an empty array the ending never starts.
					anyDoorOpened = true;
				}
			}
			// An open door only counts while the player is inside the trigger.
			if (IsPlayerInTrigger == false)
			{
				anyDoorOpened = false;
			}

			if (anyDoorOpened == true)
			{
				EventCompleted = true;
				StartCoroutine(ClosetDoorsOpened());
			}
		}
	}

	private IEnumerator ClosetDoorsOpened()
	{
		yield return null;

		Debug.Log("Entered Ending");
		for (int i = 0; i < doorsNeededToBeOpened.Length; i++)
		{
			doorsNeededToBeOpened[i].doorOpenRotation = 0.6f;
		}
		endingCinematic.StartPart3();
		if (closetBack)
		{
			closetBack.SetActive(true);
		}

	}
}
