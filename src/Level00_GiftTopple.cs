/*
 * Swaps scene objects on trigger entry: one frame later it activates the enable list, deactivates
 * the disable list, then plays the topple audio.
 */
using System.Collections;
using UnityEngine;

public class Level00_GiftTopple : EventBase
{
    [SerializeField]
    private GameObject[] gameobjectsToEnable;
    [SerializeField]
    private GameObject[] gameobjectsToDisable;
    [SerializeField]
    private PlayerAudioSource audioGiftTopple;

    protected override void PlayerEnteredTriggerOnce()
    {
        base.PlayerEnteredTriggerOnce();
        StartCoroutine(StartEvent());
    }

    private IEnumerator StartEvent()
    {
        yield return null;

        foreach (GameObject item in gameobjectsToEnable)
        {
            // Enabling runs first, so an object listed in both arrays ends inactive.
            item.SetActive(true);
        }
        foreach (GameObject item in gameobjectsToDisable)
        {
            item.SetActive(false);
        }

        audioGiftTopple.PlayAll();
    }
}
