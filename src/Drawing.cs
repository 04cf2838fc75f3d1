/*
 * A collectible drawing. While the player is inside its trigger and it is still uncollected, a
 * click on its rigidbody through the player's raycaster collects it. Collect returns early once
 * collected and reports to AchievementDrawings, which stores the key and may unlock trophies. With
 * effects it then plays a pickup sound and fades the renderer's _Amount property from 0 to 1 over
 * 0.68 seconds before hiding the object. Without effects it hides the object at once.
 */
using System.Collections;
using UnityEngine;

public class Drawing : EventBase {
    public Rigidbody drawing;
    public bool collected = false;

    private PlayerRaycaster raycaster;
    public PlayerAudioSource audioPickup;

    private TeddyLight3 teddyLight;

    protected MaterialPropertyBlock _propertyBlock;
    protected Renderer _renderer;

    /// <summary>
    /// Static, so a single fallback audio source found by name is shared by every Drawing.
    /// </summary>
    private static PlayerAudioSource _audioSourceBackup;

    private int amountID;

    override protected void OnEnable() {
        // In case the audio source was not set, try to find backup and assign it.
        if (audioPickup == null) {
            if (_audioSourceBackup == null)
                _audioSourceBackup = GameObject.Find("Pickup_major").GetComponent<PlayerAudioSource>();
            audioPickup = _audioSourceBackup;
        }
        base.OnEnable();
        raycaster = AssetManager.Raycaster;
        teddyLight = raycaster.GetComponent<TeddyLight3>();
        _renderer = GetComponentInChildren<Renderer>();
        _propertyBlock = new MaterialPropertyBlock();
        amountID = Shader.PropertyToID("_Amount");
    }
	
	void Update () {
        if (!IsPlayerInTrigger) {
            return;
        }
        if(collected) {
            return;
        }
        if (raycaster.TryClickObject(drawing)) {
            if (teddyLight.CurrentState == TeddyLight3.State.Enabled) {
                teddyLight.AllowTeddyLightOnInteract = true;
            }
            Collect(true);
        }
    }

    private float _startTime;
    private const float Duration = 0.68f;

    public void Collect(bool effects = false) {
        if (collected)
            return;
        // Set before CollectDrawing so that CollectedAllInThisLevel counts this drawing as
        // collected.
        collected = true;

        AchievementDrawings.Instance.CollectDrawing(this);

        // The sound plays only for effect-driven collection, not for drawings restored from saved
        // keys.
        if (effects && audioPickup != null)
            audioPickup.NewRandomizedClipAndPlay(false);

        StartCoroutine(DissolveDrawing(effects));
    }

    private IEnumerator DissolveDrawing(bool effects) {
        if (!effects) {
            gameObject.SetActive(false);
            drawing.gameObject.SetActive(false);
            yield break;
        }

        float ratio = 0;
        // Reads the renderer's current block first, so other overrides set on it are kept.
        _renderer.GetPropertyBlock(_propertyBlock);
        while (1 > ratio) {
            // At 60 fps each frame adds about 0.0245, so the dissolve reaches 1 after about 41
            // frames.
            ratio = Mathf.Clamp(ratio + Time.deltaTime / Duration, 0, 1);
            _propertyBlock.SetFloat(amountID, ratio);
            _renderer.SetPropertyBlock(_propertyBlock);
            yield return null;
        }
        ratio = 1;
        _propertyBlock.SetFloat(amountID, ratio);
        _renderer.SetPropertyBlock(_propertyBlock);
        // Hides both this object and the rigidbody's object, which may be a different GameObject.
        gameObject.SetActive(false);
        drawing.gameObject.SetActive(false);
    }
}
