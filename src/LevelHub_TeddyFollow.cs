/*
 * Controls a teddy that walks after the player on a nav agent and can be picked up through a
 * scripted player animation. FollowPlayer sets a new path once a second: to the player, or to the
 * teddy's own object when the two are closer than 0.9 units. A click on the teddy through
 * PlayerRaycaster, while canPickUp or canPickUpDownTeddy is set, runs EventTeddyPickup. That
 * sequence sets pickupAction, which blocks another pickup and ends the follow loop. It also hides
 * the walking teddy, shows the back mesh and sets hasPickedUpTeddy when the animation ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

public class LevelHub_TeddyFollow: MonoBehaviour {

    private PlayerRaycaster raycaster;

    public Rigidbody teddyRB;
    public SkinnedMeshRenderer teddyBackMesh;

    public AgentLocomotion teddyLocomotion;

    [SerializeField] private PlayerAudioSource audioTeddyPickup;
    [SerializeField] private PlayerAudioSource audioTeddyPat;
    [SerializeField] private float delayBeforePatSound;
    [SerializeField] private float delayBetweenPatSounds;

    public bool canPickUpDownTeddy;

    /// <summary>
    /// Cleared by StopFollowPlayer; FollowPlayer exits at its next loop check.
    /// </summary>
    private bool followPlayer;

    public bool canPickUp;
    public bool hasPickedUpTeddy = false;
    public System.Action TeddyPickedUp;
    /// <summary>
    /// True for the whole pickup sequence. Update and FollowPlayer both check it, so only one
    /// pickup runs at a time and following stops.
    /// </summary>
    private bool pickupAction;

    void Start( ) {
        // Fetched once here. Update uses it every frame, so AssetManager.Player must already exist
        // when Start runs.
        raycaster = AssetManager.Player.GetComponent(typeof(PlayerRaycaster)) as PlayerRaycaster;

        hasPickedUpTeddy = false;
    }

    public void StartFollowPlayer( ) {
        // Each call starts another FollowPlayer coroutine and clears the picked-up state.
        hasPickedUpTeddy = false;
        StartCoroutine(FollowPlayer());
    }

    public void StopFollowPlayer( ) {
        followPlayer = false;
        teddyLocomotion.Clear();
    }


    /// <summary>
    /// Waits frame by frame until the teddy's collider is clicked, then starts the pickup as a
    /// separate coroutine.
    /// </summary>
    IEnumerator PickUpTeddy( ) {

        while (!raycaster.TryClickObject(teddyRB.gameObject.GetComponent<Collider>())) {
            yield return null;
        }

        StartCoroutine(EventTeddyPickup());

        yield return new WaitForSeconds(1.0f);

    }

    public IEnumerator EventTeddyPickup( ) {

        NavMeshAgent navAgent = teddyRB.gameObject.GetComponent<NavMeshAgent>();
        // Turns off nav movement and locomotion so the teddy stays put during the sequence.
        navAgent.enabled = false;
        teddyLocomotion.enabled = false;

        pickupAction = true;

        // If the player is crawling, asks the controller to stop and allows one second before the
        // animation starts.
        if (CrawlingController.IsCrawling) {
            AssetManager.Player.GetComponent<KidController>().Crawling.TryStopCrawling();
            yield return new WaitForSeconds(1.0f);
        }

        // Polls every frame until CustomAnimation allows a custom animation to start.
        while (!CustomAnimation.TryStartCustomAnimation()) {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        //SHOW THE MESH
        teddyBackMesh.enabled = true;
        teddyLocomotion.ResetPath();

        // Deactivates the walking teddy; the back mesh stands in for it. activeSelf becoming false
        // also ends FollowPlayer and stops Update from starting another pickup.
        teddyRB.gameObject.SetActive(false);

        CustomAnimation.DisablePlayerMovement();

        CustomAnimation.LimitCameraMovement(0f, 0.01f, -85.0f, 80.0f);

        AudioManager.CheckAndPlay(audioTeddyPickup);
        if (audioTeddyPat != null) {
            // The pats are timed from this point: with delayBeforePatSound 0.5 and
            // delayBetweenPatSounds 0.4, they play at 0.5 and 0.9 seconds.
            DelayedExecution.AddDelayedCallback(delayBeforePatSound, () => {
                audioTeddyPat.NewRandomizedClipAndPlay();
            });
            DelayedExecution.AddDelayedCallback(delayBeforePatSound + delayBetweenPatSounds, () => {
                audioTeddyPat.NewRandomizedClipAndPlay();
            });
        }
        AssetManager.Player.GetComponent<Animation>().Play("Kid_PickUpTeddyStand");

        // Waits until 0.3 seconds before the clip ends, then fades its weight to 0 over those last
        // 0.3 seconds. For a 2.0-second clip: wait 1.7 seconds, then fade from 1.7 to 2.0.
        yield return new WaitForSeconds(AssetManager.Player.GetComponent<Animation>()["Kid_PickUpTeddyStand"].length - 0.3f);
        AssetManager.Player.GetComponent<Animation>().Blend("Kid_PickUpTeddyStand", 0f, 0.3f);

        yield return new WaitForSeconds(0.3f);

        CustomAnimation.UnlimitCameraMovement();

        CustomAnimation.EnablePlayerMovement();

        CustomAnimation.StopCustomAnimation();

        // Sets wide camera limits after the pickup: yaw from -180 to 180 and pitch from -80 to 80.
        AssetManager.CameraBehaviour.SetAngleLimits(-180f, 180f, -80f, 80f);

        hasPickedUpTeddy = true;

        pickupAction = false;
    }

    /// <summary>
    /// Resumes locomotion, sets the given waypoints and finishes when the agent reports it is done.
    /// </summary>
    IEnumerator SetPath(params GameObject[] path) {
        teddyLocomotion.Continue();
        teddyLocomotion.SetPath(path);
        while (!teddyLocomotion.AgentDone()) {
            yield return null;
        }
    }

    IEnumerator FollowPlayer( ) {

        Debug.Log("Start Follows");
        GameObject target = AssetManager.Player;
        followPlayer = true;
        while (followPlayer && teddyRB.gameObject.activeSelf && !pickupAction) {
            // Within 0.9 units the teddy targets its own object, meaning its current spot, so it
            // stops short of the player.
            if (Vector3.Distance(target.transform.position, teddyRB.transform.position) < .9f) {
                StartCoroutine(SetPath(teddyRB.gameObject));
                yield return new WaitForSeconds(1f);
            }
            else {
                StartCoroutine(SetPath(target));
                // Each pass starts a new SetPath coroutine and then waits a second, so the target
                // changes at most once per second.
                yield return new WaitForSeconds(1f);
            }
            yield return null;
        }
        yield return null;
    }

    void Update( ) {

        // Both flags lead to the same pickup. TryClickObject is the last operand, so it only runs
        // when the other conditions already hold.
        if (canPickUpDownTeddy && !pickupAction && teddyRB.gameObject.activeSelf
            && raycaster.TryClickObject(teddyRB.gameObject.GetComponent<Collider>())) {
            StartCoroutine(EventTeddyPickup());
        }

        if (canPickUp && !pickupAction && teddyRB.gameObject.activeSelf
            && raycaster.TryClickObject(teddyRB.gameObject.GetComponent<Collider>())) {
            StartCoroutine(EventTeddyPickup());
        }

    }


}
