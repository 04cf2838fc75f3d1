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
    private int enterCount = 0;


    //Methods
    void OnTriggerEnter(Collider hit)
    {
        // hasEntered lets only the first enter pass to the master until the last exit, so overlapping
        // child colliders count as one entry.
        if (masterTrigger == null || masterTrigger.playerRB != hit.attachedRigidbody)
        {
            return;
        }
        enterCount++;
        if (hasEntered)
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
        enterCount--;
        if (enterCount > 0)
        {
            return;
        }
        enterCount = 0;
        hasEntered = false;
        masterTrigger.AudioTriggerExit(hit);
    }
}
