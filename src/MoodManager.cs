/*
 * Places scene-wide audio settings on the object holding AssetManager.AudioListener: volume
 * modifiers, a reverb preset, high-pass and low-pass filters, and a temporary ground type pushed
 * to every GroundType. Start applies the modifiers and fetches or adds both filters. Update then
 * polls the public fields each frame and acts only when a setting switches on or off, keeping a
 * private flag per setting to remember what was last applied. The reverb filter is fetched or
 * added on first use.
 */
using UnityEngine;

/// <summary>
/// MoodManager take care of placing Global Stuff such as GroundType, ReverbZone, 
/// and Highpass / Lowpass Filter onto the AssetManager.AudioListener,
/// in order to not trigger an error in the new AudioMixer
/// </summary>
[System.Serializable]
public class MoodManager : MonoBehaviour
{
	public GroundTypeEnum specialGroundType;
	/// <summary>
	/// True while the special ground type is pushed to every GroundType.
	/// </summary>
	private bool setSpecialType = false;
	public AudioReverbPreset globalReverbPreset;
	private AudioReverbFilter filter;
	/// <summary>
	/// True once a non-Off preset has been applied; from then on filter is non-null, which the
	/// third reverb branch in Update relies on.
	/// </summary>
	private bool presetHasBeenSet;
	[HideInInspector]
	public bool useGlobalHighPass;
	[HideInInspector]
	public bool useGlobalLowPass;
	private AudioHighPassFilter highpassFilter;
	/// <summary>
	/// Records whether the high-pass filter was last switched on; cutoff and Q are copied only at
	/// that switch.
	/// </summary>
	private bool highpassActivated;
	private AudioLowPassFilter lowpassFilter;
	private bool lowpassActivated;
	// Highpass
	[HideInInspector]
	public float highpassCutoffFrequency = 5000f;
	[HideInInspector]
	public float highpassResonanceQ = 1f;
	// Lowpass
	[HideInInspector]
	public float lowpassCutoffFrequency = 5000f;
	[HideInInspector]
	public float lowpassResonanceQ = 1f;
	// Volume Modifiers
	[HideInInspector]
	public float musicVolumeModifier = 1f;
	[HideInInspector]
	public float ambientVolumeModifier = 1f;
	[HideInInspector]
	public float effectsVolumeModifier = 1f;


	private void Start()
	{
		// Set all Volume Modifiers
		if (this.musicVolumeModifier != 1f)
			AudioManager.VolumeManager.Get(AudioType.Music).SetModifier(this.musicVolumeModifier);

		// A modifier of exactly 1 is skipped, leaving that channel untouched.
		if (this.ambientVolumeModifier != 1f)
			AudioManager.VolumeManager.Get(AudioType.Ambient).SetModifier(this.ambientVolumeModifier);

		if (this.effectsVolumeModifier != 1f)
			AudioManager.VolumeManager.Get(AudioType.Effect).SetModifier(this.effectsVolumeModifier);

		// Setup the AudioHighPassFilter
		this.highpassFilter = AssetManager.AudioListener.gameObject.GetComponent<AudioHighPassFilter>();
		// An existing filter on the listener object is reused, so this code adds at most one.
		if (this.highpassFilter == null)
			this.highpassFilter = AssetManager.AudioListener.gameObject.AddComponent<AudioHighPassFilter>();
		this.highpassFilter.cutoffFrequency = highpassCutoffFrequency;
		this.highpassFilter.highpassResonanceQ = highpassResonanceQ;
		// The filter exists even when it is unused; it is simply left disabled.
		this.highpassFilter.enabled = this.useGlobalHighPass;

		// Setup the AudioLowPassFilter
		this.lowpassFilter = AssetManager.AudioListener.gameObject.GetComponent<AudioLowPassFilter>();
		if (this.lowpassFilter == null)
			this.lowpassFilter = AssetManager.AudioListener.gameObject.AddComponent<AudioLowPassFilter>();
		this.lowpassFilter.cutoffFrequency = lowpassCutoffFrequency;
		this.lowpassFilter.lowpassResonanceQ = lowpassResonanceQ;
		this.lowpassFilter.enabled = this.useGlobalLowPass;
	}

	private void Update()
	{
		// Set GroundTypes
		if (this.specialGroundType != GroundTypeEnum.NONE && !this.setSpecialType)
		{
			// Any type other than NONE is pushed once, and going back to NONE restores each
			// ground's own type.
			this.setSpecialType = true;
			this.ChangeGroundType();
		}

		else if (this.specialGroundType == GroundTypeEnum.NONE && this.setSpecialType)
		{
			this.setSpecialType = false;
			this.ResetGroundType();
		}

		// Set AudioReverbFilter
		if (!this.presetHasBeenSet && this.globalReverbPreset != AudioReverbPreset.Off)
		{
			this.presetHasBeenSet = true;
			this.ApplyAudioListenerReverb();
		}

		else if (this.presetHasBeenSet && this.globalReverbPreset == AudioReverbPreset.Off)
		{
			// Turning the preset Off writes Off to the filter instead of removing it.
			this.presetHasBeenSet = false;
			this.ApplyAudioListenerReverb();
		}

		else if (this.presetHasBeenSet && this.filter.reverbPreset != this.globalReverbPreset)
		{
			// A change between two non-Off presets is caught by comparing against the filter's
			// current preset.
			this.ApplyAudioListenerReverb();
		}

		// Set AudioHighPassFilter 
		if (this.useGlobalHighPass && !this.highpassActivated)
		{
			// Cutoff and Q are applied only when the filter goes from off to on, so edits made
			// while it stays on take effect at the next switch-on.
			this.highpassFilter.cutoffFrequency = this.highpassCutoffFrequency;
			this.highpassFilter.highpassResonanceQ = this.highpassResonanceQ;
			this.highpassFilter.enabled = this.useGlobalHighPass;

			this.highpassActivated = true;
		}

		else if (!this.useGlobalHighPass && this.highpassActivated)
		{
			this.highpassFilter.enabled = this.useGlobalHighPass;

			this.highpassActivated = false;
		}

		// Set AudioLowPassFilter
		if (this.useGlobalLowPass && !this.lowpassActivated)
		{
			// As with the high-pass filter, values are copied only at the off-to-on switch.
			this.lowpassFilter.cutoffFrequency = this.lowpassCutoffFrequency;
			this.lowpassFilter.lowpassResonanceQ = this.lowpassResonanceQ;
			this.lowpassFilter.enabled = this.useGlobalLowPass;

			this.lowpassActivated = true;
		}

		else if (!this.useGlobalLowPass && this.lowpassActivated)
		{
			this.lowpassFilter.enabled = this.useGlobalLowPass;

			this.lowpassActivated = false;
		}
	}

	private void ChangeGroundType()
	{
		foreach (GroundType groundType in GroundType.list)
		{
			groundType.SetTempGroundType(this.specialGroundType);
		}
	}

	private void ResetGroundType()
	{
		foreach (GroundType groundType in GroundType.list)
		{
			groundType.ResetType();
		}
	}

	private void ApplyAudioListenerReverb()
	{
		if (this.filter == null)
		{
			this.filter = AssetManager.AudioListener.gameObject.GetComponent<AudioReverbFilter>();
			if (this.filter == null)
				this.filter = AssetManager.AudioListener.gameObject.AddComponent<AudioReverbFilter>();
		}

		// Whatever preset is set is written, including Off.
		this.filter.reverbPreset = this.globalReverbPreset;
	}
}
