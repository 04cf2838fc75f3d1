/*
 * Plays the FlashLightTurnOff animation through DelayedExecution, with 8 as the delay argument.
 */
using UnityEngine;

public class FlashLight : MonoBehaviour {
    private void TurnOff()
    {
        DelayedExecution.AddDelayedCallback(8, () =>
        {
            GetComponent<Animation>().Play("FlashLightTurnOff");
        }, false, DelayedExecution.Mode.Normal);
    }
}
