/*
 * Like Light04, but it waits 1 to 3 seconds by default before turning on Light06. Only the first
 * delayed callback to run finds the light still off and acts.
 */
using UnityEngine;

public class Level06b_Light05 : Level06b_LightBase<Level06b_Light06> {

    [SerializeField] float turnOnNextDelayMinSecs = 1;
    [SerializeField] float turnOnNextDelayMaxSecs = 3;


    protected override void TurnOnLight() {
        float delay = Random.Range(turnOnNextDelayMinSecs, turnOnNextDelayMaxSecs);
        DelayedExecution.AddDelayedCallback(delay, () => {
            if (!lightTurnedOn) {
                base.TurnOnLight();
            }
        });
    }

}
