using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Obvaria;

/// <summary>This class controls a list of AudioSources.</summary>
[AddComponentMenu( "Obvaria/Audio/PlayerAudioSource" )]
[Serializable]
public class PlayerAudioSource : MonoBehaviour
{
    /// <summary>Static list to keep track of all PlayerAudioSource instances in the scene.</summary>
    public static List<PlayerAudioSource> sources = new List<PlayerAudioSource>();

    /// <summary>Link to AudioSourceGroupOptimizer attached to the same game object.</summary>
    public AudioSourceGroupOptimizer optimizer;

    /// <summary>Should this player audio source pause when the timescale deceases to under 1.</summary>
    public bool pauseOnTimeScale = true;

    /// <summary>List of groups in the source instance.</summary>
    public List<AudioSourceGroup> groups = new List<AudioSourceGroup>();

    /// <summary>Flag to keep track of the <c>Start</c> method call.</summary>
    private bool haveStarted;

    /// <summary>Volume range for randomization.</summary>
    public float volumeRange;

    /// <summary>Pitch range for randomization.</summary>
    public float pitchRange;

    /// <summary>Flag to indicate whether the application is paused.</summary>
    private bool isApplicationPaused;
    
    /// <summary>Flag to indicate whether the timescale is paused.</summary>
    private bool isTimeScalePaused;

    /// <summary>Flag to indicate whether debug mode is on.</summary>
    public bool debug;

    /// <summary>Flag to indicate whether the previous state is paused or not.</summary>
    private bool prevStatePaused;

    /// <summary>Count property to return the number of groups in the source instance.</summary>
    public int Count
    {
        get
        {
            return groups == null ? 0 : groups.Count;
        }
    }

    /// <summary>Unity callback function called when the script is first enabled.</summary>
    private void Awake()
    {
        sources.Add( this );

        // Initiate all of the groups.
        for( int i = groups.Count - 1; i >= 0; i-- )
        {
            groups[i].Initiate();
        }

        // Attach volume change listeners to channel volume controls.
        for( int i = groups.Count - 1; i >= 0; i-- )
        {
            groups[i].volumeController.VolumeChanged += OnVolumeChange;
        }
    }

    /// <summary>Unity callback function called after the <c>Awake</c> method call.</summary>
    private void Start()
    {
        haveStarted = true;
    }

    /// <summary>Unity callback function called when the script is enabled.</summary>
    private void OnEnable()
    {
        CheckClips();
    }

    /// <summary>Unity callback function called when the script is disabled.</summary>
    private void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>Unity callback function called when the script is reset.</summary>
    private void Reset()
    {
        groups.Clear();
    }

#region Continuing functions
    /// <summary>Unity callback function called every frame.</summary>
    private void Update()
    {
        // Time.timeScale is read once per frame, so the pause check and the replay loop below see
        // the same value.
        float timeScale = Time.timeScale;
        CheckTimeScale( timeScale );

        // While paused, by focus loss or by slowed time, finished sources are neither stopped nor
        // looped.
        if( isApplicationPaused )
            return;

        // Iterates backwards so a group removed during Stop or Play does not shift the indices
        // still to be visited.
        for( int i = groups.Count - 1; i >= 0; i-- )
        {
            AudioSourceGroup group = groups[i];

            if( !group.IsPlaying )
                continue;

            // The group still counts as playing but its AudioSource has finished, so the clip
            // reached its end this frame.
            if( !group.IsSourcePlaying )
            {
                // Incase the listing has to be updated.
                group.Check();
                group.Check();

                if( !group.loop )
                {
                    group.Stop();
                }
                else
                {
                    // Each loop pass picks a new clip and new random offsets, so repeats vary.
                    // With volumeRange 0.1 the offset lies between -0.1 and 0.1.
                    group.RandomizeClip();
                    group.SetTempVolumeChangeAmount( UnityEngine.Random.Range( -volumeRange, volumeRange ) );
                    group.SetTempPitchChangeAmount( UnityEngine.Random.Range( -pitchRange, pitchRange ) );

                    // Passing 0 starts the new clip from its beginning.
                    group.Play( 0f );
                }
            }
        }
    }

