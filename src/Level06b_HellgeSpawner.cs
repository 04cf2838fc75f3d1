/*
 * Spawns the hellge creature, sends it toward a target, and later hides it again. Between uses it
 * is parked far below the origin instead of being deactivated. SpawnHellge moves it to spawnPoint,
 * plays its clip and faces it toward the target. It then tweens it there in a straight line and
 * hides it after destroyDelay. Light11, MonsterEvent1 and SveiveEvent set the public fields and
 * call SpawnHellge directly, so those fields must be set before each call.
 */
using UnityEngine;

public class Level06b_HellgeSpawner : MonoBehaviour {

    static readonly Vector3 hellgeHiddenPosition = new Vector3(0, -1000, 0);

    [SerializeField]
    Transform hellge;
    [SerializeField]
    AnimationClip hellgeAnimation;

    public Transform spawnPoint;
    public float moveTowardsTargetTime = 5;
    public float destroyDelay = 5;
    public Target target;
    public Transform targetTransform;
    Rigidbody player;
    bool hellgeSpawned;

    [SerializeField]
    Level06b_Light lightToDisable;


    public enum Target { TargetTransform, Player }

    void OnEnable() {
        player = AssetManager.Player.GetComponent<Rigidbody>();
        hellge.position = hellgeHiddenPosition;
    }


    void OnTriggerEnter(Collider collider) {
        if (!hellgeSpawned && player == collider.attachedRigidbody) {
            SpawnHellge();
        }
    }


    public void SpawnHellge() {
        hellge.position = spawnPoint.position;

        hellge.GetComponent<Animation>().Play(hellgeAnimation.name);
        // The target position is sampled once, so the tween goes to where the player was at spawn
        // time and does not follow them.
        Vector3 targetPosition = target == Target.Player ? player.position : targetTransform.position;

        Vector3 towardsTarget = targetPosition - hellge.position;
        // Zeroing y keeps the rotation to a turn about the vertical axis. A target 2 units up and
        // 4 ahead gives a level look straight ahead.
        towardsTarget.y = 0;
        hellge.rotation = Quaternion.LookRotation(towardsTarget.normalized);
        iTween.MoveTo(hellge.gameObject, iTween.Hash("position", targetPosition, "time", moveTowardsTargetTime, "orienttopath", true, "easetype", iTween.EaseType.linear));

        // When destroyDelay is shorter than the travel time, the creature vanishes partway. With
        // Light11's values of 2 and 6, it is hidden one third of the way to the target.
        DelayedExecution.AddDelayedCallback(destroyDelay, () => {
            iTween.Stop(hellge.gameObject);
            hellge.GetComponent<Animation>().Stop();
            hellge.position = hellgeHiddenPosition;
        });

        // The light is optional. ActivateTrigger sets the light's done flag, so the player walking
        // into that light later does nothing.
        if (lightToDisable != null) {
            lightToDisable.ActivateTrigger();
            DelayedExecution.AddDelayedCallback(destroyDelay, () => {
                lightToDisable.GetComponent<Light>().enabled = false;
            });
        }

        // The flag only blocks spawns from this trigger. Direct calls to SpawnHellge run every
        // time.
        hellgeSpawned = true;
    }

}
