/*
 * Stays inactive until something enables it. When enabled, it hides the object pile, and on the
 * player's first entry it waits triggerDelay seconds before staging the scene change.
 */
using UnityEngine;

public class Level04_DespawnCoat : EventBase
{
    [SerializeField]
    private GameObject coatHanger;

    [SerializeField]
    private PlayerAudioSource heapCreak;

    [SerializeField]
    private PlayerAudioSource heapRubble;

    [SerializeField]
    private Rigidbody closetDoor;

    [SerializeField]
    private GameObject objectPile;

    [SerializeField]
    private float openDoorForce = 10f;

    [SerializeField]
    private float triggerDelay = 2f;

    protected void Start()
    {
        // Start runs once, after the first OnEnable, so an object that is active when the scene
        // loads switches itself off right away.
        if (base.gameObject.activeSelf)
        {
            base.gameObject.SetActive(value: false);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Keeps the pile hidden until the delayed callback shows it.
        if (objectPile.activeSelf)
        {
            objectPile.SetActive(value: false);
        }
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        DelayedExecution.AddDelayedCallback(triggerDelay, delegate
        {
            coatHanger.SetActive(value: false);
            // Both sounds are optional and are skipped when unassigned.
            if (heapRubble != null)
            {
                heapRubble.PlayAll();
            }
            if (heapCreak != null)
            {
                heapCreak.PlayAll();
            }
            // An impulse of openDoorForce (10 by default) around world up swings the closet door
            // at once, and its direction follows the sign of openDoorForce.
            closetDoor.AddTorque(Vector3.up * openDoorForce, ForceMode.Impulse);
            objectPile.SetActive(value: true);
        });
    }
}
