/*
 * Holds the shared band settings that tiles, end points and spawn points read. On enable it finds
 * every child tile and end trigger and hands each a reference to itself, which also starts each
 * tile's movement loop.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level06Event02_NewCanisterMaze : MonoBehaviour 
{
    /// <summary>
    /// Rebuilt on each enable. Its count times tileLength is how far a tile jumps when an end
    /// trigger wraps it.
    /// </summary>
    [HideInInspector] public List<Level06Event02_BandTile> tiles = new List<Level06Event02_BandTile>();
    public bool pause;
    public bool positiveMoveDirection = true;
    public float movementSpeed = 0.1f;
    public float tileLength = 1.0f;

    void OnEnable()
    {
        // Clearing first keeps tiles from being listed twice after a disable and re-enable.
        tiles.Clear();

        Level06Event02_BandTile[] tileComponents = gameObject.GetComponentsInChildren<Level06Event02_BandTile>();
        if (tileComponents != null)
        {
            tiles.AddRange( tileComponents );
            tiles.ForEach( t => t.SetInformation( this ) );
        }

        Level06Event02_EndPointTrigger[] endPointComponents = gameObject.GetComponentsInChildren<Level06Event02_EndPointTrigger>();
        if (endPointComponents != null)
        {
            for (int i = 0; i < endPointComponents.Length; i++)
            {
                endPointComponents[i].SetInformation( this );
            }
        }
    }
}
