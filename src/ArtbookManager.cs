/*
 * Shows a list of page textures in a UI canvas as a browsable book, blurring the camera's depth of
 * field and freezing player movement, camera and light while it is open. Awake shows page 0, hides
 * the canvas and disables the component. Enabling the component runs OnEnable, which opens the
 * book. While enabled, Update polls for exit and page-turn input and advances the canvas-group
 * alpha fade that StartFade sets up. CloseArtbook fades out, hides the canvas after the fade time,
 * and through a delayed callback restores player control and disables the component again.
 */
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.UI;

public class ArtbookManager : MonoBehaviour
{
	/// <summary>
	/// Depth of Field Data
	/// </summary>
	[SerializeField]
	protected float _toValueDofStart;
	[SerializeField]
	protected float _toValueDofEnd;
	[SerializeField]
	protected float _DofFadeInTime;
	[SerializeField]
	protected float _DofFadeOutTime;
	[SerializeField]
	protected float _DoFMaxBlur;

	/// <summary>
	/// Canvas Data
	/// </summary>
	[SerializeField]
	protected Canvas _canvas;
	protected CanvasGroup _canvasGroup;
	[SerializeField]
	protected Slider _pageSlider;
	[SerializeField]
	protected Text _currentPage;
	[SerializeField]
	private Button _nextButton;
	[SerializeField]
	private Button _prevButton;
	[SerializeField]
	private Image _nextButtonIcon;
	[SerializeField]
	private Image _prevButtonIcon;
	[SerializeField]
	private Button _exitButton;
	[SerializeField]
	protected RawImage _uiImage;
	[SerializeField]
	protected CanvasScaler _canvasScaler;
	[SerializeField]
	private Vector2 _gamepadButtonsPositionsInUI = new Vector2(0.85f, 0.85f);

	/// <summary>
	/// Artbook Data
	/// </summary>
	[SerializeField]
	protected List<Texture> _artbookPages;
	protected Texture _currentArtbookPage;
	/// <summary>
	/// Kept within 0..Count-1 by ValidatePageIndex after every change from NextPage, PreviousPage
	/// or CurrentPageIndex.
	/// </summary>
	protected int _currentPageIndex;

	/// <summary>
	/// Session Data
	/// </summary>
	protected Collider collider;
	/// <summary>
	/// Latch for gamepad paging: it is set on the first frame a stick or the D-pad points past 0.5
	/// and cleared only when all of them return to neutral, so holding a direction turns one page.
	/// </summary>
	protected bool hasChangedPicture;

	/// <summary>
	/// Fade Data
	/// </summary>
	private float _desiredAlpha;
	private float _alphaOnFadeStart;
	private float _fadeDuration;
	private float _fadeStartTime;
	/// <summary>
	/// While true, Update calls DoFade each frame, and StartFade drops new requests unless told to
	/// interrupt.
	/// </summary>
	private bool _isCurrentlyFading;
	private float _currentFadeRatio;
	[SerializeField]
	protected float _fadeInDuration = 2f;
	[SerializeField]
	protected float _fadeOutDuration = 2f;

	/// <summary>
	/// Swaps only the list reference; the shown texture and the counter change at the next page
	/// turn or CurrentPageIndex set.
	/// </summary>
	protected void UpdatePages(List<Texture> pages)
	{
		_artbookPages = pages;
	}

	protected virtual void Awake()
	{
		// UI Setup
		this._canvas.enabled = true;
		_canvasGroup = this._canvas.GetComponent<CanvasGroup>();
		// The slider range 0..Count-1 matches the page indices, so 10 pages give a maximum of 9.
		_pageSlider.maxValue = _artbookPages.Count - 1;
		_currentPageIndex = 0;
		UpdateCurrentPage();
		// Hides the canvas through the same coroutine that ShowArtbook and CloseArtbook use, so
		// the book starts closed.
		StartCoroutine( DelayedEnableCanvas(false, 0f) );

		// Disable
		this.collider = this.GetComponent<Collider>();
		// Disabling stops Update polling, and a later enable fires OnEnable, which is how the book
		// gets opened; the collider is fetched first so EnablePlayerActions can toggle it.
		this.enabled = false;
	}

