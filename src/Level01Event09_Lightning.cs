using UnityEngine;
using System.Collections;

public class Level01Event09_Lightning : EventBase {

    public Animation lightning;
    public Animation lightning2;

    public SkinnedMeshRenderer haraldMesh;
    [SerializeField] private GameObject whiteBackground;

    public AudioSource thunderObject;

    [SerializeField] private float visibleDuration = 0.3f;

    protected override void PlayerEnteredTriggerOnce()
    {
        StartCoroutine(EnterTrigger());
    }

    IEnumerator EnterTrigger()
    {
        lightning.Play("01_Spotlight_Lightning");
        lightning2.Play("01_Pointlight_Lightning");
        thunderObject.Play();
        haraldMesh.enabled = true;
        whiteBackground.SetActive(true);
        yield return new WaitForSeconds(visibleDuration);
        whiteBackground.SetActive(false);
        haraldMesh.enabled = false;
    }
}
