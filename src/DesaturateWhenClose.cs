/*
 * Switches on the camera's dark ScaryFx when the player enters the trigger, and calls
 * DisableScaryFx(3) both when the player leaves and when this component is disabled.
 */
using UnityEngine;

public class DesaturateWhenClose : EventBase
{
    protected override void PlayerEnteredTrigger()
    {
        base.PlayerEnteredTrigger();
        AssetManager.CameraBehaviour.ScaryFx(1, ScaryFXDistortAndOverlay.DistortionType.Dark, true, 0.25f, 0.50f);
    }

    protected override void PlayerExitedTrigger()
    {
        base.PlayerExitedTrigger();
        AssetManager.CameraBehaviour.DisableScaryFx(3);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        AssetManager.CameraBehaviour.DisableScaryFx(3);
    }

}
