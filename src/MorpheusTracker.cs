/*
 * Each frame copies the pose from Morpheus.UpdateTracker into this object's local position and
 * rotation.
 */
using UnityEngine;
 
public class MorpheusTracker : MonoBehaviour
{
	void Update ()
	{
        Vector3 position;
        Quaternion rotation;
        Morpheus.UpdateTracker (out position, out rotation);
		transform.localPosition = position;
		transform.localRotation = rotation;
 	}
}
