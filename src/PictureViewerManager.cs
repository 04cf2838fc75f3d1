/*
 * Manages a single picture viewer that reuses ArtbookManager's canvas, pages, slider and fade to
 * show gallery textures. A PictureViewerComponent calls DisplayPictures with its texture list and
 * start index. The manager plays the enter sound, picks canvas scaling from the aspect ratio,
 * stores the caller and collider, rebuilds the pages and shows them. CloseArtbook returns the game
 * state, resets depth of field, fades the canvas out, clears the caller's view flag and gives back
 * player control after the fade.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public class PictureViewerManager : ArtbookManager
{
	private static PictureViewerManager _instance;

    [SerializeField]
    private Material _imageMaterial;
	/// <summary>
	/// Finds the manager by lookup on first use. Awake assigns itself only if nothing is set yet,
	/// so the first one found or woken wins.
	/// </summary>
	public static PictureViewerManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<PictureViewerManager>();
			}

			return _instance;
		}
	}

    /// <summary>
    /// Goes through Instance, so the lookup also runs when this is read before Awake has assigned
    /// _instance.
    /// </summary>
    public static Material ImageMaterial
    {
        get { return Instance._imageMaterial; }
    }

	[SerializeField]
	private float interactionDistance;
	[SerializeField]
	private PlayerAudioSource audioOnEnter;
	[SerializeField]
	private PlayerAudioSource audioOnExit;
	private PictureViewerComponent component;

	public float GetInteractionDistance()
	{
		return interactionDistance;
	}

	#region making the class inherit the new artbookmanager

	protected override void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}

		// The canvas is enabled long enough to fetch its CanvasGroup, then hidden again by the
		// delayed coroutine.
		_canvas.enabled = true;

		_canvasGroup = _canvas.GetComponent<CanvasGroup>();

		_currentPageIndex = 0;

		StartCoroutine(DelayedEnableCanvas(false, 0.0f));
	}
	
	/// <summary>
	/// The empty override stops the base OnEnable behaviour from running for this viewer.
	/// </summary>
	protected override void OnEnable() { }

	#endregion making the class inherit the new artbookmanager

	#region Shows "Artbook", but for the picture viewer.
	/// <summary>
    /// Displayes the pictures. Called by the individual component on the picture.
    /// </summary>
    /// <param name="pictures"></param>
    /// <param name="index"></param>
    /// <param name="collider"></param>
    /// <param name="component"></param>
	public void DisplayPictures(List<Texture> pictures, int index, Collider collider, PictureViewerComponent component)
	{
        if (audioOnEnter != null)
		{
			AudioManager.CheckAndPlay(audioOnEnter);
		}

		// For wider than 16:9 (for example 21:9, about 2.33 against 1.78) the scaler matches
		// height (1). Otherwise it matches width (0).
		if (AssetManager.MainCamera.aspect > 16f / 9f)
		{
			_canvasScaler.matchWidthOrHeight = 1;
		}
		else
		{
			_canvasScaler.matchWidthOrHeight = 0;
		}

		_currentPageIndex = index;

		this.component = component;

		this.collider = collider;

		UpdatePages(pictures);
		// The slider range is page indices: for example, 5 pictures give 0 to 4.
		_pageSlider.maxValue = _artbookPages.Count - 1;

		ShowArtbook();
		UpdateCurrentPage();

    }

    /// <summary>
    /// Closes the pictures viewer.  
    /// </summary>
    public void ClosePictures()
    {
        component.view = false;

		CloseArtbook();
    }

	#region making the class inherit the new artbookmanager
	public override void CloseArtbook()
	{
		// Closing before any picture has been displayed does nothing.
		if (component == null)
		{
			return;
		}

		if (audioOnExit != null)
		{
			AudioManager.CheckAndPlay(audioOnExit);
		}

		// The state is only changed back if it is still the artbook screen.
		if (GameManager.State == GameManager.SystemState.ArtbookScreen)
		{
			GameManager.State = GameManager.SystemState.Playing;
		}

		AssetManager.CameraBehaviour.ResetDoF(_DofFadeOutTime);
		AssetManager.CameraBehaviour.ResetDoFMaxBlur();

		StartFade(0.0f, _fadeOutDuration, false);
		StartCoroutine(DelayedEnableCanvas(false, _fadeOutDuration));

		component.view = false;
		
		// Player actions are restored only once the fade-out duration has passed.
		DelayedExecution.AddDelayedCallback(_fadeOutDuration, () =>
		{
			EnablePlayerActions(true);

		}, false);
		
	}
	#endregion making the class inherit the new artbookmanager
	#endregion

}
