using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * \class   ImaginationSphere  ImaginationSphere.cs "Assets/Game/Events/ImaginationSphere.cs"
 * \brief   Activates new objects and events in the world, despawns while opening.
 */
public class ImaginationSphere : MonoBehaviour
{
    public GameObject                   imaginationKeyObject;
    public GameObject                   depositPipe;

    public ParticleAttractor            attractor;
    public ParticleSystem               onSummonKeyParticles;
    public ParticleSystem               summonedKeyParticles;

    public ConeTrigger                  teddyLightTrigger;

    public GameObject                   teddy;

    public List<GameObject>             imaginationObjects = new List<GameObject>();

    private PlayerRaycaster             raycaster;

    private bool                        hasBeenActivated;
    private bool                        havePickedUpTeddy;

    private void Start()
    {
        // Autoassign if necessary.
        if (attractor == null) attractor = gameObject.GetComponent<ParticleAttractor>();

        // Set references.
        attractor.emitter   = summonedKeyParticles;
        raycaster           = AssetManager.Player.GetComponent<PlayerRaycaster>();
    }

    private void FixedUpdate()
    {
        // The sequence runs at most once; the flag is set before the coroutine starts so a held
        // click cannot start it twice.
        if (hasBeenActivated) return;

        if (raycaster.TryClickObject(GetComponent<Rigidbody>())) // Checks for mouse position only.
        {
            hasBeenActivated = true;
            StartCoroutine(CoroutineEvent());
        }
    }

    private void RevertEvent()
    {

    }

    /**
     * \brief   DIRTY! I'm just sending a message from the TouchAndSendMessage component.
     */
    public void ImaginationSphereEventTeddyPickup()
    {
        havePickedUpTeddy = true;
    }

    private IEnumerator CoroutineEvent()
    {
        // Disable, and synchronize attract position for mockup.
        attractor.attractParticles = false;

        // Objects are placed around the sphere centre: index 0 and 1 sit 0.06 apart on z either
        // side, 2 and 3 the same on y, and any further ones stay at the centre.
        for (int i = 0; i < imaginationObjects.Count; i++)
        {
            imaginationObjects[i].SetActive(true);

            // DIRTY!
            Vector3 centrePos = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
            // A single object stays exactly at the sphere centre.
            if (imaginationObjects.Count > 1)
            {
                if (i < 2)
                    centrePos.z += 0.06f * (i == 0 ? 1 : -1);
                else
                if (i < 4)
                    centrePos.y += 0.06f * (i == 2 ? 1 : -1);
            }
            imaginationObjects[i].transform.position = centrePos;
        }
            

        // Wait for doors to spawn a bit.
        yield return new WaitForSeconds(3.0f);

        // Despawn the doors over the time it takes to open space.
        foreach (GameObject obj in imaginationObjects)
            StartCoroutine(CoroutineFadeObject(obj, 3.0f, false));

        // Matches the 3 second fade above, so the sphere hides only after the objects are gone.
        yield return new WaitForSeconds(3.0f);


        // And finally despawn the sphere, and open loot.
        gameObject.GetComponent<Renderer>().enabled = false;
        // Disabling the collider also stops further clicks through the raycaster from reaching the
        // sphere.
        gameObject.GetComponent<Collider>().enabled = false;
        yield return new WaitForSeconds(3.0f);

        // This is a stupidly complicated sequence.
        StartCoroutine(CoroutineCreateKey(3.0f));
    }

    private IEnumerator CoroutineCreateKey(float fadeTime)
    {
        // If we have no key, don't open it.
        if (imaginationKeyObject == null) yield break;
        // The key is a fresh copy, so the prefab's own colliders and materials stay untouched.
        GameObject      key = Instantiate(imaginationKeyObject);
        
        Collider[] cols = key.GetComponentsInChildren<Collider>();

        if (cols != null)
            foreach (Collider col in cols)
                col.enabled = true;
        
        // Parenting to the sphere makes localPosition zero mean the sphere centre.
        key.transform.parent       = gameObject.transform;
        key.transform.localPosition= Vector3.zero;
        key.transform.localRotation= Quaternion.identity;

        key.GetComponent<Rigidbody>().useGravity     = false;
        // Non-kinematic without gravity lets the trigger see the key while it floats; its position
        // is pinned every step in CoroutineActivateKey.
        key.GetComponent<Rigidbody>().isKinematic    = false;
        key.GetComponent<Rigidbody>().freezeRotation = true;

        // Keeps the key body awake so the cone trigger keeps reporting it while it does not move.
        key.AddComponent<KeepRigidbodyAwake>();
        ImaginationObject comp = key.AddComponent<ImaginationObject>();
        comp.solidifyTimeSeconds = fadeTime;


        Renderer[] renderers = key.GetComponentsInChildren<Renderer>();
        if (renderers.Length > 0)
        {
            foreach (Renderer r in renderers)
            {
                // Alpha starts at zero so the fade below brings each renderer from invisible to
                // solid.
                r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, 0.0f);
                StartCoroutine(CoroutineFadeObject(r.gameObject, fadeTime));
            }
        }

