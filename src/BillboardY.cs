/*
 * Each frame the look target is the camera's position moved to this object's height, so the object
 * turns only about its Y axis.
 */
using UnityEngine;

public class BillboardY : MonoBehaviour
{
    public Camera cameraToLookAt;

    void Update()
    {
        Vector3 v = cameraToLookAt.transform.position - transform.position;

        v.x = v.z = 0.0f;

        transform.LookAt( cameraToLookAt.transform.position - v );
    }
}
