/*
 * When the player first enters the trigger, schedules a camera shake after cameraShakeDelay and
 * then acts on every object in ObjectsToAffect according to eventOptions. It can push them with
 * randomized force and/or torque, or switch them on or off, and plays a sound in each case. The
 * settings for the push come from a ForceEventMenu.
 */
using UnityEngine;

public class Event_PolterGeist : EventBase
{
	public enum Options
	{
		ForceEvent,
		ActivateObjectEvent,
		DeactivateObjectEvent
	}

	[SerializeField]
	private float cameraShakeDelay;

	public Options eventOptions;

	public GameObject[] ObjectsToAffect;

	public ForceEventMenu forceEventMenu;

	[DoNotVerify]
	public PlayerAudioSource audio;

	[SerializeField]
	private CameraShake.CameraShakeData cameraShake = new CameraShake.CameraShakeData(0f, 0f, 0f);

	private ForceMode forcemode = ForceMode.Impulse;

	private void Start()
	{
		// Casts straight to Unity's ForceMode, which relies on ForceEventMenu.ForceType using the
		// same numeric values.
		forcemode = (ForceMode)forceEventMenu.forceType;
	}

	protected override void PlayerEnteredTriggerOnce()
	{
		OpenShitAndFlyShit();
	}

	public void OpenShitAndFlyShit()
	{
		DelayedExecution.AddDelayedCallback(cameraShakeDelay, delegate
		{
			AssetManager.CameraBehaviour.CameraShakeAngular(cameraShake);
		});
		if (eventOptions == Options.ForceEvent)
		{
			foreach (GameObject affectedObject in ObjectsToAffect)
			{
				// Turns off kinematic mode first, because a kinematic rigidbody ignores AddForce
				// and AddTorque.
				affectedObject.GetComponent<Rigidbody>().isKinematic = false;
				if (forceEventMenu.forceMethod == ForceEventMenu.ForceMethod.PositionForce)
				{
					affectedObject.GetComponent<Rigidbody>().AddForce(RandomDirectionGenerator() * RandomForceGenerator(), forcemode);
				}
				else if (forceEventMenu.forceMethod == ForceEventMenu.ForceMethod.RotationForce)
				{
					affectedObject.GetComponent<Rigidbody>().AddTorque(RandomDirectionGenerator() * RandomForceGenerator(), forcemode);
				}
				else if (forceEventMenu.forceMethod == ForceEventMenu.ForceMethod.Both)
				{
					// Force and torque each get their own random direction and magnitude.
					affectedObject.GetComponent<Rigidbody>().AddForce(RandomDirectionGenerator() * RandomForceGenerator(), forcemode);
					affectedObject.GetComponent<Rigidbody>().AddTorque(RandomDirectionGenerator() * RandomForceGenerator(), forcemode);
				}
			}
			// In this branch the sound plays even when the array is empty. The two other branches
			// require at least one object.
			PlayAudio();
		}
		if (eventOptions == Options.ActivateObjectEvent && ObjectsToAffect.Length > 0)
		{
			foreach (GameObject affectedObject in ObjectsToAffect)
			{
				affectedObject.SetActive(value: true);
			}
			PlayAudio();
		}
		if (eventOptions == Options.DeactivateObjectEvent && ObjectsToAffect.Length > 0)
		{
			foreach (GameObject affectedObject in ObjectsToAffect)
			{
				affectedObject.SetActive(value: false);
			}
			PlayAudio();
		}
	}

	private void PlayAudio()
	{
		// Uses Unity's object truth test, so an unassigned or destroyed source is skipped.
		if ((bool)audio)
		{
			audio.NewRandomizedClipAndPlay();
		}
	}

	private float RandomForceGenerator()
	{
		// Picks a magnitude between force and force times the scaler. For example, force 10 and
		// scaler 1.5 give 10 to 15, and a scaler of 1 always gives exactly force.
		return Random.Range(forceEventMenu.force, forceEventMenu.force * forceEventMenu.forceRandomScaler);
	}

	private Vector3 RandomDirectionGenerator()
	{
		// Each axis is randomized on its own between its set value and that value times
		// dirRandomScaler. The vector is not normalized, so its length scales the push as well,
		// and an axis set to zero stays zero.
		float x = Random.Range(forceEventMenu.forceDirection.x, forceEventMenu.forceDirection.x * forceEventMenu.dirRandomScaler);
		float y = Random.Range(forceEventMenu.forceDirection.y, forceEventMenu.forceDirection.y * forceEventMenu.dirRandomScaler);
		float z = Random.Range(forceEventMenu.forceDirection.z, forceEventMenu.forceDirection.z * forceEventMenu.dirRandomScaler);
		return new Vector3(x, y, z);
	}
}