    /// <summary>Unity callback function called when the application is paused or resumed.</summary>
    private void OnApplicationPause( bool isApplicationPaused )
    {
        // Unity can call this before Start. Until Start has run, pause and resume are ignored.
        if( !haveStarted )
            return;

        this.isApplicationPaused = isApplicationPaused;

        if( debug )
            Debug.Log( string.Format( "--------------------------| {0} - {1} |-----------------------------", gameObject.name, isApplicationPaused ? "Pause" : "Resume" ) );

        // Paused groups resume only on refocus; playing groups save their time only on pause. A
        // group in neither state is left alone.
        foreach( var group in groups )
        {
            // Only play all paused if the game is back in focus, otherwise wait.
            if( !isApplicationPaused && group.IsPaused )
            {
                group._PlayAfterReFocus( debug );
            }
            else if( isApplicationPaused && group.IsPlaying )
            {
                group._SaveTimeAtUnFocus( debug );
            }
        }

        if( debug )
            Debug.Log( string.Format( "--------------------------| End |-----------------------------", new object[0] ) );
    }
#endregion

#region Checks & Callbacks
    /// <summary>Checks the <c>Time.timeScale</c> and pauses the source when timescale decreases.</summary>
    private void CheckTimeScale( float timeScale )
    {
        if( !pauseOnTimeScale )
            return;

        // This runs every frame while timeScale stays below 1, so pausing is sent again each frame
        // for as long as any group plays.
        if( timeScale < 1f && AreAnyonePlaying() )
        {
            isTimeScalePaused = true;
            OnApplicationPause( true );
        }
        else if( isTimeScalePaused && timeScale >= 1f )
        {
            isTimeScalePaused = false;
            OnApplicationPause( false );
        }
    }

    /// <summary>Updates the corrected volume of the source group when the channels volume is changed.</summary>
    private void OnVolumeChange()
    {
        foreach( var group in groups )
        {
            group.UpdateCorrectedVolume();
        }
    }

    /// <summary>Calls <c>OriginalInfo()</c> on editor update.</summary>
    public void EditorPreUpdate()
    {
        foreach( var group in groups )
        {
            group.OriginalInfo();
        }
    }

    /// <summary>Calls <c>ReturnOriginalAudio()</c> on editor reset recompile function call.</summary>
    public void EditorReset()
    {
        foreach( var group in groups )
        {
            group.ReturnOriginalAudio();
        }
    }

    /// <summary>Checks if there's anything that went out of sync.</summary>
    private void CheckClips()
    {
        // Runs on every enable, so play-on-awake groups restart each time the component is
        // re-enabled, not only the first time.
        foreach( var group in groups )
        {
            group.UpdateGroup();
            group.ResetVolume();
            group.ResetPitch();

            // A group built without an owner is bound to this game object here.
            if( group.gameObject == null )
                group.gameObject = gameObject;

            if( !group.playOnAwake )
                continue;

            group.RandomizeClip();
            group.SetTempVolumeChangeAmount( UnityEngine.Random.Range( -volumeRange, volumeRange ) );
            group.SetTempPitchChangeAmount( UnityEngine.Random.Range( -pitchRange, pitchRange ) );

            group.Play();
        }
    }
#endregion

#region API: Public
    #region Create & Destroy & Compare
    /// <summary>Creates an group source, adds the specified values and returns it.</summary>
    public AudioSourceGroup CreateGroup( AudioSourceGroup.EditorOnly editor, AudioType audioType, string list, string type, string group )
    {
        // Every group gets its own AudioSource on this game object. RemoveSource destroys it
        // again.
        var sourceGroup = new AudioSourceGroup( gameObject )
        {
            editor      = editor,
            audioType   = audioType,
            list        = list,
            type        = type,
            group       = group,
            source      = gameObject.AddComponent<AudioSource>()
        };

        // The group must be set up before Check runs, since it needs the clip and volume
        // controller in place.
        UpdateGroupAndSetFirst( sourceGroup );

        groups.Add( sourceGroup );
        sourceGroup.Check();

        return sourceGroup;
    }

