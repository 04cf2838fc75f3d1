/*
 * At Start, moves this object to vector3Pos unless that is zero, otherwise to objectPos when it is
 * set.
 */
using UnityEngine;

public class MoveObjectAtStart : MonoBehaviour 
{
	public Vector3 vector3Pos;
	public Transform objectPos;

		void Start ()
		{
			if (vector3Pos != Vector3.zero)
			{
				transform.position = vector3Pos;
			}
			else if (objectPos != null)
			{
				transform.position = objectPos.position;
			}
		}
}
