/*
 * Pushes a fixed list of rigidbodies for a set time after the player first enters the trigger,
 * using a coroutine that applies force once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerAddForceOverTime : EventBase
{
    [SerializeField] private List<Rigidbody> _objectsToAffect;
    [SerializeField] private Vector3 _forceDirection;
    [SerializeField] private ForceMode _forceMode;
    [SerializeField] private float _time;

    protected override void PlayerEnteredTriggerOnce()
    {
        StartCoroutine(PushObjects());
        base.PlayerEnteredTriggerOnce();
    }

    private IEnumerator PushObjects()
    {
        float currentTime = 0f;

        // This is a do-while, so the push runs at least once even when _time is zero.
        do
        {
            for (int i = 0; i < _objectsToAffect.Count; i++)
            {
                // Scaled by deltaTime times 60, so at 60 frames per second each frame applies
                // exactly _forceDirection.
                _objectsToAffect[i].AddForce(_forceDirection * Time.deltaTime * 60f, _forceMode);
            }

            yield return null;

            currentTime += Time.deltaTime;
        }
        while (currentTime < _time);
    }
}
