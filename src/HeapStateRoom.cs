using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The heap in Level 4's room event: it spawns on the random route the event picks, with the
/// event's speeds, and instead of despawning at the end of the route it walks the route back,
/// roaming the rooms until the event reverts it.
/// </summary>
[Serializable]
public class HeapStateRoom : HeapStateDefault
{
	private readonly List<GameObject> route = new List<GameObject>();
	private bool walkingBack;

	public override States state
	{
		get { return States.Room; }
	}

	public override void Spawn(Transform startTransform, params GameObject[] moveToPosition)
	{
		route.Clear();
		route.Add(startTransform.gameObject);
		if (moveToPosition != null)
		{
			route.AddRange(moveToPosition);
		}
		walkingBack = false;

		base.Spawn(startTransform, moveToPosition);
	}

	public override void OnEndpositionReached()
	{
		if (route.Count < 2 || heap.agent == null)
		{
			base.OnEndpositionReached();
			return;
		}

		// The next leg runs from the current end back to the other end of the route.
		walkingBack = !walkingBack;
		List<GameObject> leg = new List<GameObject>(route);
		if (walkingBack)
		{
			leg.Reverse();
		}
		leg.RemoveAt(0);
		heap.agent.SetPath(leg.ToArray());
	}

	public override void Clear()
	{
		base.Clear();
		walkingBack = false;
	}
}
