/*
 * At start, writes "VERSION " plus the version from the LevelCCMaster on the object named
 * GameLogic into this object's TextMesh.
 */
using UnityEngine;

public class LevelCCArea1_VersionText: MonoBehaviour {

    void Start( ) {
        GetComponent<TextMesh>().text = "VERSION " + GameObject.Find("GameLogic").GetComponent<LevelCCMaster>().version;
    }

    void Update( ) {
    }
}
