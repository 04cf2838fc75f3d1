/*
 * Watches a hallway trigger for two bodies. When the player enters, it only logs and starts the
 * five-second re-arm timer. When the shadow being enters, its NavMeshAgent speed is set to
 * shadowSpeed. Each body has its own entry limit and counter, but both share triggerActive, which
 * ChaseStart sets. A shadow entry clears triggerActive without starting Triggertimer, so the
 * trigger then stays off until ChaseStart runs or an earlier player timer finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;

public class Level01Event13_Hallway2Chase : MonoBehaviour
{
	/// <summary>
	/// By default one player entry is accepted; 0 would mean unlimited.
	/// </summary>
	public int timesToTrigger = 1;
	public int triggerCount = 0;
	public int timesToTriggerShadow = 1;
	public int triggerCountShadow = 0;
	public GameObject light1;
	public GameObject lightShadow;
	public GameObject shadowBeing;
	public float shadowSpeed;
  public float cameraShakeTime;
  public float cameraShakeDelay;
  public Vector3 cameraShakeAmount = new Vector3(0, 0, 0);


  bool triggerActive;

  private Rigidbody shadowBeingRB;

  private void Start()
  {
    // Cached once so OnTriggerEnter can compare rigidbodies without a lookup. shadowBeing must be
    // assigned before Start runs.
    shadowBeingRB = shadowBeing.GetComponent<Rigidbody>();
  }

  void OnTriggerEnter(Collider col){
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
          // This is checked in the same call even if the player branch just cleared triggerActive,
          // because the outer test has already passed.
          if (col.attachedRigidbody == shadowBeingRB)
          {
              if (timesToTriggerShadow > triggerCountShadow || timesToTriggerShadow == 0)
              {
                  triggerActive = false;
                  triggerCountShadow++;
                  Debug.Log("ShadowEvent13");
                  StartCoroutine(ShadowEnterTrigger());
              }
          }
      }
  }



    IEnumerator Triggertimer()
    {
      yield return new WaitForSeconds(5f);
      triggerActive = true;
    }

		void ResetEvent()
    {
      triggerCount = 0;
		}



		public void triggerAction()
		{

		}


		public void ChaseStart()
		{
			triggerActive = true;
		}



    IEnumerator EnterTrigger () {
        Debug.Log("Event13");
        yield return new WaitForSeconds(0.7f);
    }

    IEnumerator ShadowEnterTrigger()
    {
        Debug.Log("ShadowEnetered");
        // Only the speed changes here; the agent's destination is not touched.
        NavMeshAgent shadowNav = shadowBeing.GetComponent<NavMeshAgent>();
        shadowNav.speed = shadowSpeed;
        yield return null;
    }

    IEnumerator LightFlicker()
    {
		yield return null;
    }

    public void explosion(Vector3 pos, float radius, float force)
    {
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
