/*
 * Melts an icicle when a collider whose GameObject name matches the chosen room type enters its
 * trigger. The melt animation starts at once, and the icicle's own collider is switched off five
 * seconds later.
 */
using UnityEngine;

[SelectionBase]
public class Icicle : MonoBehaviour {

    [System.Serializable]
    public enum RoomType {
    Attic,
    Basement,
    Diningroom,
    EntranceHall,
    Guestroom,
    Hallway,
    Kidroom,
    Kitchen,
    Livingroom,
    MomsChillout,
    Office,
    Outside,
    ParentsBedroom,
    StairsDown,
    StairsUp,
    StorageAttic,
    Intro,
    }

    Animator anim8r;
    Collider col;
    [SerializeField] RoomType roomType;
    string thisRoomType;


    void Start() {
        anim8r = gameObject.GetComponent<Animator>();
        col = gameObject.GetComponent<Collider>();
        // The enum name is turned into a string once so each trigger check is a plain string
        // compare. A collider must be named exactly like the member, for example "Kitchen".
        thisRoomType = roomType.ToString();
        gameObject.GetComponentInChildren<MeshRenderer>().enabled = true;

    }

    void OnTriggerEnter(Collider other) {
        if (other.name == thisRoomType) {
            MeltIcicle();
        }
    }


    void MeltIcicle() {

        anim8r.Play("Icicle_Melt_Combined");
        // The collider stays active for the five seconds of the delay, so another matching entry
        // in that time plays the melt animation again.
        DelayedExecution.AddDelayedCallback(5, () => { col.enabled = false; });

    }


}
