/*
 * Pressing F11 starts a coroutine that waits one second, counts the active AudioSources in the
 * scene whose loop flag is set, and prints that count.
 */
using UnityEngine;
using System.Collections;

public class AudioSourceDebug : MonoBehaviour
{
    void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if( Input.GetKeyDown( KeyCode.F11 ) )
        {
            // The coroutine is started by name, so this string must stay identical to the
            // DisableSources method name.
            StartCoroutine( "DisableSources" );
        }
    }

    IEnumerator DisableSources()
    {
        yield return new WaitForSeconds( 1 );

        var sources = FindObjectsOfType<AudioSource>();
        var count = 0;

        foreach( var source in sources )
        {
            if( source.loop )
                count++;
        }

        print( count );

        yield return null;
    }
}
