/*
 * Posts a named text collection to the screen when the player looks at this object, using the
 * LookingAt event of the required TriggerWhenLookat. Awake sets the layer and picks the playback
 * source. OnEnable and OnDisable attach and detach the handler. The handler posts once, or every
 * time if repeatTrigger is set.
 */
using UnityEngine;

[RequireComponent(typeof(TriggerWhenLookat))]
public class PostTextToScreenLookAt : EventBase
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
    private bool dontShowSubtitles;

    [SerializeField]
    private float delay;

    [SerializeField]
    private bool overrideOther;

    [SerializeField]
    private bool repeatTrigger;

    private bool isPlayFromPositionEmpty;

    private bool enteredOnce;

    private void Awake ()
    {
        this.gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");

        // Subscribed in OnEnable and removed in OnDisable, so a disable followed by another
        // enable subscribes again.

        if (this.playFromPosition != null)
        {
            // An inspector-assigned position is kept and the flag stays false, so the overload
            // taking a position is used.
            return;
        }

        // With no position assigned, the object's own transform fills the field and the flag
        // selects the overload that takes the type instead.
        this.playFromPosition = this.gameObject.transform;
        this.isPlayFromPositionEmpty = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.gameObject.GetComponent<TriggerWhenLookat>().LookingAt += this.PlayerLookAtTrigger;
    }

    protected override void OnDisable() {
        this.gameObject.GetComponent<TriggerWhenLookat>().LookingAt -= this.PlayerLookAtTrigger;
    }

    private void PlayerLookAtTrigger()
    {
        // enteredOnce is set after the first post, so without repeatTrigger every later look is
        // ignored.
        if (!this.repeatTrigger && this.enteredOnce)
        {
            return;
        }

        if (this.isPlayFromPositionEmpty)
        {
            ScreenTextManager.PostToScreen(collectionName, overrideOther, delay, type, bypassAudioEffects, dontShowSubtitles);            
        }
        else
        {
            ScreenTextManager.PostToScreen(collectionName, playFromPosition, overrideOther, delay, bypassAudioEffects, dontShowSubtitles);
        }

        this.enteredOnce = true;
    }
}
