/*
 * Each time it is enabled, the component walks a ghost through waypoints that double as
 * footprints. Each step shows the footprint, shakes the camera and vibrates the gamepad, then
 * tweens the ghost linearly to the next waypoint. After the last step the ghost hides and the
 * scary effects fade out over 3 seconds. With 4 waypoints and 1 second spacing, footprints appear
 * at 0, 1, 2 and 3 seconds, and the ghost hides at 4 seconds.
 */
using UnityEngine;
using System.Collections;

public class OldManGhostBehaviour : EventBase 
{
	[SerializeField] private GameObject[] waypoints;
	[SerializeField] private GameObject oldManGhost;
	
	[SerializeField] private TriggerGameObjects owlPickupUpChecker;
	[SerializeField] private TriggerGameObjects oldManActivator;
	
	[SerializeField] private float timeBetweenWaypoints = 1.0f;
	
	int currentWaypoint;
	
	[SerializeField]
	private CameraShake.CameraShakeData cameraShakeFootprint = new CameraShake.CameraShakeData(0,0,0);
	
	[SerializeField]
	private GamepadVibration.VibrationSettings footstepVibrationSettings = 
		new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1.0f);

	protected override void OnEnable() 
	{
		base.OnEnable ();
		
		// Started by name, so only the string overload of StopCoroutine can stop it.
		StartCoroutine("FootPrintLoop");
	}
	
	IEnumerator FootPrintLoop()
	{
		oldManGhost.SetActive(true);
		// Needs at least one waypoint; an empty array fails here.
		oldManGhost.transform.position = waypoints[0].transform.position;
		currentWaypoint = 0;
		
		while(currentWaypoint < waypoints.Length) 
		{
			waypoints[currentWaypoint].SetActive(true);
			
			AssetManager.CameraBehaviour.CameraShakeAngular(cameraShakeFootprint);
			GamepadVibration.SetVibration(footstepVibrationSettings);
			
			// The last waypoint gets no tween, but still waits one interval before the loop ends.
			if(currentWaypoint + 1 < waypoints.Length)
			{
				iTween.MoveTo(oldManGhost, iTween.Hash(
					"position", waypoints[currentWaypoint + 1].transform.position,
					"time", timeBetweenWaypoints, 
					"easetype", iTween.EaseType.linear));
			}
			
			yield return new WaitForSeconds(timeBetweenWaypoints);
			
			currentWaypoint++;
		}
		
		oldManGhost.SetActive(false);
		
		AssetManager.CameraBehaviour.DisableScaryFx(3.0f);
	}
	
	/// <summary>
	/// Hides every footprint and the ghost. It re-enables the owl pickup checker and disables the
	/// old-man activator.
	/// </summary>
	protected override void RevertEvent ()
	{
		base.RevertEvent();
		
		foreach(GameObject waypoint in waypoints)
		{
			waypoint.SetActive(false);
		}
		
		oldManGhost.SetActive(false);
		
		owlPickupUpChecker.gameObject.SetActive(true);
		oldManActivator.gameObject.SetActive(false);
	}
	
}
