/*
 * Wraps one Unity AudioSource with a shared playing counter, a "core" volume and pitch that act as
 * the base for temporary changes, and a routing step that scales every volume by its type's
 * controller and the master volume. Most control calls first pass through ExistenceCheck, which
 * may add or enable the source before anything touches it. Clips come from a clipGroup that
 * UpdateGroup looks up by list, type and group names, and SetClip or RandomizeClip loads one by
 * index. FadeVolume gives a per-frame volume step toward a target, and EditorOnly keeps the
 * inspector's selection and the names that ReturnOriginalAudio restores.
 */
using UnityEngine;
using System;



[Serializable]
public class AudioSourceGroup
{
	/// <summary>
	/// Shared by every instance; only the IsPlaying setter changes it, so a method that touches
	/// source directly without going through IsPlaying leaves it unchanged.
	/// </summary>
	public static int NumSourcesPlaying = 0; //ALWAYS equal to the number of sources playing through AMM.AudioSourceGroup.IsPlaying - even when fading audio volume.

	public string type;
	public string group;
	public AudioSource source;
	public GameObject gameObject;
	public AudioManager.Volume volumeController;
	public AudioClipGroup clipGroup;
	public FadeVolume fadeVolume;
	[SerializeField]
	private bool isPlaying;
	[SerializeField]
	private bool mute;
	public bool playOnAwake;
	public bool isFading;
	private float pauseTime;
	private float activeVolumeAtPause;
	[SerializeField]
	private bool isPaused;
	private bool warnedOfMissingClipsOnce;
	public AudioType audioType = AudioType.Effect;
	public string list = "Music";
	public bool loop = true;
	[SerializeField]
	private float volume = 1f;
	[SerializeField]
	private float pitch = 1f;
	[SerializeField]
	private float defaultVolume = float.MinValue;
	[SerializeField]
	private float defaultPitch = float.MinValue;

	#region SourceMethods
	public AudioSourceGroup(GameObject gameObject)
	{
		this.gameObject = gameObject;
		fadeVolume = new FadeVolume();
	}
	private AudioSourceGroup()
	{
		fadeVolume = new FadeVolume();
	}
	#endregion
	#region StaticMethods
	#endregion
	#region Properties

	// ========= PROPERTIES ===========
	public bool IsPlaying
	{
        get
        {
            return isPlaying;
        }
        private set
        {
			// Counting only on a change of state keeps repeated Play or Pause calls from counting
			// the same source twice.
			if (value && !isPlaying)
			{
				NumSourcesPlaying++;
			}
			else if (!value && isPlaying)
			{
				NumSourcesPlaying--;
			}
            isPlaying = value;
        }
	}
	public bool IsSourcePlaying
	{
	    get
	    {
	    	if (source.clip != null)
			{
	    		// A clip counts as finished slightly before its end: a 10 s clip stops counting as
	    		// playing after 9.8 s (0.98), and a 0.5 s clip after 0.475 s (0.95).
	    		return source.clip.length*(source.clip.length > 1 ? 0.98f : 0.95f) >= source.time;
	        }
	    	return false;
	    }
	}
	public bool Mute
	{
		get
		{
			return mute;
		}
		set
		{
			mute = value;
			source.mute = mute;
		}
	}
	public bool BypassEffect
	{
		get
		{
			return source.bypassEffects;
		}
		set
		{
			source.bypassEffects = value;
		}
	}
	public int Priority
	{
		get
		{
			return source.priority;
		}
		set
		{
			source.priority = value;
		}
	}
	public float CoreVolume
	{
		get
		{
			if (defaultVolume == float.MinValue)
			{
				defaultVolume = volume;
			}
			return defaultVolume;
		}
		set
		{
			// Setting the core also resets the active volume, so any temporary change made through
			// SetTempVolumeChangeAmount is dropped.
			defaultVolume = value;
			volume = defaultVolume;
            source.volume = GetCorrectedVolume(volume);
		}
	}
	public float CorePitch
	{
		get
		{
			if (defaultPitch == float.MinValue)
			{
				defaultPitch = pitch;
			}
			return defaultPitch;
		}
		set
		{
			defaultPitch = value;
			pitch = defaultPitch;
			source.pitch = pitch;
		}
	}
	public float ActiveVolume
	{
		get
		{
			return volume;
		}
		set
		{
			if (defaultVolume == float.MinValue)
			{
				defaultVolume = volume;
			}
			volume = value;
            source.volume = GetCorrectedVolume(volume);
		}
	}
	public float ActivePitch
	{
		get
		{
			return pitch;
		}
		set
		{
			if (defaultPitch == float.MinValue)
			{
				defaultPitch = pitch;
			}
			pitch = value;
			source.pitch = pitch;
		}
	}
	public bool IsPaused
	{
        get
        {
            return isPaused;
        }
        private set
        {
            isPaused = value;
        }
	}
	
