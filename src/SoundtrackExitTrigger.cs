/*
 * Tells _soundtrackManager whether a collider on layer 8 is inside this trigger: true when one
 * enters, false when one leaves.
 */
using UnityEngine;

public class SoundtrackExitTrigger : MonoBehaviour
{
    [SerializeField]
    private SoundtrackManager _soundtrackManager;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            _soundtrackManager.IsInTrigger(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            _soundtrackManager.IsInTrigger(false);
        }
    }
}
