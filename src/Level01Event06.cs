using UnityEngine;
using System.Collections;

public class Level01Event06 : MonoBehaviour
{
    public int timesToTrigger;
    public int triggerCount;
    public GameObject portalDoor;
    public Vector3 cameraShakeAmount = new Vector3(0f, 0f, 0f); 
    public GameObject PipeSound;
    public GameObject audioRawr;
    public GameObject light1;
    public GameObject tvLights;
    public GameObject pendant;
    public GameObject clock;
    private Vector3 portalDoorAngles;

    public float cameraShakeTime;
    public float cameraShakeDelay;
    private bool triggerActive = false; 

    void Start()
    {
    }

    void OnTriggerEnter(Collider col)
    {
        if(triggerActive && col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>())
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
    }

    public void triggerAction()
    {
        StartCoroutine(portalPushed());
    }

    IEnumerator portalPushed ()
    {
        ScreenTextManager.PostToScreen("portalEnding", true, 0f, PostToScreenType.Subtitle);
        iTween.CameraFadeTo(1f, 4f);
        yield return new WaitForSeconds(5f);
        Application.LoadLevel("Whitebox_LevelHub");
    }

    IEnumerator EnterTrigger()
    {
        ScreenTextManager.PostToScreen("pendant", true, 0f, PostToScreenType.Subtitle);
        Debug.Log("Flickerfucker");
        yield return new WaitForSeconds(4.0f);
        ScreenTextManager.PostToScreen("pendant2", true, 0f, PostToScreenType.Subtitle);
    }


    public void ChaseStart()
    {
        tvLights.SetActive(true);
        PipeSound.SetActive(true);
        clock.GetComponent<AudioSource>().Play();
        portalDoorAngles = portalDoor.transform.localEulerAngles;
        portalDoor.transform.localEulerAngles = new Vector3(30f,0f,0f);
        triggerActive = true;
    }
    public void ResetEventBedroom()
    {
        triggerCount = 0;
        tvLights.SetActive(false);
        PipeSound.SetActive(false);
        clock.GetComponent<AudioSource>().Stop();
        portalDoor.transform.localEulerAngles = portalDoorAngles;
        triggerActive = false;
    }

    void Update()
    {
    }
}
