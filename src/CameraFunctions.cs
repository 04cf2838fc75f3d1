using System;
using UnityEngine;

/// <summary>
/// Tells whether this object is seen by the player's camera now: in front of it and inside the
/// view, within cameraView.maxDistance and, unless ignoreLineOfSight is set, not hidden behind
/// anything other than itself or the player.
/// </summary>
public class CameraFunctions : MonoBehaviour
{
	[Serializable]
	public class CameraView
	{
		public float maxDistance = 20f;
	}

	public CameraView cameraView = new CameraView();
	public bool ignoreLineOfSight;

	/// <summary>
	/// drawDebugLines draws the sight line for a second, green when seen and red when blocked.
	/// </summary>
	public bool IsWithinCameraView(bool drawDebugLines = false)
	{
		Camera camera = AssetManager.MainCamera;
		if (camera == null)
		{
			return false;
		}

		Vector3 from = camera.transform.position;
		Vector3 to = transform.position;
		Vector3 toObject = to - from;
		if (toObject.sqrMagnitude > cameraView.maxDistance * cameraView.maxDistance)
		{
			return false;
		}

		Vector3 viewport = camera.WorldToViewportPoint(to);
		if (viewport.z <= 0f || viewport.x < 0f || viewport.x > 1f || viewport.y < 0f || viewport.y > 1f)
		{
			return false;
		}

		if (ignoreLineOfSight)
		{
			return true;
		}

		bool blocked = false;
		GameObject player = AssetManager.Player;
		// Layer 2 is Unity's Ignore Raycast layer.
		RaycastHit[] hits = Physics.RaycastAll(new Ray(from, toObject.normalized), toObject.magnitude, Layer.MaskIgnore(2));
		foreach (RaycastHit hit in hits)
		{
			Transform hitTransform = hit.collider.transform;
			if (IsSelfOrChild(transform, hitTransform) || (player != null && IsSelfOrChild(player.transform, hitTransform)))
			{
				continue;
			}
			blocked = true;
			break;
		}

		if (drawDebugLines)
		{
			Debug.DrawLine(from, to, blocked ? Color.red : Color.green, 1f);
		}

		return !blocked;
	}

	private static bool IsSelfOrChild(Transform root, Transform candidate)
	{
		for (Transform t = candidate; t != null; t = t.parent)
		{
			if (t == root)
			{
				return true;
			}
		}
		return false;
	}
}