    /// <summary>Creates an source group source, adds the first values of the first list and returns it.</summary>
    public AudioSourceGroup CreateGroup()
    {
        // Defaults to the first list, type and group of the clip manager. This throws if those
        // lists are empty.
        var sourceGroup = new AudioSourceGroup( gameObject )
        {
            list        = AudioManager.AudioClipManager.listTypes[0],
            type        = AudioManager.AudioClipManager.groupMasterLists[0].Content( 0 ),
            group       = AudioManager.AudioClipManager.groupMasterLists[0].First().Content( 0 ),
            source      = gameObject.AddComponent<AudioSource>()
        };

        try
        {
            UpdateGroupAndSetFirst( sourceGroup );
            sourceGroup.Check();
            groups.Add( sourceGroup );
        }
        catch( ArgumentOutOfRangeException ex )
        {
            DestroyImmediate( sourceGroup.source );
            Debug.LogError( string.Format( "{0} does not contain the type {1} or the type does not contain any AudioClips.", sourceGroup.list, sourceGroup.type ) );

            return null;
        }

        return sourceGroup;
    }

    /// <summary>Removes the specified source group.</summary>
    public void RemoveSource( AudioSourceGroup sourceInfo )
    {
        var sources = new List<AudioSource>();
        sources.AddRange( gameObject.GetComponents<AudioSource>() );
        // Destroys only the AudioSource that belongs to this group. Other groups on the same
        // object keep theirs.
        DestroyImmediate( sources.Find( s => s == sourceInfo.source ) );

        groups.Remove( sourceInfo );
    }

    /// <summary>Updates the specified group and sets the first clip.</summary>
    public void UpdateGroupAndSetFirst( AudioSourceGroup sourceInfo )
    {
        sourceInfo.UpdateGroup();
        sourceInfo.SetClip( 0 );
        sourceInfo.source.playOnAwake = false;
        sourceInfo.volumeController = AudioManager.GetVolume( sourceInfo.audioType );
    }

    /// <summary>Gets the source group by the specified strings.</summary>
    /// <returns>Null if the group wasn't found.</returns>
    public AudioSourceGroup GetSourceGroup( string list, string type, string group )
    {
        // All three keys are compared ignoring case.
        var sourceGroup = groups.Find( ( g ) => string.Equals( g.list, list, StringComparison.OrdinalIgnoreCase ) &&
                                                string.Equals( g.type, type, StringComparison.OrdinalIgnoreCase ) &&
                                                string.Equals( g.group, group, StringComparison.OrdinalIgnoreCase ) );

        if( sourceGroup == null )
        {
            Debug.LogError( string.Format( "Could not find the desired source. List: {0} - Type: {1} - Group: {2}\nCheck that it\'s set in the AudioClipManager.", list, type, group ) );
            return null;
        }

        return sourceGroup;
    }

    /// <summary>Copies this source instance.</summary>
    /// <param name="goParent">Parent to parent the new copy to.</param>
    public PlayerAudioSource Copy( GameObject goParent )
    {
        // The copy is a new child of goParent placed at its origin. It gets only the ranges and
        // the group settings below.
        var go = new GameObject( string.Format( "{0}_Copy", gameObject.name ) );
        go.transform.parent = goParent.transform;
        go.transform.localPosition = Vector3.zero;

        var _return = go.AddComponent<PlayerAudioSource>();

        _return.volumeRange = volumeRange;
        _return.pitchRange = pitchRange;

        foreach( var g in groups )
        {
            var copy = _return.CreateGroup( g.editor, g.audioType, g.list, g.type, g.group );
            copy.loop = g.loop;
            copy.CoreVolume = g.CoreVolume;
            copy.CorePitch = g.CorePitch;
            copy.playOnAwake = g.playOnAwake;
            // Each copy gets a new Volume built from the original's values, then its own listener.
            // Volume changes on the original no longer reach the copy.
            copy.volumeController = new AudioManager.Volume( g.volumeController.volume,
                                                g.volumeController.modifier,
                                                g.volumeController.newbModifier );
            copy.volumeController.VolumeChanged += _return.OnVolumeChange;
            copy.UpdateCorrectedVolume();

            // Used to name the game objects according to source information.
            copy.Check();
        }

        return _return;
    }
    #endregion

