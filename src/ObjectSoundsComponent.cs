/*
 * Forwards collision events from a child collider to the ObjectSounds given by SetMaster, which
 * that master calls from its Awake for each such child; Master lets the master ignore hits against
 * its own children.
 */
using UnityEngine;

public class ObjectSoundsComponent : MonoBehaviour
{
    ObjectSounds localMaster;

    public ObjectSounds Master
    {
        get { return localMaster; }
    }


    public void SetMaster(ObjectSounds master)
    {
        localMaster = master;
    }

    void Start()
    {
    }

    void OnCollisionEnter(Collision hit)
    {
        if (localMaster != null)
        {
            localMaster.OnCollisionEnter(hit);
        }
    }

    void OnCollisionStay(Collision hit)
    {
        if (localMaster != null)
        {
            localMaster.OnCollisionStay(hit);
        }
    }

    void OnCollisionExit(Collision hit)
    {
        if (localMaster != null)
        {
            localMaster.OnCollisionExit(hit);
        }
    }
}
