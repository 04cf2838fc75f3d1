/*
 * Turns on Light03 turnOnNextDelaySecs seconds after the player enters. Repeated entries queue
 * extra callbacks, but the lightTurnedOn check lets only the first act.
 */
using UnityEngine;

public class Level06b_Light02 : Level06b_LightBase<Level06b_Light03> {

    [SerializeField] float turnOnNextDelaySecs = 5;


    protected override void TurnOnLight() {
        DelayedExecution.AddDelayedCallback(turnOnNextDelaySecs, () => {
            if (!lightTurnedOn) {
                base.TurnOnLight();
            }
        });
    }

}
