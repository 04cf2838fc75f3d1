/*
 * Watches the player's raycaster for a click on this object's rigidbody, then sends functionName
 * to target once. Revert rearms it.
 */
using UnityEngine;

/// <summary>
/// Send the message when the user clicks this game object, or a collider attached to it.
/// </summary>
public class TouchAndSendMessage : MonoBehaviourBase {
    public string functionName = "ContinueEvent01";
    public GameObject target;
    public bool sendRigidbody;
    private PlayerRaycaster raycaster;
    private bool hasBeenActivated;

    void Start() {
        // The player is looked up only once. If it has no raycaster, Update never does anything.
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
    }

    void Update() {
        if (hasBeenActivated || raycaster == null) return;

        // Passes this object's own Rigidbody, and TryClickObject's result alone decides whether to
        // activate.
        if (raycaster.TryClickObject(GetComponent<Rigidbody>()))
            SendTouchMessage();
    }

    void SendTouchMessage() {
        // Set before sending, so the message fires only once until Revert clears it.
        hasBeenActivated = true;
        // DontRequireReceiver means nothing is reported if target has no method with that name.
        if (!sendRigidbody)
            target.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
        else
            target.SendMessage(functionName, gameObject.GetComponent<Rigidbody>(), SendMessageOptions.DontRequireReceiver);
    }

    public override void Revert() {
        hasBeenActivated = false;
    }
}
