/*
 * Posts a named subtitle collection when the player enters the trigger. It plays from an assigned
 * transform if one is set, otherwise without a position, and only on the first entry unless
 * repeatTrigger is on.
 */
using UnityEngine;

/**
 * \class   TalkTrigger  TalkingTrigger.cs "Assets/Game/Events/TalkingTrigger.cs"
 * \brief   Triggers a collection (or individual) of subtitles.
 */
public class TalkTrigger : EventBase
{
    [SerializeField]
    private PostToScreenType    type;

    [SerializeField, DoNotVerify]
    private Transform           playFromPosition;

    [SerializeField]
    private bool                bypassAudioEffects;

    [SerializeField]
    private float               delay;

    [SerializeField]
    private bool                overridePrevious;

    [SerializeField]
    private bool                repeatTrigger;


	// Internals.
	[SerializeField]
	private string              collectionName = string.Empty;

	private bool                isPlayFromPositionEmpty;
    private bool                enteredOnce;    // Only triggers once if repeatTrigger is false.


    private void Awake()
    {
        // A transform assigned in the Inspector keeps the flag false, which selects the positional
        // overload. Otherwise this object's transform is stored and the flag picks the overload
        // that takes the type.
        if (playFromPosition != null)
            return;

        playFromPosition = gameObject.transform;
        isPlayFromPositionEmpty = true;
    }

    protected override void PlayerEnteredTrigger()
    {
        // enteredOnce is set only after posting, so with repeatTrigger false the first entry plays
        // and every later one returns here.
        if (!repeatTrigger && enteredOnce) return;

        if (isPlayFromPositionEmpty)
        {
            ScreenTextManager.PostToScreen(collectionName, overridePrevious, delay, type, bypassAudioEffects, false);
        }

        else
        {
            ScreenTextManager.PostToScreen(collectionName, playFromPosition, overridePrevious, delay, bypassAudioEffects, false);
        }

        enteredOnce = true;
    }
}
