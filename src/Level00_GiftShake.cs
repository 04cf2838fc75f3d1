/*
 * Plays a scripted shake of a gift box when the player enters the trigger. Calm ambient audio
 * fades up, and after a pause the box's Rigidbody gets a timed series of small impulses, each
 * paired with a randomized sound.
 */
using System.Collections;
using UnityEngine;

public class Level00_GiftShake : EventBase
{
    [SerializeField]
    private Rigidbody teddyGift;
    [SerializeField]
    private PlayerAudioSource audioCalmAmbient;
    [SerializeField]
    private PlayerAudioSource audioTeddyGift;

    protected override void PlayerEnteredTriggerOnce()
    {
        base.PlayerEnteredTriggerOnce();
        StartCoroutine(StartEvent());
    }

    private IEnumerator StartEvent()
    {
        audioCalmAmbient.FadeUpAll(2);

        Debug.Log("Level00 Event Event1 TeddyBox");

        // The two waits add up to 3.5 seconds before the first push.
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(3);

        audioTeddyGift.NewRandomizedClipAndPlay();
        // Impulses land at 3.5, 4.5, 5.0 and 7.0 seconds after entry, with a last sideways push at
        // 9.5 seconds. The upward pushes grow from 0.7 to 1.
        teddyGift.GetComponent<Rigidbody>().AddForce(Vector3.up * 0.7f, ForceMode.Impulse);
        yield return new WaitForSeconds(1f);

        audioTeddyGift.NewRandomizedClipAndPlay();
        teddyGift.GetComponent<Rigidbody>().AddForce(Vector3.up * 0.9f, ForceMode.Impulse);
        yield return new WaitForSeconds(0.5f);

        audioTeddyGift.NewRandomizedClipAndPlay();
        teddyGift.GetComponent<Rigidbody>().AddForce(Vector3.right * 0.3f, ForceMode.Impulse);
        yield return new WaitForSeconds(2f);

        audioTeddyGift.NewRandomizedClipAndPlay();
        teddyGift.GetComponent<Rigidbody>().AddForce(Vector3.up * 1f, ForceMode.Impulse);
        yield return new WaitForSeconds(2.5f);

        teddyGift.GetComponent<Rigidbody>().AddForce(Vector3.right * 0.3f, ForceMode.Impulse);
        audioTeddyGift.PlayAll();
    }
}
