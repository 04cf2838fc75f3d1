/*
 * Runs the piano-room chase. After ChaseStart arms it, the player entering the trigger plays the
 * piano and kommode animations, twists the door with a torque, and one second later starts the
 * shadow light animation. Arming works as in the living-room chase: each accepted entry clears
 * triggerActive, and Triggertimer sets it again after five seconds. Both reset methods sample
 * frame 0 of the piano and shadow-light clips to put them back. ResetEventBedroom also disarms the
 * trigger and restores the door position stored at chase start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level01Event12_PianoroomChase : MonoBehaviour
{

    /// <summary>
    /// 0 means unlimited entries; otherwise entries stop once triggerCount reaches this value.
    /// </summary>
    public int timesToTrigger = 0;
    public int triggerCount = 0;
    public GameObject light1;
    public GameObject piano;
    public GameObject kommode;
    public GameObject audioBlock;
    public GameObject explosionKommode;
    public GameObject door;
    public GameObject lightShadow;

    bool triggerActive;

    void OnTriggerEnter(Collider col)
    {
        if (triggerActive)
        {
            if (col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>())
            {
                if (timesToTrigger > triggerCount || timesToTrigger == 0)
                {
                    triggerActive = false;
                    triggerCount++;
                    Debug.Log(gameObject);
                    StartCoroutine(Triggertimer());
                    StartCoroutine(EnterTrigger());
                }
            }
        }
    }

    IEnumerator Triggertimer()
    {
        yield return new WaitForSeconds(5f);
        triggerActive = true;
    }

		/// <summary>
		/// Only the two animations are reset here. triggerActive, the door and the kommode keep
		/// their current state.
		/// </summary>
		void ResetEvent(){
			triggerCount = 0;

            piano.GetComponent<Animation>().Stop();
            piano.GetComponent<Animation>()["01_Pianoroom_Piano_Chase"].clip.SampleAnimation(piano, 0.0f);
            lightShadow.GetComponent<Animation>().Stop();
            lightShadow.GetComponent<Animation>()["01_Light_NegativeShadowRoom"].clip.SampleAnimation(lightShadow, 0.0f);


        }

    void ResetEventBedroom () {
		triggerCount = 0;
        triggerActive = false;
        // doorPos is only valid once EnterTrigger has run, so the door is left alone before then.
        if (doorPosStored)
            door.transform.position = doorPos;

        piano.GetComponent<Animation>().Stop();
        piano.GetComponent<Animation>()["01_Pianoroom_Piano_Chase"].clip.SampleAnimation(piano, 0.0f);
        lightShadow.GetComponent<Animation>().Stop();
        lightShadow.GetComponent<Animation>()["01_Light_NegativeShadowRoom"].clip.SampleAnimation(lightShadow, 0.0f);

    }

    public void triggerAction()
    {

    }

    public void ChaseStart()
    {
        triggerActive = true;
    }

    Vector3 doorPos;
    bool doorPosStored;

    IEnumerator EnterTrigger()
    {
        piano.GetComponent<Animation>().Play("01_Pianoroom_Piano_Chase");
        kommode.GetComponent<Animation>().Play("01_Pianoroom_Table_Chase");
        // The position is stored before the torque is added, so the bedroom reset can return the
        // door to where it stood. Only the position is kept, not the rotation.
        doorPos = door.transform.position;
        doorPosStored = true;
        // A single push about the vertical axis; the door then swings under physics as long as its
        // rigidbody is not kinematic.
        door.GetComponent<Rigidbody>().AddTorque(-Vector3.up * 7000);
		
        yield return new WaitForSeconds(1f);
        lightShadow.GetComponent<Animation>().Play("01_Light_NegativeShadowRoom");
    }

    IEnumerator LightFlicker()
    {
		yield return null;
    }

    public void explosion(Vector3 pos, float radius, float force)
    {
        // Pushes each rigidbody found on an overlapped collider's own object. MakeBreakable
        // objects explode themselves instead.
        Collider[] cols = Physics.OverlapSphere(pos, radius);
        foreach (Collider col in cols)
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

    void Update()
    {

    }
}
