/*
 * Lights the two Light08 lamps one after the other from a coroutine. This class stands outside the
 * LightBase chain because it has two successors. Each lamp comes on with its turn-on sound through
 * the scene's Level06bEvent01_Lights.
 */
using System.Collections;
using UnityEngine;

public class Level06b_Light07 : MonoBehaviour {

    [SerializeField]
    Level06b_Light08 nextLightA;
    [SerializeField]
    Level06b_Light08 nextLightB;

    Rigidbody player;
    Level06bEvent01_Lights lightSounds;
    bool lightTurnedOn;
    bool turningOnLights;


    protected virtual void OnEnable() {
        player = AssetManager.Player.GetComponent<Rigidbody>();
        lightSounds = (Level06bEvent01_Lights)FindObjectOfType(typeof(Level06bEvent01_Lights));
    }


    protected void OnTriggerEnter(Collider collider) {
        // turningOnLights blocks re-entry while the coroutine runs, and lightTurnedOn blocks it
        // afterwards. Together they start the sequence at most once.
        if (!lightTurnedOn && !turningOnLights && collider.attachedRigidbody == player) {
            StartCoroutine(TurnOnLight());
        }
    }


    IEnumerator TurnOnLight() {
        turningOnLights = true;

        // The gaps are fixed. Lamp A lights 2 seconds after entry and lamp B 4 seconds after.
        yield return new WaitForSeconds(2);
        nextLightA.GetComponent<Light>().enabled = true;
        lightSounds.PlayTurnOnSound(nextLightA.GetComponent<AudioSource>());

        yield return new WaitForSeconds(2);
        nextLightB.GetComponent<Light>().enabled = true;
        lightSounds.PlayTurnOnSound(nextLightB.GetComponent<AudioSource>());

        turningOnLights = false;
        lightTurnedOn = true;
    }

}