	protected virtual void OnEnable()
	{
		// Screens wider than 16:9, such as 21:9 at about 2.33, scale the canvas by height (1),
		// while 16:9 or narrower screens scale by width (0).
		if (AssetManager.MainCamera.aspect > 16f / 9f)
			_canvasScaler.matchWidthOrHeight = 1f;
		else
			_canvasScaler.matchWidthOrHeight = 0f;

		this.ShowArtbook();
	}

	/// <summary>
	/// Enables the player actions. Disabled when displaying the Artbook.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	protected void EnablePlayerActions(bool enable)
	{
        AssetManager.Player.GetComponent<TeddyLight3>().canBeUsed = enable;

		// The collider on this object is switched along with the player controls, so it is off
		// while the book is open; a missing collider is skipped.
		if (this.collider != null)
			this.collider.enabled = enable;

		if (enable)
		{
			CustomAnimation.EnablePlayerMovement();
			CustomAnimation.EnableCameraMovement();
		}
		else
		{
			CustomAnimation.DisablePlayerMovement();
			CustomAnimation.DisableCameraMovement();
		}
	}

	/// <summary>
	/// Show the Artbook.
	/// </summary>
	public void ShowArtbook()
	{
		// Set
		GameManager.State = GameManager.SystemState.ArtbookScreen;
		AssetManager.CameraBehaviour.DoF(_DofFadeInTime, _toValueDofStart, _toValueDofEnd);
		AssetManager.CameraBehaviour.DoFMaxBlur(_DoFMaxBlur);
		// Alpha is set to 0 before the canvas is switched on, so the fade to 1 begins from
		// invisible.
		this._canvasGroup.alpha = 0f;
		StartCoroutine( DelayedEnableCanvas(true, 0f) );
		// Without interrupt, this request is dropped if a fade is still running, and the running
		// fade keeps its own target.
		StartFade(1f, _fadeInDuration);

		EnablePlayerActions(false);
		UpdatePageCounter();
	}

	/// <summary>
	/// Close the Artbook.
	/// </summary>
	public virtual void CloseArtbook()
	{
		// State returns to Playing only if nothing else has changed it since ShowArtbook.
		if (GameManager.State == GameManager.SystemState.ArtbookScreen)
			GameManager.State = GameManager.SystemState.Playing;

		AssetManager.CameraBehaviour.ResetDoF(_DofFadeOutTime);
		AssetManager.CameraBehaviour.ResetDoFMaxBlur();
		StartFade(0f, _fadeOutDuration);
		// The canvas is switched off only after the fade-out time has passed, so the fade stays
		// visible.
		StartCoroutine(DelayedEnableCanvas(false, _fadeOutDuration));
		// Player control returns and the component is disabled after the same delay; until then
		// Update keeps running and input is still read during the fade-out.
		DelayedExecution.AddDelayedCallback(
			_fadeOutDuration, 
			() => 
			{
				EnablePlayerActions(true);
				this.enabled = false;
			}
		);
	}

	protected void UpdatePageCounter()
	{
		// Both numbers are padded to two digits, and the second is the last index rather than the
		// count: index 3 of 12 pages shows "03/11".
		_currentPage.text = _currentPageIndex.ToString("00") + "/" + (_artbookPages.Count - 1).ToString("00");
		// The slider is compared by its truncated value and written only when it differs from the
		// index.
		if ((int)_pageSlider.value != _currentPageIndex)
			_pageSlider.value = _currentPageIndex;
	}

	protected IEnumerator DelayedEnableCanvas(bool state, float delay)
	{
		// Even with a 0 delay the change is applied at the yield, after the caller has returned.
		yield return new WaitForSeconds(delay);
		_canvas.enabled = state;
	}