    public void ApplySettings( PlayerAudioSourceSettings settings )
    {
        _SetVolumeCore( settings.volume );
        _SetPitchCore( settings.pitch );
    }

    #region Get
    /// <summary>Returns the furthest max distance of any of the managed sources.</summary>
    public float GetMaxSourceDistance()
    {
        // Returns 0 when there are no groups.
        float d = 0f;

        foreach( var group in groups )
        {
            if( group.source.maxDistance > d )
                d = group.source.maxDistance;
        }

        return d;
    }

    /// <summary>Play all sources.</summary>
    /// <param name="doNotReset">If true, the Play method on the audio sources won't reset the time.
    public void PlayAll( bool doNotReset = false )
    {
        // Count is never negative, so this guard never returns. The same holds for the other "< 0"
        // guards in this class.
        if( groups.Count < 0 )
            return;

        // One random offset is shared by all groups, so they shift together instead of each on its
        // own.
        var vRandomization      = UnityEngine.Random.Range( -volumeRange, volumeRange );
        var pRandomization      = UnityEngine.Random.Range( -pitchRange, pitchRange );

        foreach( var group in groups )
        {
            group.SetTempVolumeChangeAmount( vRandomization );
            group.SetTempPitchChangeAmount( pRandomization );

            if( doNotReset )
                group.Play();
            else
                group.Play( 0f );
        }
    }

    /// <summary>Stop all sources.</summary>
    /// <param name="instant">If false, the fade down coroutine will be used to fade each and every source volume down first before the audio sources stops.</param>
    public void StopAll( bool instant = false )
    {
        if( groups.Count < 0 )
            return;

        if( instant )
        {
            for( int i = 0; i < groups.Count; i++ )
            {
                groups[i].Stop();
            }
        }
        else
        {
            // A non-instant stop is a 0.05 second fade to zero that ends by stopping every group.
            FadeDownAll( 0.05f, 0f, true );
        }
    }

    /// <summary>Randomize volume and pitch on all sources.</summary>
    public void RandomizeVolumeAndPitchAll( float min, float max )
    {
        if( groups.Count < 0 )
            return;

        // The same random value is applied to both volume and pitch.
        var range = UnityEngine.Random.Range( min, max );

        foreach( var group in groups )
        {
            group.SetTempVolumeChangeAmount( range );
            group.SetTempPitchChangeAmount( range );
        }
    }

    /// <summary>Pause all sources.</summary>
    public void PauseAll()
    {
        if( groups.Count < 0 )
            return;

        foreach( var group in groups )
        {
            group.Pause();
        }
    }

    /// <summary>Fades up all sources if they're playing.</summary>
    /// <param name="duration">Duration of the fade.</param>
    /// <param name="desiredVolume">Desired volume, if 0 then the fade will return to the highest non-zero volume.</param>
    /// <param name="ignoreIsPlaying">If true, any source that isn't playing won't be affected.</param>
    /// <param name="play">If true, any source that isn't playing will be set to play before the fade.</param>
    public void FadeUpAll( float duration, float desiredVolume = 0f, bool ignoreIsPlaying = false, bool play = true, bool useCoreVolume = false )
    {
        if( groups.Count < 0 )
            return;

        // Any running fade is cancelled first, so two fades never change the volume at once.
        StopCoroutines();
        StartCoroutine( CoroutineFadeUp( duration, desiredVolume, ignoreIsPlaying, play, useCoreVolume ) );
    }

