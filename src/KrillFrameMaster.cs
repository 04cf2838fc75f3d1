/*
 * Runs a click-driven opening scene. Each click that hits a collider places and activates the next
 * character, which cheers. Once all are placed, every character starts following the player. After
 * that, two clicks on the toggler object first turn on a stage light and raise the logo, then swap
 * the logo for a picture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class KrillFrameMaster : MonoBehaviour {

    /// <summary>
    /// Each entry needs a KrillFollow component; Opening and PlayPublicAnimation call it.
    /// </summary>
    public GameObject[] obvariars;
    /// <summary>
    /// Index of the next character to place; it also counts how many are placed.
    /// </summary>
    private int count = 0;
    private PlayerRaycaster raycaster;
    [Serializable]
    public class Logo
    {
        public GameObject stageLight;
        public GameObject toggler;
        public GameObject logo;
        public GameObject picture;
    }
    public Logo logo;
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one stored.
    /// </summary>
    static public KrillFrameMaster instance;
    // Use this for initialization
    void Awake () {
        instance = this;
	}
	void Start ()
    {
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        Debug.Log(raycaster);
        StartCoroutine( Opening() );
    }
    /// <summary>
    /// iTween.MoveFrom starts the object 2 units lower and moves it up to its current position over
    /// 3 seconds.
    /// </summary>
    private void PresentEffect( GameObject go )
    {
        Vector3 pos = go.transform.position;
        iTween.MoveFrom ( go, new Vector3( pos.x, pos.y - 2, pos.z), 3.0f);
    }
    void PlayPublicAnimation( string anim )
    {
        foreach ( GameObject go in obvariars )
        {
            go.GetComponent<KrillFollow>().PlayAnimation( anim );
        }
    }
	IEnumerator Opening()
    {
        // A click that hits nothing does not use up a character. For example, with 3 characters it
        // takes 3 hitting clicks to leave the loop, and an empty array skips it at once.
        while ( count < obvariars.Length )
        {
            if ( Input.GetMouseButtonDown ( 0 ) )
            {
                Debug.Log("spawn " + count);
                Vector3 pos = Vector3.zero;
                RaycastHit hit;
                Ray ray = UnityEngine.Camera.main.ScreenPointToRay ( Input.mousePosition );
                if( Physics.Raycast ( ray, out hit ) ) {
                    obvariars[count].transform.position = hit.point;
                    Debug.Log(pos);
                    obvariars[count].SetActive(true);
                    obvariars [count].GetComponent<KrillFollow>().PlayAnimation("Cheer");
                    count++;
                }
                
            }
            yield return null;
        }

        // Follow starts only after the last character is placed.
        foreach(  GameObject go in obvariars )
        {
            go.GetComponent<KrillFollow>().StartFollow();
        }

        // Waits frame by frame until raycaster.TryClickObject returns true for the toggler's
        // Rigidbody.
        while( !raycaster.TryClickObject( logo.toggler.GetComponent<Rigidbody>() ) ) {
            yield return null;
        }
        logo.stageLight.SetActive(true);
        // The light is on for 3 seconds before the cheer and the logo appear.
        yield return new WaitForSeconds( 3.0f );
        PlayPublicAnimation( "Cheer" );
        logo.logo.SetActive(true);
        PresentEffect( logo.logo );
        yield return new WaitForSeconds( 3.0f );
        // The 3-second wait above means clicks on the toggler during the logo rise are not
        // checked.
        while ( !raycaster.TryClickObject ( logo.toggler.GetComponent<Rigidbody>() ) )
        {
            yield return null;
        }
        // The second click hides the logo and raises the picture in its place.
        logo.logo.SetActive(false);
        logo.picture.SetActive(true);
        PresentEffect(logo.picture);
        yield return null;
        Debug.Log("Spawn Everyone");
        yield return null;
    }

    // Update is called once per frame
    void Update () {
		
	}
}
