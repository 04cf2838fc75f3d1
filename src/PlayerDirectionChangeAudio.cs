using System;
using System.Collections.Generic;
using UnityEngine;
using Obvaria;

[AddComponentMenu( "Obvaria/Special/Player Direction Change Audio" )]
public class PlayerDirectionChangeAudio : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance of this component shares the one animation that last started
    /// audio.
    /// </summary>
    private static string playingAnimation = string.Empty;

    /// <summary>Link to player animation component.</summary>
    private Animation player;

    /// <summary>List of all the animation and audio combinations.</summary>
    public List<AnimationAudioCombination> combinationList = new List<AnimationAudioCombination>();

    #region Public Classes
    [Serializable]
    public class AnimationInformation
    {
        public string name;
        [HideInInspector]
        public bool played;
    }

    [Serializable]
    public class AnimationAudioCombination
    {
        /// <summary>Animations to play the audio from.</summary>
        public AnimationInformation[] affectedAnimations;

        /// <summary>Audio source to play from.</summary>
        public PlayerAudioSource source;

        /// <summary>
        /// A negative value means the source's volume or pitch is left as it is.
        /// </summary>
        public float volume = -1f;
        public float pitch = -1f;
    }
    #endregion

    /// <summary>Unity callback function called first.</summary>
    private void Start()
    {
        player = AssetManager.Player.GetComponent<Animation>();
    }

    /// <summary>Unity callback function called after Start() every frame.</summary>
    private void Update()
    {
        foreach( var combination in combinationList ) // Loop combinations.
        {
            foreach( var animation in combination.affectedAnimations ) // Loop all animations within the combination.
            {
                // The animation counts as active only once it has run past 0.1 seconds, which
                // skips brief blends.
                if( player.GetClip( animation.name ) != null && player[animation.name].enabled && player[animation.name].time > 0.1f )
                {
                    if( !animation.played && combination.source != null )
                    {
                        // Set parameters.
                        if( combination.volume >= 0f )
                            combination.source.SetVolumeAll( combination.volume );

                        if( combination.pitch >= 0f )
                            combination.source.SetPitchAll( combination.pitch );

                        animation.played = true;
                        
                        // Make sure the sources aren't still playing, some animations may be interrupted quickly and can cause the audio to play multiple times when it shouldn't.
                        // Could also do this just on the animations, but we might have more animations triggering the audio.
                        if( string.IsNullOrEmpty( playingAnimation ) || !string.IsNullOrEmpty( playingAnimation ) && player[playingAnimation].weight < player[animation.name].weight && !combination.source.AreAnyonePlaying() )
                        {
                            playingAnimation = animation.name;
                            combination.source.PlayAll();
                        }
                    }
                }
                else
                {
                    if( animation.played )
                    {
                        // The owning animation is released only when its weight reaches about
                        // zero. Any other animation just resets its played flag.
                        if( animation.name != playingAnimation || animation.name == playingAnimation && player[playingAnimation].weight.ApproximatelyEqual( 0f, 0.001f ) )
                        {
                            if( animation.name == playingAnimation )
                                playingAnimation = string.Empty;

                            animation.played = false;
                        }
                    }
                }
            }
        }
    }
}
