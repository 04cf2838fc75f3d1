/*
 * Groups scene objects, set in the inspector, that mark positions and look-at targets for the
 * teddy. It has no logic of its own. The field names only sort the points by place, such as
 * hexadoor, deposit, table climb, bowl and buttons.
 */
using UnityEngine;

public class LevelHub_TeddyPaths: MonoBehaviour {

    public GameObject spawnAtPipe;

    public GameObject hexadoorClimbEnd;
    public GameObject hexadoorFront;
    public GameObject hexadoorLookatPos;
    public GameObject hexadoorSearchPos;
    public GameObject hexadoorSearchTablePos;
    public GameObject hexadoorChestPos;
    public GameObject hexadoorChestLookat;

    public GameObject mainObjectPosition;
    public GameObject mainPipePos;

    /// <summary>
    /// Spawn point used when the teddy appears at a door.
    /// </summary>
    public GameObject teddyAtDoorSpawn;

    public GameObject depositFront;
    public GameObject depositLookat;

    public GameObject toy2;

    public GameObject climbTableStart;
    public GameObject climbTableEnd;

    public GameObject depositItemPos;
    public GameObject depositItemCenter;
    public GameObject bowlCenter;
    public GameObject jumpFromTableStart;
    public GameObject bowlClosePos;

    public GameObject startMoveToPlank;

    public GameObject middleOfRoomPos;

    public GameObject teddyButton;
    public GameObject playerButton;
    public GameObject inFrontOfTeddyButton;

    public GameObject teddyLookAtPipe;

}
