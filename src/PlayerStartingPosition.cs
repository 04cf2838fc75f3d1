/*
 * Marks a start position in the editor with the gizmo icon named by gizmoIcon.
 */
using UnityEngine;

public class PlayerStartingPosition : MonoBehaviour
{
	protected string gizmoIcon = "GreenFlag";

	void Start ()
	{
	
	}

	protected virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(this.transform.position, this.gizmoIcon, true);

	}
}