        // The key cannot be revealed until the teddy is picked up; this blocks until then.
        yield return StartCoroutine(CoroutinePickUpTeddy());

        StartCoroutine(CoroutineActivateKey(key.GetComponent<Rigidbody>(), fadeTime));
    }

    private IEnumerator CoroutinePickUpTeddy()
    {
        // Without a teddy the pickup step is skipped and activation follows at once.
        if (teddy == null) yield break;
        TouchAndSendMessage message = teddy.AddComponent<TouchAndSendMessage>();

        message.target          = gameObject;
        // Must match the public method name exactly, since it is called by name.
        message.functionName    = "ImaginationSphereEventTeddyPickup";

        while (!havePickedUpTeddy)
            yield return null;

        teddy.SetActive(false); // One bear per person. :P

        GameObject teddyOnPlayer = GameObjectUtils.FindChild(AssetManager.Player, "TeddyMesh");
        // Shows the bear carried by the player in place of the one in the world.
        if (teddyOnPlayer != null) teddyOnPlayer.GetComponent<Renderer>().enabled = true; // Heck."Heck," you say.
    }

    private IEnumerator CoroutineActivateKey(Rigidbody keyRb, float fadeTime)
    {
        // Wait for the player to look at it before activating pickup and particles and stuff.
        bool activatedObject= false;
        float time          = 0.0f;
        // Registered before the loop so HasEntered can report on this body; removed once the key
        // is revealed.
        teddyLightTrigger.Add(keyRb);

        if (onSummonKeyParticles.isStopped)
        {
            // Played with emission off so the particles only show while the light is on the key.
            onSummonKeyParticles.enableEmission = false;
            onSummonKeyParticles.Play();
        }
            

        while (!activatedObject)
        {
            keyRb.position = gameObject.transform.position;

            bool entered = teddyLightTrigger.HasEntered(keyRb);
            if (entered)
            {
                onSummonKeyParticles.enableEmission = true;
                time += Time.deltaTime;
            }
            else
            {
                onSummonKeyParticles.enableEmission = false;
                // Looking away resets the timer, so the light must stay on the key for fadeTime
                // seconds without a break.
                time = 0.0f;
            }

            // For example, with fadeTime 3 the key activates after just over 3 seconds of unbroken
            // light.
            if (time > fadeTime)
            {
                activatedObject = true;
                onSummonKeyParticles.enableEmission = false;
            }
            
            yield return new WaitForFixedUpdate();
        }

        // Once we've activated the key, we don't need the trigger anymore, and we can fire forth into the world!
        teddyLightTrigger.Remove(keyRb);
        // Gravity is turned back on only after the reveal, so the key floats until then and falls
        // afterwards.
        keyRb.useGravity        = true;
        keyRb.freezeRotation    = false;

        StartCoroutine(CoroutinePickup(keyRb));

        // And make the symbol follow it.
        if (summonedKeyParticles == null) yield break;
        summonedKeyParticles.gameObject.transform.parent       = keyRb.gameObject.transform;
        summonedKeyParticles.gameObject.transform.localPosition= Vector3.zero;
        summonedKeyParticles.gameObject.transform.localRotation= Quaternion.identity;
        summonedKeyParticles.gameObject.SetActive(true);
        summonedKeyParticles.enableEmission = true;
	}

    private IEnumerator CoroutinePickup(Rigidbody keyRb)
    {
        // Activate particles that fly towards pipe key item pickup.
        ParticleAttractor pipeAttractor = depositPipe.GetComponent<ParticleAttractor>();
        pipeAttractor.enabled = true;


        // Add item pickup component.
        ImaginationKeyPickup keyPickup = keyRb.gameObject.AddComponent<ImaginationKeyPickup>();


        // Wait until we interact with the key.
        while (!keyPickup.haveBeenActivated)
            yield return new WaitForFixedUpdate();
        
        // Activate pipe.
        depositPipe.GetComponent<ItemPipe>().enabled = true;


        // Set the emitter to a new one, because the old one is being destroyed after we pick up the object.
        pipeAttractor.emitter = attractor.emitter; 
        

        // Turn off symbol.
        summonedKeyParticles.gameObject.SetActive(false);
        // Hidden rather than destroyed, so references held by the pipe attractor stay valid.
        keyRb.gameObject.SetActive(false);
    }

    private IEnumerator CoroutineFadeObject(GameObject obj, float fadeTime, bool fadeIn = true)
    {
        Color solidColor = obj.GetComponent<Renderer>().material.color;
        // fadeIn goes from the current colour to alpha 1, fade out to alpha 0; the target is set
        // at once and then lerped from the start colour.
        Color fadedColor = new Color(solidColor.r, solidColor.g, solidColor.b, fadeIn ? 1 : 0);

        obj.GetComponent<Renderer>().material.color = fadedColor;

        // A fadeTime of zero or less skips the loop and leaves the target colour in place.
        for (float t = 0.0f; t < fadeTime; t += Time.deltaTime)
        {
            obj.GetComponent<Renderer>().material.color = Color.Lerp(solidColor, fadedColor, t / fadeTime);
            yield return null;
        }
    }
}
