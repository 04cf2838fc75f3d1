/*
 * Fades the assigned player audio up when the object comes into camera view while not all of it is
 * playing, and down when it leaves view; hasStarted limits each fade to one call per change.
 */
using UnityEngine;

public class ObjectViewedAudioTrigger : MonoBehaviour {

	[SerializeField]
	private PlayerAudioSource pa;

	[SerializeField]
	private CameraFunctions cameraFunctions;

	private bool hasStarted;


	void Start ()
	{
	}

	void Update ()
	{
		if (cameraFunctions == null) return;

		if (!hasStarted && cameraFunctions.IsWithinCameraView(false) && !pa.AreAllPlaying())
		{
			hasStarted = true;
			pa.FadeUpAll(0.2f, 0, false, true, false);
		}
		else if (hasStarted && !cameraFunctions.IsWithinCameraView(false))
		{
			hasStarted = false;
			pa.FadeDownAll(4, 0, true, false);
		}
	}
}
