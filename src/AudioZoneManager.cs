/*
 * Keeps a list of the AudioTriggers in the scene whose GameObjects are active in the hierarchy.
 * The list is rebuilt on enable, on Reset and on every GetAllTriggers or GetNumerOfTriggers call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AudioZoneManager : MonoBehaviour
{
    [SerializeField]
    private List<AudioTrigger> audioTriggers = new List<AudioTrigger>();


    void OnEnable()
    {
        GetAllAudioTriggers();
    }

    void Reset()
    {
        GetAllAudioTriggers();
    }


    void GetAllAudioTriggers()
    {
        audioTriggers.Clear();
        AudioTrigger[] zones = Find.InScene<AudioTrigger>();
        audioTriggers.AddRange(zones);
        // Triggers on inactive objects, or under inactive parents, are dropped after the scene
        // search.
        audioTriggers.RemoveAll(x => !x.gameObject.activeInHierarchy);
    }


    public bool RemoveTrigger(AudioTrigger s)
    {
        return audioTriggers.Count > 0 && audioTriggers.Remove(s);
    }
    
    public List<AudioTrigger> GetAllTriggers()
    {
        GetAllAudioTriggers();
        return audioTriggers;
    }

    public AudioTrigger GetTrigger(int number)
    {
        if (audioTriggers.Count <= 0)
        {
            return null;
        }
        // Only the empty case returns null; any other index goes straight to the list, which
        // throws ArgumentOutOfRangeException when it is out of range.
        return audioTriggers[number];
    }
    

    public int GetNumerOfTriggers()
    {
        // Rebuilds the list before counting, so the count reflects the scene at the time of the
        // call.
        return GetAllTriggers().Count;
    }
}
