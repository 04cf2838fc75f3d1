/*
 * On trigger entry, detaches itself, loads scene 1, waits 10 seconds, loads scene 0 and then
 * destroys itself. DontDestroyOnLoad keeps the object alive, and with it the running coroutine,
 * across both loads.
 */
using UnityEngine;
using System.Collections;

public class LevelCCArea7_EndGame: MonoBehaviour {

    void OnEnable( ) {
        //bypass
        DontDestroyOnLoad(gameObject);
    }

    void OnTriggerEnter(Collider col) {
        StartCoroutine(MainEvent());
    }

    IEnumerator MainEvent( ) {
        // Unparents first because DontDestroyOnLoad only applies to root objects.
        transform.parent = null;
        DontDestroyOnLoad(gameObject);
        Application.LoadLevel(1);
        yield return new WaitForSeconds(10f);
        Application.LoadLevel(0);

        Destroy(gameObject);
    }
}
