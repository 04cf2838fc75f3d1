/*
 * Turns the inspector lists on this object into AnimationEvents on the default clip of its
 * Animation component, once per clip, at Start. Each added event names a callback on this class
 * and carries the entry's list index as its int parameter. When the event fires, the callback
 * looks up that entry and acts on it: it fades, plays or stops a PlayerAudioSource, activates or
 * deactivates an AmbiencePlayer, toggles a GameObject, plays or stops another Animation, sends a
 * message, or posts a subtitle through ScreenTextManager. StopAllUpcomingSounds stops every
 * referenced audio source and deactivates every referenced ambience player.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationEvents : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance. A second component whose Animation uses an
    /// already-registered clip adds nothing. It still receives the events added by the first
    /// instance, with indices taken from that instance's lists, so the lists of both must line up.
    /// </summary>
    private static readonly List<AnimationClip> addedAnimationClips = new List<AnimationClip>();
    
    [System.Serializable]
    public class PlayerAudioSourceEvent
    {
        public PlayerAudioSource playerAudioSource;
        public float time;
        public PlayAudioSourceMode playMode;
        /// <summary>
        /// Read only by the FadeUpAll and FadeDownAll modes.
        /// </summary>
        public float fadeDuration;
    }

    public enum PlayAudioSourceMode
    {
        PlayAll,
        StopAll,
        FadeUpAll,
        FadeDownAll
    }

    [System.Serializable]
    public class AmbiencePlayerEvent
    {
        public AmbiencePlayer ambiencePlayer;
        public float time;
        public AmbiencePlayerMode playMode;
    }

    [System.Serializable]
    public class GameObjectToggle
    {
        public GameObject gameobject;
        public float time;
        /// <summary>
        /// Reuses AmbiencePlayerMode to mean show, hide or flip the GameObject.
        /// </summary>
        public AmbiencePlayerMode playMode;
    }

    [System.Serializable]
    public class AnimationTrigger
    {
        public Animation animationComponent;
        public AnimationClip animationClip;
        public AnimationPlayMode animationPlayMode;
        public float time;
    }

    [System.Serializable]
    public class SendMessageEvent
    {
        public MonoBehaviour monoBehaviour;
        public float time;
        /// <summary>
        /// Name of the method invoked through SendMessage on monoBehaviour's GameObject.
        /// </summary>
        public string message = string.Empty;
    }

    [System.Serializable]
    public class SubtitleEvent
    {
        public Transform playFromPosition;
        public float time;
        /// <summary>
        /// Passed to ScreenTextManager.PostToScreen as the subtitle collection to show.
        /// </summary>
        public string collection = string.Empty;
    }

    public enum AmbiencePlayerMode
    {
        Activate,
        Deactivate,
        Toggle
    }

    public enum AnimationPlayMode
    {
        Play,
        Stop,
    }

    [SerializeField]
    public List<PlayerAudioSourceEvent> playerAudioSourceEvents = new List<PlayerAudioSourceEvent>();
    [SerializeField]
    public List<AmbiencePlayerEvent> ambiencePlayerEvents = new List<AmbiencePlayerEvent>();
    [SerializeField]
    public List<GameObjectToggle> gameobjectToggleEvents = new List<GameObjectToggle>();
    [SerializeField]
    public List<AnimationTrigger> animationTriggerEvents = new List<AnimationTrigger>();
    [SerializeField]
    public List<SendMessageEvent> sendMessageEvents = new List<SendMessageEvent>();
    [SerializeField]
    public List<SubtitleEvent> subtitleEvents = new List<SubtitleEvent>();

    // Use this for initialization
    void Start()
    {
        // Returning here keeps a shared clip from collecting duplicate events when several objects
        // use it or Start runs again.
        if (addedAnimationClips.Contains(GetComponent<Animation>().clip))
        {
            return;
        }
        addedAnimationClips.Add(GetComponent<Animation>().clip);
        for (int i = 0; i < playerAudioSourceEvents.Count; i++)
        {
            if (playerAudioSourceEvents[i] == null)
            {
                // A null entry is only logged here; the loop goes on to read it on the next line.
                Debug.Log("PlayerAudioSource + " + i + " is null in AnimationEvents");
            }

            AnimationEvent animationEvent = new AnimationEvent();
            // Each event is placed 0.03 s before its configured time, so an entry at 2.0 s fires
            // at 1.97 s.
            animationEvent.time = playerAudioSourceEvents[i].time - 0.03f;
            animationEvent.functionName = "PlayerAudioSourceCallback";
            // With RequireReceiver, Unity reports an error if no component on this GameObject has
            // the named method.
            animationEvent.messageOptions = SendMessageOptions.RequireReceiver;
            // The list index travels as the event's int parameter and arrives as the callback's
            // index argument.
            animationEvent.intParameter = i;
            GetComponent<Animation>().clip.AddEvent(animationEvent);
        }
        for (int i = 0; i < ambiencePlayerEvents.Count; i++)
        {
            AnimationEvent animationEvent = new AnimationEvent();
            animationEvent.time = ambiencePlayerEvents[i].time - 0.03f;
            animationEvent.functionName = "AmbiencePlayerCallback";
            animationEvent.messageOptions = SendMessageOptions.RequireReceiver;
            animationEvent.intParameter = i;
            GetComponent<Animation>().clip.AddEvent(animationEvent);
        }
        for (int i = 0; i < gameobjectToggleEvents.Count; i++)
        {
            AnimationEvent animationEvent = new AnimationEvent();
            animationEvent.time = gameobjectToggleEvents[i].time - 0.03f;
            animationEvent.functionName = "GameObjectToggleCallback";
            animationEvent.messageOptions = SendMessageOptions.RequireReceiver;
            animationEvent.intParameter = i;
            GetComponent<Animation>().clip.AddEvent(animationEvent);
        }
        for (int i = 0; i < animationTriggerEvents.Count; i++)
        {
            AnimationEvent animationEvent = new AnimationEvent();
            animationEvent.time = animationTriggerEvents[i].time - 0.03f;
            animationEvent.functionName = "AnimationTriggerCallback";
            animationEvent.messageOptions = SendMessageOptions.RequireReceiver;
            animationEvent.intParameter = i;
            GetComponent<Animation>().clip.AddEvent(animationEvent);
        }
        for (int i = 0; i < sendMessageEvents.Count; i++)
        {
            AnimationEvent animationEvent = new AnimationEvent();
            animationEvent.time = sendMessageEvents[i].time - 0.03f;
            animationEvent.functionName = "SendMessageEventCallback";
            animationEvent.messageOptions = SendMessageOptions.RequireReceiver;
            animationEvent.intParameter = i;
            GetComponent<Animation>().clip.AddEvent(animationEvent);
        }
        for (int i = 0; i < subtitleEvents.Count; i++)
        {
            AnimationEvent animationEvent = new AnimationEvent();
            animationEvent.time = subtitleEvents[i].time - 0.03f;
            animationEvent.functionName = "SubtitleEventCallback";
            animationEvent.messageOptions = SendMessageOptions.RequireReceiver;
            animationEvent.intParameter = i;
            GetComponent<Animation>().clip.AddEvent(animationEvent);
        }
    }

    /// <summary>
    /// Handles one PlayerAudioSourceEvent, chosen by its list index, according to its playMode.
    /// </summary>
    void PlayerAudioSourceCallback(int index)
    {
        PlayerAudioSourceEvent playerAudioSourceEvent = playerAudioSourceEvents[index];
        switch (playerAudioSourceEvent.playMode)
        {
            case PlayAudioSourceMode.FadeDownAll:
                playerAudioSourceEvent.playerAudioSource.FadeDownAll(playerAudioSourceEvent.fadeDuration);
                break;
            case PlayAudioSourceMode.FadeUpAll:
                playerAudioSourceEvent.playerAudioSource.FadeUpAll(playerAudioSourceEvent.fadeDuration);
                break;
            case PlayAudioSourceMode.PlayAll:
                // PlayAll picks a new randomized clip before playing rather than replaying the
                // current one.
                playerAudioSourceEvent.playerAudioSource.NewRandomizedClipAndPlay();
                break;
            case PlayAudioSourceMode.StopAll:
                playerAudioSourceEvent.playerAudioSource.StopAll();
                break;
        }
    }

    /// <summary>
    /// Handles one AmbiencePlayerEvent by its list index; Toggle picks Activate or Deactivate from
    /// the player's current IsActive.
    /// </summary>
    void AmbiencePlayerCallback(int index)
    {
        AmbiencePlayerEvent ambiencePlayerEvent = ambiencePlayerEvents[index];
        switch (ambiencePlayerEvent.playMode)
        {
            case AmbiencePlayerMode.Activate:
                ambiencePlayerEvent.ambiencePlayer.Activate();
                break;
            case AmbiencePlayerMode.Deactivate:
                ambiencePlayerEvent.ambiencePlayer.Deactivate();
                break;
            case AmbiencePlayerMode.Toggle:
                if(ambiencePlayerEvent.ambiencePlayer.IsActive)
                {
                    ambiencePlayerEvent.ambiencePlayer.Deactivate();
                }
                else
                {
                    ambiencePlayerEvent.ambiencePlayer.Activate();
                }
                break;
        }
    }

    void GameObjectToggleCallback(int index)
    {
        GameObjectToggle gameobjectToggleEvent = gameobjectToggleEvents[index];
        switch (gameobjectToggleEvent.playMode)
        {
            case AmbiencePlayerMode.Activate:
                gameobjectToggleEvent.gameobject.SetActive(true);
                break;
            case AmbiencePlayerMode.Deactivate:
                gameobjectToggleEvent.gameobject.SetActive(false);
                break;
            case AmbiencePlayerMode.Toggle:
                // The toggle reads activeInHierarchy, not activeSelf: an object that is active
                // itself but under an inactive parent counts as off and gets SetActive(true),
                // which changes nothing visible.
                gameobjectToggleEvent.gameobject.SetActive(!gameobjectToggleEvent.gameobject.activeInHierarchy);
                break;
        }
    }

    void AnimationTriggerCallback(int index)
    {
        AnimationTrigger animationTrigger = animationTriggerEvents[index];
        switch (animationTrigger.animationPlayMode)
        {
            case AnimationPlayMode.Play:
                // Play replaces the target's default clip before playing it, so a later Stop with
                // the same clip matches.
                animationTrigger.animationComponent.clip = animationTrigger.animationClip;
                animationTrigger.animationComponent.Play();
                break;
            case AnimationPlayMode.Stop:
                // Stops only when the target's default clip is still this entry's clip, so a clip
                // switched in by another trigger keeps playing.
                if (animationTrigger.animationComponent.clip == animationTrigger.animationClip)
                {
                    animationTrigger.animationComponent.Stop();
                }
                break;
        }
    }

    void SendMessageEventCallback(int index)
    {
        SendMessageEvent sendMessageEvent = sendMessageEvents[index];
        // SendMessage with only a name uses RequireReceiver, so a missing method is reported as an
        // error.
        sendMessageEvent.monoBehaviour.SendMessage(sendMessageEvent.message);
    }

    void SubtitleEventCallback(int index)
    {
        SubtitleEvent subtitleEvent = subtitleEvents[index];
        // Without a position the subtitle is posted through the overload that takes only the
        // collection.
        if (subtitleEvent.playFromPosition == null)
        {
            ScreenTextManager.PostToScreen(subtitleEvent.collection);
        }
        else
        {
            ScreenTextManager.PostToScreen(subtitleEvent.collection, subtitleEvent.playFromPosition);
        }
    }

    /// <summary>
    /// The events already added to the clip stay in place, so they can still fire after this call
    /// and start sounds again.
    /// </summary>
    public void StopAllUpcomingSounds()
    {
        foreach (PlayerAudioSourceEvent playAudioSourceEvent in playerAudioSourceEvents)
        {
            playAudioSourceEvent.playerAudioSource.StopAll();
        }

        foreach (AmbiencePlayerEvent ambiencePlayerEvent in ambiencePlayerEvents)
        {
            ambiencePlayerEvent.ambiencePlayer.Deactivate();
        }
    }
}