	#endregion Properties
	#region Original Source Controlls
	/// <summary>
	/// Stores lower-cased names so that ReturnOriginalAudio can later restore this selection; it
	/// needs to run before that call.
	/// </summary>
	public void OriginalInfo()
	{
		editor.originalList = list.ToLower();
		editor.originalType = type.ToLower();
		editor.originalGroup = group.ToLower();
	}
	public void ReturnOriginalAudio()
	{
		// Names are matched without regard to case, and each index is found inside the one before
		// it: the list, then the type within that list, then the group within that type.
		var originalListId = AudioManager.AudioClipManager.listTypes.FindIndex(delegate(string l)
		{
			return string.Equals(l, editor.originalList, StringComparison.OrdinalIgnoreCase);
		});
		var originalTypeId = Array.FindIndex(AudioManager.AudioClipManager.groupMasterLists[originalListId].Content(), delegate(string t)
		{
			return string.Equals(t, editor.originalType, StringComparison.OrdinalIgnoreCase);
		});
		var originalGroupId = Array.FindIndex(AudioManager.AudioClipManager.groupMasterLists[originalListId].Id(originalTypeId).Content(), delegate(string g)
		{
			return string.Equals(g, editor.originalGroup, StringComparison.OrdinalIgnoreCase);
		});
		//Group has already changed to original group, probably just cloned or created
		if (originalListId == editor.selectedList && originalTypeId == editor.selectedType && originalGroupId == editor.selectedGroup)
		{
			return;
		}
		editor.selectedList = originalListId;
		editor.selectedType = originalTypeId;
		editor.selectedGroup = originalGroupId;
		list = editor.originalList;
		type = editor.originalType;
		group = editor.originalGroup;
		// The clip group has to be looked up again before SetClip, because SetClip reads its path
		// and clip names.
		UpdateGroup();
		SetClip(0);
	}
	#endregion
	#region Control Methods
	public void UpdateGroup()
	{
		clipGroup = AudioManager.AudioClipManager.GetGroup(list, type, group, gameObject);
	}
	public void SetClip(int id)
	{
		// The clip check is skipped because a clip is what this call is about to assign.
		var isExisting = ExistenceCheck(true);

		if (!isExisting)
		{
			return;
		}

		source.clip = AudioManager.LoadClip(clipGroup.path, clipGroup.Get[id]);
	}
	public void LoadAllClips()
	{
		// Loads every clip in the group so that later SetClip calls find them; nothing is assigned
		// to the source.
		for (var i = clipGroup.Count - 1; i >= 0; i--)
		{
			AudioManager.LoadClip(clipGroup.path, clipGroup.Get[i]);
		}
	}

	void OnLog(string logstring, string stacktrace, LogType type)
	{
	}
	public void RestartAndPlay()
	{
		var isExisting = ExistenceCheck();

		if (!isExisting)
		{
			return;
		}
		IsPlaying = true;
		source.time = 0;
		source.Play();
	}
	public void Play()
	{
		var isExisting = ExistenceCheck();

		if (!isExisting)
		{
			return;
		}
		IsPlaying = true;
		source.Play();
	}
	public void Play(float startTime)
	{
		var isExisting = ExistenceCheck();

		if (!isExisting)
		{
			return;
		}
		IsPlaying = true;
		source.time = startTime;
		source.Play();
	}
	public void Pause()
	{
		var isExisting = ExistenceCheck();

		if (!isExisting)
		{
			return;
		}
		IsPlaying = false;
		source.Pause();
	}

	/// <summary>
	/// Stop audio from playing
	/// </summary>
	public void Stop()
	{
		// When not playing, only a paused source is stopped, so Stop never lowers the shared counter twice.
		if (!IsPlaying)
		{
			if (source != null)
			{
				source.Stop();
			}
			return;
		}

		var isExisting = ExistenceCheck();

		if (!isExisting)
		{
			return;
		}
		IsPlaying = false;
		source.Stop();
	}

