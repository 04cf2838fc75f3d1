using UnityEngine;

public class CompoundTrigger : MonoBehaviour
{

    //Var
    public AudioTrigger masterTrigger = null;
    [HideInInspector]
    public bool isSelected = false;
    [HideInInspector]
    public bool showActiveOutline = false;
    private bool hasEntered = false;


    //Methods
    void OnTriggerEnter(Collider hit)
    {
        // hasEntered lets only the first enter pass to the master until an exit, so overlapping
        // child colliders count as one entry.
        if (masterTrigger == null || hasEntered || masterTrigger.playerRB != hit.attachedRigidbody)
        {
            return;
        }
        hasEntered = true;
        masterTrigger.AudioTriggerEnter(hit);
    }

    void OnTriggerExit(Collider hit)
    {
        if (masterTrigger == null || !hasEntered || masterTrigger.playerRB != hit.attachedRigidbody)
        {
            return;
        }
        hasEntered = false;
        masterTrigger.AudioTriggerExit(hit);
    }
}
