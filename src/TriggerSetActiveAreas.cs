using UnityEngine;
using System.Collections.Generic;

public class TriggerSetActiveAreas : EventBase
{

    [HideInInspector]
    public GameObject belongsToArea;

    [SerializeField]
    bool instant;

    public bool showGizmos;  
    static bool singleCheck = false;

    private TriggerSetActiveAreas[] allTriggers;

    [HideInInspector]
    public List<GameObject> activeAreas = new List<GameObject>();
	
	[SerializeField]
    public List<string> stringActiveAreas = new List<string>();
	
    int speed = 1;
    Bounds bounds;
    Color gizmoColor = new Color(0.8f, 0.7f, 0.2f, 0.35f);
    bool _triggerEnabled = true;

    TriggerSetActiveAreas[] _allButThis;


    #region Methods

    public bool TriggerEnabled
    {
        get { return _triggerEnabled; }
        set { _triggerEnabled = value; }
    }
    public void Trigger()
    {
        PlayerEnteredTrigger();
        PlayerExitedTrigger();
    }

    protected override void PlayerEnteredTrigger()
    {
        if (!_triggerEnabled)
            return;

        InvokeArea(instant);
        SetCarriedObjectAsChildOf(belongsToArea.transform);
        ToggleOtherTriggers(false);
        singleCheck = true;
    }

    protected override void PlayerExitedTrigger()
    {
        if (!_triggerEnabled)
            return;

        ToggleOtherTriggers(true);
        singleCheck = false;
    }

    void SetCarriedObjectAsChildOf(Transform parent)
    {
        if (player == null || player.GetComponent<GravityGunSingular>() == null)
            return;

        Rigidbody grabObj = player.GetComponent<GravityGunSingular>().CurrentObject;
        if (grabObj != null)
        {
            Debug.Log("Area Trigger: Setting carried object " + grabObj.name + "'s parent to " + parent, this.gameObject);
            grabObj.transform.parent = parent;
        }
    }

    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");

        if (allTriggers == null)
        {
            allTriggers = Resources.FindObjectsOfTypeAll<TriggerSetActiveAreas>();
        }
    }

    void Start()
    {
        if (activeAreas.Count > 0)
        {
            foreach (var item in activeAreas)
            {
                if (item != null)
                {
                    Debug.Log("Add Areas: " + item);
                    stringActiveAreas.Add(item.name);
                }
            }

            activeAreas.Clear();
        }

        if (belongsToArea == null)
        {
            FindBelongsToArea();
        }

        bounds = GetComponent<Collider>().bounds;
        bounds.Expand(1f);
    }

    void Update()
    {
        if (singleCheck && _triggerEnabled && !bounds.Contains(AssetManager.Player.transform.position))
        {
            foreach (var item in allTriggers)
            {
                item.TriggerEnabled = true;
            }

            singleCheck = false;
        }
    }

    void ToggleOtherTriggers(bool enable)
    {
        foreach (var trig in allTriggers)
        {
            if (trig == this)
                continue;

            trig.TriggerEnabled = enable;
        }
    }
    
    public void FindBelongsToArea()
    {
        if (belongsToArea == null)
        {
            GameObject blongs = null;
            foreach (var Area in AreaObjectsManager.Instance.areaObjects)
            {
                if (stringActiveAreas.Contains(Area.name))
                {
                    Bounds b = new Bounds(Vector3.zero, Vector3.one * .01f);
                    bool hasBounds = false;
                    Renderer[] rends = Area.GetComponentsInChildren<Renderer>();
                    foreach (var rend in rends)
                    {
                        if (rend.enabled)
                        {
                            if (hasBounds)
                                b.Encapsulate(rend.bounds);
                            else
                                b = rend.bounds;
                            hasBounds = true;
                        }
                    }

                    if (hasBounds && b.Intersects(GetComponent<Collider>().bounds))
                    {
                        blongs = Area;
                    }
                }
            }

            belongsToArea = blongs;
        }
    }
    public void InvokeArea(bool runInstantly = false, bool activate = true)
    {
		List<GameObject> toActivate = new List<GameObject>();
        foreach (var Area in AreaObjectsManager.Instance.areaObjects)
        {
            if (stringActiveAreas.Contains(Area.name))
            {
                toActivate.Add(Area);
            }
        }
        if (!activate)
        {
            // Deactivating leaves none of the areas active.
            toActivate.Clear();
        }
        else
        {
            AreaObjectsManager.Instance.LastActivatedAreaTriggerName = this.name;
        }
        AreaObjectsManager.Instance.SetActiveAreas(toActivate.ToArray(), (runInstantly) ? 10000 : speed, runInstantly);
    }

    #endregion


    #region Cusotm Inspector

#if UNITY_EDITOR

    void OnDrawGizmosSelected()
    {
        if (showGizmos)
        {
            Gizmos.color = gizmoColor;
            if (GetComponents<Collider>().Length > 0)
            {
                Bounds boundsG = GetComponent<Collider>().bounds;
                boundsG.Expand(1f);
                Gizmos.DrawWireCube(boundsG.center, boundsG.size);
                Bounds bounds = new Bounds(Vector3.zero, Vector3.one * .01f);
                Gizmos.color = new Color(1, 1, 1, .5f);
                foreach (var Area in AreaObjectsManager.Instance.areaObjects)
                {
                    if (AreaIsInList(Area))
                    {
                        Renderer[] rends = Area.GetComponentsInChildren<Renderer>();
                        foreach (var rend in rends)
                        {
                            if (rend.enabled)
                            {
                                bounds.Encapsulate(rend.bounds);
                            }
                        }
                        Gizmos.DrawCube(bounds.center, bounds.size);
                    }
                }
            }
            else
            {
                Debug.LogWarning("TriggerSetActiveAreas: no collider attached", gameObject);
            }
        }
    }

    bool AreaIsInList(GameObject area)
    {
        bool isInList = false;
        if (!instant)
        {
			foreach (string item in stringActiveAreas)
            {
                if (area.name == item)
                {
                    isInList = true;
                    break;
                }
            }
        }
        else
        {
            isInList = true;
        }
        return isInList;
    }

#endif

    #endregion
}