	public void SetActiveAsCore()
	{
		defaultVolume = volume;
		defaultPitch = pitch;
	}
	public float GetCorrectedVolume(float audioVolume)
	{
		// The result is the product of all factors: an active volume of 0.5 with a controller
		// volume of 0.8 and all modifiers and the master at 1 gives 0.4.
		return audioVolume * volumeController.volume * volumeController.modifier * volumeController.newbModifier * AudioManager.MasterVolume;
	}
	public void UpdateCorrectedVolume()
	{
		// The controller is fetched again so that a changed audioType takes effect.
		volumeController = AudioManager.GetVolume(audioType);
		source.volume = GetCorrectedVolume(volume);
	}

	#endregion
	#region Source Sets/Gets

	public void Initiate()
	{
		IsPlaying = false;
		IsPaused = false;
		isFading = false;
		var isExisting = ExistenceCheck();

		if (!isExisting)
		{
			return;
		}
		// A source that started on its own would be playing without IsPlaying having been set, so
		// it is stopped here to keep the shared counter right.
		if (source.playOnAwake)
		{
			Debug.LogWarning(string.Format("Source '{0}' is play on awake. This should be turned off.", source.gameObject.name), source.gameObject);
			source.Stop();
			source.playOnAwake = false;
		}
		volumeController = AudioManager.GetVolume(audioType);
		source.loop = false;
		source.volume = GetCorrectedVolume(ActiveVolume);
		source.pitch = pitch;
	}
	public void Check()
	{
		var isExisting = ExistenceCheck();

		if (!isExisting)
		{
			return;
		}
		source.loop = false;
		source.volume = GetCorrectedVolume(ActiveVolume);
	}
	public void SetTempVolumeChangeAmount(float amount)
	{
		if (isFading)
		{
			return;
		}
		// Always offsets from the core volume, not the active one, so repeated calls do not add
		// up; the result is clamped to 0–1, so a core of 0.8 with amount 0.5 gives 1.0.
		var currentVolume = CoreVolume + amount;
		if (currentVolume < 1.0f && currentVolume > 0.0f)
		{
			ActiveVolume = currentVolume;
		}
		else if (currentVolume >= 1.0f)
		{
			ActiveVolume = 1.0f;
		}
		else if (currentVolume <= 0.0f)
		{
			ActiveVolume = 0.0f;
		}
	}
	public void SetTempPitchChangeAmount(float amount)
	{
		ActivePitch = CorePitch + amount;
	}
	public void ResetVolume()
	{
		// Only the stored value is reset; source.volume is not recomputed here.
		volume = CoreVolume;
	}
	public void ResetPitch()
	{
		pitch = CorePitch;
	}
	public void SetSourceTime(float time)
	{
		source.time = time;
	}
	public float GetSourceTime()
	{
		return source.time;
	}
	public float GetClipLength()
	{
		return source.clip != null ? source.clip.length : 0.0f;
	}
	public bool IsClipSet()
	{
		if (source.clip != null)
		{
			return true;
		}
		return false;
	}
	public void RandomizeClip()
	{
		var isExisting = ExistenceCheck(true);

		if (!isExisting)
		{
			return;
		}
		// With exactly one clip there is nothing else to pick, so playback is just stopped.
		if (clipGroup != null && clipGroup.Count == 1)
		{
			Stop();
		}
		else if (clipGroup != null && clipGroup.Count > 0)
		{
			// First try to find the current clip's index
			var currentIndex = 0;
			try
			{
				// A null source.clip throws here and the catch below falls back to index 0; a name
				// that is not in the group gives -1.
				currentIndex = clipGroup.Get.FindIndex(clip => clip == source.clip.name);
			}
			catch (NullReferenceException)
			{
				currentIndex = 0;
			}
			var prevIndex = currentIndex;

			// If there is only 1 clip in the list we skip this loop
			do
			{
				// Random a new index
				currentIndex = UnityEngine.Random.Range(0, clipGroup.Count);
			}
			while (clipGroup.Count > 1 && (currentIndex == prevIndex));

			// There was only 1 clip, so no point in stopping the audio
			if (currentIndex == prevIndex)
			{
				return;
			}

			// Stop audio - we need to stop an audio before we change the clip
			Stop();

			// Set the new clip
			SetClip(currentIndex);
		}
		else
		{
			// If clip group == null or there is 0 clips in the clip group - return this error
			Debug.LogWarning(string.Format("AudioClipList from: {0}->{1}->{2} does not have any clips in it.",list, type, group),gameObject);
		}
	}

