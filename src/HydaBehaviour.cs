/*
 * Chases and kills the player based on line of sight from raycastBone. A linecast whose first hit
 * is on layer 8 counts as seeing the target: within 5 units the agent starts following, and within
 * 1 unit while following KillPlayer runs. A hit on another layer adds to lostVisionTimer, and
 * after more than one second LostVision sends the agent back to its patrol paths.
 */
using RAIN.Animation;
using UnityEngine;
using System.Collections;

public class HydaBehaviour : MonoBehaviour {
   private AgentMecanim agent;

    // Target (=player)
    public GameObject target;
    public GameObject killbone;
    public GameObject raycastBone;
    public GameObject[] paths;
    
    //CameraFX to access Dmg
    private CharacterCameraFX cameraFx;
    private bool killingPlayer = false;

  // Use this for initialization
  void Start () {
      agent = GetComponent<AgentMecanim>();
      cameraFx = AssetManager.Player.GetComponent<CharacterCameraFX>();
  }
	
  private float lostVisionTimer = 0f;
	// Update is called once per frame
	void Update () {
      
      //Check Player is visible
      RaycastHit hit;
      // A linecast that hits nothing leaves the timer unchanged.
      if(!killingPlayer && Physics.Linecast(raycastBone.transform.position, target.transform.position, out hit))
      {
        //Visible
        if(hit.collider.gameObject.layer == 8)
        {
            lostVisionTimer = 0f;

            //Start following player, if close
            if(!agent.followingPlayer && Vector3.Distance(transform.position, target.transform.position) < 5)
            {
                Debug.Log("Found you");
                agent.SetSpeed(2f);
                agent.StartFollowPlayer();
            }

            //Kill him
            if(agent.followingPlayer && Vector3.Distance(transform.position, target.transform.position) < 1)
            {
                // Nothing in this class clears killingPlayer, so sight checks stop from here on.
                killingPlayer = true;
                StartCoroutine(KillPlayer());
            }
           
           

        } else {
            lostVisionTimer += Time.deltaTime;
            
            //Return to normal patrol
            if(lostVisionTimer > 1)
            {
                LostVision();
            }
        }

      }


  }

    private void LostVision()
    {
        Debug.Log("lost vision");
        agent. StopFollowPlayer();
        // The path coroutine runs on the agent component, not on this one.
        agent.StartCoroutine(agent.SetPath(paths));

        lostVisionTimer = 0f;
    }

    private IEnumerator KillPlayer()
    {
        killingPlayer = true;

        yield return new WaitForSeconds(0f);

        yield return StartCoroutine(agent.KillPlayer(killbone));
        // Damage waits until the agent's kill coroutine finishes.
        cameraFx.AfflictDmg(100);

        Debug.Log("Complete");

    }
}
