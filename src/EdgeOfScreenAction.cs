/*
 * Runs one of several actions based on the angle between the main camera's forward direction and
 * the direction to this object, recomputed by CalculateAngle each time it is needed. Update hands
 * off to the action chosen by actionType, but only while hasTriggered is false. Toggling happens
 * once the angle leaves the minAngle..maxAngle band. Animations play while the angle is inside the
 * band. The fade mode starts or stops the Fade coroutine, which lowers the renderer's _MainColor
 * alpha over fadeDuration. With triggerOnce, setting hasTriggered stops Update from calling any
 * action again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EdgeOfScreenAction : MonoBehaviour {
	public enum ActionTypes
	{
		None,
		FadeAlpha,
		ToggleGameObject,
		TriggerAnimation
	};

	[SerializeField]
	public ActionTypes actionType = ActionTypes.ToggleGameObject;

	[SerializeField]
	public float minAngle;
	[SerializeField]
	public float maxAngle;
	[SerializeField]
	public float killAngle;
	[SerializeField]
	private float fadeDuration;
	[SerializeField]
	private float _angle;
	private float _ratio;

	[SerializeField]
	private List<GameObject> gameObjects = new List<GameObject>(); 
	[SerializeField]
	private List<Animation> animations = new List<Animation>(); 
	
	[SerializeField]
	private bool hasTriggered;

	[SerializeField]
	private bool triggerOnce = true;

	private void Update ()
	{
			if (!hasTriggered)
			{
				switch (actionType)
				{
					case ActionTypes.FadeAlpha:
						DoFadeAlpha();
					break;
					case ActionTypes.TriggerAnimation:
						DoTriggerAnimation();
					break;
					case ActionTypes.ToggleGameObject:
						DoToggleGameObject();	
					break;
					default:
						Debug.Log("default! Whatever that means!");
					break;
				}	
			}	
	}
	
	private void DoToggleGameObject ()
	{
		// Fires when the angle is at or above maxAngle or at or below minAngle. With min 10 and
		// max 60, an angle of 70 flips each listed object to the opposite of its activeInHierarchy
		// state.
		if ( ( CalculateAngle() >= maxAngle && !hasTriggered) || (CalculateAngle() <= minAngle && !hasTriggered))
			{
				for (int i = 0; i < gameObjects.Count; i++) 
				{
					gameObjects[i].SetActive(!gameObjects[i].activeInHierarchy);
				}
				
				if (triggerOnce)
					hasTriggered = true;
			}
	}

	private void DoTriggerAnimation ()
	{
		// The band check is inclusive at both ends. With min 10 and max 60, an angle of 30 plays
		// every listed Animation, while 70 does nothing.
		if ( (CalculateAngle() >= minAngle && CalculateAngle() <= maxAngle) && !hasTriggered)
		{
			for (int i = 0; i < animations.Count; i++)
			{
				animations[i].Play();
			}
			
			if (triggerOnce)
				hasTriggered = true;
		}			
	}
	
	private void DoFadeAlpha ()
	{		
		// The checks run once per listed object, so an empty gameObjects list makes this mode do
		// nothing.
		foreach (GameObject go in gameObjects)
		{
			if (hasTriggered)
			{
				if (CalculateAngle() >= maxAngle)
				{
					hasTriggered = false;
					go.GetComponent<Renderer>().material.SetColor("_MainColor", Color.black);
				}
			
				if (CalculateAngle() <= killAngle)
				{
					this.GetComponent<Renderer>().material.SetColor("_MainColor", Vector4.zero);
					this.StopCoroutine("Fade");
				}
			}
			else
			{
				if (CalculateAngle() <= minAngle)
				{
					// Fade is started by name so the kill branch can stop it with
					// StopCoroutine("Fade"); a stop by name only matches coroutines started by
					// name.
					this.StartCoroutine("Fade");
					if (triggerOnce)
						hasTriggered = true;	
				}
			}
		}

	}

	/// <summary>
	/// Returns 0 when the object is dead ahead of the main camera and up to 180 when it is directly
	/// behind. The value is also cached in _angle.
	/// </summary>
	public float CalculateAngle ()
	{
		Transform objectTransform = transform;
		Transform cameraTransform = AssetManager.MainCamera.transform;
		
		_angle = Vector3.Angle(cameraTransform.forward , (objectTransform.position - cameraTransform.position).normalized);
		return _angle;	
	}

	private IEnumerator Fade ()
	{
		float timeSpent = 0.01f;
		while (timeSpent < fadeDuration)
		{
			timeSpent += Time.deltaTime;
			// Alpha falls linearly with time. For example, with fadeDuration 2, after one second
			// timeSpent is about 1.01 and the ratio about 0.495.
			_ratio = 1 - (timeSpent / fadeDuration);
			GetComponent<Renderer>().material.SetColor("_MainColor", new Color(0,0,0,1 * _ratio));
			
			yield return new WaitForEndOfFrame();
		}
	}
}
