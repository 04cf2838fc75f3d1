/*
 * Makes a clickable character that speaks up to six voice lines in slot order. Update polls the
 * player's PlayerRaycaster for a click on this object's Rigidbody, but not while a sequence is
 * running. Click invokes the inspector event, drops the "_InteractionMultiplier" material value to
 * zero on the first click, and starts TalkAndPlayAnimation when the first slot is set. Each line
 * posts a subtitle keyed by the enum name, cross-fades the chosen talk animation, then waits for
 * the subtitle to finish plus two seconds. OnEnable caches the components that Start and later
 * calls rely on.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System;

[SelectionBase]
public class MuseumCommentary : MonoBehaviour
{
    /// <summary>
    /// The names double as subtitle keys through ToString, so renaming a member changes the key it
    /// looks up. None (0) marks an empty slot.
    /// </summary>
    public enum MuseumVoiceID
    {
        None = 0,
        VA_Museum_Teddy_01 = 1,
        VA_Museum_Teddy_02 = 2,
        VA_Museum_Teddy_03 = 3,
        VA_Museum_Teddy_04 = 4,
        VA_Museum_Teddy_05 = 5,
        VA_Museum_Teddy_06 = 6,
        VA_Museum_Teddy_07 = 7,
        VA_Museum_Teddy_08 = 8,
        VA_Museum_Teddy_09 = 9,
        VA_Museum_Teddy_10 = 10,
        VA_Museum_Teddy_11 = 11,
        VA_Museum_Teddy_12 = 12,
        VA_Museum_Teddy_13 = 13,
        VA_Museum_Teddy_14 = 14,
        VA_Museum_Teddy_15 = 15,
        VA_Museum_Teddy_16 = 16,
        VA_Museum_Teddy_17 = 17,
        VA_Museum_Teddy_18 = 18,
        VA_Museum_Teddy_19 = 19,
        VA_Museum_Teddy_20 = 20,
        VA_Museum_Teddy_21 = 21,
        VA_Museum_Teddy_22 = 22,
        VA_Museum_Teddy_23 = 23,
        VA_Museum_Teddy_24 = 24,
        VA_Museum_Teddy_25 = 25,
        VA_Museum_Teddy_26 = 26,
        VA_Museum_Teddy_27 = 27,
        VA_Museum_Teddy_28 = 28,
        VA_Museum_Teddy_29 = 29,
        VA_Museum_Teddy_30 = 30,
        VA_Museum_Teddy_31 = 31,
        VA_Museum_Teddy_32 = 32,
        VA_Museum_Teddy_33 = 33,
        VA_Museum_Teddy_34 = 34,
        VA_Museum_Teddy_35 = 35,
        VA_Museum_Teddy_36 = 36,
        VA_Museum_Teddy_37 = 37,
    };

    public enum TeddyTalkAnimationType
    {
        TalkEager,
        TalkExtraordinary,
        TalkPondering,
    }

    [Serializable]
    public class OnClickEvent : UnityEvent { }

    [SerializeField]
    TeddyTalkAnimationType _talkAnimation;
    /// <summary>
    /// Maps the inspector choice to an Animator state name. Values outside the enum fall back to
    /// the eager clip.
    /// </summary>
    string GetAnim(TeddyTalkAnimationType type)
    {
        switch (type)
        {
            case (TeddyTalkAnimationType.TalkEager): return "Teddy_GenericTalkEager";
            case (TeddyTalkAnimationType.TalkExtraordinary): return "Teddy_Voice_Hub_Extraordinary";
            case (TeddyTalkAnimationType.TalkPondering): return "Teddy_GenericTalkQuestion";
            default: return "Teddy_GenericTalkEager";
        }
    }

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the field's former name when they load into
    /// the first slot.
    /// </summary>
    [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("_voiceID")]
    MuseumVoiceID _voiceID0;
    [SerializeField]
    MuseumVoiceID _voiceID1;
    [SerializeField]
    MuseumVoiceID _voiceID2;
    [SerializeField]
    MuseumVoiceID _voiceID3;
    [SerializeField]
    MuseumVoiceID _voiceID4;
    [SerializeField]
    MuseumVoiceID _voiceID5;

    [SerializeField]
    MuseumVoiceID[] _voiceIDs;

    private PlayerRaycaster _raycaster;
    private Rigidbody _rigidbody;
    private Animator _animator;
    private SkinnedMeshRenderer _renderer;
    private MaterialPropertyBlock _materialPropertyBlock;

    /// <summary>
    /// Set for the whole coroutine, including the final two-second pause, and blocks new clicks in
    /// Update meanwhile.
    /// </summary>
    private bool _isCurrentlyTalking;
    /// <summary>
    /// Ensures that only the first click dims the material. Later clicks leave it at zero.
    /// </summary>
    private bool _hasInteracted;

    [SerializeField]
    OnClickEvent _onClickEvent = new OnClickEvent();

    private void OnEnable()
    {
        _animator = GetComponent<Animator>();
        _raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        _rigidbody = GetComponent<Rigidbody>();

        _renderer = GetComponentInChildren<SkinnedMeshRenderer>();
    }

    private void Start()
    {
		_materialPropertyBlock = new MaterialPropertyBlock();
        // Starts at 1.0, and Click sets it to 0.0 the first time.
        SetMaterialValues(1.0f);
    }

    private void Update()
    {

        if (_isCurrentlyTalking)
            return;

        if (_raycaster.TryClickObject(_rigidbody))
        {
            Click();
        }
    }

    private void SetMaterialValues(float value)
    {
        // The block is read back first so that other values already on the renderer are kept when
        // this one is written.
        _renderer.GetPropertyBlock(_materialPropertyBlock);
        _materialPropertyBlock.SetFloat("_InteractionMultiplier", value);
        _renderer.SetPropertyBlock(_materialPropertyBlock);
    }

    public void Click()
    {
        _onClickEvent.Invoke();

        if (!_hasInteracted)
        {
            SetMaterialValues(0.0f);
        }

        // Only slot 0 gates the sequence: if it is None, nothing plays even when later slots are
        // set. Later slots are checked one at a time in SayVoiceLine.
        if (_voiceID0 != MuseumVoiceID.None)
        {
            // The level is set before any subtitle key is posted.
            LocalizationManager.SetLevel("LevelMuseum");
            StartCoroutine(TalkAndPlayAnimation());
        }
        else
            Debug.Log("Voice ID was \"None\", was probably not set up correctly?",gameObject);

        _hasInteracted = true;
    }

    private IEnumerator TalkAndPlayAnimation()
    {
        _isCurrentlyTalking = true;

        // Yielding an IEnumerator runs it as a nested coroutine, so each line finishes before the
        // next slot starts.
        yield return SayVoiceLine(_voiceID0);
        yield return SayVoiceLine(_voiceID1);
        yield return SayVoiceLine(_voiceID2);
        yield return SayVoiceLine(_voiceID3);
        yield return SayVoiceLine(_voiceID4);
        yield return SayVoiceLine(_voiceID5);

        _isCurrentlyTalking = false;
    }

    private IEnumerator SayVoiceLine(MuseumVoiceID id)
    {
        // Empty slots end at once and add no delay.
        if (id == MuseumVoiceID.None)
            yield break;

        ScreenTextManager.PostToScreen(id.ToString(), false, 0, PostToScreenType.Subtitle, false, false);
        // The cross-fade is restarted for every line and lasts 0.6 seconds.
        _animator.CrossFade(GetAnim(_talkAnimation), 0.6f);
        yield return ScreenTextManager.WaitForScreenTextToFinish(id.ToString(), PostToScreenType.Subtitle);
        // The two-second gap follows every line, including the last.
        yield return new WaitForSeconds(2);
    }
}
