/*
 * Kills the player on entry and handles non-player rigidbodies that enter. On player entry it
 * plays a death sound and keeps it at the player's position with a coroutine until it stops. It
 * then sends the player damage, vibrates the gamepad and stops the listed sounds. For other
 * colliders, the chosen action freezes the attached rigidbody, destroys its GameObject, or does
 * nothing.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Kills the player, and will affect other rigidbodies that fell to its death.
/// </summary>
[AddComponentMenu("Obvaria/Triggers/Death")]
public class TriggerDeath : EventBase
{
    private enum RigidbodyAction
    {
        Ignore,
        MakeKinematic,
        DestroyGameObject
    }

    [SerializeField]
    private PlayerAudioSource audioToPlayOnDeath;

    [SerializeField]
    private PlayerAudioSource[] soundsToStop;
    [SerializeField]
    private GameObject[] gameObjectsToDisable;

    [SerializeField]
    private RigidbodyAction nonPlayerAction = RigidbodyAction.Ignore;

    [SerializeField]
    private GamepadVibration.VibrationSettings vibrationSettings = new GamepadVibration.VibrationSettings
    (
      vibrationEnabled: true,
      leftMotor: 0.5f,
      rightMotor: 0.5f,
      duration: 0.5f
    );

    protected override void PlayerEnteredTrigger()
    {
        PlayerEnteredTriggerOnce();
        // Skipped while any death sound is still playing, so a repeated entry neither restarts the
        // sound nor starts a second coroutine to follow the player.
        if (audioToPlayOnDeath != null && !audioToPlayOnDeath.AreAnyonePlaying())
        {
            audioToPlayOnDeath.PlayAll();
            audioToPlayOnDeath.FadeDownAll(7.0f);
            StartCoroutine(AttachAudioToPlayer());
        }

		AssetManager.Player.SendMessage("AfflictDmg", 1000);

        GamepadVibration.SetVibration(vibrationSettings);
        foreach (var item in soundsToStop)
        {
            item.StopAll();
        }
    }

    private IEnumerator AttachAudioToPlayer()
    {
        // Runs once per frame and moves the sound source to the player until none of its sounds is
        // playing.
        while (audioToPlayOnDeath.AreAnyonePlaying())
        {
            audioToPlayOnDeath.transform.position = AssetManager.Player.transform.position;
            yield return null;
        }
    }

    protected override void OtherEnteredTrigger(Collider collider)
    {
        Rigidbody rigidBody = collider.attachedRigidbody;
        if (rigidBody == null || nonPlayerAction == RigidbodyAction.Ignore)
        {
            return;
        }

        if (nonPlayerAction == RigidbodyAction.MakeKinematic)
        {
            rigidBody.isKinematic = true;
            Debug.LogWarning(string.Format("Rigid body '{0}' fell to its death and was frozen.", rigidBody.name), rigidBody);
        }
        else if (nonPlayerAction == RigidbodyAction.DestroyGameObject)
        {
            // The log context is this trigger rather than the body, because the body's object is
            // being destroyed.
            Debug.LogWarning(string.Format("Rigid body '{0}' fell to its death and was destroyed.", rigidBody.name), this);
            Destroy(rigidBody.gameObject);
        }
    }
}
