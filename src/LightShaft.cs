/*
 * Each frame, turns this object toward a scene object named "Camera" around the vertical axis
 * only. It also sets the material alpha based on that object's horizontal distance.
 */
using Obvaria;
using UnityEngine;

public class LightShaft : MonoBehaviour {
	
	private GameObject lookAtTarget;
	private Vector3 targetPos;
	private float lookAtDistance;

	// Use this for initialization
	void Start () 
	{
		lookAtTarget = GameObject.Find("Camera");
	}
	
	// Update is called once per frame
	void Update () 
	{
		FaceCamera();
		FadeAlpha();
	}
	
	private void FaceCamera()
	{
		targetPos = lookAtTarget.transform.position;
		// Copying this object's height keeps LookAt from tilting the shaft up or down.
		targetPos.y = transform.position.y;
		
		if(targetPos != Vector3.zero)
		{
			transform.LookAt(targetPos);
		}
	}
	
	private void FadeAlpha()
	{
		Vector3 shaft = transform.position;
		Vector3 target = lookAtTarget.transform.position;
		Color col = GetComponent<Renderer>().material.color;
		
		shaft.y = target.y = 0;
		lookAtDistance = Vector3.Distance(shaft, target);
		print(lookAtDistance);
		
		// Within 2 units the shaft is fully transparent. Farther away it gets 150, mapped from the
		// 0..255 range onto 0..1 by ByteToAlpha.
		if(lookAtDistance <= 2)
			col.a = 0;
		else
			col.a = ByteToAlpha(150);
		
		GetComponent<Renderer>().material.color = col;
	}
	
	private float ByteToAlpha(float input)
	{
		return MathUtils.ConvertRange(0, 255, 0, 1, input);
	}
}
