/*
 * Turns off switchLight the first time the activator enters the trigger, matched against the
 * collider's own object; later entries do nothing.
 */
using UnityEngine;

public class Level01Event13_ShadowLightEvent : MonoBehaviour
{
  [SerializeField] private GameObject switchLight;
  [SerializeField] private GameObject activator;

  private bool activatedOnce;
  
  private void OnTriggerEnter(Collider col)
  {
    if (activatedOnce) return;

    bool isActivator = col.gameObject == activator;

    if (isActivator && switchLight != null)
    {
      activatedOnce = true;
      switchLight.SetActive(false);
    }
  }
}
