/*
 * Picking up pickupObject starts a chain of coroutines. The kids are activated, and the door sound
 * is timed to start 1.75 s before the quickest kid finishes. The door then rotates shut, is locked
 * and triggers shake and effects, and each kid is activated again once it stops moving. After that
 * the shift objects are swapped, the ambience changes, the adult moves, and the door is unlocked
 * and reopened. Meanwhile DoAtmosphereChange ramps the color correction from 0 to 1. iTween calls
 * OnDoorCloseComplete and OnDoorOpenComplete by name on this GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level02EventShedLock : EventBase
{
    [SerializeField] private ClickableInventoryItem pickupObject;
    [SerializeField] private GameObject shedDoor;
    [SerializeField] private PlayerAudioSource closeDoorAudio;
    /// <summary>
    /// The shortest moveDuration among these kids sets the door-closing time.
    /// </summary>
    [SerializeField] private List<Level02MovementAndSound> kids = new List<Level02MovementAndSound>();
    [SerializeField] private Level02MovementAndSound adult;
    /// <summary>
    /// Seconds between the door shutting and the kids being sent off again.
    /// </summary>
    [SerializeField] private float waitBeforeKidsShouldScatter = 2.5f;
    [SerializeField] private PlayerAudioSource openDoorAudio;
    [SerializeField] private ITweenRotateTo shedDoorCloseRotate = new ITweenRotateTo();
    [SerializeField] private float timeUntilShedReopeningSequence = 5f;
    [SerializeField] private ITweenRotateTo shedDoorOpenRotate = new ITweenRotateTo(1.8f, 135f, Axis.y, iTween.EaseType.easeInOutSine);
    [SerializeField] private AmbiencePlayer shiftAmbienceFadeIn = null;
    [SerializeField] private AmbiencePlayer shiftAmbienceFadeIn2 = null;
    [SerializeField] private List<GameObject> objectsToEnableOnShift = new List<GameObject>();
    [SerializeField] private List<GameObject> objectsToDisableOnShift = new List<GameObject>();
    [SerializeField] private GamepadVibration.VibrationSettings vibrationSettings = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1f, 0f, false);
    [SerializeField] private PlayerAudioSource shiftAudio;
    [SerializeField] private AmbiencePlayer shiftAmbienceFadeOut;
    [SerializeField] private AmbiencePlayer shiftAmbiencekidsstop;
    [SerializeField] private AmbiencePlayer shiftAmbiencekidsstop2;
    [SerializeField] private PlayerAudioSource audioGirlcry;
    /// <summary>
    /// Seconds the color correction ramp takes to reach full.
    /// </summary>
    [SerializeField] private float fadeDuration;
	[SerializeField] private Color nightSkyColor;
	/// <summary>
	/// Set only when a ramp finishes.
	/// </summary>
	private bool atmosphereChanged;

    protected override void OnEnable()
    {
        base.OnEnable();
        // The pickup event is the only entry into the timed sequence.
        pickupObject.OnItemPickup += (item) => StartCoroutine (ActivateKids());
    }

    private IEnumerator ActivateKids()
    {
        // With an empty kids list, shortestTime stays at float.MaxValue and the wait below never
        // ends.
        float shortestTime = float.MaxValue;
        foreach (Level02MovementAndSound kid in kids)
        {
            kid.Activate();
            if (kid.moveDuration < shortestTime)
            {
                shortestTime = kid.moveDuration;
            }
        }
        Debug.Log("ShortestTime: " + shortestTime);

        float audioHeadStart = 1.75f;
        // Example: if the quickest kid takes 4 s, the sound starts at 2.25 s and the door starts
        // closing at 4 s.
        yield return new WaitForSeconds(shortestTime - audioHeadStart);
        AudioManager.CheckAndPlay(closeDoorAudio);
        yield return new WaitForSeconds(audioHeadStart);

        StartCoroutine(CoroutineCloseDoor());
		StartCoroutine(DoAtmosphereChange());
    }

    private IEnumerator CoroutineCloseDoor()
    {
        // Without a door, the sequence goes straight to the kids scattering.
        if (shedDoor == null)
        {
            Debug.LogError("Shed door not set.", gameObject);
            StartCoroutine(KidsScatter());
        }
        else
        {
            // Once the rotation ends, iTween calls OnDoorCloseComplete on this GameObject.
            DoorRotation(shedDoorCloseRotate, "OnDoorCloseComplete");
        }
        yield return null;
    }

    private void OnDoorCloseComplete()
    {
        shedDoor.GetComponent<Rigidbody>().Sleep();
        GamepadVibration.SetVibration(vibrationSettings);
        // The curve fades the shake from full strength at the start to zero at the end.
        AssetManager.CameraBehaviour.CameraShakeAngular(0.2f, 4f, 0f, new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)));
        AssetManager.CameraBehaviour.ScaryFx(1f, ScaryFXDistortAndOverlay.DistortionType.Horizontal, false);
        LockDoor(true);
        StartCoroutine(KidsScatter());
    }

    private IEnumerator KidsScatter()
    {
        yield return new WaitForSeconds(waitBeforeKidsShouldScatter);

        shiftAmbiencekidsstop.Deactivate();
		shiftAmbiencekidsstop2.Deactivate();
        shiftAudio.FadeDownAll(7f, 0f, true);
        closeDoorAudio.FadeDownAll(10f, 0f, true);

        Debug.Log("Kid scatter.");
        List<Level02MovementAndSound> tempKids = new List<Level02MovementAndSound>();
        tempKids.AddRange(kids);
        // Each frame, any kid that has stopped moving is activated again and dropped from the
        // copy. The i-- offsets the left shift from Remove: in [A, B, C], removing A at i = 0
        // makes i become 0 again, so B is checked next. A kid that never stops holds up the
        // sequence.
        while (tempKids.Count > 0)
        {
            for (int i = 0; i < tempKids.Count; i++)
            {
                if (tempKids[i].isMoving == false)
                {
                    tempKids[i].Activate();
                    tempKids.Remove(tempKids[i]);
                    i--;
                }
            }
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("Continue.");
        if (shiftAmbienceFadeOut != null)
        {
            shiftAmbienceFadeOut.Deactivate();
        }
        // The sequence goes on only after every kid has been activated again.
        StartCoroutine(InitiateShedOpeningSequence());
    }

    private IEnumerator InitiateShedOpeningSequence()
    {
        foreach (GameObject objectToDisable in objectsToDisableOnShift)
        {
            objectToDisable.SetActive(false);
        }
        foreach (GameObject objectToEnable in objectsToEnableOnShift)
        {
            objectToEnable.SetActive(true);
        }

        // The shift objects are swapped first, then this wait (5 s by default) comes before the
        // ambience and adult steps.
        yield return new WaitForSeconds(timeUntilShedReopeningSequence);

        if (shiftAmbienceFadeIn != null)
        {
            shiftAmbienceFadeIn.Activate();
        }
        if (shiftAmbienceFadeIn2 != null)
        {
            // The second ambience starts two seconds after the first.
            DelayedExecution.AddDelayedCallback(2f, () => shiftAmbienceFadeIn2.Activate());
        }
        if (adult != null)
        {
            adult.Activate();
            // Example: an adult moveDuration of 3 s gives a 4 s wait.
            yield return new WaitForSeconds(adult.moveDuration + 1f);
        }

        // The extra second is waited only when CheckAndPlay reports that the sound played.
        if (AudioManager.CheckAndPlay(openDoorAudio))
        {
            yield return new WaitForSeconds(1f);
        }

        // Without a door the sequence ends here, with no unlock or opening.
        if (shedDoor == null)
        {
            yield break;
        }
        LockDoor(false);
        // The door is unlocked half a second before the effects fade and the door opens.
        yield return new WaitForSeconds(0.5f);
        AssetManager.CameraBehaviour.DisableScaryFx(3f);
        DoorRotation(shedDoorOpenRotate, "OnDoorOpenComplete");
		audioGirlcry.FadeUpAll(15f, 0, false, true);
    }

	private IEnumerator DoAtmosphereChange()
	{
		if (atmosphereChanged)
		{
			Debug.Log("Atmosphere already changed, cannot change again.");
			yield break;
		}
		GameAnalyticsEvent.SendEvent("Atmosphere Change");
		// Each frame adds deltaTime, and the ratio can pass 1 on the last step. Example:
		// fadeDuration 2 and timeSpent 1.99 + 0.02 give 1.005. If fadeDuration is 0.01 or less,
		// the loop never runs but the flag is still set.
		float timeSpent = 0.01f;
		while (timeSpent < fadeDuration)
		{
			timeSpent += Time.deltaTime;
			float ratio = timeSpent / fadeDuration;
			AssetManager.MainCamera.transform.GetComponent<ColorCorrectionEffect>().ccLerp = ratio;
			yield return new WaitForEndOfFrame();
		}
		atmosphereChanged = true;
	}

    private void OnDoorOpenComplete()
    {
        ScreenTextManager.PostToScreen("VA_02_Teddy_05", false);
    }

    /// <summary>
    /// Both lock flags are set together, so locking blocks both plain and key opening.
    /// </summary>
    private void LockDoor(bool isLocked)
    {
        if (shedDoor == null)
        {
            return;
        }

        DoorBehaviour doorBehaviour = shedDoor.GetComponent<DoorBehaviour>();
        if (doorBehaviour != null)
        {
            doorBehaviour.IsLocked = isLocked;
            doorBehaviour.IsLockedWithKey = isLocked;
        }
        else
        {
            Debug.Log(string.Format("Could not find DoorBehaviour on the gameObject: {0}", shedDoor));
        }
    }

    private void DoorRotation(ITweenRotateTo rotateTo, string onCompleteFunction)
    {
        // rotateTo.axis is the hash key that names the axis to rotate, paired with the angle. When
        // the rotation ends, iTween sends onCompleteFunction to this GameObject.
        iTween.RotateTo(shedDoor, iTween.Hash(
            rotateTo.axis, rotateTo.angle,
            "islocal", true,
            "easetype", rotateTo.easeType,
			"time", rotateTo.rotateTime,
            "oncompletetarget", gameObject,
            "oncomplete", onCompleteFunction));
    }

    /// <summary>
    /// Jumps to the end state without the kids, adult or closing. It swaps the shift objects,
    /// starts both ambiences at once, sets the color correction to full and hides the pickup. It
    /// then unlocks and opens the door one second after the open sound.
    /// </summary>
    public void CompleteEventImmediately()
    {
        foreach (GameObject objectToDisable in objectsToDisableOnShift)
        {
            objectToDisable.SetActive(false);
        }
        foreach (GameObject objectToEnable in objectsToEnableOnShift)
        {
            objectToEnable.SetActive(true);
        }
        
        shiftAmbienceFadeIn.Activate();
        shiftAmbienceFadeIn2.Activate();
        AssetManager.MainCamera.transform.GetComponent<ColorCorrectionEffect>().ccLerp = 1f;
        pickupObject.gameObject.SetActive(false);
        AudioManager.CheckAndPlay(openDoorAudio);
        DelayedExecution.AddDelayedCallback(1f, () =>
        {
            LockDoor(false);
            DoorRotation(shedDoorOpenRotate, "OnDoorOpenComplete");
        } );
    }
}
