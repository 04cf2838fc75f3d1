/*
 * Makes the hellge light group drift toward the player and keeps the creature turned to face them.
 * After a timed wait it deactivates the group. The trigger sets the movement flag at once, so
 * movement starts on entry. The first wait in RunEvent only delays the despawn, which comes
 * delayBeforeMovement plus timeBeforeDespawn after entry (5 seconds by default).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level06b_Light7_Hellge : EventBase {
    [SerializeField] Transform hellge;
    [SerializeField] Transform hellgeLightParent;

    bool isCurrentlyMovingTowardsPlayer;

    [SerializeField] float delayBeforeMovement = 2.0f;
    [SerializeField] float timeBeforeDespawn = 3.0f;
    [SerializeField] float movementSpeed = 0.4f;

    protected override void PlayerEnteredTriggerOnce() {
        isCurrentlyMovingTowardsPlayer = true;
        StartCoroutine(RunEvent());
    }

    private void Update() {
        if (!isCurrentlyMovingTowardsPlayer) { return; }

        Vector3 playerPosition = player.transform.position;

        // MoveTowards never overshoots. At 0.4 units per second and a 0.02 second frame, the group
        // moves 0.008 units.
        Vector3 newPosition = Vector3.MoveTowards(hellgeLightParent.position, playerPosition, movementSpeed * Time.deltaTime);
        hellgeLightParent.position = newPosition;

        Vector3 hellgePosition = hellge.position;
        // Matching the player's height keeps the facing direction horizontal, so the creature
        // turns without tilting.
        hellgePosition.y = playerPosition.y;
        Vector3 directionTowardsPlayer = Vector3.Normalize(playerPosition - hellgePosition);
        hellge.forward = directionTowardsPlayer;

    }

    IEnumerator RunEvent() {
        yield return new WaitForSeconds(delayBeforeMovement);
        isCurrentlyMovingTowardsPlayer = true;

        yield return new WaitForSeconds(timeBeforeDespawn);
        // Deactivating the parent hides the group. Clearing the flag stops Update from moving it.
        hellgeLightParent.gameObject.SetActive(false);
        isCurrentlyMovingTowardsPlayer = false;
    }
}
