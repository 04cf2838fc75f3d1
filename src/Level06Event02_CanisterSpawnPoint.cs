/*
 * Spawns canisters at this point's position while the maze is unpaused and moving in the direction
 * this point serves. Each spawn picks a random inactive pooled canister if there is one, and
 * otherwise instantiates a random prefab. The canister is then reset, placed, rotated and
 * activated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Random = UnityEngine.Random;

public class Level06Event02_CanisterSpawnPoint : MonoBehaviour
{
    [SerializeField] Level06Event02_NewCanisterMaze master;

    [SerializeField] List<GameObject> canisterPrefabs = new List<GameObject>();
    [SerializeField] Vector3 spawnRotation = Vector3.zero;
    [SerializeField] bool isPositiveSpawn = true;
    [SerializeField] float spawnDelay = 2;

    private static Predicate<GameObject> alr;

    void OnEnable()
    {
        // Drops null prefab slots, so Random.Range below only picks assigned prefabs.
        canisterPrefabs.RemoveAll(pref => pref == null);
        StartCoroutine( CoroutineSpawnCanisters() );
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator CoroutineSpawnCanisters()
    {
        if ( master != null )
        {
            while ( true )
            {
                // When paused or moving the other way, the loop polls once per physics step until
                // conditions match.
                if ( master.pause == false && master.positiveMoveDirection == isPositiveSpawn )
                {
                    // The delay comes before the spawn, so the first canister appears spawnDelay
                    // seconds after the condition holds. A pause or direction change during the
                    // wait doesn't cancel that spawn, because the condition isn't checked again.
                    yield return new WaitForSeconds( spawnDelay );

                    GameObject canister;
                    // Pooled canisters are reused before anything new is created. Instantiated
                    // canisters join the static list through their own Awake.
                    if ( Level06Event02_Canister.canisters.Count > 0 && Level06Event02_Canister.canisters.Any(c => !c.gameObject.activeInHierarchy ) )
                    {
                        List<Level06Event02_Canister> freeCanisters = Level06Event02_Canister.canisters.FindAll( c => !c.gameObject.activeInHierarchy );
                        int index = Random.Range(0, freeCanisters.Count );
                        canister = freeCanisters[index].gameObject;
                    }
                    else if ( canisterPrefabs != null && canisterPrefabs.Count > 0 )
                    {
                        int i = Random.Range( 0, canisterPrefabs.Count );
                        canister = Instantiate( canisterPrefabs[i] );
                    }
                    else
                    {
                        // With no free canister and no prefab, nothing spawns and the loop waits
                        // another spawnDelay.
                        continue;
                    }
                    
                    // Clears leftover velocity from a reused canister before placing it at this
                    // point with the configured Euler rotation.
                    canister.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    canister.transform.position = gameObject.transform.position;
                    canister.transform.rotation = Quaternion.Euler( spawnRotation );
                    canister.gameObject.SetActive( true );
                }
                else
                {
                    yield return new WaitForFixedUpdate();
                }
            }
        }
        else
        {
            // Without a master the coroutine ends after this log, so the point spawns nothing
            // until it is enabled again.
            Debug.Log( "Master is missing on: " + gameObject.name, gameObject );
        }
    }
}
