/*
 * Runs the living-room chase scare. Once ChaseStart arms it, the player entering the trigger plays
 * the sofa, table and TV animations, throws the chair pieces upward, shakes the piano light and
 * finally starts the shadow light animation. triggerActive gates every entry: each accepted entry
 * clears it, and ChaseStart or Triggertimer five seconds later sets it again. EnterTrigger records
 * the chair poses before launching them, and the two reset methods use those records to put the
 * room back. So the chairs are restored only after a chase has run at least once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level01Event11_LivingroomChase : MonoBehaviour {

    /// <summary>
    /// Maximum number of accepted entries, where 0 means unlimited. With 2, entries are accepted
    /// while triggerCount is 0 and 1, then ignored.
    /// </summary>
    public int   timesToTrigger = 0;
    public int   triggerCount = 0;
    public GameObject light1;
    public GameObject tv;
    public GameObject sofa3;
    public GameObject sofa2;
    public GameObject table;
    public GameObject chair;
    public GameObject chairRest;
    public GameObject explosionChair;
    public GameObject audioBlock;
    public GameObject lightShadow;
    public GameObject lightPiano;
    private bool rotateLight = false;

    /// <summary>
    /// Chair poses captured at chase start. A Vector3.zero position means nothing has been captured
    /// yet, which the resets check before restoring.
    /// </summary>
    Vector3    chairPos;
    Quaternion chairRot;
    Vector3    chairRestPos;
    Quaternion chairRestRot;

    bool triggerActive;
    
    void OnTriggerEnter(Collider col){
      if (triggerActive) 
      {
        // Only the player's rigidbody counts. A collider without an attached rigidbody gives null
        // and never matches.
        if (col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>()) {
          if (timesToTrigger > triggerCount || timesToTrigger == 0)
          {
            // Cleared before the coroutines start, so another player collider entering in the same
            // frame cannot start the chase a second time.
            triggerActive = false;
            triggerCount++;
            Debug.Log("maddafakka");
            StartCoroutine (Triggertimer ());
            StartCoroutine (EnterTrigger ());
          }
        }
      }
    }

    IEnumerator Triggertimer()
    {
      // Entries in the five seconds after an accepted one are ignored; triggerCount still limits
      // later ones.
      yield return new WaitForSeconds(5f);
      triggerActive = true;
    }

    void ResetEvent(){
      triggerCount = 0;


		// Stopping leaves each object at its current pose, so frame 0 of each clip is sampled to
		// snap it back to the start pose.
		sofa3.GetComponent<Animation>().Stop();
		sofa3.GetComponent<Animation>()["01_Livingroom_3SeatedSofa_Chase"].clip.SampleAnimation(sofa3, 0.0f);
		sofa2.GetComponent<Animation>().Stop();
		sofa2.GetComponent<Animation>()["01_Livingroom_2SeatedSofa_Chase"].clip.SampleAnimation(sofa2, 0.0f);
		table.GetComponent<Animation>().Stop();
		table.GetComponent<Animation>()["01_Livingroom_Table_Chase"].clip.SampleAnimation(table, 0.0f);
        lightShadow.GetComponent<Animation>().Stop();
        lightShadow.GetComponent<Animation>()["01_Light_NegativeShadowRoom"].clip.SampleAnimation(lightShadow, 0.0f);


        if (chairPos != Vector3.zero) {
			chair.transform.position = chairPos;
			chair.transform.rotation = chairRot;
		}
		if (chairRestPos != Vector3.zero ) {
			// Both bodies are made kinematic before their transforms are moved, so physics stops
			// acting on them. The chair's flag is set under the chair-rest check, not the chair
			// check.
			chair.GetComponent<Rigidbody> ().isKinematic = true;
			chairRest.GetComponent<Rigidbody> ().isKinematic = true;
			chairRest.transform.position = chairRestPos;
			chairRest.transform.rotation = chairRestRot;

		}
    }

    /// <summary>
    /// Does the same restore as ResetEvent but also disarms the trigger, so the chase fires again
    /// only after ChaseStart.
    /// </summary>
    void ResetEventBedroom () {

        triggerActive = false;
        triggerCount = 0;

        sofa3.GetComponent<Animation>().Stop();
        sofa3.GetComponent<Animation>()["01_Livingroom_3SeatedSofa_Chase"].clip.SampleAnimation(sofa3, 0.0f);
        sofa2.GetComponent<Animation>().Stop();
        sofa2.GetComponent<Animation>()["01_Livingroom_2SeatedSofa_Chase"].clip.SampleAnimation(sofa2, 0.0f);
        table.GetComponent<Animation>().Stop();
        table.GetComponent<Animation>()["01_Livingroom_Table_Chase"].clip.SampleAnimation(table, 0.0f);
        lightShadow.GetComponent<Animation>().Stop();
        lightShadow.GetComponent<Animation>()["01_Light_NegativeShadowRoom"].clip.SampleAnimation(lightShadow, 0.0f);


        if (chairPos != Vector3.zero) {
            chair.transform.position = chairPos;
            chair.transform.rotation = chairRot;
        }
        if (chairRestPos != Vector3.zero) {
            chair.GetComponent<Rigidbody> ().isKinematic = true;
            chairRest.GetComponent<Rigidbody> ().isKinematic = true;
            chairRest.transform.position = chairRestPos;
            chairRest.transform.rotation = chairRestRot;

        }
    }

    public void triggerAction()
	{

	}

	public void ChaseStart()
	{
		triggerActive = true;
	}

	IEnumerator EnterTrigger () {
        chairPos = chair.transform.position;
        chairRot = chair.transform.rotation;
        chairRestPos = chairRest.transform.position;
        chairRestRot = chairRest.transform.rotation;

        sofa3.GetComponent<Animation>().Play("01_Livingroom_3SeatedSofa_Chase");
        sofa2.GetComponent<Animation>().Play("01_Livingroom_2SeatedSofa_Chase");
        table.GetComponent<Animation>().Play("01_Livingroom_Table_Chase");
        // Kinematic bodies ignore forces, so physics is turned on first. The upward force of 7000
        // acts at the explosionChair point, so a body whose centre is off that point also spins.
        chair.GetComponent<Rigidbody>().isKinematic = false;
		chairRest.GetComponent<Rigidbody>().isKinematic = false;
		chair.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * 7000, explosionChair.transform.position);
		chairRest.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * 7000, explosionChair.transform.position);

        rotateLight = true;
        StartCoroutine(Light());

        tv.GetComponent<Animation>().Play("01_Livingroom_TV_Chase");
        // Waits until 0.3 s before the TV clip ends. For a 2 s clip that is 1.7 s; the audio
        // starts then, and the shadow light follows 1 s later, about 2.7 s after entry.
        yield return new WaitForSeconds(tv.GetComponent<Animation>()["01_Livingroom_TV_Chase"].length-0.3f);
        audioBlock.GetComponent<AudioSource>().Play();
        tv.GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(1f);
        lightShadow.GetComponent<Animation>().Play("01_Light_NegativeShadowRoom");
    }

    IEnumerator Light()
    {
        // rotateLight is set just before EnterTrigger starts this coroutine, so from there this
        // branch always runs. The torque about the forward axis spins the LightScreen child.
        if(rotateLight)
        {
            print("Shake the light");

            lightPiano.GetComponent<Animation>().Play("Level01_Light_Flicker_Normal");
            GameObjectUtils.FindChild(lightPiano, "LightScreen").GetComponent<Rigidbody>().AddTorque(Vector3.forward * 30000);
        }
        yield return new WaitForSeconds(1f);
    }

	IEnumerator LightFlicker()
	{
		yield return null;
	}

    public void explosion(Vector3 pos, float radius, float force)
    {
        // Only a rigidbody on the same object as an overlapped collider is affected, and a body
        // with several colliders in range is pushed once per collider. MakeBreakable objects
        // handle the blast themselves instead of getting the plain explosion force.
        Collider[] cols = Physics.OverlapSphere(pos, radius);
        foreach(Collider col in cols)
        {
            if (col.GetComponent<Rigidbody>() != null)
            {
                if (col.GetComponent<MakeBreakable>())
                {
                    col.GetComponent<MakeBreakable>().Explode(pos, force, radius);
                }
                else
                {
                    col.GetComponent<Rigidbody>().AddExplosionForce(force, pos, radius);
                }
            }
        }
    }

	void Update () {
        
    }



}
