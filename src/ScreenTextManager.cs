using System.Collections;
using UnityEngine;

/// <summary>
/// ScreenTextManager handles showing of Hints and Subtitles
/// </summary>
[AddComponentMenu("Obvaria/Managers/ScreenText Manager")]
[System.Serializable]
public class ScreenTextManager : VRGUI
{
	[SerializeField]
	private HintManager hint = new HintManager();
	[SerializeField]
	private SubtitleManager subtitle = new SubtitleManager();

	// Singleton
	public static ScreenTextManager GetInstance
	{
		// If no ScreenTextManager exists in the scene, one is created on a new GameObject the
		// first time it is accessed.
		get
		{
			if (!instance)
			{
				instance = (ScreenTextManager)FindObjectOfType(typeof(ScreenTextManager));

				if (!instance)
				{
					GameObject go = new GameObject();
					instance = go.AddComponent<ScreenTextManager>();
					go.name = "ScreenTextManagerSingleton";
				}
			}
			return instance;
		}
	}
	private static ScreenTextManager instance = null;

	public HintManager Hint
	{
		get { return this.hint; }
	}

	public SubtitleManager Subtitle
	{
		get { return this.subtitle; }
	}

	private void Awake()
	{
		// The instance is claimed in Awake, so a scene object takes over from any lazily created
		// one.
		instance = this;

		// When no AudioSource is assigned, one is reused from this object or added without
		// playOnAwake.
		if (subtitle.audio == null)
		{
			subtitle.audio = gameObject.GetComponent<AudioSource>();

			if (this.subtitle.audio == null)
			{
				subtitle.audio = gameObject.AddComponent<AudioSource>();
				subtitle.audio.playOnAwake = false;
			}
		}

		// Both managers wait for settings to load before they work with their data.
		this.StartCoroutine(this.subtitle.WaitForLoadSettings());
		this.StartCoroutine(this.hint.WaitForLoadSettings());
	}

	public void Update()
	{
		// The sub-managers are plain serialized classes, not components, so their Update and OnGUI
		// run only when called from here.
		this.subtitle.Update();
		this.hint.Update();
	}

	protected void OnGUI()
	{
		// Draw VR UI if necessary
		if (Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.VRMode.Disabled)
		{
			base.OnGUI();
		}
		else
		{
			this.DrawGUI();
		}
	}

	public override void OnVRGUI()
	{
		this.DrawGUI();
	}

	private void DrawGUI()
	{
		// Subtitles are drawn before hints, so hints are painted on top.
		this.subtitle.OnGUI();
		this.hint.OnGUI();
	}

	public static void ClearSubtitles()
	{
		GetInstance.subtitle.ClearText();
	}

	public static void ClearHint()
	{
		GetInstance.hint.ClearText();
	}

	/// <summary>
	/// Posts text to the screen (subtitles).
	/// </summary>
	/// <param name="collectionName">Collection Name of the collection to post.</param>
	/// <param name="overrideAll">Skips wait between lines in collection/Cancel previously played lines.</param>
	/// <param name="delay">Delay in seconds before the string is posted.</param>
	public static void PostToScreen(string collectionName, bool overrideAll = false, float delay = 0f, PostToScreenType type = PostToScreenType.Subtitle, bool bypassEffects = false, bool hideText = false)
	{
		// Hints always ignore bypassEffects and pass false.
		switch (type)
		{
			case PostToScreenType.Hint:
				GetInstance.hint.PostToScreen(collectionName, overrideAll, delay, false, hideText);
				break;

			case PostToScreenType.Subtitle:
				GetInstance.subtitle.PostToScreen(collectionName, overrideAll, delay, bypassEffects, hideText);
				break;
		}
	}

	/// <summary>
	/// Posts text to the screen (subtitles) from a position in world space.
	/// </summary>
	/// <param name="collectionName">Collection Name of the collection to post.</param>
	/// <param name="playFromPosition">Play from position in coordinates.</param>
	/// <param name="overrideAll">Skips wait between lines in collection/Cancel previously played lines.</param>
	/// <param name="delay">Delay in seconds before the string is posted.</param>
	public static void PostToScreen(string collectionName, Transform playFromPosition, bool overrideAll = false, float delay = 0f, bool bypassEffects = false, bool hideText = false)
	{
		GetInstance.subtitle.PostToScreen(collectionName, playFromPosition, overrideAll, delay, bypassEffects, hideText);
	}

