/*
 * Spawns one random block at this position once the lid hinge has stayed within 0.1 degrees of
 * closed for over 2 seconds and the trigger reports nothing inside. Opening the lid resets the
 * timer and allows another spawn.
 */
using UnityEngine;

public class SecretBackerBlockSpawner : MonoBehaviour {

    public HingeJoint lid;
    private float spawnCounter;

    public GameObject[] blocks;
    bool spawned = false;
    // Use this for initialization
    void Start() {
        // Accepts only bodies whose name contains "Block"; it takes effect when the trigger's
        // filter is set to Custom.
        GetComponent<BetterTrigger>().FilterEvent = (rb) => { return rb.gameObject.name.Contains("Block"); };
    }

    // Update is called once per frame
    void Update() {
        if (Mathf.Abs(lid.angle) < 0.1f) {
            spawnCounter += Time.deltaTime;

            if (spawnCounter > 2f && !spawned) {
                SpawnBlockMaybe();
            }
        }
        else {
            spawnCounter = 0;
            spawned = false;
        }
    }

    void SpawnBlockMaybe() {
        // If something is still inside, the counter keeps running and the spawn is retried on
        // every following frame.
        if (GetComponent<BetterTrigger>().overlappingObjects.Count == 0) {
            GameObject block = Instantiate(blocks[Random.Range(0, blocks.Length)]);
            block.transform.position = transform.position;
            spawnCounter = 0;
            spawned = true;
        }
    }
}
