/*
 * Moves the creature into water when the player first enters the trigger. It turns the creature
 * 180 degrees about world Y, moves it to inWaterPosition and then deactivates it. The coroutine
 * handle is kept so RevertEvent can stop it and restore the start position.
 */
using System.Collections;
using UnityEngine;

public class Level03Event_MoveHyda : EventBase
{
	[SerializeField]
	private Transform hyda;
	[SerializeField]
	private Transform inWaterPosition;

	[SerializeField]
	private float rotateTowardsWaterTime = 3.5f;
	[SerializeField]
	private float moveIntoWaterDuration = 10;

	private Vector3 originalHydaPosition;
	private Coroutine moveHydaRoutine;

	protected override void OnEnable()
	{
		base.OnEnable();
		originalHydaPosition = hyda.position;
	}

    protected override void PlayerEnteredTriggerOnce()
    {
        moveHydaRoutine = StartCoroutine(MoveHyda());
    }

    private IEnumerator MoveHyda()
	{
		iTween.RotateAdd(hyda.gameObject, iTween.Hash("amount", new Vector3(0, 180, 0), "time", rotateTowardsWaterTime, "space", Space.World, "easetype", iTween.EaseType.easeInOutSine));
		// The coroutine waits out each tween before the next starts. With the defaults, 3.5 + 10 =
		// 13.5 seconds pass before the creature is hidden.
		yield return new WaitForSeconds(rotateTowardsWaterTime);
		iTween.MoveTo(hyda.gameObject, iTween.Hash("position", inWaterPosition, "time", moveIntoWaterDuration, "easetype", iTween.EaseType.easeInOutSine));
		yield return new WaitForSeconds(moveIntoWaterDuration);
		hyda.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stops any running tween so it cannot pull the creature back after the reset; the pending
	/// coroutine is stopped as well.
	/// </summary>
	protected override void RevertEvent()
	{
		if (moveHydaRoutine != null)
		{
			StopCoroutine(moveHydaRoutine);
			moveHydaRoutine = null;
		}
		iTween.Stop(hyda.gameObject);
		// Restores the position saved in OnEnable and activates the object again, since MoveHyda
		// may have deactivated it.
		hyda.position = originalHydaPosition;
		hyda.gameObject.SetActive(true);
	}
}
