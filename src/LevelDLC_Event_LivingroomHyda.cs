/*
 * Runs a single dissolve event triggered by looking at a target. Either of two room triggers arms
 * the look-at check and starts the premonition audio. Leaving every trigger disarms the check
 * again. The first look while armed disarms it for good and runs RunEvent, which plays the
 * distortion, shake, dissolve and despawn sounds, then fades them out.
 */
using System.Collections;
using UnityEngine;

public class LevelDLC_Event_LivingroomHyda : EventBase
{
    #region Serialize Fields

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private TriggerWhenLookat hydaLookatTrigger;

    [SerializeField]
    private BetterTrigger eventTrigger1;

    [SerializeField]
    private BetterTrigger eventTrigger2;

    [SerializeField]
    private PlayerAudioSource audioHydaPremonition;

    [SerializeField]
    private PlayerAudioSource audioHydaDespawn;

    [SerializeField]
    private CameraShake.CameraShakeData cameraShake = new CameraShake.CameraShakeData(0, 0, 0);

    #endregion

    /// <summary>
    /// Once set, the check is never re-armed by the room triggers.
    /// </summary>
    private bool triggeredHydaLookat;

    /// <summary>
    /// Counts entries across both triggers, so leaving one while still inside the other keeps the
    /// check armed: enter 1 (1), enter 2 (2), exit 1 (1), exit 2 (0, disarmed); clamped so it never
    /// goes below zero.
    /// </summary>
    private int playerInsideCount;

    private void Start()
    {
        eventTrigger1.Entered += PlayerEnteredRoomTrigger;
        eventTrigger2.Entered += PlayerEnteredRoomTrigger;
        eventTrigger1.Exited += PlayerExitedRoomTrigger;
        eventTrigger2.Exited += PlayerExitedRoomTrigger;

        hydaLookatTrigger.LookingAt += LookingAtHyda;
    }

    private void PlayerEnteredRoomTrigger(Collider collider)
    {
        if (IsPlayer(collider))
        {
            playerInsideCount++;

            // Arms only if not already armed, and does not restart the premonition while it is
            // still playing.
            if (triggeredHydaLookat == false && hydaLookatTrigger.check == false)
            {
                hydaLookatTrigger.check = true;

                if (audioHydaPremonition.AreAnyonePlaying() == false)
                {
                    audioHydaPremonition.PlayAll();
                }
            }
        }
    }

    private void PlayerExitedRoomTrigger(Collider collider)
    {
        if (IsPlayer(collider))
        {
            playerInsideCount = Mathf.Max(0, playerInsideCount - 1);

            if (playerInsideCount == 0 && triggeredHydaLookat == false && hydaLookatTrigger.check == true)
            {
                hydaLookatTrigger.check = false;
            }
        }
    }

    private void LookingAtHyda()
    {
        if (triggeredHydaLookat == true || EventCompleted == true)
        {
            return;
        }

        // Disarmed before the coroutine starts, so the look-at cannot fire twice.
        hydaLookatTrigger.check = false;
        triggeredHydaLookat = true;

        StartCoroutine(RunEvent());
    }

    private bool IsPlayer(Collider col)
    {
        // Matches by attached rigidbody, so a collider without one never counts.
        if (col.attachedRigidbody == player)
        {
            return true;
        }

        return false;
    }

    private IEnumerator RunEvent()
    {
        yield return new WaitForSeconds(0.5f);

        // Effects start 0.5 s after the look, and the scary effect is removed 1.5 s later over
        // three seconds.
        AssetManager.CameraBehaviour.ScaryFx(ScaryFXDistortAndOverlay.DistortionType.TimeWarpModerate, 0.25f, true, 1.0f, 1.0f);
        AssetManager.CameraBehaviour.CameraShakeAngular(cameraShake);
        animator.Play("Dissolve");
        audioHydaDespawn.PlayAll();

        yield return new WaitForSeconds(1.5f);

        AssetManager.CameraBehaviour.DisableScaryFx(3.0f);
        audioHydaDespawn.FadeDownAll(5, 0, stop: false);
        audioHydaPremonition.FadeDownAll(5, 0, stop: false);
    }

    public override void Revert()
    {
        base.Revert();
    }
}
