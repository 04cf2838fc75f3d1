/*
 * Makes a physics piece vanish after it comes to rest. Once its Rigidbody has slept for more than
 * 3 seconds, the renderer switches to a dissolve shader and the Rigidbody is removed; from then
 * on, each frame raises the dissolve amount until the object is destroyed.
 */
using UnityEngine;

public class DeactivateOnSleep : MonoBehaviour {
	float sleepingTimer = 0.0f;
	float dissolveAmount = 0.0f;
    bool dissolving = false;
    public Shader dissolve;
	
	void Update() {
		if (GetComponent<Rigidbody>()) {
			if (GetComponent<Rigidbody>().IsSleeping()) {
				sleepingTimer += Time.deltaTime;
				// The timer counts only continuous sleep, because any wake resets it to zero.
				if (sleepingTimer > 3f && !dissolving) {
                    dissolving = true;
                    gameObject.GetComponent<Renderer>().material.shader = Shader.Find("Obvaria/DissolveDiffuse");
                    gameObject.GetComponent<Renderer>().material.SetTexture("_SliceGuide", gameObject.GetComponent<Renderer>().material.mainTexture);
					// Removing the Rigidbody sends the following frames into the dissolve branch.
					Destroy(GetComponent<Rigidbody>());
				}
			}
			else {
				sleepingTimer = 0f;
				
			}
		}
        else
        if(gameObject.GetComponent<Renderer>())
        {

            // Steps per frame, not per second: 0.01 per frame reaches 1 after about 100 frames.
            dissolveAmount = dissolveAmount + .01f;
            gameObject.GetComponent<Renderer>().material.SetFloat("_SliceAmount", dissolveAmount);
            if (dissolveAmount >= 1)
            {
                Destroy(gameObject);
            }


        }
        
	}
}
