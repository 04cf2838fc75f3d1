/*
 * Posts a named text collection to the screen when the player enters this trigger, through
 * EventBase's PlayerEnteredTrigger. Awake chooses between the overload that takes a position and
 * the one that takes a type. enteredOnce limits it to one post unless repeatTrigger is set.
 */
using UnityEngine;

public class PostTextToScreenTrigger : EventBase
{
    [SerializeField]
    private PostToScreenType type;

    [SerializeField]
    [DoNotVerify]
    private Transform playFromPosition;

    [SerializeField]
    private string collectionName = string.Empty;

    [SerializeField]
    private bool bypassAudioEffects;

    [SerializeField]
    private bool hideText;

    [SerializeField]
    private float delay;

    [SerializeField]
    private bool overrideOther;

    [SerializeField]
    private bool repeatTrigger;

    private bool isPlayFromPositionEmpty;

    private bool enteredOnce;

    private void Awake()
    {
        this.gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");

        // An inspector-assigned playFromPosition keeps the flag false; otherwise the object's own
        // transform is stored and the type-based overload is chosen.
        if (this.playFromPosition != null)
        {
            return;
        }

        this.playFromPosition = this.gameObject.transform;
        this.isPlayFromPositionEmpty = true;
    }

    protected override void PlayerEnteredTrigger()
    {
        if (!this.repeatTrigger && this.enteredOnce)
        {
            return;
        }

        if (this.isPlayFromPositionEmpty)
        {
            ScreenTextManager.PostToScreen(collectionName, overrideOther, delay, type, bypassAudioEffects, hideText);
        }
        else
        {
            ScreenTextManager.PostToScreen(collectionName, playFromPosition, overrideOther, delay, bypassAudioEffects, hideText);
        }

        this.enteredOnce = true;
    }
}
