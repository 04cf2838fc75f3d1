/*
 * Turns on Light05 after a random wait of 2 to 4 seconds by default. A float Random.Range can
 * return either bound, and the lightTurnedOn check drops callbacks queued by repeated entries.
 */
using UnityEngine;

public class Level06b_Light04 : Level06b_LightBase<Level06b_Light05> {

    [SerializeField] float turnOnNextDelayMinSecs = 2;
    [SerializeField] float turnOnNextDelayMaxSecs = 4;


    protected override void TurnOnLight() {
        float delay = Random.Range(turnOnNextDelayMinSecs, turnOnNextDelayMaxSecs);
        DelayedExecution.AddDelayedCallback(delay, () => {
            if (!lightTurnedOn) {
                base.TurnOnLight();
            }
        });
    }
}
