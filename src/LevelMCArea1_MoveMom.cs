/*
 * At start, takes the mom's AgentLocomotion and sends it along path1. The coroutine then waits one
 * second and ends without doing anything more.
 */
using UnityEngine;
using System.Collections;

public class LevelMCArea1_MoveMom: MonoBehaviour {

    public GameObject mom;
    AgentLocomotion agent;

    public GameObject path1;

    void Start( ) {
        agent = mom.GetComponent<AgentLocomotion>();
        StartCoroutine(StartEvent());
    }

    IEnumerator StartEvent( ) {
        agent.SetPath(path1);
        yield return new WaitForSeconds(1f);
    }

    void Update( ) {

    }
}
