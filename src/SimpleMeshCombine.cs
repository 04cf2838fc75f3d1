/*
 * Holds inspector settings for combining meshes: the source objects, the combined result and its
 * name, and flags for static, occlusion, shadow, prefab and lightmap options.
 */
using UnityEngine;

[SelectionBase]
public class SimpleMeshCombine : MonoBehaviour {
    public bool _static = true;
    public string meshName = "Combined_Meshes";
    public GameObject[] combinedGameOjects;
    public GameObject combined;
    public bool _advanced;
    public bool _occlusion;
    public bool _shadows;
    public bool _savedPrefab;
    public bool _lightmapStatic;
    public bool _generateLightmapUV;
}
