/*
 * Breaks an object apart on a hard enough collision. Before the break only a whole-object renderer
 * shows; a qualifying hit swaps to the piece renderers, makes the child rigidbodies dynamic, gives
 * each piece the parent's velocity at its position, and schedules the pieces to fade or be
 * destroyed. Hits are filtered by optional allow and deny collider lists and by a relative speed
 * threshold, and runOnce lets the break happen only once. In the same step, listed objects are
 * enabled, disabled, destroyed or made non-kinematic.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

public class BreakObject : MonoBehaviour
{
    /// <summary>
    /// When set, this renderer is shown alone before the break and hidden after it, while the child
    /// renderers swap the other way.
    /// </summary>
    [SerializeField]
    [DoNotVerify]
    private MeshRenderer useNonBrokenMesh;

    [SerializeField]
    private bool fadeAndDie;

    [SerializeField]
    private bool applySpaceMode;

    /// <summary>
    /// If non-empty, only these colliders can break the object; an empty array lets any collider
    /// through this check.
    /// </summary>
    [SerializeField]
    private Collider[] onlyBreakAgainstColliders;

    /// <summary>
    /// Relative speed threshold; OnCollisionEnter compares it in squared form.
    /// </summary>
    [SerializeField]
    private float breakMagnitude = 3f;

    [SerializeField]
    private Collider[] dontBreakAgainstColliders;

    /// <summary>
    /// Children listed here keep their renderers on at Start and are not freed or scheduled for
    /// removal by the break.
    /// </summary>
    [SerializeField]
    private GameObject[] unaffectedChildren;

    [SerializeField]
    private PlayerAudioSource audioWhenBreak;

    /// <summary>
    /// Read only when fadeAndDie is false; pieces are then destroyed after timeUntilFade seconds
    /// without fading.
    /// </summary>
    [SerializeField]
    private bool justDie = true;

    [SerializeField]
    private float timeUntilFade = 2f;

    [SerializeField]
    private float fadingSpeed = 1f;

    [SerializeField]
    private GameObject[] objectsToEnable;

    [SerializeField]
    private GameObject[] objectsToDisable;

    [SerializeField]
    private Object[] objectsToDestroy;

    [SerializeField]
    private Rigidbody[] makeNotKinematic;

    [SerializeField]
    private bool setUnaffectedChildrenToKinematicOnBreak;

    /// <summary>
    /// Public switch checked on every collision; while false, no hit can break the object.
    /// </summary>
    public bool canBreak = true;

    private bool runOnce;

    void Start()
    {
        // Hides every child renderer except those of unaffected children, then enables the
        // whole-object renderer after the loop, because that renderer may itself be one of the
        // children the loop just disabled.
        if (useNonBrokenMesh)
        {
            foreach (var mesh in GetComponentsInChildren<MeshRenderer>())
            {
                if (!unaffectedChildren.Contains(mesh.gameObject))
                {
                    mesh.enabled = false;
                }
            }

            useNonBrokenMesh.enabled = true;
        }

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!canBreak || runOnce == true)
        {
            return;
        }

        if (onlyBreakAgainstColliders.Length > 0 && !onlyBreakAgainstColliders.Contains(collision.collider))
        {
            return;
        }

        if (dontBreakAgainstColliders.Length > 0 && dontBreakAgainstColliders.Contains(collision.collider))
        {
            return;
        }
        // Comparing squared values avoids a square root: with breakMagnitude 3, any relative speed
        // above 3 (sqrMagnitude above 9) breaks the object.
        float bM = breakMagnitude * breakMagnitude;
        if (collision.relativeVelocity.sqrMagnitude > bM)
        {
            Break(collision.relativeVelocity, collision.contacts[0].point);
        }
    }

    private void Break(Vector3 forceDir, Vector3 point)
    {
        // Turns every child renderer back on, including those of unaffected children, and hides
        // the whole-object renderer.
        if (useNonBrokenMesh)
        {
            foreach (var mesh in GetComponentsInChildren<MeshRenderer>())
            {
                mesh.enabled = true;
            }

            useNonBrokenMesh.enabled = false;
        }

        if (audioWhenBreak != null)
        {
            if (audioWhenBreak)
                PlayAudio();
        }

        // GetComponentsInChildren also returns this object's own collider, which both branches
        // below skip.
        foreach (var child in GetComponentsInChildren<Collider>())
        {
            // Unaffected children become dynamic only when the flag is set, and each must then
            // carry a Rigidbody.
            if (unaffectedChildren.Contains(child.gameObject) && child.gameObject != this.gameObject && setUnaffectedChildrenToKinematicOnBreak)
            {
                child.GetComponent<Rigidbody>().isKinematic = false;
            }

            if (!unaffectedChildren.Contains(child.gameObject) && child.gameObject != this.gameObject)
            {
                var rb = child.GetComponent<Rigidbody>();

                if (rb)
                {
                    rb.isKinematic = false;
                    child.enabled = true;

                    if (applySpaceMode)
                    {
                        rb.useGravity = false;
                    }
                }
                // Each piece starts with the parent rigidbody's velocity at the piece's position,
                // so both movement and spin carry over; this needs a Collider and a Rigidbody on
                // this object.
                if (rb)
                    rb.velocity = this.GetComponent<Collider>().GetComponent<Rigidbody>().GetPointVelocity(child.transform.position);

                // fadeAndDie takes precedence over justDie; if both are false, the pieces stay in
                // the scene.
                if (fadeAndDie)
                {
                    StartCoroutine(FadeAndDie(child.transform));
                }
                else if (justDie)
                {
                    StartCoroutine(JustDie(child.gameObject));
                }
            }
        }

        // The whole object stops colliding and moving so that the freed pieces take over.
        this.gameObject.GetComponent<Collider>().enabled = false;
        this.gameObject.GetComponent<Rigidbody>().isKinematic = true;

        foreach (var rb in makeNotKinematic)
        {
            rb.isKinematic = false;
            // WakeUp makes a sleeping body respond to physics at once instead of waiting for
            // something to touch it.
            rb.WakeUp();
        }

        foreach (var go in objectsToEnable)
        {
            go.SetActive(true);
        }

        foreach (var go in objectsToDisable)
        {
            go.SetActive(false);
        }

        foreach(var o in objectsToDestroy)
        {
            Destroy(o);
        }

        // Set last, so every step above runs before further collisions are blocked.
        runOnce = true;
    }

    private void PlayAudio()
    {
        if (audioWhenBreak != null)
        {
            AudioManager.CheckAndPlay(audioWhenBreak);
        }
    }

    /// <summary>
    /// Waits timeUntilFade seconds, then lowers alpha by fadingSpeed per second from its current
    /// value and destroys the piece once alpha is zero or less; with speed 1, an opaque piece fades
    /// in about one second.
    /// </summary>
    private IEnumerator FadeAndDie(Transform trans)
    {
        yield return new WaitForSeconds(timeUntilFade);

        float alpha = trans.gameObject.GetComponent<Renderer>().material.color.a;
        float red = trans.gameObject.GetComponent<Renderer>().material.color.r;
        float green = trans.gameObject.GetComponent<Renderer>().material.color.g;
        float blue = trans.gameObject.GetComponent<Renderer>().material.color.b;

        // The loop condition reads the alpha written in the previous iteration, so it ends on the
        // first frame that alpha drops to zero or below.
        while (trans.gameObject.GetComponent<Renderer>().material.color.a > 0)
        {
            alpha -= Time.deltaTime * fadingSpeed;
            trans.gameObject.GetComponent<Renderer>().material.color = new Color(red, green, blue, alpha);

            yield return null;
        }

        Destroy(trans.gameObject);
    }

    private IEnumerator JustDie(GameObject go)
    {
        yield return new WaitForSeconds(timeUntilFade);

        Destroy(go);
    }

    /// <summary>
    /// Polls every frame until the piece's rigidbody sleeps, then destroys that Rigidbody and its
    /// BoxCollider, so the piece stays only as a static visual.
    /// </summary>
    private IEnumerator SleepChecker(Transform trans)
    {
        var timeCheck = 0f;

        while (!trans.GetComponent<Rigidbody>().IsSleeping())
        {
            timeCheck += Time.deltaTime;
            if (timeCheck < 2)
            {
            }

            yield return null;
        }

        Destroy(trans.GetComponent<Rigidbody>());
        Destroy(trans.GetComponent<BoxCollider>());
    }

    private void DestroyPieces(Transform t)
    {
        Destroy(t.gameObject);
    }
}
