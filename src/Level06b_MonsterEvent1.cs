/*
 * When the player leaves this trigger for the first time, spawns the hellge at the player's exit
 * point mirrored through this object. The creature chases the player for up to 4 seconds and hides
 * after 2. The monster sound plays at the spawn point, and debug rays show the geometry.
 */
using UnityEngine;


public class Level06b_MonsterEvent1 : MonoBehaviour {

    [SerializeField]
    AudioClip monsterSound;
    [SerializeField]
    Level06b_HellgeSpawner hellgeSpawner;

    Rigidbody player;
    bool eventPlayed;


    void OnEnable() {
        player = AssetManager.Player.GetComponent<Rigidbody>();
    }


    void OnTriggerExit(Collider collider) {
        if (eventPlayed) {
            return;
        }
        if (collider.attachedRigidbody == this.player) {

            // An exit at offset (3,0,-1) from this object gives a spawn offset of (-3,0,1),
            // directly opposite at the same height.
            Vector3 diff = player.position - transform.position;
            Vector3 mirrored = new Vector3(-diff.x, diff.y, -diff.z);
            Vector3 newPos = transform.position + mirrored;

            hellgeSpawner.spawnPoint.position = newPos;
            hellgeSpawner.target = Level06b_HellgeSpawner.Target.Player;
            hellgeSpawner.destroyDelay = 2;
            hellgeSpawner.moveTowardsTargetTime = 4;
            hellgeSpawner.SpawnHellge();

            AudioSource.PlayClipAtPoint(monsterSound, hellgeSpawner.spawnPoint.position);

            Debug.Log("TURBOOOOOOOOOOOOOOOOOOOOOOOOOOOOO");

            // The rays last 2 seconds in the Scene view. Red marks the spawn point, yellow the
            // player's offset, and green the mirrored offset.
            Debug.DrawRay(newPos, Vector3.up, Color.red, 2);
            Debug.DrawRay(transform.position, diff, Color.yellow, 2);
            Debug.DrawRay(transform.position, mirrored, Color.green, 2);
            eventPlayed = true;
        }
    }
}
