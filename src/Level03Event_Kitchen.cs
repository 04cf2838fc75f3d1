/*
 * Connects two sounds to a creature mover: one plays when its event triggers and one when its path
 * is complete.
 */
using System;
using UnityEngine;

public class Level03Event_Kitchen : MonoBehaviour
{
    [SerializeField]
    private Level03Event06_MoveHyda hydraMoverKitchen;
    [SerializeField]
    private AudioSource hydaStartsMovingSound;
    [SerializeField]
    private AudioSource hydaDoneMovingSound;

    private void OnEnable()
    {
        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
        // These are assignments, not additions, so any handler set earlier on these members is
        // replaced.
        hydraMoverKitchen.EventTriggered = new Action(() => hydaStartsMovingSound.Play());
        hydraMoverKitchen.PathCompleted = new Action(() => hydaDoneMovingSound.Play());
    }
}
