/*
 * Turns trigger enter and exit events into a message sent to target. It filters by which rigidbody
 * must be involved, whether enter, exit or both count, and whether it fires only once. The player
 * handlers act only when the configured rigidbody is the player's. The other-collider handlers act
 * only when it is not the player's and matches the collider's rigidbody. SendMessage chooses the
 * payload from the two send flags, and Revert rearms a once-only trigger.
 */
using UnityEngine;

/// <summary>
/// Script placed on a gameObject that will send messages to a target gameObject.
/// </summary>
public class TriggerAndSendMessage : EventBase {
    public GameObject target;
    public string functionName = "ContinueEvent01";
    public bool sendTriggerName;
    public bool sendTriggerType;

    [SerializeField]
    private Trigger trigger = new Trigger();
    private bool hasBeenActivated;

    void Awake() {
        // Don't want to check the layer on each Update if it's not needed.
        if (trigger.triggerObject == AssetManager.Player.GetComponent<Rigidbody>())
            gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
    }

    void Start() {
        // Forces the collider into trigger mode so overlaps raise trigger events rather than
        // physical collisions.
        if (!(GetComponent<Collider>().isTrigger))
            GetComponent<Collider>().isTrigger = true;
        // An empty trigger object defaults to the player here. Awake runs first, so the
        // player-only layer is applied only when the player was assigned in the inspector.
        if (trigger.triggerObject == null)
            trigger.triggerObject = AssetManager.Player.GetComponent<Rigidbody>();
    }

    protected override void OtherEnteredTrigger(Collider collider) {
        base.OtherEnteredTrigger(collider);

        // Skipped in four cases: the player is the configured object (PlayerEnteredTrigger handles
        // that), a different rigidbody entered, a once-only trigger already fired, or only exits
        // count.
        if (trigger.triggerObject == AssetManager.Player.GetComponent<Rigidbody>() ||
            collider.attachedRigidbody != trigger.triggerObject ||
            (trigger.triggerOnce && hasBeenActivated) ||
            trigger.triggerType == WhenToActivateTrigger.OnTriggerExit)
            return;

        hasBeenActivated = true;
        SendMessage("OnTriggerEnter");
    }

    protected override void PlayerEnteredTrigger() {
        base.PlayerEnteredTrigger();

        // The reverse of the player check in OtherEnteredTrigger: this path acts only when the
        // configured object is the player.
        if (trigger.triggerObject != AssetManager.Player.GetComponent<Rigidbody>() ||
            (trigger.triggerOnce && hasBeenActivated) ||
            trigger.triggerType == WhenToActivateTrigger.OnTriggerExit)
            return;

        hasBeenActivated = true;
        SendMessage("OnTriggerEnter");
    }

    protected override void OtherExitedTrigger(Collider collider) {
        base.OtherExitedTrigger(collider);

        // Same filter as on enter, except that an enter-only setting is what skips exits here.
        if (trigger.triggerObject == AssetManager.Player.GetComponent<Rigidbody>() ||
            collider.attachedRigidbody != trigger.triggerObject ||
            (trigger.triggerOnce && hasBeenActivated) ||
            trigger.triggerType == WhenToActivateTrigger.OnTriggerEnter)
            return;

        hasBeenActivated = true;
        // hasBeenActivated is shared by enter and exit. With Both and triggerOnce, whichever event
        // comes first blocks the other.
        SendMessage("OnTriggerExit");
    }

    protected override void PlayerExitedTrigger() {
        base.PlayerExitedTrigger();

        if (trigger.triggerObject != AssetManager.Player.GetComponent<Rigidbody>() ||
            (trigger.triggerOnce && hasBeenActivated) ||
            trigger.triggerType == WhenToActivateTrigger.OnTriggerEnter)
            return;

        hasBeenActivated = true;
        SendMessage("OnTriggerExit");
    }

    /// <summary>
    /// caller names the event as "OnTriggerEnter" or "OnTriggerExit" and is sent when
    /// sendTriggerType is set.
    /// </summary>
    private void SendMessage(string caller) {
        // With neither flag, no argument is sent. Name only sends gameObject.name, type only sends
        // caller, and both send a MessageContent.
        if (!sendTriggerName && !sendTriggerType) {
            // Without SendMessageOptions, Unity requires a receiver and reports an error if target
            // has no such method.
            target.SendMessage(functionName);
        }
        if (sendTriggerName && !sendTriggerType) {
            target.SendMessage(functionName, gameObject.name);
        } else if (!sendTriggerName && sendTriggerType) {
            target.SendMessage(functionName, caller);
        } else if (sendTriggerName && sendTriggerType) {
            target.SendMessage(functionName, new MessageContent(gameObject.name, caller));
        }
    }

    public override void Revert() {
        hasBeenActivated = false;
    }

    /// <summary>
    /// The payload used when both the object name and the event type are sent.
    /// </summary>
    public class MessageContent {
        public string triggerEventType;
        public string gameObjectName;

        public MessageContent(string goName, string eventType) {
            triggerEventType = eventType;
            gameObjectName = goName;
        }
    }

    /// <summary>
    /// Serializable so the inspector can set the rigidbody, the event kind and the once flag.
    /// </summary>
    [System.Serializable]
    class Trigger {
        public Rigidbody triggerObject;
        public WhenToActivateTrigger triggerType;
        public bool triggerOnce = true;
    }

    /// <summary>
    /// Both passes the enter and exit filters alike, since each filter rejects only the opposite
    /// single value.
    /// </summary>
    enum WhenToActivateTrigger {
        OnTriggerEnter,
        OnTriggerExit,
        Both
    }
}
