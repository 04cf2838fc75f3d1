/*
 * Draws a gizmo line from start to end, with spheres of radius 0.1 at both ends.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GizmoDrawer : MonoBehaviour
{
    public Vector3 start, end;

    void OnDrawGizmos()
    {
        Gizmos.DrawLine(start, end);
        Gizmos.DrawSphere(start, 0.1f);
        Gizmos.DrawSphere(end, 0.1f);
    }
}
