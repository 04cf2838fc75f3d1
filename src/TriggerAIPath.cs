/*
 * Keeps an agent hidden until the player first enters the trigger, then shows it at the path's
 * start position and gives it the path.
 */
using UnityEngine;

[RequireComponent(typeof(AIPath))]
public class TriggerAIPath : EventBase {
    [SerializeField] private AgentLocomotion entity;
    [SerializeField] private bool shouldLoopPath;

    private AIPath path;

    protected override void OnEnable() {
        base.OnEnable();
        path = GetComponent<AIPath>();
        // Done on every enable, so the agent stays hidden until the trigger fires.
        entity.gameObject.SetActive(false);
    }

    protected override void PlayerEnteredTriggerOnce() {
        Transition();
    }

    private void Transition() {
        entity.gameObject.SetActive(true);
        entity.SetPosition(path.startPosition.transform.position);
        entity.shouldLoop = shouldLoopPath;
        entity.gameObject.SetActive(true);
        entity.SetPath(path.path);
    }
}
