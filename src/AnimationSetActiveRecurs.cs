/*
 * Exposes methods that activate or deactivate this object, each acting only while the private isOn
 * field is false.
 */
using UnityEngine;

public class AnimationSetActiveRecurs : MonoBehaviour {
    bool isOn = false;
    
	public void SetActiveRecursTrue() {
        if(!isOn)
            gameObject.SetActive(true);
    }

    public void setActiveRecursFalse() {
        if(!isOn)
            gameObject.SetActive(false);
    }
}
