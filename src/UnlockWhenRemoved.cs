using System;
using UnityEngine;

/// <summary>
/// The first blocker of Level 4's endless drawer: a trigger around the blocking body. It raises
/// RigidbodyRemoved once each time that body is taken out of the trigger.
/// </summary>
public class UnlockWhenRemoved : MonoBehaviour
{
	[SerializeField]
	private Rigidbody blockingRigidbody;

	public event Action RigidbodyRemoved;

	private int collidersInside;

	private void OnTriggerEnter(Collider other)
	{
		if (other.attachedRigidbody != null && other.attachedRigidbody == blockingRigidbody)
		{
			collidersInside++;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.attachedRigidbody == null || other.attachedRigidbody != blockingRigidbody || collidersInside == 0)
		{
			return;
		}

		collidersInside--;
		// The body counts as removed once its last collider has left.
		if (collidersInside == 0 && RigidbodyRemoved != null)
		{
			RigidbodyRemoved();
		}
	}
}
