/*
 * Handles a forced-perspective pickup. While the player is in the trigger, FixedUpdate raycasts
 * from the camera and, on hitting the target, stretches the raycaster and gravity gun reach to the
 * hit distance; otherwise it restores the reach saved on enable and makes the target kinematic.
 * Entering the trigger tags the target as a gravity gun pickup. On the first pickup, the target is
 * rescaled and moved to the holding distance so it keeps its apparent size, and the hallways are
 * swapped. A short heap and fire sequence then plays, and EventCompleted stops FixedUpdate.
 */
using System.Collections;
using UnityEngine;

public class Level04_PerspectiveEvent : EventBase
{
    [SerializeField]
    private Rigidbody target = null;

    [SerializeField]
    private Transform top = null;
    [SerializeField]
    private Transform bottom = null;

    [SerializeField]
    private PlayerAudioSource pickupAudio = null;

    [SerializeField]
    private GameObject audioZoneHall = null;
    [SerializeField]
    private GameObject audioZonemum01 = null;
    [SerializeField]
    private GameObject audioZonemum02 = null;

    [SerializeField]
    private GameObject heap = null;
    [SerializeField]
    private GameObject fire = null;
    [SerializeField]
    private Light fireLight = null;

    [SerializeField]
    private PlayerAudioSource heapSound = null;
    [SerializeField]
    private PlayerAudioSource fireplaceSound = null;
    [SerializeField]
    private PlayerAudioSource fireplaceWoosh = null;

    private Transform cameraTransform = null;

    private PlayerRaycaster raycaster = null;
    private GravityGunSingular gravityGun = null;

    private float originalRaycastDistance = 0.0f;
    private float originalInteractionDistance = 0.0f;
    private float originalMaxDistanceToObject = 0.0f;
    private float originalMaxGrabDistance = 0.0f;

    [SerializeField]
    private GameObject prePerspectiveRoomHallway = null;
    [SerializeField]
    private GameObject postPerspectiveRoomHallway = null;
    [SerializeField]
    private Vector3 perspectiveRoomHallwayPosition;

    private void Awake()
    {
        // Refreshes the cached camera whenever the rig changes, so the FixedUpdate ray starts from
        // the active camera.
        Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
    }

    private void RigChanged(CameraRigReferences.RigState state)
    {
        cameraTransform = AssetManager.MainCamera.transform;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        cameraTransform = AssetManager.MainCamera.transform;

        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        gravityGun = AssetManager.CameraBehaviour.GetComponent<GravityGunSingular>();

        // These originals are read on every enable, and RevertDistances restores them.
        originalRaycastDistance = raycaster.rayCastDistance;
        originalInteractionDistance = raycaster.maxDistanceForInteraction;

        originalMaxDistanceToObject = gravityGun.maxDistanceToObject;
        originalMaxGrabDistance = gravityGun.maxGrabDistance;

        gravityGun.PickedUpObject += GravityGunPickedUpObject;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (gravityGun != null)
        {
            gravityGun.PickedUpObject -= GravityGunPickedUpObject;
        }
    }

    private void GravityGunPickedUpObject(Rigidbody rb)
    {
        // Only the first pickup of the target counts; EventCompleted blocks later ones.
        if (rb == target && !EventCompleted)
        {
            StartCoroutine(ScaleTarget());
            TransformHallway();
            EventCompleted = true;
        }
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        target.gameObject.AddComponent<MultiTag>().AddTag(Tag.GravityGunPickup);
    }

    private void TransformHallway()
    {
        prePerspectiveRoomHallway.transform.position = perspectiveRoomHallwayPosition;
        postPerspectiveRoomHallway.transform.position = Vector3.zero;
    }

