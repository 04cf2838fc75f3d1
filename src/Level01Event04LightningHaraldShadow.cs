/*
 * A lightning event that first flashes an object into view at a spawn point for visualDuration
 * seconds. It then fires lightningBoltsAfterSpawn more strikes, waiting waitTime after each.
 * AfterBlink and AfterLightning are empty hooks for subclasses, and both are started without being
 * awaited.
 */
using UnityEngine;
using System.Collections;

public class Level01Event04LightningHaraldShadow : Level01EventLightning
{
    [SerializeField]
    private GameObject haraldObject;
    [SerializeField]
    private GameObject spawnPoint;
    [SerializeField]
    private GameObject lookAtPoint;
    [SerializeField]
    private GameObject[] blinkInObjects;
    [SerializeField]
    private PlayerAudioSource Scare;
    [SerializeField]
    private int lightningBoltsAfterSpawn;

    [SerializeField]
    private float visualDuration = 0.8f;

    protected void Start()
    {

        base.Start();
    }

    protected override IEnumerator Extend(float waitTime)
    {
        // Waits for the whole blink before the strikes. With 3 bolts, a waitTime of 0.5 and the
        // default visualDuration, this takes 0.8 + 1.5 s.
        yield return StartCoroutine(Blink(waitTime));

        for (int i = 0; i < lightningBoltsAfterSpawn; i++)
        {
            LightningStrike();
            if (i < lightningBoltsAfterSpawn)
                yield return new WaitForSeconds(waitTime);
        }

        StartCoroutine(AfterLightning());
    }

    protected IEnumerator Blink(float waitTime)
    {
        // With no object set, the blink and its AfterBlink hook are skipped, but Extend still
        // fires the strikes.
        if (haraldObject == null)
        {
            yield break;
        }

        haraldObject.transform.position = spawnPoint.transform.position;
        // The look-at target uses the object's own height, so it only turns around the vertical
        // axis.
        haraldObject.transform.LookAt(new Vector3(lookAtPoint.transform.position.x, haraldObject.transform.position.y, lookAtPoint.transform.position.z));
        haraldObject.SetActive(true);
        foreach (GameObject obj in blinkInObjects)
        {
            obj.SetActive(true);
        }

        yield return new WaitForSeconds(visualDuration);

        haraldObject.SetActive(false);
        foreach (GameObject obj in blinkInObjects)
        {
            obj.SetActive(false);
        }
        StartCoroutine(AfterBlink());
    }

    protected virtual IEnumerator AfterLightning()
    {
        yield break;
    }

    protected virtual IEnumerator AfterBlink()
    {
        yield break;
    }
}
