/*
 * Shakes the main camera's rotation by ShakeAmount over ShakeTime seconds through iTween when
 * Shake is invoked.
 */
using UnityEngine;

public class AnimationShakeEventScript : MonoBehaviour {

	public Vector3 ShakeAmount;
	public float ShakeTime;

	void Shake()
	{
		iTween.ShakeRotation(Camera.main.gameObject, ShakeAmount, ShakeTime);
	}

}
