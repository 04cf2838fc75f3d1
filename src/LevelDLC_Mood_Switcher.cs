/*
 * Keeps one room's scary and cozy light sets and fog triggers in line with the room state held by
 * LevelDLCSerialization. Start records each light's intensity as its full value, applies the
 * current state at once, and subscribes to RoomStateChangedStatic; OnDestroy unsubscribes. A
 * change with zero fade time is applied instantly; any other change starts a timed fade that
 * Update advances each frame. Going cozy with a fade also spawns a short-lived safe zone with heat
 * audio and clicks the listed switches when the fade ends. Update separately mirrors an optional
 * named object's active state onto the GameObjects of all the lights.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelDLC_Mood_Switcher : EventBase
{
    #region ------------- LIGHT SWITCH -------------(LIGHT SWITCH)

    // A field that can be toggled from the inspector
    public LevelDLCSerialization.RoomType thisRoomType;

    // Light switchers for the two toggleable states.
    [SerializeField]
    public State scaryState;

    [SerializeField]
    public State cozyState;

    // Mirror area object state. If this object is inactive, then the lights will be turned off.
    [SerializeField]
    string areaObjectToMirror;

    /// <summary>
    /// Found by name in Start; if nothing matches it stays null and mirroring is skipped.
    /// </summary>
    GameObject areaObjectToMirrorGameObject;
    /// <summary>
    /// Starts true, so nothing changes until the mirrored object is first seen inactive.
    /// </summary>
    bool areaObjectState = true;

    #endregion

    #region ------------- VARIABLES -------------(VARIABLES)

    // Serializable audio fields
    [SerializeField]
    PlayerAudioSource audioHeatwave;

    [SerializeField]
    PlayerAudioSource audioHeatamb;

    // When going cozy, spawn this gameobject
    [DoNotVerify]
    public GameObject safeZoneGameobject;

    // When going cozy, spawn this safezone object at this position
    [DoNotVerify]
    public Transform safeZoneOriginPosition;

    /// <summary>
    /// Use this to switch lights cozy when going cozy
    /// </summary>
    [SerializeField]
    [DoNotVerify]
    public List<LevelDLC_Lightswitch_Click> lightSwitchesToClickWhenCozy = new List<LevelDLC_Lightswitch_Click>();

    // Private member values for fading objects.
    bool fadeInProgress;
    /// <summary>
    /// Fade bounds in Time.time seconds, set by SetStateWithFade.
    /// </summary>
    float fadeEndTime;
    float fadeStartTime;

    // Values that are saved on Start and used later in the fading from state to state.
    List<float> scaryLightIntensities = new List<float>();
    List<float> cozyLightIntensities = new List<float>();

    LevelDLCSerialization.RoomState cozy = LevelDLCSerialization.RoomState.Cozy;

    #endregion

    #region ------------- PROPERTY -------------(PROPERTY)

    /// <summary>
    /// This is the current actual state.
    /// </summary>
    public LevelDLCSerialization.RoomState RoomState
    {
        // Read fresh on each access, so a running fade always targets the latest stored state.
        get { return LevelDLCSerialization.GetRoomState(this.thisRoomType); }
    }

    #endregion

    #region ------------- MAIN METHODS -------------(MAIN METHODS)

    private void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
    }

    private void Start()
    {
        InitializeValues();
        // Intensities must be captured before SetStateInstantly sets one of the two sets to zero.
        SetStateInstantly();

        LevelDLCSerialization.RoomStateChangedStatic += RoomStateChanged;

        //needed to trigger the heatwave when dormant
        if (audioHeatwave == null)
        {
            audioHeatwave = GameObject.Find("GameLogic/Audio DlC/Audio Source/audioHeatwave").GetComponent<PlayerAudioSource>();
        }

        if (audioHeatamb == null)
        {
            audioHeatamb = GameObject.Find("GameLogic/Audio DlC/Audio Source/audioHeatamb").GetComponent<PlayerAudioSource>();
        }

        if (!string.IsNullOrEmpty(areaObjectToMirror))
        {
            if (GameObject.Find(areaObjectToMirror))
            {
                areaObjectToMirrorGameObject = GameObject.Find(areaObjectToMirror);
            }
        }
    }

    private void OnDestroy()
    {
        LevelDLCSerialization.RoomStateChangedStatic -= RoomStateChanged;
    }

    void InitializeValues()
    {
        // Initialize/reset lists
        scaryLightIntensities.Clear();
        cozyLightIntensities.Clear();

        if (cozyState.lights.Count > 0)
        {
            if (Debug.isDebugBuild && cozyState.lights[0] == null)
            {
                Debug.Log(this.name, this);
            }

            // Make sure container object is active, so we can disable / enable individual lights
            if (!cozyState.lights[0].transform.parent.gameObject.activeSelf)
            {
                cozyState.lights[0].transform.parent.gameObject.SetActive(true);
            }

            foreach (Light light in cozyState.lights)
            {
                // Every light stays enabled, so intensity alone decides what is visible.
                light.enabled = true;
                cozyLightIntensities.Add(light.intensity);
            }
        }

        if (scaryState.lights.Count > 0)
        {
            if (!scaryState.lights[0].transform.parent.gameObject.activeSelf)
            {
                scaryState.lights[0].transform.parent.gameObject.SetActive(true);
            }

            foreach (Light light in scaryState.lights)
            {
                light.enabled = true;
                scaryLightIntensities.Add(light.intensity);
            }
        }
    }

    private void RoomStateChanged(LevelDLCSerialization.RoomType roomType, LevelDLCSerialization.RoomState roomState, float fadeTime)
    {
        if (roomType == this.thisRoomType)
        {
            // A fade time of exactly zero skips the safe zone and the switch clicks.
            if (fadeTime == 0)
            {
                SetStateInstantly();
            }
            else
            {
                if (roomState == cozy)
                {
                    EnableSafeZoneGameobject();
                }
                SetStateWithFade(fadeTime);
                ToggleFogTriggers(roomState == cozy);

                if (roomState == cozy && lightSwitchesToClickWhenCozy.Count > 0)
                {
                    for (int i = 0; i < lightSwitchesToClickWhenCozy.Count; i++)
                    {
                        if (lightSwitchesToClickWhenCozy[i] != null)
                        {
                            // The loop variable is copied so each delayed callback keeps its own
                            // index.
                            int index = i;
                            // ToggleLights flips, so each switch changes to the opposite of its
                            // state when the fade ends.
                            DelayedExecution.AddDelayedCallback(fadeTime, () => lightSwitchesToClickWhenCozy[index].ToggleLights());
                        }
                    }
                }
            }
        }
    }

    private void EnableSafeZoneGameobject()
    {
        if (safeZoneOriginPosition == null || safeZoneGameobject == null)
        {
            return;
        }

        // Spawned at the origin with no rotation, named after the room type and destroyed seven
        // seconds later.
        var safezone = Instantiate(safeZoneGameobject, safeZoneOriginPosition.position, Quaternion.identity);
        safezone.name = this.thisRoomType.ToString();
        audioHeatwave.PlayAll();
        audioHeatamb.PlayAll();

        safezone.GetComponent<Animator>().Play("SafeZone");
        DelayedExecution.AddDelayedCallback(7, () => Destroy(safezone));
        audioHeatamb.FadeDownAll(15, 0, true, false);
    }

    private void SetStateInstantly()
    {
        // A lerp of 1 puts the target set at full stored intensity and the other set at zero.
        var fadeToCozy = RoomState == cozy;

        // Disable any pending fades.
        fadeInProgress = false;

        UpdateLightValues(1, fadeToCozy);
        ToggleFogTriggers(fadeToCozy);
    }

    private void Update()
    {
        ToggleLightsBasedOnAreaObjectState();

        if (fadeInProgress == false)
        {
            return;
        }

        if (Time.time < fadeEndTime)
        {
            // Fraction of the fade elapsed: started at 10 s and ending at 12 s, at 11 s this gives
            // 0.5.
            float lerpValue = (Time.time - fadeStartTime) / (fadeEndTime - fadeStartTime);

            var fadeToCozy = (RoomState == cozy);

            UpdateLightValues(lerpValue, fadeToCozy);
        }
        else
        {
            // Fade Done
            fadeInProgress = false;
        }
    }

    private void ToggleLightsBasedOnAreaObjectState()
    {
        if(areaObjectToMirrorGameObject == null)
        {
            return;
        }

        // Acts only when the mirrored object's active state changes.
        if(areaObjectToMirrorGameObject.activeSelf != areaObjectState)
        {
            areaObjectState = areaObjectToMirrorGameObject.activeSelf;

            if (cozyState.lights.Count > 0)
            {
                for (int i = 0; i < cozyState.lights.Count; i++)
                {
                    cozyState.lights[i].gameObject.SetActive(areaObjectState);
                }
            }
            if (scaryState.lights.Count > 0)
            {
                for (int i = 0; i < scaryState.lights.Count; i++)
                {
                    scaryState.lights[i].gameObject.SetActive(areaObjectState);
                }
            }
        }
    }

    private void ToggleFogTriggers(bool toggleToCozy)
    {
        if (cozyState.fogTrigger != null)
        {
            cozyState.fogTrigger.SetActive(toggleToCozy);
        }
        if (scaryState.fogTrigger != null)
        {
            scaryState.fogTrigger.SetActive(!toggleToCozy);
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps t to 0..1, so the negative sign sends the outgoing set straight to zero.
    /// Going cozy at 0.5, cozy lights sit at half their stored intensity while scary lights get t =
    /// -0.5 and become 0. Each fade therefore rises from zero rather than from the current
    /// intensity.
    /// </summary>
    private void UpdateLightValues(float lerpValue, bool fadeToCozy)
    {
        int mod = 1;
        if (!fadeToCozy)
        {
            mod = -1;
        }

        for (int i = 0; i < cozyState.lights.Count; i++)
        {
            cozyState.lights[i].intensity = Mathf.Lerp(0, cozyLightIntensities[i], lerpValue * mod);
        }

        for (int i = 0; i < scaryState.lights.Count; i++)
        {
            scaryState.lights[i].intensity = Mathf.Lerp(0, scaryLightIntensities[i], lerpValue * (mod * -1));
        }
    }

    /// <summary>
    /// With fadeTime 0 the end equals the start, so Update ends the fade on its next check without
    /// changing any light.
    /// </summary>
    public void SetStateWithFade(float fadeTime)
    {
        fadeStartTime = Time.time;
        fadeEndTime = Time.time + fadeTime;
        fadeInProgress = true;

        if (Debug.isDebugBuild)
        {
            Debug.Log(string.Format("Set {0} to state '{1}' with fading", this.thisRoomType, this.RoomState));
        }
    }
    #endregion

    /// <summary>
    /// Lights and fog trigger for one of the two room moods; either may be empty or null.
    /// </summary>
    [System.Serializable]
    public class State
    {
        public List<Light> lights;
        public GameObject fogTrigger;
    }
}
