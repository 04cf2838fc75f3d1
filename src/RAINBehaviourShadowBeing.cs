/*
 * Hides a shadow being while it is inside a mood switcher volume whose room is Cozy, and brings it
 * back when it leaves. Each frame, Update tests the rigidbody position against every switcher's
 * box bounds, and the transition methods stop or play particles, disable or enable AI sensors and
 * the detection action, and reset chase-related working memory. The alpha of the creature's
 * material moves toward the target visibility each frame, so the hide and show are fades.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// This component handles actions the shadow being can take
/// </summary>
public class RAINBehaviourShadowBeing : RAINBehaviour
{
    [SerializeField]
    private PlayerAudioSource audioKill;
    [SerializeField]
    private PlayerAudioSource audioAggro;

    // All particle systems on the shadow beings to disable/re-enable.
    private ParticleSystem[] particleSystems;
    private bool isInCozyArea;
    private Rigidbody rb;
    private MonsterDetectionAction monsterDetectionAction;

    private LevelDLC_Mood_Switcher[] moodSwitchers;
    private Material shadowBeingMaterial;
    private Color shadowBeingColor;

    [SerializeField]
    private float visibilityFadeDuration = 1f;
    private float targetVisiblity = 1f;
    private float currentVisiblity = 1f;

    void Start()
    {
        particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
        monsterDetectionAction = GetComponent<MonsterDetectionAction>();
        // Switchers are gathered once here, so ones created later are not checked.
        moodSwitchers = Find.InScene<LevelDLC_Mood_Switcher>();

        rb = GetComponent<Rigidbody>();

        // material is this renderer's own instance, so the alpha fade written in Update shows on
        // this creature only.
        shadowBeingMaterial = GetComponentInChildren<SkinnedMeshRenderer>().material;
        if (Debug.isDebugBuild)
        {
            Debug.Log("MATERIAL: " + shadowBeingMaterial);
        }

        // The base color is kept so that Update can write only its alpha.
        shadowBeingColor = shadowBeingMaterial.GetColor("_MainColor");
    }

    protected override void CustomVariableResetAndDespawn()
    {

    }

    /// <summary>
    /// Clearing Kill lets the animator leave the kill state once the player is dead.
    /// </summary>
    public void MsgPlayerHasBeenKilled()
    {
        animator.SetBool("Kill", false);
    }

    private void Update()
    {
        Vector3 shadowBeingPosition = rb.position;

        // The area counts only when both conditions hold: the position is inside a switcher's box
        // bounds and that room is Cozy.
        bool isInArea = moodSwitchers.Any((moodSwitcher) => moodSwitcher.GetComponent<BoxCollider>().bounds.Contains(shadowBeingPosition) && moodSwitcher.RoomState == LevelDLCSerialization.RoomState.Cozy);
        // Acting only on changes in state keeps the transition work to one call per entry or exit.
        if (isInArea && !isInCozyArea)
        {
            EnterHappyArea();
        }
        else if (!isInArea && isInCozyArea)
        {
            LeaveHappyArea();
        }

        // The step per second equals visibilityFadeDuration, so with 1 a full fade takes one
        // second and with 2 it takes half a second.
        currentVisiblity = Mathf.MoveTowards(currentVisiblity, targetVisiblity, Time.deltaTime * visibilityFadeDuration);

        shadowBeingColor.a = currentVisiblity;
        shadowBeingMaterial.SetColor("_MainColor", shadowBeingColor);
    }

    private void EnterHappyArea()
    {
        foreach (ParticleSystem particleSystem in particleSystems)
        {
            particleSystem.Stop();
        }

        isInCozyArea = true;
        targetVisiblity = 0f;
        // The memory resets are inside the sensor loop, so with no sensors the working memory is
        // left as it was.
        foreach (var sensor in rig.AI.Senses.Sensors)
        {
            rig.AI.Senses.DisableSensor(sensor);
            rig.AI.WorkingMemory.SetItem("lastKnownLocation", Vector3.zero);
            rig.AI.WorkingMemory.SetItem("haveBeenChasing", false);
            rig.AI.WorkingMemory.SetItem("shouldPlayAggro", false);
            rig.AI.WorkingMemory.SetItem("shouldKillTarget", false);
            rig.AI.WorkingMemory.SetItem<RAIN.Memory.MemoryObject>("target", null);
        }

        monsterDetectionAction.enabled = false;
    }

    /// <summary>
    /// Mirrors EnterHappyArea: it restarts the particles, fades back in, re-enables sensors and
    /// detection, and clears chase memory again so no old target carries over.
    /// </summary>
    private void LeaveHappyArea()
    {
        foreach (ParticleSystem particleSystem in particleSystems)
        {
            particleSystem.Play();
        }

        isInCozyArea = false;
        targetVisiblity = 1f;
        foreach (var sensor in rig.AI.Senses.Sensors)
        {
            rig.AI.Senses.EnableSensor(sensor);
            rig.AI.WorkingMemory.SetItem("lastKnownLocation", Vector3.zero);
            rig.AI.WorkingMemory.SetItem("haveBeenChasing", false);
            rig.AI.WorkingMemory.SetItem("shouldPlayAggro", false);
            rig.AI.WorkingMemory.SetItem("shouldKillTarget", false);
            rig.AI.WorkingMemory.SetItem<RAIN.Memory.MemoryObject>("target", null);
        }

        monsterDetectionAction.enabled = true;
    }
}
