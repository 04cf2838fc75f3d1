/*
 * On enable, finds the scene's EndlessDrawer and keeps its rigidbody. When that rigidbody enters
 * this trigger, it freezes it as kinematic and disables this object, so the stop happens only
 * once.
 */
using UnityEngine;

public class Level04_EndlessDrawerEnd : MonoBehaviour
{
    private Rigidbody endlessDrawerRB;

    private void OnEnable()
    {
        EndlessDrawer endlessDrawer = Find.FirstInScene<EndlessDrawer>();
        endlessDrawerRB = endlessDrawer.GetComponent<Rigidbody>();
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.attachedRigidbody == endlessDrawerRB)
        {
            endlessDrawerRB.isKinematic = true;
            base.gameObject.SetActive(false);
        }
    }
}