	/// <summary>
	/// Determines whether the collection is fully shown on screen.
	/// </summary>
	/// <returns><c>true</c> if this instance is finished the specified collectionName type; otherwise, <c>false</c>.</returns>
	/// <param name="collectionName">Collection Name.</param>
	/// <param name="type">Type.</param>
	public static bool IsFinished(string collectionName, PostToScreenType type = PostToScreenType.Subtitle)
	{
		switch (type)
		{
			case PostToScreenType.Hint:
				return GetInstance.hint.IsFinished(collectionName);

			case PostToScreenType.Subtitle:
				return GetInstance.subtitle.IsFinished(collectionName);

			// An unknown type counts as finished, so waiting on it never blocks.
			default:
				return true;
		}
	}

	/// <summary>
	/// Gets the wait time.
	/// </summary>
	/// <returns>The wait time.</returns>
	/// <param name="collectionName">Collection name.</param>
	/// <param name="id">Identifier.</param>
	public static float GetWaitTime(string collectionName, int id)
	{
		return GetInstance.subtitle.GetWaitTime(collectionName, id);
	}

	/// <summary>
	/// Waits for screen text to finish.
	/// </summary>
	/// <returns>The for screen text to finish.</returns>
	/// <param name="collectionName">Collection name.</param>
	/// <param name="type">Type.</param>
	public static IEnumerator WaitForScreenTextToFinish(string collectionName, PostToScreenType type = PostToScreenType.Subtitle)
	{
		// Runs on the singleton, so the wait survives even if the caller's object is disabled.
		yield return GetInstance.StartCoroutine(GetInstance._WaitForFinish(collectionName, type));
	}

	/// <summary>
	/// Posts to subtitles, and wait until complete.
	/// </summary>
	/// <returns>The to screen and wait.</returns>
	/// <param name="collectionName">Collection name.</param>
	/// <param name="overrideAll">If set to <c>true</c> override all.</param>
	/// <param name="delay">Delay.</param>
	/// <param name="bypassEffects">If set to <c>true</c> bypass effects.</param>
	public static IEnumerator PostToScreenAndWait(string collectionName, bool overrideAll = false, float delay = 0f, PostToScreenType type = PostToScreenType.Subtitle, bool bypassEffects = false)
	{
		ScreenTextManager.PostToScreen(collectionName, overrideAll, delay, type, bypassEffects);

		yield return GetInstance.StartCoroutine( GetInstance._WaitForFinish(collectionName, type) );
	}

	/// <summary>
	/// Posts to a specific point in the world, then waits until the text is finished.
	/// </summary>
	/// <returns>The to screen and wait.</returns>
	/// <param name="collectionName">Collection name.</param>
	/// <param name="playFromPosition">Play from position.</param>
	/// <param name="overrideAll">If set to <c>true</c> override all.</param>
	/// <param name="delay">Delay.</param>
	/// <param name="bypassEffects">If set to <c>true</c> bypass effects.</param>
	public static IEnumerator PostToScreenAndWait(string collectionName, Transform playFromPosition, bool overrideAll = false, float delay = 0f, bool bypassEffects = false)
	{
		// Positioned posting only exists for subtitles, so the wait always checks the subtitle
		// type.
		ScreenTextManager.PostToScreen(collectionName, playFromPosition, overrideAll, delay, bypassEffects);

		yield return GetInstance.StartCoroutine( GetInstance._WaitForFinish(collectionName, PostToScreenType.Subtitle) );
	}

	/// <summary>
	/// Resets the manager - Used for reloading the level, or after the player has died.
	/// </summary>
	public static void ResetManager()
	{
		GetInstance.subtitle.ResetGUI();
		GetInstance.hint.ResetGUI();
	}

	/// <summary>
	/// Waits for finish.
	/// </summary>
	/// <returns>The for finish.</returns>
	/// <param name="collectionName">Collection name.</param>
	/// <param name="type">Type.</param>
	private IEnumerator _WaitForFinish(string collectionName, PostToScreenType type = PostToScreenType.Subtitle)
	{
		// IsFinished is polled once per frame.
		while (!(ScreenTextManager.IsFinished(collectionName, type)))
		{
			yield return null;
		}
	}
}
