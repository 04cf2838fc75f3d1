/*
 * Toggles every object in lights when the player is inside this event's trigger and clicks
 * clickableObject. LightsOn starts from whether the first light is active and flips on each
 * toggle.
 */
using UnityEngine;

[SelectionBase]
public class LevelDLC_Lightswitch_Click : EventBase
{
    #region Serialize Fields

    [SerializeField]
    public GameObject[] lights;

    [SerializeField]
    private Rigidbody clickableObject;

    [SerializeField]
    [DoNotVerify]
    private PlayerAudioSource clickAudio;

    #endregion

    public bool LightsOn { get; private set; }

    private bool coolDown;
    private PlayerRaycaster raycaster;

    protected override void OnEnable()
    {
        // Reads lights[0], so the array needs at least one entry.
        LightsOn = lights[0].activeInHierarchy;
        base.OnEnable();

        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
    }

    private void Update()
    {
        // The click is only tested when the player is in the trigger and no cooldown is running.
        if (IsPlayerInTrigger && !coolDown && raycaster.TryClickObject(clickableObject))
        {
            ToggleLights();

            // Add cooldown to avoid double-clicking
            coolDown = true;
            DelayedExecution.AddDelayedCallback(0.4f, () => coolDown = false);
        }
    }

    public void ToggleLights()
    {
        if (clickAudio != null)
        {
            clickAudio.PlayAll();
        }

        foreach (GameObject light in lights)
        {
            // Each light is flipped from its own state, so lights that start mixed stay mixed
            // while LightsOn simply flips.
            light.SetActive(!light.activeInHierarchy);
        }

        LightsOn = !LightsOn;
    }
}
