using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Geometry helpers for physics queries.
/// </summary>
public static class GeometryUtils
{
	/// <summary>
	/// The colliders whose bounds overlap a box aligned with the world axes; size is the full
	/// extent. Bounds make it inaccurate for rotated or concave colliders.
	/// </summary>
	public static Collider[] InaccurateOverlapBox(Vector3 center, Vector3 size, int layerMask)
	{
		Bounds box = new Bounds(center, size);
		List<Collider> result = new List<Collider>();
		// The sphere around the box finds every candidate; the bounds test keeps those in the box.
		foreach (Collider collider in Physics.OverlapSphere(center, size.magnitude * 0.5f, layerMask))
		{
			if (box.Intersects(collider.bounds))
			{
				result.Add(collider);
			}
		}
		return result.ToArray();
	}

	/// <summary>
	/// The world-space centres of the capsule's two end spheres.
	/// </summary>
	public static void ExtractSphereCentersFromCapsule(CapsuleCollider collider, out Vector3 bottom, out Vector3 top)
	{
		Vector3 axis = collider.direction == 0 ? Vector3.right : (collider.direction == 2 ? Vector3.forward : Vector3.up);
		float halfDistance = Mathf.Max(collider.height * 0.5f - collider.radius, 0f);
		Transform t = collider.transform;
		bottom = t.TransformPoint(collider.center - axis * halfDistance);
		top = t.TransformPoint(collider.center + axis * halfDistance);
	}
}
