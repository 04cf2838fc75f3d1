/*
 * Keeps this object at a fixed offset in the main camera's local space, by default 0.75 ahead.
 */
using UnityEngine;

public class VRIKAimTarget : MonoBehaviour
{
    private Transform t;
    public Vector3 aimTargetOffset = new Vector3(0f, 0f, 0.75f);

    void OnEnable()
    {
        t = transform;
    }

    void LateUpdate()
    {
        t.position = AssetManager.MainCamera.transform.TransformPoint(aimTargetOffset);
    }
}
