/*
 * OnPreRender and OnPostRender both call SetEnabled, which sets every listed game object active or
 * inactive and every listed behaviour enabled or disabled. Between this camera's renders, the
 * targets stay off.
 */
using UnityEngine;
using System.Collections.Generic;

// Enables the targets only while this camera is rendering
[RequireComponent(typeof(Camera))]
public class EnableOnlyWhenRendering : MonoBehaviour
{
    public List<GameObject> targetGameObjects = new List<GameObject>();
    public List<Behaviour> targetComponents = new List<Behaviour>();

    void OnPreRender()
    {
        SetEnabled(true);
    }

    void OnPostRender()
    {
        SetEnabled(false);
    }

    void SetEnabled(bool enabled)
    {
        foreach (var go in targetGameObjects)
        {
            go.SetActive(enabled);
        }

        foreach (var component in targetComponents)
        {
            component.enabled = enabled;
        }
    }
}
