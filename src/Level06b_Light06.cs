/*
 * Waits a random 3 to 5 seconds by default, then turns on Light07. Re-entering during the wait
 * only queues callbacks that the lightTurnedOn check makes harmless.
 */
using UnityEngine;

public class Level06b_Light06 : Level06b_LightBase<Level06b_Light07> {

    [SerializeField] float turnOnNextDelayMinSecs = 3f;
    [SerializeField] float turnOnNextDelayMaxSecs = 5;


    protected override void TurnOnLight() {
        float delay = Random.Range(turnOnNextDelayMinSecs, turnOnNextDelayMaxSecs);
        DelayedExecution.AddDelayedCallback(delay, () => {
            if (!lightTurnedOn) {
                base.TurnOnLight();
            }
        });
    }

}