    /// <summary>Fades up all sources if they're playing.</summary>
    /// <param name="duration">Duration of the fade.</param>
    /// <param name="desiredVolume">Desired volume, if 0 then the fade will return to the highest non-zero volume.</param>
    /// <param name="ignoreIsPlaying">If true, any source that isn't playing won't be affected.</param>
    /// <param name="play">If true, any source that isn't playing will be set to play before the fade.</param>
    public void TESTFadeUpAll( float duration, float desiredVolume = 0f, bool ignoreIsPlaying = false, bool play = true, bool useCoreVolume = false )
    {
        if( groups.Count < 0 )
            return;

        var sw = new System.Diagnostics.Stopwatch();
        sw.Start();

        StopCoroutines();

        // A desired volume of 0 means "restore": it takes a group's current non-zero volume, or 1
        // if that volume is zero. The last group examined sets the value used for all groups.
        var desiredVolumeIsZero = desiredVolume.ApproximatelyEqual( 0f );
        var activeVolumeIsZero = false;

        for( int i = 0; i < groups.Count; i++ )
        {
            var group = groups[i];

            activeVolumeIsZero = group.ActiveVolume.ApproximatelyEqual( 0f );

            if( desiredVolumeIsZero && !activeVolumeIsZero )
            {
                desiredVolume = group.ActiveVolume;
            }
            else if( desiredVolumeIsZero )
            {
                desiredVolume = 1f;
            }

            if( !group.IsPlaying && !ignoreIsPlaying )
            {
                group.ActiveVolume = 0f;
            }

            if( play && !group.IsPlaying )
            {
                group.Play();
            }
        }

        StartCoroutine( CoroutineFade( AudioCoroutine.FadeUp, duration, desiredVolume, useCoreVolume ) );

        sw.Stop();
        
        // Milliseconds is only the whole-millisecond part of the elapsed time.
        if( sw.Elapsed.Milliseconds > 0.01f )
        {
            UnityEngine.Debug.Log( string.Format( "Time elapsed: {0}", sw.Elapsed ), gameObject );
        }
    }

    /// <summary>Fades down all sources if they're playing.</summary>
    /// <param name="duration">Duration of the fade.</param>
    /// <param name="desiredVolume">Fade to this amount.</param>
    /// <param name="stop">If true, the sources will be stopped if the desiredVolume is 0.</param>
    public void FadeDownAll( float duration, float desiredVolume = 0f, bool stop = true, bool useCoreVolume = false )
    {
        if( groups.Count < 0 )
            return;

        StopCoroutines();
        StartCoroutine( CoroutineFadeDown( duration, desiredVolume, stop, useCoreVolume ) );
    }
    
    /// <summary>Stops all current coroutines.</summary>
    public void StopCoroutines()
    {
        StopAllCoroutines();
    }

    /// <summary>Loops all sources if true.</summary>
    public void LoopAll( bool loop )
    {
        if( groups.Count < 0 )
            return;

        for( int i = 0; i < groups.Count; i++ )
        {
            groups[i].loop = loop;
        }
    }

    /// <summary>Mutes all sources.</summary>
    public void MuteAll()
    {
        if( groups.Count < 0 )
            return;

        for( int i = 0; i < groups.Count; i++ )
        {
            groups[i].Mute = true;
        }
    }
    
    /// <summary>Unmutes all sources to the saved volume.</summary>
    public void UnmuteAll()
    {
        if( groups.Count < 0 )
            return;

        for( int i = 0; i < groups.Count; i++ )
        {
            groups[i].Mute = false;
        }
    }

    /// <summary>Sets the specified volume on every source.</summary>
    public void SetVolumeAll( float volume )
    {
        // Negative volumes are ignored, not clamped.
        if( volume < 0 )
            return;

        if( groups.Count < 0 )
            return;

        for( int i = 0; i < groups.Count; i++ )
        {
            groups[i].ActiveVolume = volume;
        }
    }

    /// <summary>Sets the specified volume on every source.</summary>
    public void _SetVolumeCore( float volume )
    {
        if( volume < 0 )
            return;

        if( groups.Count < 0 )
            return;

        for( int i = 0; i < groups.Count; i++ )
        {
            groups[i].CoreVolume = volume;
        }
    }

    /// <summary>Sets the specified pitch on every source.</summary>
    public void SetPitchAll( float pitch )
    {
        if( pitch < 0 || groups.Count < 0 )
            return;

        for( int i = 0; i < groups.Count; i++ )
        {
            groups[i].ActivePitch = pitch;
        }
    }

