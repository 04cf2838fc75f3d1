/*
 * Generic base for the chained trigger lights, where each link holds the next light's component.
 * When the player's rigidbody enters while this light is still off, TurnOnLight enables the next
 * object's Light and plays its turn-on sound through the scene's Level06bEvent01_Lights.
 * Subclasses override TurnOnLight to delay this or add events, then call the base version. The
 * base version is what sets lightTurnedOn.
 */
using UnityEngine;

public class Level06b_LightBase<NextLightType> : MonoBehaviour where NextLightType : MonoBehaviour {

    [SerializeField]
    protected NextLightType nextLight;

    protected Rigidbody player;
    protected Level06bEvent01_Lights lightSounds;
    protected AudioSource audioSource;
    protected bool lightTurnedOn;


    protected virtual void OnEnable() {
        player = AssetManager.Player.GetComponent<Rigidbody>();
        lightSounds = Find.FirstInScene<Level06bEvent01_Lights>();
        // nextLight must be assigned before the component is enabled. The sound plays from the
        // next light's AudioSource, not this one.
        audioSource = nextLight.GetComponent<AudioSource>();
    }


    protected void OnTriggerEnter(Collider collider) {
        if (!lightTurnedOn && collider.attachedRigidbody == player) {
            TurnOnLight();
        }
    }

    protected virtual void TurnOnLight() {
        nextLight.GetComponent<Light>().enabled = true;
        lightSounds.PlayTurnOnSound(audioSource);
        lightTurnedOn = true;
    }
}
