/*
 * On the player's first entry, plays a scary sound and rotates the stair gate shut with iTween
 * while the gate creaks. When the rotation ends, the creak stops looping and the gate is locked,
 * key-locked and made kinematic, so physics and the player can no longer move it.
 */
using UnityEngine;

public class Level01_grindclose : EventBase {

    [SerializeField]
    DoorBehaviour stairGate;

    [SerializeField]
    PlayerAudioSource scaryAudio;

    [SerializeField]
    PlayerAudioSource gateCreekAudio;

    /// <summary>
    /// The axis value is used directly as the iTween hash key, and the angle is its local rotation
    /// target.
    /// </summary>
    [SerializeField]
    ITweenRotateTo iTweenRotate = new ITweenRotateTo(angle: 1, 
        axis: Axis.y,
        easeType: iTween.EaseType.easeOutCubic);

    protected override void PlayerEnteredTriggerOnce()
    {
        AudioManager.CheckAndPlay(scaryAudio);

        CloseGate();
    }

    void CloseGate()
    {
        iTween.RotateTo(stairGate.gameObject, iTween.Hash(
                iTweenRotate.axis, iTweenRotate.angle,
                "islocal", true,
                "easetype", iTweenRotate.easeType,
                "time", iTweenRotate.rotateTime,
                "oncompletetarget", this.gameObject,
                "oncomplete", "OnComplete"
                ));

        // The creak starts with the rotation and stops looping in OnComplete.
        AudioManager.CheckAndPlay(gateCreekAudio);
    }

    /// <summary>
    /// Called by name from iTween when the rotation ends.
    /// </summary>
    private void OnComplete()
    {
        gateCreekAudio.LoopAll(false);
        stairGate.IsLocked = true;
        stairGate.IsLockedWithKey = true;
        // Kinematic keeps physics from pushing the closed gate open.
        stairGate.GetComponent<Rigidbody>().isKinematic = true;
    }
}
