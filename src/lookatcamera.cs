using UnityEngine;

/// <summary>
/// Keeps its object turned toward the camera while enabled, so a text on it reads the right way
/// round.
/// </summary>
public class lookatcamera : MonoBehaviour
{
	private void LateUpdate()
	{
		Camera camera = AssetManager.MainCamera;
		if (camera == null)
		{
			return;
		}

		// Facing away from the camera is what makes a text mesh readable from it.
		Vector3 away = transform.position - camera.transform.position;
		if (away.sqrMagnitude > 0f)
		{
			transform.rotation = Quaternion.LookRotation(away, camera.transform.up);
		}
	}
}
