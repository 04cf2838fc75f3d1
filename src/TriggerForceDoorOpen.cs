/*
 * Once the player first enters, spins the door's Rigidbody by adding the configured relative
 * torque every frame until the summed frame time reaches time; a time of zero or less applies
 * none.
 */
using UnityEngine;
using System.Collections;

public class TriggerForceDoorOpen : EventBase
{
	[SerializeField]
	private Vector3 torque;

	[SerializeField]
	private ForceMode forceMode;
	
	[SerializeField]
	private DoorBehaviour door;
	
	[SerializeField]
	private float time;

	protected override void PlayerEnteredTriggerOnce ()
	{
		base.PlayerEnteredTriggerOnce ();

		StartCoroutine(AddForceOverTime());
	}

	private IEnumerator AddForceOverTime()
	{
		float currentTime = 0.0f;

		while (currentTime < time)
		{
			currentTime += Time.deltaTime;

			door.GetComponent<Rigidbody>().AddRelativeTorque(torque, forceMode);

			yield return null;
		}
	}
}
