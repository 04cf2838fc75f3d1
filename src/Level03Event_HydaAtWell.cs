/*
 * Stages the creature at the well and removes it after the player has looked at it long enough.
 * Start finds the CameraFunctions on an "Interaction" child of the creature's parent and caches
 * its view distance and line-of-sight setting. SpawnHydaAtWell widens that view and places the
 * paused AI. Update then adds up the time the creature is in camera view, and DespawnHydaAtWell
 * runs once the total reaches maxTimeLookingAtHyda. The two Inspector bools act as one-shot
 * triggers that Update consumes.
 */
using System.Collections;
using UnityEngine;

public class Level03Event_HydaAtWell : EventBase
{
    [SerializeField]
    private bool spawnHyda;
    [SerializeField]
    private bool despawnHyda;
    [SerializeField]
    private RAINBehaviour hydaRain;
    [SerializeField]
    private Transform positioningObject;
    [SerializeField]
    private RAIN.Navigation.Waypoints.WaypointRig waypoint;
    [SerializeField]
    private float maxTimeLookingAtHyda;
    [SerializeField]
    private GameObject losBlocker;

    private CameraFunctions cameraFunctions;
    private Climbing climbing;
    /// <summary>
    /// Sums every frame the creature is in view, so the looking does not have to be continuous.
    /// With maxTimeLookingAtHyda set to 2, any 2 seconds of viewing in total trigger the despawn.
    /// </summary>
    private float timeLookingAtHyda;
    private bool isDespawning;
    private bool isInitiated;

    /// <summary>
    /// Values from before any changes; ResetCameraFunctions writes them back after a despawn or
    /// revert.
    /// </summary>
    private float originalCameraFunctionsMaxDistance;
    private bool originalCameraFunctionsIgnoreLineOfSight;

    private void Start()
    {
        if (hydaRain != null)
        {
            Transform tf = hydaRain.transform.parent.Find("Interaction");
            if (tf != null)
                cameraFunctions = tf.GetComponent<CameraFunctions>();
        }

        climbing = AssetManager.Player.GetComponent<Climbing>();

        if (cameraFunctions != null)
        {
            originalCameraFunctionsMaxDistance = cameraFunctions.cameraView.maxDistance;
            originalCameraFunctionsIgnoreLineOfSight = cameraFunctions.ignoreLineOfSight;
        }

        if (climbing != null)
            climbing.FinishedClimb += FinishedClimbing;
    }

    private void Update()
    {
        if (spawnHyda)
        {
            // The flag is cleared before the call, so each tick in the Inspector causes a single
            // spawn.
            spawnHyda = false;
            SpawnHydaAtWell();
        }


        if (despawnHyda)
        {
            despawnHyda = false;
            DespawnHydaAtWell();
            // The manual path also reverts, which clears the guards so the creature can be spawned
            // again.
            RevertEvent();
        }

        // After an automatic despawn, isDespawning stays true, so counting stops until
        // RevertEvent.
        if (!isInitiated || isDespawning)
            return;

        if (timeLookingAtHyda >= maxTimeLookingAtHyda)
        {
            DespawnHydaAtWell();
            return;
        }

        if (cameraFunctions.IsWithinCameraView())
        {
            timeLookingAtHyda += Time.deltaTime;
        }
    }

    public void SpawnHydaAtWell()
    {
        // Guards against a second spawn while one is active; RevertEvent clears the guard.
        if (isInitiated)
            return;

        isInitiated = true;

        // Ignoring line of sight and a 200-unit view distance make the creature count as viewed
        // from far away and through geometry.
        cameraFunctions.ignoreLineOfSight = true;
        hydaRain.PauseAI(true);
        hydaRain.Spawn(positioningObject, true);
        hydaRain.SetPatrolRoute(waypoint, true);
        hydaRain.IgnoreDespawnFailsafe = true;
        cameraFunctions.cameraView.maxDistance = 200f;
    }

    public void DespawnHydaAtWell()
    {
        if (isDespawning)
            return;

        // Set before any other step, so repeated calls from Update each frame do nothing.
        isDespawning = true;

        hydaRain.PauseAI(false);
        hydaRain.ActivatePatrol(true);
        hydaRain.IgnoreDespawnFailsafe = false;
        ResetCameraFunctions();
    }

    protected override void RevertEvent()
    {
        timeLookingAtHyda = 0;
        isDespawning = false;
        isInitiated = false;
        ResetCameraFunctions();
    }

    /// <summary>
    /// Subscribed in Start to the player's Climbing component. The blocker is turned off only when
    /// a climb ends while the player is inside this trigger.
    /// </summary>
    private void FinishedClimbing()
    {
        if (IsPlayerInTrigger)
            if (losBlocker.activeInHierarchy)
                losBlocker.SetActive(false);
    }

    IEnumerator AutoSpawn()
    {
        yield return new WaitForSeconds(1.16f);
        SpawnHydaAtWell();
    }

    void ResetCameraFunctions()
    {
        cameraFunctions.cameraView.maxDistance = originalCameraFunctionsMaxDistance;
        cameraFunctions.ignoreLineOfSight = originalCameraFunctionsIgnoreLineOfSight;
    }
}