	/// <summary>
	/// _currentPageIndex Data
	/// </summary>
	public float CurrentPageIndex 
	{ 
		get { return _currentPageIndex; } 
		set 
		{ 
			// The int cast drops fractions, so 2.7 selects page 2, and out-of-range values wrap
			// like page turns.
			_currentPageIndex = (int)value; 
			this.ValidatePageIndex();
			this.UpdateCurrentPage(); 
			UpdatePageCounter();
		}
	}
	public void NextPage()
	{
		// Flashes the arrow icon, then steps, wraps and shows the page before the counter is
		// refreshed, because the counter needs the validated index.
		StartCoroutine(TweenColor(_nextButtonIcon));
		this._currentPageIndex++;
		this.ValidatePageIndex();
		this.UpdateCurrentPage();
		UpdatePageCounter();
	}
	public void PreviousPage()
	{
		StartCoroutine(TweenColor(_prevButtonIcon));
		this._currentPageIndex--;
		this.ValidatePageIndex();
		this.UpdateCurrentPage();
		UpdatePageCounter();
	}

	/// <summary>
	/// Fade Data
	/// </summary>
	/// <param name="toAlpha">Target alpha of the canvas</param>
	/// <param name="seconds">Travel time between from and to alpha</param>
	/// <param name="interrupt">Interrupt a running fade</param>
	public void StartFade(float toAlpha, float seconds, bool interrupt = false)
	{
		if (!interrupt && this._isCurrentlyFading)
			return;

		// The lower bound of 0.001 keeps the 1/_fadeDuration step in DoFade finite, and a 0-second
		// request finishes on the next DoFade.
		seconds = Mathf.Clamp(seconds, 0.001f, Mathf.Infinity);

		this._fadeDuration = seconds;
		// A fade starts from whatever alpha the group has now, so a reversed fade continues from
		// there.
		this._alphaOnFadeStart = this._canvasGroup.alpha;
		this._desiredAlpha = toAlpha;
		this._isCurrentlyFading = true;
		this._currentFadeRatio = 0f;
	}
	public void DoFade()
	{
		// The ratio grows by deltaTime/duration: with 2 s and 0.02 s frames it gains 0.01 per
		// frame and reaches 1 after 100 frames.
		_currentFadeRatio += (1f / _fadeDuration) * Time.deltaTime;

		// At 1 the fade goes through FinishFade, which sets the exact target and clears the fading
		// flag instead of lerping past it.
		if (_currentFadeRatio >= 1f)
			FinishFade();
		else
			_canvasGroup.alpha = Mathf.Lerp(_alphaOnFadeStart, _desiredAlpha, _currentFadeRatio);
	}
	protected void FinishFade()
	{
		this._isCurrentlyFading = false;
		this._canvasGroup.alpha = _desiredAlpha;
	}
	protected void ValidatePageIndex()
	{
		// The index wraps both ways: with 5 pages, -1 becomes 4 and 5 becomes 0.
		if(_currentPageIndex < 0)
			_currentPageIndex = _artbookPages.Count - 1;

		else if(_currentPageIndex > _artbookPages.Count - 1)
			_currentPageIndex = 0;
	}
	public void UpdateCurrentPage()
	{
		// With an empty list the index ends at 0, which is not below Count, so the image is left
		// unchanged.
		if (_currentPageIndex >= _artbookPages.Count)
			return;
		
		_currentArtbookPage = _artbookPages[_currentPageIndex];
		_uiImage.texture = _currentArtbookPage;
	}

	private void OnGUI()
	{
		// Gamepad prompts are drawn whenever the book is even faintly visible, including during
		// both fades.
		if (this._canvasGroup.alpha > 0.01f)
			MainMenu.DrawGamepadGUIElements(_gamepadButtonsPositionsInUI, AssetManager.getInstance.PS4IconSheet, AssetManager.getInstance.xboxTextureSheet, false, true, false);
	}
		
	public void Update()
	{
		// Check if the player has exited
		var inputDevice = InputManager.ActiveDevice;
		// Escape or the active device's menu button closes the book, and GetInput still runs in
		// the same frame.
		bool exit = (Input.GetKeyDown(KeyCode.Escape) || inputDevice.MenuWasPressed);

		if(exit)
			CloseArtbook();

		GetInput();
		if (!this._isCurrentlyFading)
			return;

		this.DoFade();
	}

