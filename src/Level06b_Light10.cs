/*
 * Turns on Light11 half a second after the first entry. turningOnLight stops repeated entries in
 * that time from queuing more callbacks.
 */
using UnityEngine;

public class Level06b_Light10 : Level06b_LightBase<Level06b_Light11> {

    bool turningOnLight;


    protected override void TurnOnLight() {
        if (turningOnLight) {
            return;
        }

        turningOnLight = true;
        DelayedExecution.AddDelayedCallback(0.5f, () => {
            base.TurnOnLight();
        });
    }

}
