using UnityEngine;

// Lamp that toggles on/off off entering
public class TriggerEnableLights : EventBase
{
    private enum LightState
    {
        Disabled = 0,
        Enabled = 1,
        Toggle = 2
    }

    [SerializeField]
    private bool triggerOnExit = false; // does the light get turned on when we exit the collider?

    [SerializeField]
    private bool triggerOnce = true; // can we trigger the light once? 

    [SerializeField]
    private bool triggerOnEnter = true; // we can trigger the light by entering

    [SerializeField]
    private Light[] lightsToAffect; // reference to all the bulbs
    [SerializeField]
    private LightState newLightState; // disabled, enabled or toggle

    [SerializeField, DoNotVerify]
    private PlayerAudioSource lightswitchAudio;

    [SerializeField]
    private bool setLightsToOppositeStateOnStart = false;

    protected override void OnEnable()
    {
        base.OnEnable();

        // An empty array only logs a warning; a null array would throw here.
        if (lightsToAffect.Length == 0)
        {
            Debug.LogWarning("TriggerEnableLights is affecting 0 lights!", gameObject);
        }

        // Runs on every enable, so re-enabling reapplies the opposite-state setup.
        InitializeLights();
    }

    // callback - player is inside the collider
    protected override void PlayerEnteredTrigger()
    {
        // triggerOnce selects the once callbacks and the plain callbacks for the rest, so each
        // event acts through only one of them.
        if (triggerOnce || !triggerOnEnter)
            return;

        ToggleLights();
    }

    // callback - player went outside the collider
    protected override void PlayerExitedTrigger()
    {
        // when set, turn on light when player leaves the collider
        if (triggerOnce || !triggerOnExit)
            return;

        ToggleLights();
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        if (!triggerOnce || !triggerOnEnter)
            return;

        this.ToggleLights();
    }

    protected override void PlayerExitedTriggerOnce()
    {
        // when set, turn on light when player leaves the collider
        if (!triggerOnce || !triggerOnExit)
            return;

        ToggleLights();
    }

    // changes the lightning depending on it's previous state
    // used for lights that enable/disable depending on single triggers
    private void ToggleLights()
    {
        foreach (var light in lightsToAffect)
        {
            if (light == null)
            {
                if (Debug.isDebugBuild)
                    Debug.LogWarning("Missing reference to light!", gameObject);
                continue;
            }
            // Toggle flips each light on its own, so lights that start in mixed states stay mixed.
            if (this.newLightState == LightState.Toggle)
                light.enabled = !light.enabled;
            else
                light.enabled = this.newLightState == LightState.Enabled;

            // Inside the loop, so the switch sound is played once per light affected.
            AudioManager.CheckAndPlay(this.lightswitchAudio);
        }
    }

    private void InitializeLights()
    {
        // Lights start in the opposite of the target state so the trigger visibly changes them;
        // toggle has no opposite and is skipped.
        if (!setLightsToOppositeStateOnStart || newLightState == LightState.Toggle ||
            lightsToAffect.Length == 0)
            return;

        bool state = false;

        if (this.newLightState == LightState.Enabled)
            state = false;

        else if (this.newLightState == LightState.Disabled)
            state = true;

        foreach (var light in lightsToAffect)
        {
            if (light == null)
            {
                if (Debug.isDebugBuild)
                    Debug.LogWarning("Missing reference to light!", gameObject);
                continue;
            }

            light.enabled = state;
        }
    }
}
