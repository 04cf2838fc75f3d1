/*
 * Plays the clip "Camera_DamageScreen" on the assigned object's Animation component when
 * TakeDamage is called.
 */
using UnityEngine;

public class AnimationDamageScreen : MonoBehaviour {
    public GameObject damageScreen;
    
    public void TakeDamage() {
        Debug.Log("He's hitting you!!!");
        damageScreen.GetComponent<Animation>().Play("Camera_DamageScreen");
    }
}
