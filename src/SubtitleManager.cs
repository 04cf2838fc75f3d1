/*
 * Shows subtitles through BaseGUITextManager and can voice each line. SetDuration loads the line's
 * clip from Resources and times the line by it, falling back to base timing and clearing the audio
 * when there is no clip. OnGUI draws the text with a width per language and starts the clip
 * through PlayAudio, once per line. Update keeps the AudioSource at the custom or default
 * transform.
 */
using UnityEngine;


[System.Serializable]
public class SubtitleManager : BaseGUITextManager
{
	public bool playAudio = true;
	public int maxCharactersPerLine = 60;
	public GUIAlignment guiAlignment = GUIAlignment.BottomCenter;
	public float fadeInTime = 1f;
	public float fadeOutTime = 1f;

	public AudioSource audio;
	public Transform defaultAudioSourcePosition;
	public Transform customAudioSourcePosition;

	/// <summary>
	/// Cleared when SetDuration loads a clip and set once PlayAudio starts it, so each clip plays
	/// once per line.
	/// </summary>
	private bool havePlayedAudio;


	public void OnGUI()
	{
		if (this.collection.Count > 0 && Time.time >= this.delay)
		{
			// The width is reset every frame from the language: names containing "Chinese" get 35
			// characters, "Japanese" gets 40 and every other language 60, so the field's own value
			// is overwritten while a line shows.
			if (Time.time < this.duration)
			{
				// get length of subtitles for each language
				if (this.activeLanguage.Contains("Chinese"))
					this.maxCharactersPerLine = 35;
				else if (this.activeLanguage == "Japanese")
				{
					this.maxCharactersPerLine = 40;
				}
				else
				{
					this.maxCharactersPerLine = 60;
				}

				// With subtitles switched off the text is hidden, but the audio still plays.
				this.OnGUIShowText(this.guiAlignment, this.fadeInTime, this.fadeOutTime, this.maxCharactersPerLine, !Settings.ShowSubtitles);
				this.PlayAudio();
			}
			else
			{
				this.guiStartup = true;
				this.GetNext();
			}
		}
	}

	public override void Update()
	{
		base.Update();

		// Without a clip there is nothing to position.
		if (this.audio.clip == null)
			return;

		// Update audio source position
		if (this.customAudioSourcePosition != null)
		{
			this.audio.transform.position = this.customAudioSourcePosition.position;
			this.audio.transform.rotation = this.customAudioSourcePosition.rotation;
		}
		else if (this.defaultAudioSourcePosition != null)
		{
			// Move audio source to current audio listener position
			this.audio.transform.position = this.defaultAudioSourcePosition.position;
			this.audio.transform.rotation = this.defaultAudioSourcePosition.rotation;
		}

		else
		{
			// Get the MainCamera Transform if audiolistener is missing
			defaultAudioSourcePosition = AssetManager.GetCameraTransform;
		}
	}

	private void PlayAudio()
	{
		// wait until we should play this clip
		if (!this.playAudio || this.havePlayedAudio || this.audio.clip == null || !Obvaria.MathUtils.ApproximatelyEqual(this.audio.time, 0f, 0.005f))
			return;

		// PlayAudio is called on every GUI pass and acts only when a clip is loaded, has not
		// played yet, and the source time is within 0.005 s of 0.
		this.havePlayedAudio = true;

		this.audio.loop = false;
		this.audio.pitch = 1f;

		this.audio.Volume(AudioType.Monster, 1f);
		this.audio.bypassListenerEffects = this.activeDatasetIDList[currentDatasetID].bypassEffects;

		this.audio.Play();
	}

	protected override void SetDuration()
	{
		SubtitleDataCollection collection = this.collection[this.currentDatasetID];

		// Play audio if set
		if (this.playAudio && collection.collection[activeLineID].audio != string.Empty)
		{
			this.audio.Stop();

			// if a previous audio file was playing, we need to remove this before we can set a new clip
			this.audio.clip = null;

			this.audio.clip = Resources.Load<AudioClip>(collection.collection[activeLineID].audio);

			// Play from a custom position
			this.customAudioSourcePosition = collection.playFromPosition;

			if (this.audio.clip != null)
			{
				if (Debug.isDebugBuild)
					Debug.Log(string.Format("SubtitleManager: Playing audio clip '{0}'.\n\"{1}\"", this.audio.clip.name, collection.collection[activeLineID].text));

				this.havePlayedAudio = false;
				// The end time is the clip length plus padding: a 3 s clip with wait 5 ends 5 s
				// from now, and with wait 2 it ends 3 s plus defaultWaitTime from now.
				this.duration = Time.time + this.audio.clip.length;

				float wait = collection.collection[activeLineID].wait;

				if (wait > this.audio.clip.length)
				{
					duration += wait - this.audio.clip.length;
				}
				else
				{
					duration += this.defaultWaitTime;
				}

				// Returning here skips the reset below, which would otherwise clear the clip that
				// was just loaded.
				return;
			}

			Debug.LogWarning(string.Format("Could not find the audioclip for '{0}'.", collection.collection[activeLineID].audio));
		}

		// Reached when audio is off, when the line has no audio path, or when the clip was not
		// found; base timing is used and the source is stopped and cleared.
		base.SetDuration();
		this.CustomResetValues();
	}

	protected override void CustomResetValues()
	{
		this.customAudioSourcePosition = null;
		this.audio.Stop();
		this.audio.clip = null;
		this.audio.bypassListenerEffects = false;
	}
}
