/*
 * Marks an object with a material name whose reverb preset ImpactSoundTrigger applies when it
 * touches the object. selectedID indexes AudioManager.MaterialType and materialName mirrors that
 * entry; when the name is no longer listed, or no preset is found, both fall back to entry 0. The
 * helpers copy or strip the component across child objects, and because the class runs in edit
 * mode, Awake's check also runs in the editor.
 */
using System;

using UnityEngine;
using UnityEngine.Audio;

using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class MaterialReverb : MonoBehaviour
{

    public int selectedID;
    public CustomAudioReverbPreset preset;

    public string materialName = "Default";


    public MaterialReverb()
    {

    }

    public void Awake()
    {
        MaterialListCheck();
    }

    /// <summary>
    /// Resolves the preset lazily from the manager and keeps it in the field, so later calls reuse
    /// it until it is replaced.
    /// </summary>
    public CustomAudioReverbPreset GetReverbPreset()
    {
        if (preset == null)
        {
            preset = AudioManager.MaterialReverbManager.GetPreset(AudioManager.MaterialType[selectedID]);

            // Entry 0 is the Default name that MaterialReverbManager.CheckTypelists keeps at the
            // front of the list.
            if (preset == null)
            {
                Debug.LogWarning("Using Default material reverb.", gameObject);
                selectedID = 0;
                materialName = AudioManager.MaterialType[0];
                preset = AudioManager.MaterialReverbManager.GetPreset(AudioManager.MaterialType[selectedID]);
            }
        }
        return preset;
    }

    /// <summary>
    /// Runs on Awake, so a renamed or deleted material resets an object to entry 0 as soon as it
    /// loads.
    /// </summary>
    public void MaterialListCheck()
    {
        if (!AudioManager.MaterialType.Contains(materialName))
        {
            Debug.LogWarning("Using Default material reverb. Preset: \"" + materialName + "\" does no longer exist.", gameObject);
            selectedID = 0;
            materialName = AudioManager.MaterialType[0];
            preset = AudioManager.MaterialReverbManager.GetPreset(AudioManager.MaterialType[selectedID]);
        }
    }

    /// <summary>
    /// Attach a material reverb to all the children to this gameobject. This is neccessary for material detection.
    /// </summary>
    public void AttachToAllChildren()
    {
        // GetComponentsInChildren includes this object's own transform, hence the self check
        // below.
        var gameObjects = gameObject.GetComponentsInChildren<Transform>();

        foreach (var go in gameObjects)
        {
            if (go.gameObject != gameObject)
            {
                var reverb = go.gameObject.GetComponent<MaterialReverb>();
                if (!reverb)
                {
                    go.gameObject.AddComponent<MaterialReverb>();
                }
            }
        }
    }

    public void RemoveFromAllChildren()
    {
        var gameObjects = gameObject.GetComponentsInChildren<Transform>();

        foreach (var go in gameObjects)
        {
            if (go.gameObject != gameObject)
            {
                var reverb = go.gameObject.GetComponent<MaterialReverb>();
                if (reverb)
                {
                    // DestroyImmediate removes the component at once and, unlike Destroy, also
                    // works in edit mode.
                    DestroyImmediate(reverb);
                }
            }
        }

    }

    /// <summary>
    /// Sets this material to all the children to this gameobject.
    /// </summary>
    public void SetThisMaterialInAllChildren()
    {
        var gameObjects = gameObject.GetComponentsInChildren<Transform>();

        foreach (var go in gameObjects)
        {
            if (go.gameObject != gameObject)
            {
                var reverb = go.gameObject.GetComponent<MaterialReverb>();
                if (reverb)
                {
                    // Copies the id and name and sets the child's preset to the one they name.
                    reverb.selectedID = selectedID;
                    reverb.materialName = materialName;
                    reverb.preset = AudioManager.MaterialReverbManager.GetPreset(AudioManager.MaterialType[selectedID]);
                }
            }
        }

    }
}
