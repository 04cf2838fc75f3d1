using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A basic wrapper around a list of path game objects and a starting point ("StartPosition").
/// </summary>

[Serializable]
public class AIPath : MonoBehaviour
{
    /// <summary>
    /// Reset() is used to initialize the AIPath script.
    /// </summary>
    private void Reset()
    {
        // if path exists delete it
        if (transform.Find("Path"))
        {
            // DestroyImmediate is needed because Reset runs in the editor, where Destroy is not
            // allowed.
            DestroyImmediate(transform.Find("Path").gameObject);
        }
    }

	[SerializeField] public GameObject startPosition;
	[SerializeField] public List<GameObject> path;
}
