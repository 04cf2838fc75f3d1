using System;
using UnityEngine;

/// <summary>
/// A Level 6 socket that calls OnTargetMovedIntoSocket once, when its target body (the plug)
/// enters its trigger. A plain Action field, so the owner can assign it with =.
/// </summary>
public class Level06_Socket : MonoBehaviour
{
	[SerializeField]
	private Rigidbody target;

	public Action OnTargetMovedIntoSocket;

	private bool targetInSocket;

	private void OnTriggerEnter(Collider other)
	{
		if (targetInSocket || target == null || other.attachedRigidbody != target)
		{
			return;
		}

		targetInSocket = true;
		if (OnTargetMovedIntoSocket != null)
		{
			OnTargetMovedIntoSocket();
		}
	}
}
