/*
 * Fades the text's renderer in and out by distance to the player, writing a visibility value into
 * a MaterialPropertyBlock under the shader property "_Visibility". Init caches the property id,
 * the player transform, the renderer and its block, and Update keeps calling Init until a block
 * exists. Outside play mode the inspector's _visibility is pushed straight to the block so it can
 * be previewed. In play mode, inside _maxDistance the distance is mapped through _fadeInnCurve;
 * past it, visibility is set to zero and the renderer is switched off a single time.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(TextMesh))]
public class FadeText : MonoBehaviour
{
    [SerializeField]
    private Transform _playerTransform;

    [SerializeField]
    private float _minDistance = 1.5f;
    [SerializeField]
    private float _maxDistance = 3.0f;
    [SerializeField]
    private AnimationCurve _fadeInnCurve = new AnimationCurve();
    [SerializeField, Range(0.0f, 1.0f)]
    private float _visibility = 1.0f;
    private int _visibilityID = -1;

    private float _currentDistance = 0.0f;
    private MaterialPropertyBlock _materialPropertyBlock;
    private Renderer _renderer;

    private bool _playerIsClose;
    private bool _hasDisabled;

    private void OnEnable()
    {
        Init();
    }
    private void Init()
    {
        _visibilityID = Shader.PropertyToID("_Visibility");

        _playerTransform = AssetManager.Player.transform;

        _renderer = GetComponent<Renderer>();

        // Without a renderer the block stays null, so Update calls Init again every frame.
        if (_renderer == null)
            return;

        _materialPropertyBlock = new MaterialPropertyBlock();
        _renderer.GetPropertyBlock(_materialPropertyBlock);
    }
    private void Update()
    {

        if (_materialPropertyBlock == null)
        {
            Init();
            return;
        }

        if (!Application.isPlaying)
        {
            _materialPropertyBlock.SetFloat(_visibilityID, _visibility);
            _renderer.SetPropertyBlock(_materialPropertyBlock);

            return;
        }

        // The squared distance is compared with _maxDistance squared, so the square root is taken
        // only when the player is close.
        _currentDistance = Vector3Extension.DistanceSquared(_playerTransform.position, transform.position);

        _playerIsClose = _currentDistance < Mathf.Pow(_maxDistance, 2);

        if (_playerIsClose)
        {
            if (!_renderer.enabled)
            {
                _renderer.enabled = true;
            }

            // Clearing the flag lets the next move out of range disable the renderer again.
            _hasDisabled = false;
            _currentDistance = Mathf.Sqrt(_currentDistance);
            _currentDistance -= _minDistance;
            _currentDistance = Mathf.Clamp(_currentDistance, 0, _maxDistance - _minDistance);
            // Example with min 1.5 and max 3.0 at a distance of 2.25: 2.25 - 1.5 = 0.75, clamped
            // to [0, 1.5], then 1 - 0.75 / 1.5 = 0.5 is fed to the curve. At 1.5 or closer the
            // curve gets 1, and near 3.0 it gets close to 0.
            _visibility = _fadeInnCurve.Evaluate(1 - (_currentDistance / (_maxDistance - _minDistance)));

            _materialPropertyBlock.SetFloat(_visibilityID, _visibility);
            _renderer.SetPropertyBlock(_materialPropertyBlock);
        }
        else if (!_hasDisabled)
        {
            // Guarded by _hasDisabled, so this runs once per exit and not on every frame the
            // player stays away.
            _visibility = 0.0f;

            _hasDisabled = true;

            _materialPropertyBlock.SetFloat(_visibilityID, _visibility);
            _renderer.SetPropertyBlock(_materialPropertyBlock);

            _renderer.enabled = false;
        }
    }
}
