/*
 * A scripted floor-breaking sequence, run as one coroutine that a caller must start. Sounds play
 * and the light flickers, then explosion forces hit the floor pieces. The player is knocked back
 * into a crawl. The door swings shut and is locked, and the breakable door bursts apart. The bulb
 * goes dark, and last the hint triggers turn on. With default values the full timeline takes 6 +
 * rotateTime seconds, so 6.5 s.
 */
using UnityEngine;
using System.Collections;

public class L01E_OpenFloor1 : MonoBehaviour
{
    public Transform explosionObject;
    public Transform explosionPoint;
    public float explosionForce = 10f;
    public float explosionRadius = 1f;
    public DoorBehaviour door;
    public Transform breakableDoor;
    public Transform explosionPoint2;
    public float explosionForce2 = 10f;
    public float explosionRadius2 = 1f;
    public iTween.EaseType easeType;
    public float endRotation;
    public float rotateTime = 0.5f;
    public float knockbackForce = 50f;
    public GameObject light1;
    public AudioSource audioShadow;
    public AudioSource audioFence;
    public AudioSource audioLight;
    public AudioSource audioHaraldSmashDoor;

    [SerializeField]
    private GameObject hintTrigger;
    [SerializeField]
    private GameObject hintDoorTrigger;

    public IEnumerator OpenFloor1()
    {
        audioShadow.Play();
        audioLight.Play();
        yield return new WaitForSeconds(1f);
        Debug.Log("Open Floor 1");
		
        light1.transform.GetComponent<Animation>().Play("Level01_Light_Flicker");
        // Setting the wrap mode to Loop keeps the flicker going until the bulb is switched off
        // near the end.
        light1.transform.GetComponent<Animation>()["Level01_Light_Flicker"].wrapMode = WrapMode.Loop;
		
        yield return new WaitForSeconds(2f);
		
        foreach (Rigidbody rigidbody in explosionObject.GetComponentsInChildren<Rigidbody>())
        {
            rigidbody.isKinematic = false;
            rigidbody.AddExplosionForce(explosionForce, explosionPoint.position, explosionRadius);
        }
		
        // Pushes the player away from the way they face, scaled by knockbackForce, and tries to
        // start crawling.
        AssetManager.Player.GetComponent<Rigidbody>().AddForce(-AssetManager.Player.transform.forward * knockbackForce);
        AssetManager.Player.GetComponent<KidController>().Crawling.TryStartCrawling();

        audioHaraldSmashDoor.Play();
		
        yield return new WaitForSeconds(0.5f);

        iTween.RotateTo(door.gameObject, iTween.Hash("y", endRotation, "islocal", true,
            "easetype", easeType,
            "time", rotateTime));
        // Waits for the rotation to finish before locking the door and breaking the door pieces.
        yield return new WaitForSeconds(rotateTime);
        door.IsLocked = true;

        foreach (Rigidbody rigidbody in breakableDoor.GetComponentsInChildren<Rigidbody>())
        {
            rigidbody.isKinematic = false;
            // Mesh colliders are enabled only here, so the pieces don't collide until they break
            // loose.
            rigidbody.GetComponent<MeshCollider>().enabled = true;
            rigidbody.AddExplosionForce(explosionForce2, explosionPoint2.position, explosionRadius2);
        }
        door.GetComponent<Rigidbody>().isKinematic = true;

        yield return new WaitForSeconds(0.5f);

        foreach (Rigidbody rigidbody in breakableDoor.GetComponentsInChildren<Rigidbody>())
            rigidbody.gameObject.layer = 0;

        yield return new WaitForSeconds(1f);

        GameObjectUtils.FindChild(light1, "Bulb_ON").SetActive(false);

        yield return new WaitForSeconds(1f);

        hintTrigger.SetActive(true);
        hintDoorTrigger.SetActive(true);
    }
}
