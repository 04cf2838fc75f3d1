/*
 * Starts or stops gamepad vibration from trigger callbacks. toggleOnce sends player events to the
 * once-only callbacks when it is set, and to the repeated ones when it is not. A non-empty
 * activationObjects list turns off all player callbacks, so then only listed rigidbodies act.
 * enteredTrigger and exitedTrigger limit those rigidbodies to one change per direction while
 * toggleOnce is set.
 */
using UnityEngine;

/// <summary>
/// Starts or stops gamepad vibration when the trigger is entered or exited.
/// </summary>
public class TriggerControllerVibration : EventBase
{
    [System.Serializable]
    private enum State
    {
        Start = 1,
        Stop = 2
    }

    [SerializeField]
    private bool onTriggerExit = false; // changes vibration on exit

    [SerializeField]
    private System.Collections.Generic.List<Rigidbody> activationObjects = new System.Collections.Generic.List<Rigidbody>(); // list of objects that can change vibration

    [SerializeField]
    private State newState = State.Start;
    [SerializeField]
    private bool toggleOnce = true;

    [SerializeField]
    private bool onTriggerEnter = true; // changes vibration on enter

    // used to make sure that we do not toggle the same thing multiple times
    private bool enteredTrigger = false;
    private bool exitedTrigger = false;

    [SerializeField]
    GamepadVibration.VibrationSettings vibrationSettings = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1.0f, 0, false, null);

    protected override void PlayerEnteredTrigger()
    {
        // The repeated player path acts only when toggleOnce is off and no rigidbodies are listed.
        if (toggleOnce || !onTriggerEnter || activationObjects.Count > 0)
        {
            return;
        }

        ChangeVibration();
    }


    protected override void PlayerEnteredTriggerOnce()
    {
        // The once-only player path: toggleOnce must be set and the list empty.
        if (!toggleOnce || !onTriggerEnter || activationObjects.Count > 0)
        {
            return;
        }

        ChangeVibration();
    }

    protected override void PlayerExitedTrigger()
    {
        if (toggleOnce || !onTriggerExit || activationObjects.Count > 0)
        {
            return;
        }

        ChangeVibration();
    }

    protected override void PlayerExitedTriggerOnce()
    {
        if (!toggleOnce || !onTriggerExit || activationObjects.Count > 0)
        {
            return;
        }

        ChangeVibration();
    }

    protected override void OtherEnteredTrigger(Collider collider)
    {
        // Colliders without a rigidbody are rejected first, so Contains is never asked about null.
        if (collider == null || collider.attachedRigidbody == null || !onTriggerEnter || 
            (toggleOnce && enteredTrigger) || activationObjects.Count == 0 || !activationObjects.Contains(collider.attachedRigidbody))
        {
            return;
        }

        enteredTrigger = true;
        ChangeVibration();
    }

    protected override void OtherExitedTrigger(Collider collider)
    {
        // The same filter as entering, but tracked with exitedTrigger so the exit direction fires
        // independently.
        if (collider == null || collider.attachedRigidbody == null || !onTriggerExit || 
            (toggleOnce && exitedTrigger) || activationObjects.Count == 0 || !activationObjects.Contains(collider.attachedRigidbody))
        {
            return;
        }

        exitedTrigger = true;
        ChangeVibration();
    }

    private void ChangeVibration()
    {
        // The enum has no zero member, so a stored value outside Start and Stop does nothing here.
        switch (newState)
        {
            case State.Start:
                GamepadVibration.SetVibration(vibrationSettings);
                break;
            case State.Stop:
                // Stops vibration with an argument of 0 and does not use vibrationSettings.
                GamepadVibration.StopVibration(0);
                break;
        }
    }
}
