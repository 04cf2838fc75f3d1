/*
 * Raises SceneUnloading whenever this component is disabled, which includes its object being torn
 * down with the scene.
 */
using System;
using UnityEngine;

public class SceneUnloadingEventForwarder : MonoBehaviour {
    public event Action SceneUnloading;

    private void OnDisable() {
        // Invoking an event with no subscribers would throw on null.
        if (SceneUnloading != null) {
            SceneUnloading();
        }
    }
}
