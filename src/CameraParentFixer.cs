/*
 * Reparents the camera under this object whenever it is enabled, zeroing its local offset,
 * rotation and scale.
 */
using UnityEngine;

public class CameraParentFixer : MonoBehaviour
{
    private void OnEnable()
    {
        Transform cam = AssetManager.GetCameraTransform;
        cam.parent = transform;
        cam.localPosition = Vector3.zero;
        cam.localRotation = Quaternion.identity;
        cam.localScale = Vector3.one;
    }
}
