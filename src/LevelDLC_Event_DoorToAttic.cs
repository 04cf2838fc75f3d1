/*
 * Keeps the attic door locked with a key and closed until Unlock unlocks and opens it. Unlock also
 * stops the sound behind the door and flips the active state of each listed object.
 * SoundBehindDoor replays that sound every 15 seconds while the door is shut, and Revert restores
 * the locked, closed door.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelDLC_Event_DoorToAttic : EventBase {
    [SerializeField]
    private DoorBehaviour doorToAttic;

    [SerializeField]
    private GameObject[] gameobjectsToToggleOnUnlock;

    [Serializable]
    private class AudioSources
    {
        public PlayerAudioSource soundFromBehindDoor;
    }
    private AudioSources audioSources = new AudioSources();
    private float timeBetweenSoundBehindDoor = 15f;

	// Use this for initialization
	void Start () 
    {
        doorToAttic.IsLocked = true;
        doorToAttic.IsLockedWithKey = true;
        // Zero local rotation is the pose the door is reset to.
        doorToAttic.transform.localEulerAngles = Vector3.zero;
        
	}
	
	// Update is called once per frame
	void Update () {

    }

    public void Unlock() 
    {
        doorToAttic.IsLocked = false;
        doorToAttic.IsLockedWithKey = false;
        doorToAttic.OpenDoorAuto();
        if (audioSources.soundFromBehindDoor != null)
        {
            audioSources.soundFromBehindDoor.StopAll(false);
        }
        foreach (GameObject go in gameobjectsToToggleOnUnlock)
        {
            // Toggles rather than sets, so a second Unlock flips every object back.
            go.SetActive(!go.activeSelf);
        }
    }

    /// <summary>
    /// Checks only whether the door is open before each cycle. While shut, it plays the sound,
    /// waits, then starts a fresh copy of itself.
    /// </summary>
    IEnumerator SoundBehindDoor()
    {
        if (!doorToAttic.IsOpen)
        {
            AudioManager.CheckAndPlay(audioSources.soundFromBehindDoor);
            yield return new WaitForSeconds(timeBetweenSoundBehindDoor);
            StartCoroutine(SoundBehindDoor());
        }
        yield return null;
    }

    public override void Revert()
    {
        base.Revert();
        // Restores the lock and rotation set in Start. Objects toggled by Unlock are left as they
        // are.
        doorToAttic.IsLocked = true;
        doorToAttic.IsLockedWithKey = true;
        doorToAttic.transform.localEulerAngles = Vector3.zero;
    }
}
