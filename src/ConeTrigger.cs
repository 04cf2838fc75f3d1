using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The teddy-light cone trigger. It tells whether a body registered with Add is inside the cone
/// now, from the trigger's enter and exit messages. Overlaps are counted for every body, so a
/// body that was already inside when it got registered is reported too.
/// </summary>
public class ConeTrigger : MonoBehaviour
{
	private readonly HashSet<Rigidbody> registered = new HashSet<Rigidbody>();
	private readonly Dictionary<Rigidbody, int> collidersInside = new Dictionary<Rigidbody, int>();

	public void Add(Rigidbody body)
	{
		if (body != null)
		{
			registered.Add(body);
		}
	}

	public void Remove(Rigidbody body)
	{
		if (body != null)
		{
			registered.Remove(body);
		}
	}

	public bool HasEntered(Rigidbody body)
	{
		int count;
		return body != null && registered.Contains(body) && collidersInside.TryGetValue(body, out count) && count > 0;
	}

	private void OnTriggerEnter(Collider other)
	{
		Rigidbody body = other.attachedRigidbody;
		if (body == null)
		{
			return;
		}

		int count;
		collidersInside.TryGetValue(body, out count);
		collidersInside[body] = count + 1;
	}

	private void OnTriggerExit(Collider other)
	{
		Rigidbody body = other.attachedRigidbody;
		int count;
		if (body == null || !collidersInside.TryGetValue(body, out count))
		{
			return;
		}

		if (count <= 1)
		{
			collidersInside.Remove(body);
		}
		else
		{
			collidersInside[body] = count - 1;
		}
	}
}
