/*
 * Turns a hard impact on this object, or the player's first entry into its trigger, into an
 * OnCollision event that carries this GameObject. While the object is enabled, the event is wired
 * to each Level04_HeapSpawn whose spawnEventID matches, so those managers react to the hit. Every
 * instance also adds itself to the shared static list in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeapSpawnObject : MonoBehaviour
{
    public static List<HeapSpawnObject> objects = new List<HeapSpawnObject>();

    public HeapSpawnEventID spawnEventID;

    [SerializeField]
    private float minMagnitudeToActivate = 3f;
    private bool objectTriggered;
    private static float firstActivationTimeAfterSpawn = 0;

    public event System.Action<GameObject> OnCollision;

    private void Awake()
    {
        // An empty handler keeps the event non-null after Awake, even when no matching manager
        // subscribes.
        OnCollision += (go) => { return; };
        objects.Add(this);
    }

    private void OnEnable()
    {
        //Subscribe the Level04_HeapSpawn to the OnColission event.
        Level04_HeapSpawn[] heapSpawns = FindObjectsOfType<Level04_HeapSpawn>();
        foreach (Level04_HeapSpawn heapSpawnManager in heapSpawns)
        {
            // FindObjectsOfType returns only active objects, so a manager that is inactive when
            // this object is enabled does not get subscribed.
            if (this.spawnEventID == heapSpawnManager.spawnEventID)
            {
                OnCollision += heapSpawnManager.DoCollision;
            }
        }
    }

    private void OnDisable()
    {
        //Unsucribe the Level04_HeapSpawn to trigger the despawn.
        Level04_HeapSpawn[] heapSpawns = FindObjectsOfType<Level04_HeapSpawn>();
        foreach (Level04_HeapSpawn heapSpawnManager in heapSpawns)
        {
            if (this.spawnEventID == heapSpawnManager.spawnEventID)
            {
                // This mirrors OnEnable, so a disabled object stops notifying the managers it was
                // wired to.
                OnCollision -= heapSpawnManager.DoCollision;
            }
        }
    }

    void OnCollisionEnter(Collision hit)
    {
        if ((hit.relativeVelocity.magnitude < minMagnitudeToActivate) || (firstActivationTimeAfterSpawn > Time.time))
            return;

        Debug.Log("Heap triggered by impact: " + this.gameObject.name, this.gameObject);
        if (OnCollision != null)
        {
            OnCollision(this.gameObject);
        }
        else
        {
            Debug.Log("OnCollision is null");
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // This fires at most once per instance, because objectTriggered is not reset here. It only
        // reacts to a collider whose attached Rigidbody is the player's.
        if (objectTriggered || col.attachedRigidbody != AssetManager.Player.GetComponent<Rigidbody>())
            return;

        objectTriggered = true;
        if (OnCollision != null)
        {
            OnCollision(this.gameObject);
        }
    }
}
