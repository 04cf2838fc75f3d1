/*
 * Draws this object's BoxCollider as a filled cube gizmo in the given color, matching the
 * transform's position, rotation and scale.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BoxGizmoDrawer : MonoBehaviour {
    public Color color;

    public void OnDrawGizmos()
    {
        BoxCollider col = GetComponent<BoxCollider>();
        Gizmos.color = this.color;
        Transform t = transform;
        Gizmos.matrix = Matrix4x4.TRS(t.position, t.rotation, t.lossyScale);
        Gizmos.DrawCube(col.center, col.size);
    }
}
