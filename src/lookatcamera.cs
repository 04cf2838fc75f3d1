using UnityEngine;

// The lower-case name is the one the callers and scenes use.
#pragma warning disable CS8981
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
#pragma warning restore CS8981
