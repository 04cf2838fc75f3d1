using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Level 6 conveyor belt. While IsRunning is set, it carries the bodies lying on it along its
/// forward axis at Speed units per second; a negative Speed runs it backwards.
/// </summary>
public class ConveyorBeltController : MonoBehaviour
{
	[SerializeField]
	private float speed = 1f;
	[SerializeField]
	private bool isRunning;

	private readonly List<Rigidbody> bodiesOnBelt = new List<Rigidbody>();

	public float Speed
	{
		get { return speed; }
		set { speed = value; }
	}

	public bool IsRunning
	{
		get { return isRunning; }
		set { isRunning = value; }
	}

	private void FixedUpdate()
	{
		bodiesOnBelt.RemoveAll(body => body == null);
		if (!isRunning)
		{
			return;
		}

		Vector3 step = transform.forward * (speed * Time.fixedDeltaTime);
		foreach (Rigidbody body in bodiesOnBelt)
		{
			if (!body.isKinematic)
			{
				body.MovePosition(body.position + step);
			}
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		Rigidbody body = collision.rigidbody;
		if (body != null && !bodiesOnBelt.Contains(body))
		{
			bodiesOnBelt.Add(body);
		}
	}

	private void OnCollisionExit(Collision collision)
	{
		bodiesOnBelt.Remove(collision.rigidbody);
	}
}
