/*
 * While check is true, tests each frame whether this object is in view of the main camera and
 * raises LookingAt or LookingAway only when that state flips, with isLookingAt holding the last
 * result. Without useRaycast, being in view means the collider's bounds touch the camera frustum,
 * even when something blocks them. With it, the first collider along the camera's forward ray must
 * belong to this GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class TriggerWhenLookat : MonoBehaviour {

    Camera cam;
    Plane[] planes;
    bool isLookingAt;
    public bool check;
    [SerializeField]
    bool useRaycast;
    RaycastHit hit;

    public event TriggerEvent LookingAt;
    public event TriggerEvent LookingAway;

    void OnEnable()
    {
        cam = AssetManager.MainCamera;
        planes = GeometryUtility.CalculateFrustumPlanes(cam);
    }
    void Awake()
    {
        // Recaches the camera and its frustum whenever the camera rig changes, so the checks
        // follow the new main camera.
        Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
    }
    void RigChanged(CameraRigReferences.RigState state)
    {
        cam = AssetManager.MainCamera;
        planes = GeometryUtility.CalculateFrustumPlanes(cam);
    }
    void Update()
    {
        if (check)
        {
            planes = GeometryUtility.CalculateFrustumPlanes(cam);

            if (useRaycast)
                Physics.Raycast(cam.transform.position, cam.transform.forward, out hit);

            if ((GeometryUtility.TestPlanesAABB(planes, GetComponent<Collider>().bounds) && !useRaycast) || (useRaycast && hit.collider != null && hit.collider.gameObject == this.gameObject))
            {
                if (!isLookingAt && LookingAt != null)
                    LookingAt();

                isLookingAt = true;
            }
            else
            {
                if (isLookingAt && LookingAway != null)
                    LookingAway();

                isLookingAt = false;
            }
        }
    }

    public delegate void TriggerEvent();
}
