/*
 * Draws short red, green and blue gizmo lines along the right, up and forward axes of this
 * transform and all its descendants. The list is filled once in Start, so nothing is drawn before
 * play, and children added later are not drawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class WhatsUp : MonoBehaviour {
    private readonly List<Transform> children = new List<Transform>();
    [SerializeField]
    private float axisLength = 0.02f;

    void Start() {
        // Adds self first, then every descendant in pre-order through ForEachChild.
        children.Add(transform);
        transform.ForEachChild(child => children.Add(child));
    }

    void OnDrawGizmos() {
        foreach (var child in children) {
            DrawAxes(child);
        }
    }


    private void DrawAxes(Transform trans)
    {
        Vector3 pos = trans.position;
        // The axis vectors are unit length, so each line is axisLength world units long.
        Vector3 right = trans.right * axisLength;
        Vector3 up = trans.up * axisLength;
        Vector3 forward = trans.forward * axisLength;

        Color xColor = Color.red;
        Color yColor = Color.green;
        Color zColor = Color.blue;

        Gizmos.color = xColor;
        Gizmos.DrawLine(pos, pos + right);
        Gizmos.color = yColor;
        Gizmos.DrawLine(pos, pos + up);
        Gizmos.color = zColor;
        Gizmos.DrawLine(pos, pos + forward);
    }
}
