/*
 * Starts an angular camera shake from serialized shake data when the player, or a listed
 * rigidbody, enters or leaves the trigger. repeatTrigger selects whether the repeated or the
 * once-only player callbacks act. triggeredEnter and triggeredExit let each once-only direction
 * fire one time. The rigidbody callbacks are ignored while triggerObjects is empty and match on
 * the collider's attached rigidbody.
 */
using UnityEngine;

[AddComponentMenu("Obvaria/Triggers/Camera Shake Trigger")]
public class TriggerCameraShake : EventBase
{
    [SerializeField]
    private bool repeatTrigger = false;

    [SerializeField]
    private CameraShake.CameraShakeData cameraShakeData;

    [SerializeField]
    private bool onTriggerExit = false; // shakes on exit

    [SerializeField]
    private bool onTriggerEnter = true; // shakes on enter

    [SerializeField]
    private System.Collections.Generic.List<Rigidbody> triggerObjects = new System.Collections.Generic.List<Rigidbody>(); // list of objects that can fire script

    private bool triggeredEnter = false;
    private bool triggeredExit = false;

    public void Start()
    {
        // if neither 'onTriggerEnter' or 'onTriggerExit' is checked
        // then set enter to true
        if (!onTriggerEnter && !onTriggerExit)
            onTriggerEnter = true;
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        // Fires only once per component, and only when repeat mode is off and the enter direction
        // is enabled.
        if (repeatTrigger || triggeredEnter || !onTriggerEnter)
            return;

        triggeredEnter = true;
        this.ActivateShake();
    }

    protected override void PlayerEnteredTrigger()
    {
        // Repeat mode fires on every entry. The flag set below matters only to the once-only and
        // rigidbody checks.
        if (!repeatTrigger)
            return;

        if (!onTriggerEnter)
            return;

        triggeredEnter = true;
        this.ActivateShake();
    }

    protected override void OtherEnteredTrigger(Collider collider)
    {
        // check attachedRigidbody
        if (this.triggerObjects.Count == 0)
            return;
        // With repeatTrigger off, a prior enter from either the player or a listed rigidbody
        // blocks this one.
        if ((repeatTrigger == false && this.triggeredEnter) || !this.onTriggerEnter)
            return;
        if (!this.Exists(collider))
            return;

        triggeredEnter = true;
        this.ActivateShake();
    }

    protected override void PlayerExitedTriggerOnce()
    {
        if (repeatTrigger || triggeredExit || !onTriggerExit)
            return;

        triggeredExit = true;
        this.ActivateShake();
    }

    protected override void PlayerExitedTrigger()
    {
        if (!repeatTrigger)
            return;

        if (!onTriggerExit)
            return;

        triggeredExit = true;
        this.ActivateShake();
    }

    protected override void OtherExitedTrigger(Collider collider)
    {
        // check attachedRigidbody
        if (this.triggerObjects.Count == 0)
            return;
        // Exit uses its own flag, so one enter and one exit can each fire in once-only mode.
        if ((repeatTrigger == false && this.triggeredExit) || !this.onTriggerExit)
            return;
        if (!this.Exists(collider))
            return;

        triggeredExit = true;
        this.ActivateShake();
    }

    /// <summary>
    /// A linear scan of the list, true on the first rigidbody that matches.
    /// </summary>
    private bool Exists(Collider collider)
    {
        foreach (Rigidbody item in this.triggerObjects)
        {
            if (item == collider.attachedRigidbody)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Public, so other code can start the same shake without the trigger.
    /// </summary>
    public void ActivateShake()
    {
        AssetManager.CameraBehaviour.CameraShakeAngular(this.cameraShakeData);
    }
}
