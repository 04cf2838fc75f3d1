using UnityEngine;
using System.Collections;

public class Level01Event09_Hallway : MonoBehaviour
{
    public int timesToTrigger;
    public int triggerCount;
    public GameObject light1;
    public GameObject bookshelf;
    public GameObject audioBookshelfCrash;
    public GameObject lightShadow;
    public GameObject lightShadow2;
    private bool triggerActive = false;

    void OnTriggerEnter(Collider col)
    {
        if (triggerActive && col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>())
        {
            if (timesToTrigger > triggerCount || timesToTrigger == 0)
            {
                triggerActive = false;
                triggerCount++;
                Debug.Log("maddafakka");
                StartCoroutine(Triggertimer());
                StartCoroutine(EnterTrigger());
            }
        }
    }

    IEnumerator Triggertimer()
    {
        yield return new WaitForSeconds(5.0f);
        triggerActive = true;
    }

    void ResetEvent()
    {
        triggerCount = 0;
        bookshelf.GetComponent<Animation>().Stop();
        bookshelf.GetComponent<Animation>()["Level01_Hallway_Cabinet_Falling"].clip.SampleAnimation(bookshelf, 0f);

        lightShadow.GetComponent<Animation>().Stop();
        lightShadow.GetComponent<Animation>()["01_Light_NegativeShadowRoom"].clip.SampleAnimation(lightShadow, 0f);
        lightShadow2.GetComponent<Animation>().Stop();
        lightShadow2.GetComponent<Animation>()["01_Light_NegativeShadowRoom"].clip.SampleAnimation(lightShadow2, 0f);
    }
    void ResetEventBedroom()
    {
        triggerActive = false;
        triggerCount = 0;
        bookshelf.GetComponent<Animation>().Stop();
        bookshelf.GetComponent<Animation>()["Level01_Hallway_Cabinet_Falling"].clip.SampleAnimation(bookshelf,0f);

        lightShadow.GetComponent<Animation>().Stop();
        lightShadow.GetComponent<Animation>()["01_Light_NegativeShadowRoom"].clip.SampleAnimation(lightShadow, 0f);
        lightShadow2.GetComponent<Animation>().Stop();
        lightShadow2.GetComponent<Animation>()["01_Light_NegativeShadowRoom"].clip.SampleAnimation(lightShadow2, 0f);
    }

    public void triggerAction()
    {

    }

    public void ChaseStart()
    {
        triggerActive = true;
    }

    IEnumerator EnterTrigger()
    {
        bookshelf.GetComponent<Animation>().Play("Level01_Hallway_Cabinet_Falling");
        yield return new WaitForSeconds(bookshelf.GetComponent<Animation>()["Level01_Hallway_Cabinet_Falling"].length - 1.0f);
        audioBookshelfCrash.GetComponent<AudioSource>().Play();
        lightShadow.GetComponent<Animation>().Play("01_Light_NegativeShadowRoom");
        lightShadow2.GetComponent<Animation>().Play("01_Light_NegativeShadowRoom");
    }

    void Update()
    {
    }
}
