/*
 * Named, serializable snapshot of an AudioReverbFilter's fourteen settings. SetAudioReverbPreset
 * copies a filter's values into the preset. GetAudioReverbPreset writes them back onto the filter
 * it is given and returns that same filter, so a preset captured from one filter can be applied to
 * another.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomAudioReverbPreset
{
    /// <summary>
    /// Label only; it is never copied to or from a filter.
    /// </summary>
    public string name;

    public float dryLevel;
    public float room;
    public float roomHF;
    public float roomLF;
    public float decayTime;
    public float decayHFRatio;
    public float reflectionsLevel;
    public float reflectionsDelay;
    public float reverbLevel;
    public float reverbDelay;
    public float hfReference;
    public float lFReference;
    public float diffusion;
    public float density;

    public CustomAudioReverbPreset( string presetName, AudioReverbFilter filter )
    {
        name = presetName;
        SetAudioReverbPreset( filter );
    }

    /// <summary>
    /// Every setting stays 0 until SetAudioReverbPreset is called.
    /// </summary>
    public CustomAudioReverbPreset( string presetName )
    {
        name = presetName;
    }

    /// <summary>
    /// The constructor is private, so outside code must always supply a name.
    /// </summary>
    private CustomAudioReverbPreset() { }

    public void SetAudioReverbPreset( AudioReverbFilter filter )
    {
        dryLevel = filter.dryLevel;
        room = filter.room;
        roomHF = filter.roomHF;
        roomLF = filter.roomLF;
        decayTime = filter.decayTime;
        decayHFRatio = filter.decayHFRatio;
        reflectionsLevel = filter.reflectionsLevel;
        reflectionsDelay = filter.reflectionsDelay;
        reverbLevel = filter.reverbLevel;
        reverbDelay = filter.reverbDelay;
        hfReference = filter.hfReference;
        // The field lFReference corresponds to the filter's lfReference despite the different
        // casing.
        lFReference = filter.lfReference;
        diffusion = filter.diffusion;
        density = filter.density;
    }

    /// <summary>
    /// Despite its name, this method changes the passed filter in place and returns that same
    /// instance; no new filter is created.
    /// </summary>
    public AudioReverbFilter GetAudioReverbPreset( AudioReverbFilter filter )
    {
        filter.dryLevel = dryLevel;
        filter.room = room;
        filter.roomHF = roomHF;
        filter.roomLF = roomLF;
        filter.decayTime = decayTime;
        filter.decayHFRatio = decayHFRatio;
        filter.reflectionsLevel = reflectionsLevel;
        filter.reflectionsDelay = reflectionsDelay;
        filter.reverbLevel = reverbLevel;
        filter.reverbDelay = reverbDelay;
        filter.hfReference = hfReference;
        filter.lfReference = lFReference;
        filter.diffusion = diffusion;
        filter.density = density;

        return filter;
    }
}
