/*
 * Runs the closet scene. Entry prompts the player to shut the listed doors, and leaving early or
 * letting reminderTimer run out repeats the prompt. When no listed door is open and the player is
 * inside, the player is moved to the hallway closet and teddy's lines play. Update counts the
 * reminder down, LateUpdate checks the doors, and EventCompleted stops both. The teleport also
 * activates the mom-closet event object, which drives the next step.
 */
using System.Collections;
using UnityEngine;

public class Level00_ScaryCloset : EventBase
{
	[SerializeField]
	private VAStrings voice;

	[System.Serializable]
	class VAStrings
	{
		public string teddyShutDoorsCompletely;

		public string teddyGoodThisWillDo;
		public string teddyHopeNoMonsters;
		public string teddyIfYoureScaredHug;
	}

	#region Additional Timed Event
	[SerializeField]
	private float reminderTimer = 10;
	#endregion


	[SerializeField]
	private DoorBehaviour[] doorsNeededToBeClosed;
	[SerializeField]
	private Transform kidRoomCloset;
	[SerializeField]
	private Transform hallwayCloset;
	[SerializeField]
	private Transform closetBack;
	[SerializeField]
	private Level00_MomCloset momClosetEvent;

	private bool remindedToCloseDoor;
	private bool enteredCloset;

	protected override void PlayerEnteredTriggerOnce()
	{
		base.PlayerEnteredTriggerOnce();
		for (int i = 0; i < doorsNeededToBeClosed.Length; i++)
		{
			// Reset to 0.6 once the player has been teleported.
			doorsNeededToBeClosed[i].doorOpenRotation = 2;
		}

		Debug.Log("Teddy: Please the doors");

		enteredCloset = true;
		ScreenTextManager.PostToScreen(voice.teddyShutDoorsCompletely, AssetManager.MainCamera.transform);
	}

	protected override void PlayerExitedTriggerOnce()
	{
		base.PlayerExitedTriggerOnce();
		// A reminder posted here sets remindedToCloseDoor, which stops the countdown in Update.
		if(EventCompleted == false && reminderTimer > 0)
		{
			remindedToCloseDoor = true;
			ScreenTextManager.PostToScreen(voice.teddyShutDoorsCompletely, AssetManager.MainCamera.transform);
		}
	}

	private void Update()
	{
		// The countdown only starts after entry and stops after the first reminder.
		if(remindedToCloseDoor == false && enteredCloset == true && EventCompleted == false)
		{
			reminderTimer -= Time.deltaTime ;
			if (reminderTimer < 0)
			{
				remindedToCloseDoor = true;
				ScreenTextManager.PostToScreen(voice.teddyShutDoorsCompletely, AssetManager.MainCamera.transform);
			}
		}
	}

	private void LateUpdate()
	{
		if (EventCompleted == false)
		{
			bool doorsClosed = true;
			for (int i = 0; i < doorsNeededToBeClosed.Length; i++)
			{
				if(doorsNeededToBeClosed[i].IsOpen == true)
				{
					doorsClosed = false;
				}
			}
			// With an empty door array the doors count as closed, so the player is teleported as
			// soon as they are inside.
			if(IsPlayerInTrigger == false)
			{
				doorsClosed = false;
			}

			if(doorsClosed == true)
			{
				TeleportPlayer();
				EventCompleted = true;
			}
		}
	}

	private void TeleportPlayer()
	{
		// The offset from the kid closet has x and z negated, and the player turns 180 degrees.
		// This mirrors their place in the hallway closet: an offset of (1, 0, 2) lands at (-1, 0,
		// -2) from the hallway closet, with height kept.
		Vector3 distanceToKidsClosetCenter = AssetManager.Player.transform.position - kidRoomCloset.transform.position;
		distanceToKidsClosetCenter.x = -distanceToKidsClosetCenter.x;
		distanceToKidsClosetCenter.z = -distanceToKidsClosetCenter.z;

		AssetManager.Player.transform.Rotate(Vector3.up, 180);
		AssetManager.Player.transform.position = hallwayCloset.position + distanceToKidsClosetCenter;

		for (int i = 0; i < doorsNeededToBeClosed.Length; i++)
		{
			doorsNeededToBeClosed[i].CloseDoorAuto();
			doorsNeededToBeClosed[i].doorOpenRotation = 0.6f;
		}
		closetBack.gameObject.SetActive(false);

		momClosetEvent.gameObject.SetActive(true);

		StartCoroutine(TeddyVoice());
	}

	/// <summary>
	/// Each line waits for its subtitle to finish before the next one. TeddyLight3 becomes usable
	/// before the last line, and the tutorial hint follows it.
	/// </summary>
	private IEnumerator TeddyVoice()
	{
		ScreenTextManager.PostToScreen(voice.teddyGoodThisWillDo, AssetManager.MainCamera.transform);
		yield return StartCoroutine(ScreenTextManager.WaitForScreenTextToFinish(voice.teddyGoodThisWillDo, PostToScreenType.Subtitle));

		ScreenTextManager.PostToScreen(voice.teddyHopeNoMonsters, AssetManager.MainCamera.transform);
		yield return StartCoroutine(ScreenTextManager.WaitForScreenTextToFinish(voice.teddyHopeNoMonsters, PostToScreenType.Subtitle));

		AssetManager.Player.GetComponent<TeddyLight3>().canBeUsed = true;
		ScreenTextManager.PostToScreen(voice.teddyIfYoureScaredHug, AssetManager.MainCamera.transform);
		yield return StartCoroutine(ScreenTextManager.WaitForScreenTextToFinish(voice.teddyIfYoureScaredHug, PostToScreenType.Subtitle));

		ScreenTextManager.PostToScreen("Tutorial_TeddyLight", false, 0, PostToScreenType.Hint);
	}
}
