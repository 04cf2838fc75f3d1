/*
 * Draws a flashing save icon with a localized label in the bottom-right corner while the game
 * saves. OnGameSaving raises the target alpha to 1 and schedules it to return to 0. Update moves
 * the current alpha toward the target each frame, and DrawGUI draws nothing while that alpha is 0.
 * Drawing goes straight through OnGUI when the camera rig has no hands state, and otherwise
 * through the VRGUI path.
 */
using UnityEngine;

public class SavingIndicatorRenderer : VRGUI
{
	[SerializeField]
	private Texture2D indicatorTexture;

	[SerializeField]
	private Vector2 textureSize = new Vector2(32f, 32f);

	[SerializeField]
	private GUISkin guiSkin;

	[SerializeField]
	private float fadeDuration = 1f;

	[SerializeField]
	private float indicatorVisibleDuration = 3f;

	[SerializeField]
	private float iconFlashingSpeed = 3f;

	private static SavingIndicatorRenderer instance;

	private float currentAlpha;

	private float targetAlpha;

	public GUISkin skin
	{
		get
		{
			return this.guiSkin;
		}
		set
		{
			this.guiSkin = value;
		}
	}

	public static SavingIndicatorRenderer Instance
	{
		get
		{
			// Found in the scene on first access and cached after that.
			if (SavingIndicatorRenderer.instance == null)
			{
				SavingIndicatorRenderer.instance = Find.FirstInScene<SavingIndicatorRenderer>();
			}
			return SavingIndicatorRenderer.instance;
		}
	}

	public static void OnGameSaving()
	{
		SavingIndicatorRenderer.Instance.ShowSavingIndicator();
	}

	private void ShowSavingIndicator()
	{
		this.targetAlpha = 1f;
        // The delay counts from this call and includes the fade-in. With the defaults, the icon
        // fades in over 1 s and stays full for 3 s; the target then drops to 0 at 4 s and the icon
        // fades out over 1 s.
        DelayedExecution.AddDelayedCallback(this.indicatorVisibleDuration + this.fadeDuration, delegate ()
        {
            this.targetAlpha = 0f;
        }, false, DelayedExecution.Mode.Normal);
    }

	private void Update()
	{
		// The rate is 1/fadeDuration per second. A fadeDuration of 0 gives an infinite rate, so
		// the alpha jumps; a negative one gives 0, so the alpha never changes.
		float alphaPerSecond = (this.fadeDuration >= 0f) ? (1f / this.fadeDuration) : 0f;
		this.currentAlpha = Mathf.MoveTowards(this.currentAlpha, this.targetAlpha, Time.deltaTime * alphaPerSecond);
	}

	private void OnEnable()
	{
		base.OnEnable();
		base.Initialize(null);
		ReferenceVerifier.VerifyAllReferences<SavingIndicatorRenderer>(this, ReferenceVerifier.VariableMode.ShownInInspector);
	}

	private void OnGUI()
	{
		if (Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.HandsState.None)
		{
			this.DrawGUI();
		}
		else
		{
			base.OnGUI();
		}
	}

	public override void OnVRGUI()
	{
		this.DrawGUI();
	}

	private void DrawGUI()
	{
		if (this.currentAlpha <= 0f)
		{
			return;
		}
		this.SetSkin();
		// The sine term pulses between 0 and 1, so the icon's alpha swings between 0 and
		// currentAlpha.
		GUI.color = new Color(1f, 1f, 1f, this.currentAlpha * ((Mathf.Sin(Time.time * this.iconFlashingSpeed) + 1f) * 0.5f));
		Rect rect = new Rect(Screen.width, Screen.height, this.textureSize.x, this.textureSize.y);
		// Inset from the bottom-right corner by 1.25 icon sizes, which is 40 pixels for the
		// default 32.
		rect.x -= this.textureSize.x * 1.25f;
		rect.y -= this.textureSize.y * 1.25f;
		GUI.DrawTexture(rect, this.indicatorTexture);
		string menuString = LocalizationManager.GetMenuString("SaveIndicator", null);
		GUIContent content;
		if (LocalizationManager.IsArabic)
		{
			content = new GUIContent(string.Format("...{0}", menuString));
		}
		else
		{
			content = new GUIContent(string.Format("{0}...", menuString));
		}
		Vector2 labelSize = GUI.skin.label.CalcSize(content);
		Rect position = rect;
		position.x -= labelSize.x;
		// The label sits to the left of the icon, shifted down by half the icon's height.
		position.y += this.textureSize.y * 0.5f;
		position.width = labelSize.x;
		position.height = labelSize.y;
		GUI.Label(position, content);
	}

	private void SetSkin()
	{
		if (this.guiSkin)
		{
			GUI.skin = this.guiSkin;
		}
	}
}
