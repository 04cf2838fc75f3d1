/*
 * Tracks whether a scripted event controls the camera. TakeControl stores a target. While active
 * and not in the Fps rig state, Update moves this object onto that target and zeroes the
 * rotation's x and z. ReturnControl clears the target.
 */
using UnityEngine;

public class VRInterface : Singleton<VRInterface>
{
	private bool inEvent;
	public bool InEvent { get { return inEvent; } }
	
	private Transform eventCameraTarget;

    public void TakeControl(Transform followOrientation)
    {
        inEvent = true;
        eventCameraTarget = followOrientation;
    }

    public void ReturnControl()
    {
        inEvent = false;
        eventCameraTarget = null;
        
        VR.ResetDevicePose();
    }
    
    public static bool ResetDevicePose()
	{
	    return true;
	}
    
    void Start()
    {
        
    }
    
    void Update()
    {
		if (inEvent && Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.RigState.Fps)
		{
		    transform.position = eventCameraTarget.position;
            Quaternion rot = transform.rotation;
            rot.z = 0f;
            rot.x = 0f;
            transform.rotation = rot;
		}
	}
}
