/*
 * Moves a statue to a waypoint once, when the player is in the zone and facing roughly sideways to
 * a reference point. In the same step it switches the listed objects on and off and can play the
 * statue's sound. RevertEvent clears the flags and returns the statue to the position recorded in
 * Awake.
 */
using UnityEngine;

public class Level02Event_Statue : EventBase {
    [DoNotVerifyAttribute]
    [SerializeField]
    private GameObject objectToMove;
    [DoNotVerifyAttribute]
    [SerializeField]
    private Transform moveToWaypoint;
    [SerializeField]
    private bool playSound;
    private bool activateObject;
    [DoNotVerifyAttribute]
    [SerializeField]
    private GameObject directionWaypoint;
    [SerializeField]
    private GameObject[] objectsToActivate;
    [SerializeField]
    private GameObject[] objectsToDeactivate;
    private bool hasMoved;
    private bool playerInZone;
    private Vector3 owlInitialPos;

    private float direction;

    void Awake() {
        playerInZone = false;
        hasMoved = false;
        // The start position is looked up by object name, and RevertEvent restores it.
        owlInitialPos = GameObject.Find("MovingStatue").transform.position;
        if (objectsToActivate != null) {
            activateObject = true;
        }
    }

    protected override void PlayerEnteredTrigger() {
        // Each call flips the zone flag rather than setting it, so a second entry counts as
        // leaving.
        playerInZone = !playerInZone;
    }

    void Update() {
        if (objectToMove != null && moveToWaypoint != null) {
            Vector3 objectForward = (objectToMove.transform.position - AssetManager.Player.transform.position).normalized;
            direction = Vector3.Dot(objectForward, AssetManager.Player.transform.forward);

        }

        // When both references are set, this later computation wins over the object-based
        // direction.
        if (directionWaypoint != null) {
            Vector3 playerDir = (directionWaypoint.transform.position - AssetManager.Player.transform.position).normalized;
            direction = Vector3.Dot(playerDir, AssetManager.Player.transform.forward);
        }

        // A dot product within ±0.2 means the player's forward is about 78° to 102° away from the
        // target direction, so the move happens when the target is off to the side.
        if (playerInZone == true && hasMoved == false && direction <= 0.2 && direction >= -0.2) {
            if (objectToMove != null && moveToWaypoint != null) {
                objectToMove.transform.position = moveToWaypoint.position;
                objectToMove.transform.rotation = moveToWaypoint.rotation;
            }

            // The object switches happen only on the first move after Awake or a revert.
            if (activateObject == true) {
                foreach (GameObject o in objectsToActivate) {
                    o.SetActive(true);
                }
                foreach (GameObject o2 in objectsToDeactivate) {
                    o2.SetActive(false);
                }

                activateObject = false;
            }

            if (playSound == true && objectToMove != null) {
                objectToMove.GetComponent<PlayerAudioSource>().PlayAll();
            }
            hasMoved = true;
        }
    }
    protected override void RevertEvent() {
        base.RevertEvent();
        hasMoved = false;
        playerInZone = false;
        activateObject = objectsToActivate != null;

        // These objects are found by name and hidden, which puts the statue scene back in its
        // earlier state.
        GameObject.Find("DisabledStatue1").SetActive(false);
        GameObject.Find("DisabledStatue2").SetActive(false);
        GameObject.Find("OwlMove2").SetActive(false);
        GameObject.Find("MovingStatue").transform.position = owlInitialPos;
    }
}
