/*
 * The first time the player enters the trigger, waits delayBeforeTransformStart seconds, plays the
 * rumble, spawns a tree at the spawn point as a child of this object at 0.3 scale, and marks the
 * event completed, which the second part checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level03Event_TransformationPart1 : EventBase
{
    [SerializeField]
    private AudioSource rumbleSound;

    [SerializeField]
    private GameObject tree;

    [SerializeField]
    private Transform spawnPoint;

    [SerializeField]
    private float delayBeforeTransformStart = 5f;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        StartCoroutine(TransformIntoForest());
    }

    private IEnumerator TransformIntoForest()
    {
        yield return new WaitForSeconds(delayBeforeTransformStart);

        rumbleSound.Play();

        GameObject spawnedTree = Instantiate(tree, spawnPoint.position, Quaternion.identity);
        spawnedTree.transform.parent = transform;
        spawnedTree.transform.localScale = Vector3.one * .3f;

        EventCompleted = true;
    }

    /// <summary>
    /// Reverting stops the rumble and clears completion, so the second part's check fails again.
    /// </summary>
    protected override void RevertEvent()
    {
        rumbleSound.Stop();
        EventCompleted = false;
    }
}