	protected void GetInput()
	{
		// Next/Previous with keyboard
		if (!Settings.UseJoystick)
		{
			// Left is checked first, so a frame with both directions pressed turns back one page.
			if (InputHandler.IsActionPressed(KeybindingsMapper.Action.MoveLeft) || Input.GetKeyDown(KeyCode.LeftArrow))
				PreviousPage();
			
			else if (InputHandler.IsActionPressed(KeybindingsMapper.Action.MoveRight) || Input.GetKeyDown(KeyCode.RightArrow))
				NextPage();
		}

		else // Next/Prev with gamepad
		{
			var inputDevice = InputManager.ActiveDevice;

			// Either stick past 0.5 or the D-pad counts as a direction; if both directions fire in
			// one frame, right takes the latch and the left branch does nothing.
			if (// Right
				InputHandler.CurrentMovementJoystick.x > 0.5f ||
				InputHandler.CurrentLookJoystick.x > 0.5f ||
				inputDevice.DPadRight)
			{
				if (!hasChangedPicture)
				{
					hasChangedPicture = true;
					NextPage();
				}
			}

			if (// Left
				InputHandler.CurrentMovementJoystick.x < -0.5f ||
				InputHandler.CurrentLookJoystick.x < -0.5f ||
				inputDevice.DPadLeft)
			{
				if (!hasChangedPicture)
				{
					hasChangedPicture = true;
					PreviousPage();
				}
			}

			// The latch clears only when both sticks sit strictly inside -0.5..0.5 and neither
			// D-pad direction is held.
			if (InputHandler.CurrentMovementJoystick.x > -0.5f && InputHandler.CurrentMovementJoystick.x < 0.5f &&
				InputHandler.CurrentLookJoystick.x > -0.5f && InputHandler.CurrentLookJoystick.x < 0.5f &&
				!inputDevice.DPadLeft &&
				!inputDevice.DPadRight)
			{
				hasChangedPicture = false;
			}

			// On a gamepad, the action, crawl and inventory bindings also close the book and flash
			// the exit button.
			if (InputHandler.IsActionPressed(KeybindingsMapper.Action.ActionKey) ||
			    InputHandler.IsActionPressed(KeybindingsMapper.Action.Crawl) ||
			    InputHandler.IsActionPressed(KeybindingsMapper.Action.InventoryMenu))
			{
				this.StartCoroutine(this.TweenColorBlock(this._exitButton));
				CloseArtbook();
			}


		}

	}
		
	/// <summary>
	/// Tween the color alpha of the ColorBlock in the specified button
	/// </summary>
	/// <returns>The color block.</returns>
	/// <param name="button">Button.</param>
	private IEnumerator TweenColorBlock( Button button )
	{
		float currentTime = 0f;								// For lerps
		float targetTime = 0.5f;								// For lerps
		float minAlpha = 0.5f, maxAlpha = 1f;					
		// ColorBlock is a struct, so the copy is edited and assigned back to the button every
		// frame.
		var block = button.colors;
		Color color = block.normalColor;
		while (currentTime < targetTime)
		{
			currentTime += Time.deltaTime;
			if (currentTime > targetTime) currentTime = targetTime;

			// Alpha is 0.5 + 0.5 × (1 - t⁴) with t = elapsed / 0.5 s, giving 1.0 at the start,
			// about 0.97 halfway and 0.5 at the end, where it is left.
			color.a = Mathf.Lerp(minAlpha, maxAlpha, 1 - Mathf.Pow(currentTime / targetTime, 4f));
			block.normalColor = color;
			button.colors = block;

			yield return null;
		}
	}

	/// <summary>
	/// Tweens the color alpha of the Image
	/// </summary>
	/// <returns>The color.</returns>
	/// <param name="image">Image.</param>
	private IEnumerator TweenColor( Image image )
	{
		float currentTime = 0f;								// For lerps
		float targetTime = 0.5f;								// For lerps
		float minAlpha = 0.5f, maxAlpha = 1f;					
		// Applies the same curve as TweenColorBlock directly to the image colour, so the icon also
		// finishes at alpha 0.5.
		Color color = image.color;
		while (currentTime < targetTime)
		{
			currentTime += Time.deltaTime;
			if (currentTime > targetTime) currentTime = targetTime;

			color.a = Mathf.Lerp(minAlpha, maxAlpha, 1 - Mathf.Pow(currentTime / targetTime, 4f));
			image.color = color;

			yield return null;
		}
	}
}
