/*
 * Moves one band tile every physics step along its local right axis, at the speed and direction
 * held on the shared maze component, and lets an end trigger shift the tile back across the band.
 */
using UnityEngine;
using System.Collections;

public class Level06Event02_BandTile : MonoBehaviour
{
	const float speedCorrection = 60.0f;

    Level06Event02_NewCanisterMaze master;

    public void SetInformation( Level06Event02_NewCanisterMaze master )
    {
        this.master = master;

        // Stops any earlier loop first, so calling setup again never leaves two movement loops
        // running on the same tile.
        StopAllCoroutines();
        StartCoroutine( CoroutineMovementUpdate() );
    }

    public void UpdatePosition( bool isPositivePoint )
    {
        // Shifts the tile by the full band length, tileLength times the tile count. With length 1
        // and 5 tiles, a positive point moves x from 2.5 to -2.5.
        float position = transform.localPosition.x - master.tileLength * master.tiles.Count * ( isPositivePoint ? 1 : -1 );
        gameObject.transform.localPosition = new Vector3( position, 0, 0 );
    }

    IEnumerator CoroutineMovementUpdate()
    {
        while ( true )
        {
            if ( master.pause == false )
            {
                // A positive direction negates the speed, so the subtraction below moves along
                // +right. With movementSpeed 0.1, each step covers 0.1/60 ≈ 0.00167 units.
                float speed = ( master.positiveMoveDirection ? -master.movementSpeed : master.movementSpeed ) / speedCorrection;
                gameObject.GetComponent<Rigidbody>().MovePosition( GetComponent<Rigidbody>().position - gameObject.transform.right * speed );

                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
