/*
 * Turns on Light04 at once. It also plays that light's Animation and its AudioSource directly
 * instead of going through lightSounds.
 */
using UnityEngine;

public class Level06b_Light03 : Level06b_LightBase<Level06b_Light04> {


    protected override void OnEnable() {
        base.OnEnable();
    }


    protected override void TurnOnLight() {
        nextLight.GetComponent<Light>().enabled = true;
        nextLight.GetComponent<Animation>().Play();
        audioSource.Play();
        lightTurnedOn = true;
    }

}
