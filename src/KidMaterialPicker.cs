/*
 * Gives the player's mesh a random material from the list on Start, and leaves the renderer
 * unchanged when the list is null or empty.
 */
using System;
using UnityEngine;

public class KidMaterialPicker : MonoBehaviour {

    [SerializeField]
    private Material[] material;

    [SerializeField]
    private SkinnedMeshRenderer player;

    void Start() {
        if (material != null && material.Length > 0) {
            player.sharedMaterial = material[UnityEngine.Random.Range(0, material.Length)];
        }
    }
}
