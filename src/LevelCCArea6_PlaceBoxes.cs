/*
 * Counts objects named "event cube" that enter this trigger. Each one loses its MultiTag and is
 * released from the gravity gun. The fourth one starts a coroutine that waits 0.8 seconds, shakes
 * the camera and pushes every rigidbody under boxParent. The counter is static, so cubes entering
 * any instance add to one total.
 */
using UnityEngine;
using System.Collections;

public class LevelCCArea6_PlaceBoxes: EventBase {

    [SerializeField]
    private GameObject boxParent;

    [SerializeField]
    private GameObject explosionPoint;

    [SerializeField]
    private CameraShake.CameraShakeData cameraShake = new CameraShake.CameraShakeData(0f, 0f, 0f);

    /// <summary>
    /// Static, so the count carries over across instances; it is reset when the scene unloads.
    /// </summary>
    static int numBoxesPlacedInThings = 0;

    private void OnDestroy( ) {
        // Destroying any one instance resets the shared count for all of them.
        numBoxesPlacedInThings = 0;
    }

    protected override void PlayerEnteredTriggerOnce( ) {
        // Do nothing
    }

    private IEnumerator TearFloor( ) {
        yield return new WaitForSeconds(0.8f);

        AssetManager.CameraBehaviour.CameraShakeAngular(cameraShake.amount, cameraShake.duration, 0f, null);

        Rigidbody[] rigidbodies = boxParent.GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody rigid in rigidbodies) {
            rigid.isKinematic = false;
            // Makes each body non-kinematic, then applies a force of (500, 500, 500) at the
            // explosion point. Bodies whose centre is offset from that point also spin.
            rigid.AddForceAtPosition(Vector3.one * 500, explosionPoint.transform.position);
        }

    }

    protected override void OtherEnteredTrigger(Collider collider) {
        if (collider.name == "event cube") {
            numBoxesPlacedInThings++;
            Destroy(collider.GetComponent<MultiTag>());
            Find.FirstInScene<GravityGunSingular>().StopHoldingObject();

            // Tests for equality, so the coroutine starts exactly once, on the fourth cube; later
            // cubes push the count past 4 and start nothing.
            if (numBoxesPlacedInThings == 4) {
                StartCoroutine(TearFloor());
            }
        }
    }
}
