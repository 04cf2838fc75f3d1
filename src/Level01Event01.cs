/*
 * A one-time trigger event that slides a shadow past the window. The shadow animation plays at
 * half speed while iTween moves the shadow 2 units along world negative x over moveTime. The
 * camera shakes 1.35 s in, and at 1.35 + moveTime seconds (6.35 s by default) the shadow and the
 * light are hidden.
 */
using UnityEngine;
using System.Collections;

public class Level01Event01 : EventBase
{
    public Animation shadowObject;
    [SerializeField]
    private GameObject haraldLight;
    public float shadowAnimationSpeed;

    [SerializeField]
    private CameraShake.CameraShakeData cameraShake = new CameraShake.CameraShakeData(0f, 0f, 0f);
    [SerializeField]
    private float moveTime = 5f;
    [SerializeField]
    private string animationName = "01_Kitchen_WindowEvent";

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        StartCoroutine(MainEvent());
    }

    private IEnumerator MainEvent()
    {
        shadowObject.gameObject.SetActive(true);
        shadowObject.Play(animationName);
        // The state is looked up by animationName, so the clip name must match what was just
        // played.
        shadowObject[animationName].speed = 0.5f;
        iTween.MoveBy(shadowObject.gameObject, iTween.Hash("amount", Vector3.right * -2.0f,
            "time", moveTime,
            "space", Space.World,
            "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(1.35f);
        AssetManager.CameraBehaviour.CameraShakeAngular(cameraShake.amount, cameraShake.duration, 0, null);
        yield return new WaitForSeconds(moveTime);
        shadowObject.gameObject.SetActive(false);
        haraldLight.SetActive(false);
    }
}
