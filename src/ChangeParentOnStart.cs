/*
 * Reparents this object to the assigned parent on Start, optionally zeroing local position.
 */
using UnityEngine;

public class ChangeParentOnStart : MonoBehaviour {

	public Transform parent;
	public bool resetTransform;
	void Start () {
		transform.parent = parent;
		if (resetTransform)
		{
			transform.localPosition = Vector3.zero;
		}
	}
}
