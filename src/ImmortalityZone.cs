/*
 * Turns SpawnManager god mode on while the player is inside this trigger and off on exit, but only
 * while this component is enabled.
 */
using UnityEngine;

public class ImmortalityZone : EventBase
{

    protected override void PlayerEnteredTrigger()
    {
        if (!enabled)
        {
            return;
        }

        SpawnManager.GodMode = true;
    }

    protected override void PlayerExitedTrigger()
    {
        if (!enabled)
        {
            return;
        }

        SpawnManager.GodMode = false;
    }

}
