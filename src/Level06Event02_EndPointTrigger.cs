/*
 * Marks one end of the band. When a tile enters and this end matches the current move direction,
 * the tile is pushed back by the whole band length.
 */
using UnityEngine;

public class Level06Event02_EndPointTrigger : MonoBehaviour 
{
    public bool isPositivePoint;
    Level06Event02_NewCanisterMaze master;

    public void SetInformation( Level06Event02_NewCanisterMaze master )
    {
        this.master = master;
    }

    void OnTriggerEnter( Collider col )
    {
        // Ignores the trailing end. A positive point acts only while positiveMoveDirection is
        // true, and a negative one only while it is false.
        if ( master == null || ( master.positiveMoveDirection && !isPositivePoint ) || ( !master.positiveMoveDirection && isPositivePoint ) ) { return; }

        Level06Event02_BandTile band = col.gameObject.GetComponent<Level06Event02_BandTile>();

        if ( band != null )
        {
            if ( master != null )
            {
				band.UpdatePosition( isPositivePoint );
            }
            else
            {
                Debug.Log( "Master is null" );
            }
        }
    }
}
