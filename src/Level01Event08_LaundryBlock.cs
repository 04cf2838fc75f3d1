using UnityEngine;
using System.Collections;

public class Level01Event08_LaundryBlock : MonoBehaviour
{
    public int timesToTrigger;
    public int triggerCount;
    public GameObject light1;
    public GameObject vase05;
    public GameObject vase04;
    public GameObject audioLaundryBlock;
    public GameObject laundryDoor;
    public bool triggerActive = false;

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

    IEnumerator Triggertimer ()
    {
        yield return new WaitForSeconds(5.0f);
        triggerActive = true;
    }

    void ResetEvent()
    {
        triggerCount = 0;
        vase05.GetComponent<Animation>().Stop();
        vase04.GetComponent<Animation>().Stop();
        vase05.GetComponent<Animation>()["01_Hallway_Vase05_Chase"].clip.SampleAnimation(vase05, 0f);
        vase04.GetComponent<Animation>()["01_Hallway_Vase04_Chase"].clip.SampleAnimation(vase04, 0f);
    }
    void ResetEventBedroom()
    {
        triggerActive = false;
        triggerCount = 0;
        vase05.GetComponent<Animation>().Stop();
        vase04.GetComponent<Animation>().Stop();
        vase05.GetComponent<Animation>()["01_Hallway_Vase05_Chase"].clip.SampleAnimation(vase05,0f);
        vase04.GetComponent<Animation>()["01_Hallway_Vase04_Chase"].clip.SampleAnimation(vase04,0f);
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
        laundryDoor.GetComponent<Rigidbody>().AddTorque(Vector3.down * 2000);
        yield return new WaitForSeconds(1.1f);
        vase05.GetComponent<Animation>().Play("01_Hallway_Vase05_Chase");
        vase04.GetComponent<Animation>().Play("01_Hallway_Vase04_Chase");
        yield return new WaitForSeconds(vase05.GetComponent<Animation>()["01_Hallway_Vase05_Chase"].length - 1.0f);
        audioLaundryBlock.GetComponent<AudioSource>().Play();
    }

    void Update()
    {
    }
}