    /// <summary>Sets the specified pitch on every source.</summary>
    public void _SetPitchCore( float pitch )
    {
        if( pitch < 0 || groups.Count < 0 )
            return;

        for( int i = 0; i < groups.Count; i++ )
        {
            groups[i].CorePitch = pitch;
        }
    }

    /// <summary>Returns the average volume of all sources.</summary>
    /// <returns>0 if no sources are set.</returns>
    public float GetAverageVolume()
    {
        if( groups.Count < 0 )
            return 0;

        var accumulative = 0f;

        for( int i = 0; i < groups.Count; i++ )
        {
            accumulative += groups[i].ActiveVolume;
        }

        // An empty list divides by 1 and returns 0.
        return accumulative / ( groups.Count == 0 ? 1 : groups.Count );
    }

    /// <summary>Returns the average length of all sources.</summary>
    /// <returns>0 if no sources are set.</returns>
    public float GetAverageLength()
    {
        if( groups.Count < 0 )
            return 0;

        var accumulative = 0f;

        for( int i = 0; i < groups.Count; i++ )
        {
            accumulative += groups[i].GetClipLength();
        }

        return accumulative / ( groups.Count == 0 ? 1 : groups.Count );
    }

    /// <summary>Sets the source time of all the sources.</summary>
    public void SetSourceTimeAll( float time )
    {
        if( time < 0 || groups.Count < 0 )
            return;

        for( int i = 0; i < groups.Count; i++ )
        {
            groups[i].SetSourceTime( time );
        }
    }

    /// <summary>Returns true if all the sources are playing.</summary>
    public bool AreAllPlaying()
    {
        if( groups.Count < 0 )
            return false;

        for( int i = 0; i < groups.Count; i++ )
        {
            if( !groups[i].IsPlaying )
                return false;
        }

        return true;
    }

    /// <summary>Returns true if one of the sources are playing.</summary>
    public bool AreAnyonePlaying()
    {
        if( groups.Count < 0 )
            return false;

        for( int i = 0; i < groups.Count; i++ )
        {
            if( groups[i].IsPlaying )
                return true;
        }

        return false;
    }

    /// <summary>Sets a new random clip on all sources.</summary>
    public void NewRandomizedClip()
    {
        if( groups.Count == 0 )
            return;

        foreach( var group in groups )
        {
            group.RandomizeClip();
        }
    }

    /// <summary>Sets a new random clip and then plays all sources.</summary>
    public void NewRandomizedClipAndPlay( bool restart = false )
    {
        if( groups.Count == 0 )
            return;

        var vRandomization      = UnityEngine.Random.Range( -volumeRange, volumeRange );
        var pRandomization      = UnityEngine.Random.Range( -pitchRange, pitchRange );

        foreach( var group in groups )
        {
            group.RandomizeClip();
            group.SetTempVolumeChangeAmount( vRandomization );
            group.SetTempPitchChangeAmount( pRandomization );

            if( restart )
                group.RestartAndPlay();
            else
                group.Play();
        }
    }

