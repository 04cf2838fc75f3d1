/*
 * Turns on Light10 after a random wait of 2 to 3 seconds by default. Before that, it switches off
 * whichever of the two Light08 lamps are still lit, each with the off sound at its position.
 */
using UnityEngine;

public class Level06b_Light09 : Level06b_LightBase<Level06b_Light10> {

    [SerializeField]
    Level06b_Light08 light08_1;
    [SerializeField]
    Level06b_Light08 light08_2;
    [SerializeField] float turnOnNextDelayMinSecs = 2;
    [SerializeField] float turnOnNextDelayMaxSecs = 3;


    protected override void OnEnable() {
        base.OnEnable();
    }


    protected override void TurnOnLight() {
        // Checking enabled first means the off sound plays only for a lamp that is actually lit,
        // never for one already dark.
        if (light08_1.GetComponent<Light>().enabled) {
            AudioSource.PlayClipAtPoint(lightSounds.lightOffSound, light08_1.transform.position);
            light08_1.GetComponent<Light>().enabled = false;
        }
        if (light08_2.GetComponent<Light>().enabled) {
            AudioSource.PlayClipAtPoint(lightSounds.lightOffSound, light08_2.transform.position);
            light08_2.GetComponent<Light>().enabled = false;
        }

        float delay = Random.Range(turnOnNextDelayMinSecs, turnOnNextDelayMaxSecs);
        // lightTurnedOn is set only when the base runs, so repeated entries during the wait queue
        // callbacks that this check turns into no-ops.
        DelayedExecution.AddDelayedCallback(delay, () => {
            if (!lightTurnedOn) {
                base.TurnOnLight();
            }
        });
    }

}
