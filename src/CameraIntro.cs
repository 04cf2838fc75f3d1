/*
 * Plays a timed intro cutscene as a chain of coroutines started in Start. It fades in from black
 * with the intro clip, then opens the door and plays the character and rig animations with a voice
 * line. A crash sound, a quick fade to black and a switch to the gameplay objects follow. Each
 * step starts the next when its waits end, and Space jumps straight to the crash step.
 */
using UnityEngine;
using System.Collections;

public class CameraIntro : MonoBehaviour 
{
	public GameObject door;
	public GameObject haraldIntro;
	public GameObject introCamera;
    public GameObject brokenCrib;
    public GameObject player; 
    public GameObject stairUpLight; 

    public AudioClip IntroClip;

    public AudioClip GeraldWalk;
    public AudioClip Crash;
    public AudioClip GeraldVoice;

    public GameObject audioSystem;


    // Use this for initialization
    void Start () 
	{
		StartCoroutine (stepI ());

    }
    void Update ()
    {
        if ( Input.GetKeyDown(KeyCode.Space))
        {
             // Each press starts a new stepIII chain, while the stepII chain keeps running and
             // still reaches stepIII on its own unless stepV has already run.
             StartCoroutine(stepIII());
        }
    }


	IEnumerator stepI ()
    {
        iTween.CameraFadeAdd ();
		iTween.CameraFadeFrom (iTween.Hash ("amount", 1, "time", 3, "delay", 4.0f));

        GetComponent<AudioSource>().PlayOneShot(IntroClip, 0.8f);

        yield return new WaitForSeconds (10f);

      
        
         StartCoroutine(stepII());

    }

	IEnumerator stepII ()
	{
		door.GetComponent<Animation>().Play ("DoorOpenSlowly");

		yield return new WaitForSeconds (1f);

		haraldIntro.GetComponent<Animation>().Play("Take 001");
		transform.parent.transform.parent.GetComponent<Animation> ().Play ("Take 001");

		yield return new WaitForSeconds (2.0f);

        GetComponent<AudioSource>().PlayOneShot(GeraldVoice, 0.6f);

        yield return new WaitForSeconds(15.0f);




        // Counted from the start of "Take 001", the waits are 2 + 15 + (length − 19), so the crash
        // comes 2 s before that clip ends; a 30 s clip reaches stepIII 28 s after it starts.
        yield return new WaitForSeconds(haraldIntro.GetComponent<Animation>()["Take 001"].length - 19f);

        StartCoroutine (stepIII ());

	}

	IEnumerator stepIII ()
	{
        GetComponent<AudioSource>().PlayOneShot(Crash, 0.5f);



        yield return new WaitForSeconds (0.9f);

		StartCoroutine (stepIV ());
	}

	IEnumerator stepIV ()
	{
		iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", 0.2f));

		yield return new WaitForSeconds (0.5f);

		stepV ();
	}

	void stepV ()
	{
		
        player.SetActive(true);
        brokenCrib.SetActive(true);
        audioSystem.SetActive(true);
        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 2.0));
        stairUpLight.SetActive (false);
        introCamera.SetActive (false);
        haraldIntro.SetActive (false);
        // Deactivating the grandparent also deactivates this object, which stops its Update and
        // any coroutines still running here.
        transform.parent.parent.gameObject.SetActive (false);

    }
}
