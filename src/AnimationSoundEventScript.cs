/*
 * Caches this object's AudioSource at Start so Play can start it later; Play needs Start to have
 * run first.
 */
using UnityEngine;

public class AnimationSoundEventScript : MonoBehaviour 
{

	AudioSource sound;

	void Start(){
		sound = GetComponent<AudioSource>();
	}

	void Play(){
		sound.Play();
	}

}