	public void _SaveTimeAtUnFocus(bool debug = false)
	{
		if (debug)
		{
			Debug.Log("Pause: Source.Time: " + source.time + " - pauseTime: " + pauseTime);
		}
		IsPaused = true;
		// Time and active volume are saved before Pause so that _PlayAfterReFocus can resume from
		// the same spot at the same level.
		pauseTime = source.time;
		activeVolumeAtPause = ActiveVolume;
		Pause();
		if (debug)
		{
			Debug.Log("Pause: Source.IsPlaying: " + source.isPlaying);
		}
	}
	public void _PlayAfterReFocus(bool debug = false)
	{
		if (debug)
		{
			Debug.Log("Play: Source.Time: " + source.time + " - pauseTime: " + pauseTime);
		}
		IsPaused = false;
		// Playback restarts at the saved time before the saved active volume is put back;
		// pauseTime is then set to -1 to mark that no pause is pending.
		Play(pauseTime);
		if (debug)
		{
			Debug.Log("Play: Source.IsPlaying: " + source.isPlaying + " Source time: " + source.time);
		}
		ActiveVolume = activeVolumeAtPause;
		pauseTime = -1f;
	}

	/// <summary>
	/// Returns false if no source exists and none can be added because gameObject is null, or if a
	/// clip is needed but unset; the missing-clip warning is only logged once per instance.
	/// </summary>
	private bool ExistenceCheck(bool ignoreClipCheck = false)
	{
		if (source == null)
		{
			if (gameObject == null)
			{
				Debug.LogError("Source does not exist.");
				return false;
			}
			// A missing source is created on the owning GameObject, so later calls reuse that
			// component.
			source = gameObject.AddComponent<AudioSource>();
		}
		if (!source.enabled)
		{
			source.enabled = true;
		}
		if (!ignoreClipCheck && source.clip == null)
		{
			if (!warnedOfMissingClipsOnce)
			{
				if (gameObject != null)
				{
					Debug.LogWarning(string.Format("No audioclips were found on GameObject '{0}'", gameObject.name), gameObject);
				}
				else
				{
					Debug.LogWarning("No audioclips were found");
				}
				warnedOfMissingClipsOnce = true;
			}
			return false;
		}
		return true;
	}
	#endregion

	#region Fade Volume Class

	[Serializable]
	public class FadeVolume
	{
        private float desiredVolume;
        private float sec;
		private AudioType audioType;
		private AudioCoroutine fadeDirection;

		public FadeVolume()
		{
		}
		public void Set(float currentVolume, AudioType audioType, AudioCoroutine fadeDirection, float duration, float desiredVolume)
		{
			this.audioType = audioType;
			this.fadeDirection = fadeDirection;
			this.desiredVolume = desiredVolume;

			var diff = Mathf.Abs(currentVolume - desiredVolume);
			// The rate is volume per second: going from 0.2 to 1.0 over 2 s gives 0.4 per second.
			sec = diff / duration;
		}

		public float Tick(float activeVolume)
		{
			var newDesiredVolume = AudioManager.GetVolume(audioType, desiredVolume);

			// If new desiredvolume is not valid (the user has changed his/her mix and this time is out of bounds)
			// We return 0, so that the AudioSourceGroup knows that it should stop fading immediately
			if (fadeDirection == AudioCoroutine.FadeUp ? newDesiredVolume <= activeVolume : newDesiredVolume >= activeVolume)
			{
				return 0f;
			}
			// At 0.4 per second and a 0.02 s frame the step is 0.008, negative when fading down;
			// the caller adds it to the active volume.
			return sec * Time.deltaTime * (fadeDirection == AudioCoroutine.FadeUp ? 1 : -1);
		}

		public void ActivateDesiredVolume(AudioSourceGroup source, bool useCoreVolume)
		{
			// Snaps to the exact target when the fade ends, either as a temporary active volume or
			// as the new core volume.
			if (!useCoreVolume)
			{
				source.ActiveVolume = desiredVolume;
			}
			else
			{
				source.CoreVolume = desiredVolume;
			}
		}
	}

	#endregion

	#region EditorOnly

	public EditorOnly editor = new EditorOnly();

	/// <summary>
	/// Editor used variables, that should not be accessed or modified directly.
	/// </summary>
	[Serializable]
	public class EditorOnly
	{
		/// <summary>
		/// Indexes of the list, type and group currently picked in the inspector, in the same order
		/// as the lookups in ReturnOriginalAudio.
		/// </summary>
		public int selectedList;
		public int selectedType;
		public int selectedGroup;
		public bool foldout = true;
		public string originalList = string.Empty;
		public string originalType = string.Empty;
		public string originalGroup = string.Empty;
	}
	#endregion
}
