using UnityEngine;

public class HaraldTestSpawnThingie : MonoBehaviour {
    public GameObject spawnPoint;
    public GameObject harald;

    
    // Use this for initialization
	void Start ()
    {
        
	}
	
    /// <summary>
    /// V resets harald and parks him deactivated at the spawn point; B reactivates him.
    /// </summary>
    void Update()
    {
        Click();
    }

	public void Click()
    {
        if(Input.GetKeyDown(KeyCode.V))
        {
           
            Debug.Log("Button Deactivate harald");
            // The behaviour and agent reset happen before SetActive(false), while the object is
            // still active.
            AgentCoreBehaviour haraldcore = harald.GetComponent<AgentCoreBehaviour>();

            //Resetting the harald behavior
            haraldcore.ResetBehaviour();

            //Resetting all the roles.
            haraldcore.agent.Reset();

   
            //Place Harald on the spawn point
            harald.transform.position = spawnPoint.transform.position;

            //Deactive
            harald.SetActive(false);
        }
        else if(Input.GetKeyDown(KeyCode.B))
        {
            Debug.Log("Button Activate harald");
            harald.SetActive(true);
        }
    }
}
