/*
 * Keeps the material-to-reverb table: one MaterialType per material name, each carrying a
 * CustomAudioReverbPreset. GetPreset looks presets up by name. The Check methods keep an entry
 * named Default at index 0 of both this table and the shared AudioManager.MaterialType name list,
 * which MaterialReverb relies on when it falls back to index 0.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("Obvaria/Managers/Material Reverb Manager")]
[RequireComponent(typeof(AudioSource), typeof(AudioReverbFilter))]
public class MaterialReverbManager : MonoBehaviour
{
    const string defaultValue = "Default";

    public List<MaterialType> types = new List<MaterialType>();

    public AudioReverbFilter filter;

    public bool initiated = false;

    public MaterialReverbManager(){ }

    /// <summary>
    /// Uses an exact, case-sensitive name match. An unknown name gets the Default entry's preset,
    /// so a Default entry must exist, which CheckGroupList ensures.
    /// </summary>
    public CustomAudioReverbPreset GetPreset(string presetName)
    {
        MaterialType type = types.Find(t => t.name == presetName);

        if (type == null)
        {
            type = types.Find(t => t.name == defaultValue);
        }
        return type.preset;
    }
    /// <summary>
    /// Initiate the Audioreverbfilter component.
    /// </summary>
    public void Init()
    {
        // Flagged before the lookup; an AudioReverbFilter is found or added only when the field is
        // empty.
        initiated = true;
        if (filter == null)
        {
            filter = gameObject.GetComponent<AudioReverbFilter>();
            if (filter == null)
            {
                filter = gameObject.AddComponent<AudioReverbFilter>();
            }
        }
    }

    /// <summary>
    /// Example: [Stone, Default, Wood] becomes [Default, Stone, Wood], [Stone] becomes [Default,
    /// Stone], and an empty list becomes [Default].
    /// </summary>
    public void CheckTypelists()
    {

        if (AudioManager.MaterialType.Count > 0 && AudioManager.MaterialType[0] != defaultValue)
        {
            if (AudioManager.MaterialType.Contains(defaultValue))
            {
                AudioManager.MaterialType.Remove(defaultValue);
                AudioManager.MaterialType.Insert(0, defaultValue);
            }
            else
            {
                AudioManager.MaterialType.Insert(0, defaultValue);
            }
        }
        else if (AudioManager.MaterialType.Count == 0)
        {
            AudioManager.MaterialType.Add(defaultValue);
        }
    }

    /// <summary>
    /// Applies the same rule to the types table, inserting a fresh Default MaterialType when none
    /// exists.
    /// </summary>
    public void CheckGroupList()
    {
        if (types.Count > 0 && types[0].name != defaultValue)
        {
            var item = types.Find(i => i.name == defaultValue);
            if (item != null)
            {
                types.Remove(item);
                types.Insert(0, item);
            }
            else
            {
                types.Insert(0, new MaterialType(defaultValue));
            }
        }
        else if (types.Count == 0)
        {
            types.Add(new MaterialType(defaultValue));
        }
    }

    /// <summary>
    /// Removes the entries with this id and shifts higher ids down by one so they keep matching
    /// positions in AudioManager.MaterialType, then drops the name at that index. Example: ids 0,
    /// 1, 2, 3 with id 1 removed leave 0, 1, 2.
    /// </summary>
    public void RemoveMaterialTypeByID(int id)
    {
        types.RemoveAll(t => t.selectedID == id);
        types.ForEach(t =>
        {
            if (t.selectedID > id)
                t.selectedID--;
        });
        AudioManager.MaterialType.Remove(AudioManager.MaterialType[id]);
    }

}

[Serializable]
public class MaterialType
{
    public int selectedID;
    public AudioReverbPreset reverbPreset;
    public CustomAudioReverbPreset preset;
    public string name = "Default";
    public bool foldout = true;
    public bool presetFoldout = true;

    /// <summary>
    /// Each constructor gives the type its own preset named after it.
    /// </summary>
    public MaterialType()
    {
        preset = new CustomAudioReverbPreset(name);
    }

    public MaterialType(string materialName)
    {
        name = materialName;
        preset = new CustomAudioReverbPreset(name);
    }
}
