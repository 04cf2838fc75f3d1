/*
 * Collects every ImpactSoundTrigger on this object and its children and pushes this controller's
 * type name and volume settings into each one, both at Awake and when the component is reset in
 * the editor.
 */
using Obvaria.Rain.unityScripts;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Obvaria/Audio/Footsteps/Impactsound Object Controller")]
public class ImpactObjectController : MonoBehaviour
{
    public int selectedID;

    public string type = "New Element";

    public float volume = 0.3f;
    public float timeBeforeLowerVolume = 3f;
    public float timeBeforeResetVolume = 1f;
    public float lowerVolumeScale = 0.5f;
    public float fadeDownTime = 3f;

    [HideInInspector]
    public List<ImpactSoundTrigger> children = new List<ImpactSoundTrigger>();

    void Awake()
    {
        SetInformation();
    }

    void Reset()
    {
        SetInformation();
    }

    public void SetInformation()
    {
        // Clearing first keeps repeated calls from listing a trigger twice.
        children.Clear();
        children.AddRange(gameObject.GetComponentsInChildren<ImpactSoundTrigger>());
        if (children != null)
        {
            foreach (ImpactSoundTrigger child in children)
            {
                child.SetInformation(this, type, volume, timeBeforeLowerVolume, timeBeforeResetVolume, lowerVolumeScale, fadeDownTime);
            }
        }
    }

}
