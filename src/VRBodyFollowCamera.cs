/*
 * Bends the player's upper body to follow the VR camera in LateUpdate, after animation has posed
 * it. Start caches four spine bones, the ribcage and the neck from fixed paths under the player.
 * LateUpdate does nothing in the Fps rig state or while VRInterface runs an event. Otherwise,
 * while standing it pulls the spine toward the eyes, and in other states it puts this object just
 * behind the neck's direction with the player's rotation.
 */
using UnityEngine;
using System.Collections.Generic;

public class VRBodyFollowCamera : MonoBehaviour
{
    List<Transform> spineHierarchy;
    
    Transform playerRibcage, playerNeck;
    public bool rotateBody = true;
    public bool enableArmRotationCorrection = true;
    public Vector3 armAxis = new Vector3(0f, 0f, 1f);
    public Vector3 eyeToSpine = new Vector3(0f, 0.2f, 0f);
    
    void Start()
    {
        Transform spine1 = AssetManager.Player.transform.Find("Reference/Hip/Spine1");
        spineHierarchy = new List<Transform>();
        spineHierarchy.Add(spine1);
        spineHierarchy.Add(spine1.Find("Spine2"));
        spineHierarchy.Add(spine1.Find("Spine2/Spine3"));
        spineHierarchy.Add(spine1.Find("Spine2/Spine3/Spine4"));
        playerRibcage = spine1.Find("Spine2/Spine3/Spine4/Ribcage");
        playerNeck = playerRibcage.Find("Neck1");
    }
    
    void Update()
    {
		
	}
	
	void LateUpdate()
    {
        if (Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.RigState.Fps) return;
        if (Singleton<VRInterface>.Instance.InEvent) return;
        
        if (rotateBody)
        {
            if (AnimationStateMachine.IsStanding && !CrawlingController.IsInTransition && !Climbing.isCurrentlyClimbing) RotateKidStanding();
            else
            {
                var rotationY = Quaternion.LookRotation(playerNeck.right);
                transform.localPosition = Vector3.zero;
                // Shifts 0.075 units backward along the direction the neck's right axis points.
                transform.position += rotationY * new Vector3(0f, 0f, -0.075f);
                
                transform.rotation = AssetManager.Player.transform.rotation;
            }
        }
	}
	
	private void RotateKidStanding()
	{
	    transform.localPosition = Vector3.zero;
        
        // On PS4 only the local position reset applies and the animated spine is left alone.
        if (Application.platform == RuntimePlatform.PS4) return;
        
        Transform camera = AssetManager.MainCamera.transform;
        Transform eyeCenter = camera.parent.Find("CenterEyeAnchor");
        Vector3 eyesPos = eyeCenter.transform.position;
        
        // The anchor is the eye center minus eyeToSpine expressed in a frame whose forward is the
        // top spine bone's negative up axis.
        Vector3 anchorTarget = eyesPos - Quaternion.LookRotation(-spineHierarchy[spineHierarchy.Count - 1].up) * eyeToSpine;
        float stepValue = 1f / spineHierarchy.Count;
        // With four bones stepValue is 0.25, so from bottom to top they move 25%, 50%, 75% and
        // 100% toward the anchor, and the top bone lands on it.
        for (int i = 0; i < spineHierarchy.Count; i++)
        {
            float factor = stepValue * (i + 1);
            Transform t = spineHierarchy[i];
            t.position = Vector3.Lerp(t.position, anchorTarget, factor);
        }
        
        if (enableArmRotationCorrection)
        {
            // The neck's parent is the ribcage, which is rotated about armAxis by the z-angle gap
            // between the lowest spine bone and itself.
            float correctionRotation = spineHierarchy[0].eulerAngles.z - playerRibcage.eulerAngles.z;
            playerNeck.parent.Rotate(armAxis, correctionRotation);
        }
	}
}