    /// <summary>Updates all list clips. Called when f.e. the total amount of clips in a group increases.</summary>
    public void UpdateListClips()
    {
        // Loop through all the sources.
        foreach( var group in groups )
        {
            group.UpdateGroup();
        }
    }
    #endregion
#endregion

#region Coroutines
    /// <summary>Coroutine to fade up all sources over a specified duration.</summary>
    private IEnumerator CoroutineFadeUp( float duration, float desiredVolume = 0f, bool ignoreIsPlaying = false, bool play = true, bool useCoreVolume = false )
    {
        // Same restore rule as TESTFadeUpAll, but this loop runs backwards, so the first group in
        // the list decides the target.
        var desiredVolumeIsZero = desiredVolume.ApproximatelyEqual( 0f );
        var activeVolumeIsZero = false;

        // First loop through them all to test but also get info on lowest volume in list.
        for( int i = groups.Count - 1; i >= 0; i-- )
        {
            var group = groups[i];

            activeVolumeIsZero = group.ActiveVolume.ApproximatelyEqual( 0f );

            if( desiredVolumeIsZero && !activeVolumeIsZero )
            {
                desiredVolume = group.ActiveVolume;
            }
            else if( desiredVolumeIsZero )
            {
                desiredVolume = 1f;
            }

            if( !group.IsPlaying && !ignoreIsPlaying )
            {
                group.ActiveVolume = 0f;
            }

            if( play && !group.IsPlaying )
            {
                group.Play( 0f );

                // Waits one frame after each group that is started, so a fade over n newly started
                // groups begins about n frames late.
                yield return new WaitForEndOfFrame();
            }
        }

        // The end time is taken after the start-up frames, so the fade itself still lasts the full
        // duration.
        float endTime = Time.time + duration;

        // Second, loop and start fading.
        for( int i = groups.Count - 1; i >= 0; i-- )
        {
            groups[i].fadeVolume.Set( groups[i].ActiveVolume, groups[i].audioType, AudioCoroutine.FadeUp, duration, desiredVolume );
            groups[i].isFading = true;
        }

        // Error check on duration.
        while( Time.time < endTime )
        {
            for( int i = groups.Count - 1; i >= 0; i-- )
            {
                // Tick returns the change for this frame, which is added to the current volume.
                groups[i].ActiveVolume += groups[i].fadeVolume.Tick( groups[i].ActiveVolume );
            }

            yield return new WaitForEndOfFrame();
        }

        // Third, loop and end it off.
        for( int i = groups.Count - 1; i >= 0; i-- )
        {
            // Sets the exact target at the end, so the volume does not stay off because of
            // frame-based steps.
            groups[i].fadeVolume.ActivateDesiredVolume( groups[i], useCoreVolume );
            groups[i].isFading = false;
        }
    }

    /// <summary>Coroutine to fade down all sources over a specified duration.</summary>
    private IEnumerator CoroutineFadeDown( float duration, float desiredVolume = 0, bool stopOnEnd = true, bool useCoreVolume = false )
    {
        float endTime = Time.time + duration;

        // Second, loop and start fading.
        for( int i = groups.Count - 1; i >= 0; i-- )
        {
            groups[i].fadeVolume.Set( groups[i].ActiveVolume, groups[i].audioType, AudioCoroutine.FadeDown, duration, desiredVolume );
            groups[i].isFading = true;
        }

        // Error check on duration.
        while( Time.time < endTime )
        {
            for( int i = groups.Count - 1; i >= 0; i-- )
            {
                groups[i].ActiveVolume += groups[i].fadeVolume.Tick( groups[i].ActiveVolume );
            }

            yield return new WaitForEndOfFrame();
        }

        // Third, loop and end it off.
        for( int i = groups.Count - 1; i >= 0; i-- )
        {
            groups[i].fadeVolume.ActivateDesiredVolume( groups[i], useCoreVolume );
            groups[i].isFading = false;

            // Groups are stopped only when the fade goes to zero or below.
            if( stopOnEnd && desiredVolume <= 0f )
            {
                groups[i].Stop();
            }
        }
    }

    /// <summary>Coroutine to fade all sources over a specified duration.</summary>
    private IEnumerator CoroutineFade( AudioCoroutine fadeDirection, float duration, float desiredVolume, bool useCoreVolume = false )
    {
        float endTime = Time.time + duration;             

        // Second, loop and start fading.
        for( int i = 0; i < groups.Count; i++ )
        {
            groups[i].fadeVolume.Set( groups[i].ActiveVolume, groups[i].audioType, fadeDirection, duration, desiredVolume );
            groups[i].isFading = true;
        }

        // Error check on duration.
        while( Time.time < endTime )
        {
            for( int i = 0; i < groups.Count; i++ )
            {
                groups[i].ActiveVolume += groups[i].fadeVolume.Tick( groups[i].ActiveVolume );
            }

            // Unlike the other fades, this steps once per physics tick, so the step count depends
            // on the fixed timestep.
            yield return new WaitForFixedUpdate();
        }

        // Third, loop and end it off.
        for( int i = 0; i < groups.Count; i++ )
        {
            groups[i].fadeVolume.ActivateDesiredVolume( groups[i], useCoreVolume );
            groups[i].isFading = false;
        }
    }
#endregion
}
