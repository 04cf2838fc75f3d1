using UnityEngine;
/// <summary>
/// Class that holds both the picture and collider in one class.
/// </summary>
public class PictureViewerTexture : MonoBehaviour
{
	public Texture texture;
    private MaterialPropertyBlock _propBlock;
    private Renderer _renderer;
	
	[Header("Animated UV's after animation on prefab, cannot be part of static batching")]
	[SerializeField]
	private bool _animatedUV;
	[SerializeField]
	private int _uvAnimationTileX;
	[SerializeField]
	private int _uvAnimationTileY;
	[SerializeField]
	private float _framesPerSecond;
	private int _TextureOffsetID = 0;

	
	/// <summary>
	/// Gets the texture is it is not set in the editor.
	/// </summary>
	public void OnValidate()
	{
		_renderer = GetComponent<Renderer>();
		// Fills texture from the shared material only when none is set in the inspector.
		if (texture == null && _renderer != null && _renderer.sharedMaterial.mainTexture != null)
		{
			texture = _renderer.sharedMaterial.mainTexture;
		}
	}

	/// <summary>
	/// Applies the shared image material and the picture texture to the renderer.
	/// </summary>
	void OnEnable ()
	{
        _TextureOffsetID = Shader.PropertyToID("_TextureOffset");

        if (_propBlock == null)
			_propBlock = new MaterialPropertyBlock();

		_renderer = GetComponent<Renderer>();

		if (_renderer != null)
		{
			// All pictures share one material; the texture is set per renderer through the
			// property block.
			_renderer.sharedMaterial = PictureViewerManager.ImageMaterial;
			_renderer.GetPropertyBlock(_propBlock);
			_propBlock.SetTexture("_MainTex",texture);
			_renderer.SetPropertyBlock(_propBlock);
		}
	}


    /// <summary>
    /// Does texture animation if the option is enabled on the prefab.
    /// </summary>
	void DoTextureUVOffsetAnimation()
	{
		// Example: 4x2 tiles at 10 fps, time 1.3 s gives frame 13, wrapped to 5, so u = 1, v = 1.
		int index = (int)(Time.time * _framesPerSecond);
		// Zero tiles in either direction makes this modulo divide by zero.
		index = index % (_uvAnimationTileX * _uvAnimationTileY);

		Vector2 offset = new Vector2(1.0f / _uvAnimationTileX,1.0f / _uvAnimationTileY);

		int u = index % _uvAnimationTileX;
		int v = index / _uvAnimationTileX;

		// Rows count down from the top, since UV v = 0 is the bottom edge.
		Vector2 textureOffset = new Vector2(u * offset.x, 1.0f - offset.y - (v * offset.y));

        _propBlock.SetVector (_TextureOffsetID, new Vector4 (offset.x, offset.y, textureOffset.x, textureOffset.y));

        _renderer.SetPropertyBlock(_propBlock);

	}

	/// <summary>
	/// Runs the UV animation when it is enabled.
	/// </summary>
	void Update()
	{
        if (_animatedUV)
        {
            DoTextureUVOffsetAnimation();
        }

    }
}
