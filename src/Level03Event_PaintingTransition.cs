/*
 * Applies desaturation and a screen distortion while the player is inside the trigger. Update sets
 * the desaturation amount from the player's x offset to the trigger centre.
 */
using UnityEngine;

public class Level03Event_PaintingTransition : EventBase
{
    private Desaturate desaturate;

    private float maxDist = 0;

    private bool insideTrigger = false;

    private void Start()
    {
        // Half of the object's x scale. This matches the half-width only if the trigger's extent
        // comes from the scale.
        maxDist = transform.localScale.x * 0.5f;
        desaturate = AssetManager.CameraBehaviour.transform.GetComponent<Desaturate>();
    }

    protected override void PlayerEnteredTrigger()
    {
        desaturate.enabled = true;
        AssetManager.CameraBehaviour.ScaryFx(0, ScaryFXDistortAndOverlay.DistortionType.Ellipse, false, 0, 0);

        insideTrigger = true;
    }

    protected override void PlayerExitedTrigger()
    {
        desaturate.enabled = false;
        AssetManager.CameraBehaviour.DisableScaryFx(1);

        insideTrigger = false;
    }

    private void Update()
    {
        if (insideTrigger)
        {
            // The offset is the trigger's x minus the player's x. With an x scale of 10 (maxDist
            // 5), a player 2.5 units below the centre gives 0.5, and a player on the other side
            // gives a negative value.
            float dist = (transform.position.x - AssetManager.Player.transform.position.x) / maxDist;
            Debug.LogWarning("Update script! Doesn't call distortion & desaturation the right way.");
            desaturate.amount = dist;
        }
    }
}
