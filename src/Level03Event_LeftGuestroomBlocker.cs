/*
 * Hides the roots on enable. On the first trigger entry it shows them and plays their audio.
 * CompleteEventImmediately shows them without audio.
 */
using UnityEngine;

public class Level03Event_LeftGuestroomBlocker : EventBase
{
    [SerializeField]
    private Transform roots;
    [SerializeField]
    private PlayerAudioSource rootsAudio;

    protected override void OnEnable()
    {
        base.OnEnable();
        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
        roots.gameObject.SetActive(false);
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        SpawnBlocker();
        rootsAudio.PlayAll();
    }

    private void SpawnBlocker()
    {
        roots.gameObject.SetActive(true);
    }

    public void CompleteEventImmediately()
    {
        SpawnBlocker();
    }
}
