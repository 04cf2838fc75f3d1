/*
 * Activates or deactivates all direct children whenever childrenEnabled changes, checked once per
 * frame.
 */
using UnityEngine;

public class ToggleChildrenEnabled : MonoBehaviour {
    public bool childrenEnabled = true;
    /// <summary>
    /// Starts true, so a component set to false in the inspector deactivates the children on its
    /// first Update.
    /// </summary>
    private bool childrenEnabledPreviousFrame = true;

    void Update() {
        if (childrenEnabled != childrenEnabledPreviousFrame) {
            foreach (Transform child in transform) {
                child.gameObject.SetActive(childrenEnabled);
            }
        }
        childrenEnabledPreviousFrame = childrenEnabled;
    }
}
