/*
 * Moves the pipe with a physical crank on each physics step. The distance per step follows the
 * crank rigidbody's x angular velocity and runs along the pipe's own forward axis, so turning the
 * crank backward moves the pipe back. Progress toward the end point is measured in squared
 * distance. Reaching the end snaps the pipe there. The first movement plays a monster sound, and
 * passing 0.8 of the squared range spawns the hellge once.
 */
using UnityEngine;
using Obvaria;

public class Level06b_SveiveEvent : MonoBehaviour {

    [SerializeField]
    RotatableCrank sveiveDings;
    [SerializeField]
    Level06b_HellgeSpawner hellgeSpawner;
    public Rigidbody megaPipe;
    [SerializeField]
    Rigidbody dingsy;
    [SerializeField]
    Light light10;
    [SerializeField]
    AudioSource sveivingStartedMonsterSound;

    public Transform endPosition;

    Vector3 startPosition;
    float startToEndDistanceSquared;
    bool hellgeHasBeenSpawned;
    bool sveivingStarted;
    [SerializeField]
    float movementSpeed = 0.01f;


    void OnEnable() {
        // The start point is recorded on each enable, so re-enabling measures progress from
        // wherever the pipe is then.
        startPosition = megaPipe.position;
        startToEndDistanceSquared = startPosition.DistanceSquared(endPosition.position);
    }


    void FixedUpdate() {
        float dingsVelocity = dingsy.angularVelocity.x;
        // An angular velocity of 5 on x times the default speed of 0.01 moves the pipe 0.05 units
        // per physics step.
        Vector3 newPosition = megaPipe.position + megaPipe.rotation * (Vector3.forward * dingsVelocity * movementSpeed);
        megaPipe.MovePosition(newPosition);

        // Calculate how far we have swtiched
        float currentDistanceSquared = startPosition.DistanceSquared(megaPipe.position);
        // Progress behind the start counts as none toward the end and the creature.
        float progressSquared = Vector3.Dot(megaPipe.position - startPosition, endPosition.position - startPosition) < 0f
            ? 0f
            : currentDistanceSquared;

        // Once progress reaches the end distance, the pipe is sent to the end point, so further
        // cranking cannot push it past that point.
        if (progressSquared >= startToEndDistanceSquared) {
            megaPipe.MovePosition(endPosition.position);
        }
        // With the end 10 units away, the range is 0 to 100. A pipe 8 units along gives 64, which
        // maps to 0.64.
        float normalizedRange = MathUtils.ConvertRange(0, startToEndDistanceSquared, 0, 1, progressSquared);

        // The raw distance is used here, so movement in either direction starts the sound. Any
        // non-zero offset counts.
        if (!sveivingStarted && currentDistanceSquared != 0) {
            sveivingStarted = true;
            sveivingStartedMonsterSound.Play();
        }
        // The 0.8 applies to squared distance, so the spawn happens at about 89% of the
        // straight-line path (the square root of 0.8).
        if (!hellgeHasBeenSpawned && normalizedRange > 0.8f) {
            hellgeSpawner.SpawnHellge();
            hellgeHasBeenSpawned = true;
        }
    }

}
