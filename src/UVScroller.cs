/*
 * Scrolls texture offsets on selected materials of this renderer every frame. OnEnable turns each
 * index in materialIDs into a material and keeps only the listed texture properties that material
 * has, warning about the rest. Update then shifts each kept property's offset by scrollSpeed times
 * deltaTime and wraps it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class UVScroller : MonoBehaviour {
    [SerializeField]
    private string[] propertyNames = new [] { "_MainTex", "_BumpMap", "_SpecMap" };
    /// <summary>
    /// Defaults to one entry of 0, so only the first material scrolls.
    /// </summary>
    [SerializeField]
    private int[] materialIDs = new int[1];
    [SerializeField]
    public Vector2 scrollSpeed = new Vector2(1f, 1f);

    private MaterialProperties[] materials;

    [System.Serializable]
    class MaterialProperties {
        public Material material;
        public readonly List<string> properties = new List<string>();
    }

    void OnEnable() {
        var rend = GetComponent<Renderer>();

        materials = new MaterialProperties[materialIDs.Length];
        for (int i = 0; i < materialIDs.Length; i++) {
            var matProps = materials[i] = new MaterialProperties();
            // Each ID must be a valid index into the renderer's materials. Renderer.materials
            // returns this renderer's own material instances, so the shared asset is left
            // untouched.
            matProps.material = rend.materials[materialIDs[i]];
            foreach (string propName in propertyNames) {
                if (matProps.material.HasProperty(propName)) {
                    matProps.properties.Add(propName);
                } else {
                    Debug.LogWarning(string.Format("[UVScroller] Material '{0}' on game object '{1}' has no property '{2}'", 
                        matProps.material.name, rend.transform.GetFullPath(), propName), this.gameObject);
                }
            }
        }
    }
    
    void Update() {
        Vector2 offsetThisFrame = scrollSpeed * Time.deltaTime;
        foreach(var matProps in materials)
            foreach (string propName in matProps.properties) {
            Vector2 offset = matProps.material.GetTextureOffset(propName);
            offset += offsetThisFrame;
            // % keeps the sign, so offsets stay within (-1, 1). For example, 0.7 + 0.5 = 1.2
            // becomes 0.2, and negative speeds run toward -1 before wrapping.
            offset.x %= 1;
            offset.y %= 1;
            matProps.material.SetTextureOffset(propName, offset);
        }
    }
}
