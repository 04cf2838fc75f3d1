/*
 * Once the bottle leaves the trigger, it can break, and after heapSpawnDelay the heap spawns with
 * line of sight ignored and can patrol the waypoint rig. Three audio cues are scheduled 1, 4 and 6
 * seconds after spawning. A watcher waits for the heap to become inactive, then restores its saved
 * line-of-sight setting and allows the event to run again.
 */
using System.Collections;
using UnityEngine;

public class Level04_MoonKeyBottleBreaking : EventBase
{
    [SerializeField]
    private Rigidbody bottle = null;
    [SerializeField]
    private BreakObject bottleBreakable = null;
    [SerializeField]
    private RAINBehaviourHeap heap = null;
    [SerializeField]
    private Transform heapSpawnPoint = null;
    [SerializeField]
    private RAIN.Navigation.Waypoints.WaypointRig waypointRig = null;

    [SerializeField]
    private PlayerAudioSource audioHeap01;
    [SerializeField]
    private PlayerAudioSource audioHeap02;
    [SerializeField]
    private PlayerAudioSource audioHeap03;

    [SerializeField]
    private float heapSpawnDelay = 1.0f;

    private bool formerIgnoreLineOfSight = false;

    private bool activatedEvent = false;

    protected override void OnEnable()
    {
        base.OnEnable();

        // The bottle cannot break while it is inside the trigger; breaking is allowed only after
        // it leaves.
        bottleBreakable.canBreak = false;
    }

    protected override void OtherExitedTrigger(Collider collider)
    {
        if (collider.attachedRigidbody == bottle)
        {
            bottleBreakable.canBreak = true;
            StartCoroutine(HeapEvent());
        }
    }

    private IEnumerator HeapEvent()
    {
        // Repeated exits while a heap run is active are ignored; DeactivateIgnoreCollisions clears
        // this flag.
        if (activatedEvent == true)
        {
            yield break;
        }
        
        activatedEvent = true;
        Debug.Log("Activate");

        yield return new WaitForSeconds(heapSpawnDelay);

        CameraFunctions funcs = heap.GetComponent<CameraFunctions>();

        // The original setting is saved so the watcher can put it back once the heap is gone.
        formerIgnoreLineOfSight = funcs.ignoreLineOfSight;
        funcs.ignoreLineOfSight = true;

        Spawn();

        DelayedExecution.AddDelayedCallback(1.0f, () => audioHeap01.PlayAll(), false, DelayedExecution.Mode.Normal);
        DelayedExecution.AddDelayedCallback(4.0f, () => audioHeap02.PlayAll(), false, DelayedExecution.Mode.Normal);
        DelayedExecution.AddDelayedCallback(6.0f, () => audioHeap03.PlayAll(), false, DelayedExecution.Mode.Normal);

        StartCoroutine(DeactivateIgnoreCollisions());
    }

    private void Spawn()
    {
        Debug.Log("Try Spawn");
        heap.Spawn(heapSpawnPoint.transform, false);
        if (waypointRig != null)
        {
            heap.SetPatrolRoute(waypointRig, true);
        }
    }

    private IEnumerator DeactivateIgnoreCollisions()
    {
        // Polls every frame until the heap object is inactive in the hierarchy.
        while (heap.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        Debug.Log("Deactivate line of sight.", gameObject);
        activatedEvent = false;
        var funcs = heap.GetComponent<CameraFunctions>();
        funcs.ignoreLineOfSight = formerIgnoreLineOfSight;
    }
}