    private IEnumerator ScaleTarget()
    {
        // Reach goes back to normal here because FixedUpdate stops managing it once EventCompleted
        // is set.
        RevertDistances();

        // This is the hold distance, 0.05 closer than the gun's forward offset.
        float wantedDistance = gravityGun.wantedOffsetLocalSpace.z - 0.05f;

        Vector3 lower = bottom.position - AssetManager.MainCamera.transform.position;
        Vector3 middle = target.transform.position - AssetManager.MainCamera.transform.position;
        Vector3 upper = top.position - AssetManager.MainCamera.transform.position;

        // This is the apparent height: the distance between the bottom and top markers, measured
        // relative to the camera.
        float oldHeight = Vector3.Distance(lower, upper);

        // Each direction is projected to wantedDistance from the camera. Chord lengths scale with
        // distance, so markers 1 unit apart at 10 units, brought to 1.5, give a height and scale
        // factor of about 0.15.
        lower.Normalize();
        lower *= wantedDistance;

        middle.Normalize();
        middle *= wantedDistance;

        upper.Normalize();
        upper *= wantedDistance;

        float newHeight = Vector3.Distance(lower, upper);

        float scaleFactor = newHeight / oldHeight;

        target.transform.localScale *= scaleFactor;
        // The target is placed along its original view direction, so it appears unmoved and the
        // same size.
        target.transform.position = AssetManager.MainCamera.transform.position + middle;
        // The target's scale and position changed, so the gravity gun recomputes its centre of
        // mass offset.
        gravityGun.RecalculateCenterOfMassOffset();

        target.GetComponent<BreakObject>().canBreak = true;
        target.GetComponent<Rigidbody>().AddForce(Vector3.up * 10.0f);

        heap.SetActive(true);
        heapSound.PlayAll();

        fireplaceWoosh.StopAll();
        foreach (ParticleEmitter emitter in fire.GetComponentsInChildren<ParticleEmitter>())
        {
            emitter.emit = false;
        }
        fireLight.intensity = 0;

        // Waits one physics step after the force and rescale before starting the pickup audio.
        yield return new WaitForFixedUpdate();

        pickupAudio.PlayAll();
        audioZoneHall.SetActive(true);
        audioZonemum01.SetActive(false);
        audioZonemum02.SetActive(true);
        pickupAudio.FadeDownAll(5.0f, 0.0f);

        // The heap is shown for two seconds before being hidden again.
        yield return new WaitForSeconds(2.0f);

        heap.SetActive(false);
        fireplaceSound.StopAll();
    }

    private void FixedUpdate()
    {
        if (EventCompleted)
        {
            return;
        }

        if (!IsPlayerInTrigger)
        {
            RevertDistances();
            return;
        }

        Ray ray = new Ray(cameraTransform.position, cameraTransform.forward);

        RaycastHit hit;
        // Only a hit on the target's rigidbody counts; anything in front of it blocks the grab.
        bool raycastHitTarget = Physics.Raycast(ray, out hit) && hit.rigidbody == target;
        if (!raycastHitTarget)
        {
            RevertDistances();

            // Keeps the target still while it is not looked at; it only becomes dynamic when the
            // ray hits it.
            if (!target.GetComponent<Rigidbody>().isKinematic)
            {
                target.GetComponent<Rigidbody>().isKinematic = true;
            }

            return;
        }

        if (target.GetComponent<Rigidbody>().isKinematic)
        {
            target.GetComponent<Rigidbody>().isKinematic = false;
        }

        // With a hit at 12 units, both reaches become 13, so the target can be grabbed from
        // wherever it appears.
        raycaster.maxDistanceForInteraction = hit.distance + 1.0f;
        raycaster.rayCastDistance = hit.distance + 1.0f;

        gravityGun.maxDistanceToObject = hit.distance + 1.0f;
        gravityGun.maxGrabDistance = hit.distance + 1.0f;
    }

    private void RevertDistances()
    {
        raycaster.rayCastDistance = originalRaycastDistance;
        raycaster.maxDistanceForInteraction = originalInteractionDistance;

        gravityGun.maxDistanceToObject = originalMaxDistanceToObject;
        gravityGun.maxGrabDistance = originalMaxGrabDistance;
    }
}
