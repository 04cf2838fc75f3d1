/*
 * At start, sets the renderer material's _Random shader float to a random value from 0 to 5.
 */
using UnityEngine;

public class PlantRandomSeed : MonoBehaviour {
    void Start() {
        ((Renderer) GetComponent("Renderer")).material.SetFloat("_Random", Random.Range(0.0f, 5.0f));
    }
}
