/*
 * On the player's first entry, shows the fruit bowl, plays a crash sound, and for pushDuration
 * seconds adds a constant x-axis force to every rigidbody under the bowl each fixed step.
 */
using UnityEngine;

public class Level01SpawnFruitbowl : EventBase {

    [SerializeField]
    GameObject spawnFruitbawl;

    [SerializeField]
    PlayerAudioSource crachAudioSource;
    
    bool pushing = false;
    [SerializeField]
    float extraForceOnApples = -10f;

    [SerializeField]
    float pushDuration = 3f;

    protected override void PlayerEnteredTriggerOnce() {
        CompleteEvent();

        AudioManager.CheckAndPlay(crachAudioSource);
    }

    void FixedUpdate()
    {
        if (pushing)
        {
            // Looks up the child bodies every step. The default of -10 pushes them toward negative
            // x.
            foreach (var body in spawnFruitbawl.GetComponentsInChildren<Rigidbody>())
            {
                body.AddForce(extraForceOnApples, 0, 0);
            }
        }
    }
    
    public void CompleteEvent()
    {
        spawnFruitbawl.SetActive(true);

        pushing = true;

        // Turns the pushing off again after the set duration, 3 s by default.
        DelayedExecution.AddDelayedCallback(pushDuration, () => pushing = false);
    }
}
