/*
 * Plays a randomized breathing clip through a PlayerAudioSource, at most once per cooldown
 * measured in wall-clock time. Because it uses DateTime.Now, the cooldown ignores Time.timeScale
 * and pauses.
 */
using System;
using UnityEngine;

[Serializable]
public class BreathingSounds
{
    [SerializeField] private PlayerAudioSource source;

    [SerializeField] private PlayerAudioSourceSettings audioSettings = new PlayerAudioSourceSettings();

    [SerializeField] private float cooldownSecs = 10;

    private bool displayedOnce = false;

    /// <summary>
    /// MinValue means the first call always passes the cooldown check.
    /// </summary>
    private DateTime mostRecentlyStarted = DateTime.MinValue;


    public bool SourceExists
    {
        get { return source != null; }
        set
        {
        }
    }

    public bool PlayBreathingSound()
    {
        if (source != null) 
        { 
            var now = DateTime.Now;
        
            // The comparison is strict: after a start at time t with a 10 s cooldown, the next
            // clip plays only once now is later than t + 10 s.
            if (mostRecentlyStarted + TimeSpan.FromSeconds(cooldownSecs) < now)
            {
                source.ApplySettings(audioSettings);
                source.NewRandomizedClipAndPlay(false);
                
                mostRecentlyStarted = now;
                return true;
            }
        }
        else if (!displayedOnce) 
        {
            // The missing-source warning is logged only once; every call still returns false.
            displayedOnce = true;
            Debug.LogWarning("Can not play the breathing effects, PlayerAudioSource is missing.");
        }

        return false;
    }
}
