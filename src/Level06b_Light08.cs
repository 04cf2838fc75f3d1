/*
 * Two Light08 instances each reference the other. The first one the player reaches plays the
 * monster sound at veryClose and switches its own Light off. The second sees the first flagged and
 * turns on Light09 through the base class.
 */
using UnityEngine;

public class Level06b_Light08 : Level06b_LightBase<Level06b_Light09> {

    [SerializeField]
    Level06b_Light08 otherLight08;
    [SerializeField]
    Level06b_Light07 previousLight;
    [SerializeField]
    AudioClip monsterSound;
    [SerializeField]
    Transform veryClose;

    bool hasPlayerEnteredTrigger;


    protected override void OnEnable() {
        base.OnEnable();
    }


    protected override void TurnOnLight() {
        hasPlayerEnteredTrigger = true;
        previousLight.enabled = false;
        // C# allows reading the other instance's private field because both objects are of the
        // same class.
        if (!otherLight08.hasPlayerEnteredTrigger) {
            AudioSource.PlayClipAtPoint(monsterSound, veryClose.position);
            GetComponent<Light>().enabled = false;
            return;
        } else {
            base.TurnOnLight();
        }
    }

}
