/*
 * Runs the second transformation when the player enters the trigger after part one has completed.
 * After a delay it plays a loud noise, spawns another tree under this object at 0.3 scale, and
 * enables the trigger that loads the post-transformation level; that trigger stays hidden until
 * this point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level03Event_TransformationPart2 : EventBase
{
    [SerializeField]
    private AudioSource loudNoise;

    [SerializeField]
    private Level03Event_TransformationPart1 part1;

    [SerializeField]
    private GameObject loadPostTransformLevelTrigger;

    [SerializeField]
    private GameObject tree;

    [SerializeField]
    private Transform spawnPoint;

    [SerializeField]
    private float delayBeforeTransformStart = 5f;

    private bool eventTriggered;

    protected override void OnEnable()
    {
        base.OnEnable();
        loadPostTransformLevelTrigger.SetActive(false);
    }

    protected override void PlayerEnteredTrigger()
    {
        // eventTriggered lets only the first qualifying entry start the coroutine; RevertEvent
        // clears it so the event can run again.
        if (part1.EventCompleted && !eventTriggered)
        {
            eventTriggered = true;
            StartCoroutine(TransformIntoForest());
        }
    }

    private IEnumerator TransformIntoForest()
    {
        yield return new WaitForSeconds(delayBeforeTransformStart);

        loudNoise.Play();

        GameObject spawnedTree = Instantiate(tree, spawnPoint.position, Quaternion.identity);
        spawnedTree.transform.parent = transform;
        spawnedTree.transform.localScale = Vector3.one * .3f;

        loadPostTransformLevelTrigger.SetActive(true);
    }

    protected override void RevertEvent()
    {
        loudNoise.Stop();
        loadPostTransformLevelTrigger.SetActive(false);
        eventTriggered = false;
    }
}
