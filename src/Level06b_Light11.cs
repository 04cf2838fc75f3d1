/*
 * Runs a monster event before turning on Light12. The spawn point is the player's position
 * mirrored through this light on the horizontal plane. The spawner is set to chase the player, and
 * the previous lamp goes dark with a sound. After the creature hides, this light also goes off,
 * and a random 2 to 3 seconds later the chain continues.
 */
using UnityEngine;

public class Level06b_Light11 : Level06b_LightBase<Level06b_Light12> {

    [SerializeField]
    Level06b_HellgeSpawner hellgeSpawner;
    bool monsterEventInProgress;
    [SerializeField]
    Level06b_Light10 previousLight;
    [SerializeField] float turnOnNextDelayMinSecs = 2;
    [SerializeField] float turnOnNextDelayMaxSecs = 3;


    protected override void OnEnable() {
        base.OnEnable();
    }


    protected override void TurnOnLight() {
        // monsterEventInProgress is the real guard, because lightTurnedOn becomes true only when
        // the last delayed callback runs.
        if (monsterEventInProgress) {
            return;
        }
        monsterEventInProgress = true;

        // With the light at (10,0,5) and the player at (12,1,4), diff is (2,1,-1), mirrored is
        // (-2,1,1), and the spawn point is (8,1,6), on the far side at the player's height.
        Vector3 diff = player.position - transform.position;
        Vector3 mirrored = new Vector3(-diff.x, diff.y, -diff.z);
        Vector3 newPos = transform.position + mirrored;

        hellgeSpawner.spawnPoint.position = newPos;
        hellgeSpawner.target = Level06b_HellgeSpawner.Target.Player;
        hellgeSpawner.destroyDelay = 2;
        hellgeSpawner.moveTowardsTargetTime = 6;
        hellgeSpawner.SpawnHellge();

        previousLight.GetComponent<Light>().enabled = false;
        AudioSource.PlayClipAtPoint(lightSounds.lightOffSound, previousLight.transform.position);

        // destroyDelay was just set to 2, so this light goes dark at the moment the creature is
        // hidden.
        DelayedExecution.AddDelayedCallback(hellgeSpawner.destroyDelay, () => {
            GetComponent<Light>().enabled = false;
            float delay = Random.Range(turnOnNextDelayMinSecs, turnOnNextDelayMaxSecs);
            DelayedExecution.AddDelayedCallback(delay, () => {
                base.TurnOnLight();
            });
        });
    }

}
