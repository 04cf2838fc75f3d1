/*
 * Stores an icon and a flag for using it; gizmo drawing does nothing.
 */
using UnityEngine;

public class FanSafeZone : MonoBehaviour {
    public bool useIcon = false;
    public Icons icon = Icons.SafeIcon;

    void OnDrawGizmos()
    {
    }
}
