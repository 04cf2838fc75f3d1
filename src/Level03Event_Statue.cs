/*
 * Clears three sets of roots around a statue; each is cleared by disabling its collider, playing
 * sounds and fading its material's _Amount from 0 to 1. MotherHeartRemoved clears the left roots.
 * Once LeftWingPickup or RightWingPickup has hidden the given body and set its flag, clicking the
 * kid's toy clears the right roots and shows the toy on the statue, and clicking the kid's heart
 * hides the heart and clears the library roots.
 */
using System.Collections;
using Obvaria;
using UnityEngine;

public class Level03Event_Statue : EventBase
{
    [SerializeField]
    private JointBreakReporter motherHeart;

    [SerializeField]
    private Rigidbody kidHeart;

    [SerializeField]
    private Rigidbody kidToy;

    [SerializeField]
    private float materialFadeDuration = 1f;

    [SerializeField]
    private ParticleSystem statueWater;

    [SerializeField]
    private GameObject kidToyStatue;

    [SerializeField]
    private MeshRenderer rootsLeft;

    [SerializeField]
    private MeshRenderer rootsRight;

    [SerializeField]
    private MeshRenderer rootsLibrary;

    [SerializeField]
    private AmbiencePlayer audioBucket;

    [SerializeField]
    private GameObject audioBucketobject;

    [SerializeField]
    private PlayerAudioSource audioRoots;

    [SerializeField]
    private PlayerAudioSource audioRootsLeft;

    [SerializeField]
    private PlayerAudioSource audioRootsRight;

    [SerializeField]
    private PlayerAudioSource audioStatue;

    private bool leftWingPickUp;
    private bool rightWingPickUp;
    PlayerRaycaster raycaster;

    protected override void OnEnable()
    {
        base.OnEnable();
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
    }

    public void MotherHeartRemoved(float breakForce)
    {
        rootsLeft.GetComponent<Collider>().enabled = false;
        audioStatue.PlayAll();
        audioRootsLeft.PlayAll();
        StartCoroutine(FadeMaterial(rootsLeft.material));
    }

    void Update()
    {
        // Neither flag is ever cleared, so each later successful click on the same object runs its
        // block again.
        if (leftWingPickUp &&
            raycaster.TryClickObject(kidToy))
        {
            statueWater.Stop();
            rootsRight.GetComponent<Collider>().enabled = false;
            StartCoroutine(FadeMaterial(rootsRight.material));
            audioRootsRight.PlayAll();
            kidToyStatue.SetActive(true);
        }

        if (rightWingPickUp &&
            raycaster.TryClickObject(kidHeart))
        {
            kidHeart.gameObject.SetActive(false);
            rootsLibrary.GetComponent<Collider>().enabled = false;
            audioRoots.PlayAll();
            StartCoroutine(FadeMaterial(rootsLibrary.material));
        }
    }

    void LeftWingPickup(Rigidbody rb)
    {
        rb.gameObject.SetActive(false);
        leftWingPickUp = true;
    }

    void RightWingPickup(Rigidbody rb)
    {
        rb.gameObject.SetActive(false);
        rightWingPickUp = true;
    }

    /// <summary>
    /// Ramps _Amount from 0 to 1 over materialFadeDuration seconds, updating once per frame after
    /// rendering, and finishes by writing exactly 1 so the fade never stops short.
    /// </summary>
    IEnumerator FadeMaterial(Material mat)
    {
        float start = Time.time;

        while (true)
        {
            float t = MathUtils.ConvertRange(start, start + materialFadeDuration, 0f, 1f, Time.time);

            if (t >= 1)
            {
                mat.SetFloat("_Amount", 1f);
                yield break;
            }
            mat.SetFloat("_Amount", t);
            yield return new WaitForEndOfFrame();
        }
    }
}
