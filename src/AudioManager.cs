/*
 * Central audio control: it holds a Volume entry per AudioType, the master volume, the speaker
 * mode and sibling audio components, all reached through static members backed by one AudioManager
 * instance. GetInstance resolves that instance lazily and creates one on an empty object if none
 * exists; the manager getters then find or attach each component on it. Awake registers the
 * instance, fills the volume dictionary, sets the master volume to zero and starts a fade up to
 * the settings value. A sound's final level is its own volume times its type's volume, modifier
 * and newb modifier, times the master volume; Volume raises VolumeChanged so listeners can
 * recompute that product. Update watches the 5.1 setting and resets the audio configuration when
 * the recorded mode differs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Obvaria;
using UnityEngine;

[Serializable]
[AddComponentMenu("Obvaria/Managers/Audio Manager")]
[RequireComponent(typeof(MaterialReverbManager), typeof(AudioClipManager))]
public class AudioManager : MonoBehaviour {
    [SerializeField]
    private static AudioManager instance = null;
    [SerializeField]
    private AudioZoneManager audioZoneManager;
    [SerializeField]
    private MaterialReverbManager materialReverbManager;
    [SerializeField]
    private AudioClipManager audioClipManager;
    [SerializeField]
    private List<string> materialType = new List<string>() { "Default", "Metal", "Wood", "Glass", "Concrete" };
    [SerializeField]
    private NewbZoneManager newbZoneManager;
    [SerializeField]
    private AudioDictionary volumeManager = new AudioDictionary();
    public const string defaultValue = "Default";
    /// <summary>
    /// Cache for LoadClip, keyed by "path/name", kept for the instance's lifetime. Whatever
    /// Resources.Load returned on the first request is kept under that key.
    /// </summary>
    private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Filled once with every AudioType value and then reused by RebuildVolumeDictionaryIfNecessary
    /// and SetMasterVolume.
    /// </summary>
    private static AudioType[] audioTypes;
    /// <summary>
    /// Speaker mode that Update last applied, compared each frame against Settings.UseAudio5_1.
    /// </summary>
    private AudioSpeakerMode lastSpeakerMode;

    [Serializable]
    public class Volume {
        /// <summary>
        /// A factor of 1 leaves the product in GetVolume unchanged, so the defaults mean full,
        /// unmodified volume.
        /// </summary>
        public Volume(float volume = 1.0f, float modifier = 1.0f, float newbModifier = 1.0f) {
            this.volume = volume;
            this.modifier = modifier;
            this.newbModifier = newbModifier;
        }
        /// <summary>
        /// Raised on a real change to any factor and on master volume changes. The constructor does
        /// not raise it.
        /// </summary>
        public event Action VolumeChanged;
        public float volume { get; private set; }

        public float modifier { get; private set; }

        public float newbModifier { get; private set; }

        /// <summary>
        /// ApproximatelyEqual decides what counts as a change, so a tiny difference still stores
        /// the new value but raises no event.
        /// </summary>
        public void SetVolume(float desiredVolume) {
            // Listeners read the new value, so it is stored before they are told.
            var changed = !volume.ApproximatelyEqual(desiredVolume);
            volume = desiredVolume;
            if (changed && VolumeChanged != null) {
                VolumeChanged();
            }
        }

        public void SetModifier(float desiredModifier) {
            var changed = !modifier.ApproximatelyEqual(desiredModifier);
            modifier = desiredModifier;
            if (changed && VolumeChanged != null) {
                VolumeChanged();
            }
        }

        public void SetNewbModifier(float desiredNewbModifier) {
            var changed = !newbModifier.ApproximatelyEqual(desiredNewbModifier);
            newbModifier = desiredNewbModifier;
            if (changed && VolumeChanged != null) {
                VolumeChanged();
            }
        }

        /// <summary>
        /// Carries no value of its own; SetMasterVolume calls it so each type's listeners learn
        /// that the product they compute has changed.
        /// </summary>
        public void MasterVolumeChanged() {
            if (VolumeChanged != null) {
                VolumeChanged();
            }
        }
    }

    #region Preperation

    /// <summary>
    /// Adds a Volume of 1, 1, 1 for each AudioType that has no entry. Existing entries and their
    /// listeners are left untouched, so repeated calls change nothing.
    /// </summary>
    public static void RebuildVolumeDictionaryIfNecessary() {
        if (audioTypes == null) {
            audioTypes = ConsoleCompilationHelper.GetEnumValues<AudioType>();
        }

        foreach (var type in audioTypes) {
            var volume = VolumeManager.Get(type);
            if (volume == null) {
                volume = VolumeManager.Add(type, new Volume(1f, 1f, 1f));
            }
        }
    }

    #endregion
    #region References

    private static AudioManager GetInstance {
        get {
            // Same lookup order as before: stored instance, then a scene search, then a new
            // object. RequireComponent makes Unity attach MaterialReverbManager and
            // AudioClipManager to the new object as well.
            if (instance == null) {
                instance = (AudioManager)FindObjectOfType(typeof(AudioManager));
                if (instance == null) {
                    var gameObj = new GameObject();
                    instance = gameObj.AddComponent<AudioManager>();
                    gameObj.name = "AudioManagerSingleton";
                    Debug.LogWarning("Instantiated the \"AudioManager\" on an empty stage object.");
                }
            }
            return instance;
        }
    }

    private static bool exist {
        get { return instance != null; }
    }

    #endregion

    public static List<string> MaterialType {
        get { return GetInstance.materialType; }
        set { GetInstance.materialType = value; }
    }

    public static AudioZoneManager AudioZoneManager {
        get {
            // Passing the field by ref lets CheckManager store the found or added component on the
            // instance itself.
            GetInstance.CheckManager(ref GetInstance.audioZoneManager);
            return GetInstance.audioZoneManager;
        }
    }

    public static MaterialReverbManager MaterialReverbManager {
        get {
            GetInstance.CheckManager(ref GetInstance.materialReverbManager);
            return GetInstance.materialReverbManager;
        }
    }

    public static AudioClipManager AudioClipManager {
        get {
            GetInstance.CheckManager(ref GetInstance.audioClipManager);
            return GetInstance.audioClipManager;
        }
    }

    public static NewbZoneManager NewbZoneManager {
        get {
            GetInstance.CheckManager(ref GetInstance.newbZoneManager);
            return GetInstance.newbZoneManager;
        }
    }

    /// <summary>
    /// Resolution order is the cached field, then a component already on this object, then a newly
    /// added one with a warning. The result is written back through ref, so later calls return at
    /// the first check.
    /// </summary>
    private void CheckManager<T>(ref T manager) where T : MonoBehaviour {
        if (manager != null) {
            return;
        }
        manager = gameObject.GetComponent<T>();
        if (manager != null) {
            return;
        }
        Debug.LogWarning(string.Format("No {0} script was found. Attaching now.", typeof(T).Name), gameObject);
        manager = this.gameObject.AddComponent<T>();
    }

    public static AudioDictionary VolumeManager {
        get { return GetInstance.volumeManager; }
        private set { GetInstance.volumeManager = value; }
    }

    /// <summary>
    /// SetMasterVolume mirrors this value into AudioListener.volume. It stays at 0 until the fade
    /// started in Awake raises it.
    /// </summary>
    public static float MasterVolume { get; private set; }

    private void Awake() {
        if (!exist) {
            instance = this;
        }
        // AudioListener.pause is global, so this unpauses all audio when the manager wakes.
        AudioListener.pause = false;
        lastSpeakerMode = AudioSettings.speakerMode;
        RebuildVolumeDictionaryIfNecessary();
        // SetMasterVolume returns early for near-equal values, so with MasterVolume already at 0
        // this call changes nothing. The fade coroutine then climbs from zero.
        SetMasterVolume(0f);
        StartCoroutine(InitialFadeUp());
    }

    /// <summary>
    /// Switching to stereo and then back to 5.1 forces two configuration resets, so the 5.1 layout
    /// is reapplied even when it is already active.
    /// </summary>
    public static void RefreshSpeakerMode5_1() {
        if (!Settings.UseAudio5_1) {
            return;
        }
        var audioConfiguration = AudioSettings.GetConfiguration();
        audioConfiguration.speakerMode = AudioSpeakerMode.Stereo;
        AudioSettings.Reset(audioConfiguration);
        audioConfiguration.speakerMode = AudioSpeakerMode.Mode5point1;
        AudioSettings.Reset(audioConfiguration);
    }

    /// <summary>
    /// Acts only on a mismatch and records the new mode at once, so each switch resets the audio a
    /// single time. StartCoroutine runs ResetAudioSystem up to its first yield immediately, so the
    /// playing sources are captured before AudioSettings.Reset and restarted later.
    /// </summary>
    private void Update() {
        // Audio management
        if (Settings.UseAudio5_1 && lastSpeakerMode != AudioSpeakerMode.Mode5point1) {
            StartCoroutine(ResetAudioSystem());
            var audioConfiguration = AudioSettings.GetConfiguration();
            lastSpeakerMode = AudioSpeakerMode.Mode5point1;
            audioConfiguration.speakerMode = AudioSpeakerMode.Mode5point1;
            AudioSettings.Reset(audioConfiguration);
            Debug.Log("Changed AudioSettings to 5_1 mode");
        }
        else if (!Settings.UseAudio5_1 && lastSpeakerMode != AudioSpeakerMode.Stereo) {
            StartCoroutine(ResetAudioSystem());
            var audioConfiguration = AudioSettings.GetConfiguration();
            lastSpeakerMode = AudioSpeakerMode.Stereo;
            audioConfiguration.speakerMode = AudioSpeakerMode.Stereo;
            AudioSettings.Reset(audioConfiguration);
            Debug.Log("Changed AudioSettings to stereo mode");
        }
    }

    #region Master volume fade

    /// <summary>
    /// Waits 0.5 s, then raises the master volume linearly from 0 to Settings.MasterVolume over
    /// about one second. For example, a target of 0.8 gives a rate of 0.8 per second, so a 0.02 s
    /// frame adds 0.016. The final call sets the exact target, which covers overshoot or a short
    /// last frame.
    /// </summary>
    private IEnumerator InitialFadeUp() {
        yield return new WaitForSeconds(0.5f);
        var initialVolume = Settings.MasterVolume;
        float sec = initialVolume / 1.0f;
        float volume = 0.0f;
        float endTime = Time.time + 1.0f;

        while (Time.time < endTime) {
            if (initialVolume <= volume) {
                break;
            }
            var i = sec * Time.deltaTime;
            volume += i;
            SetMasterVolume(volume);
            yield return new WaitForEndOfFrame();
        }
        SetMasterVolume(initialVolume);
    }

    public static void FinalFadeDown(float fadeTime) {
        instance.StartCoroutine(instance._FinalFadeDown(fadeTime));
    }

    /// <summary>
    /// Fades from Settings.MasterVolume, not from the current MasterVolume, down to 0 over
    /// fadeTime. For example, 1.0 over 2 s falls by 0.5 per second, and the fade always ends at
    /// exactly 0.
    /// </summary>
    private IEnumerator _FinalFadeDown(float fadeTime) {
        float volume = Settings.MasterVolume;
        float sec = volume / fadeTime;
        float endTime = Time.time + fadeTime;

        while (Time.time < endTime) {
            if (0.0f >= volume) {
                break;
            }
            var i = sec * Time.deltaTime;
            volume -= i;
            SetMasterVolume(volume);
            yield return null;
        }
        SetMasterVolume(0.0f);
    }

    #endregion

    // Resets the audio system
    private IEnumerator ResetAudioSystem() {

        // Only sources playing at this moment are kept. After 1.2 seconds each of them is started
        // again.
        var sources = PlayerAudioSource.sources.FindAll(s => s.AreAnyonePlaying());
        yield return new WaitForSeconds(1.2f);
        for (int i = 0; i < sources.Count; i++) {
            sources[i].PlayAll(true);
        }
    }

    public static Volume GetVolume(AudioType type) {
        return VolumeManager.Get(type);
    }

    /// <summary>
    /// Multiplies all factors together: audioVolume 0.5, volume 0.8, modifier 1, newb modifier 0.5
    /// and master 1 give 0.2.
    /// </summary>
    public static float GetVolume(AudioType type, float audioVolume) {
        var volume = VolumeManager.Get(type);
        return (audioVolume * volume.volume * volume.modifier * volume.newbModifier * MasterVolume);
    }

    /// <summary>
    /// Near-equal values are skipped, so an unchanged master volume raises no events. Otherwise
    /// every AudioType's Volume is notified in enum order, so each type needs an entry in
    /// VolumeManager.
    /// </summary>
    public static void SetMasterVolume(float masterVolume) {
        if (MasterVolume.ApproximatelyEqual(masterVolume)) {
            return;
        }
        MasterVolume = masterVolume;
        AudioListener.volume = masterVolume;
        if (audioTypes == null) {
            audioTypes = ConsoleCompilationHelper.GetEnumValues<AudioType>();
        }
        for (int i = 0; i < audioTypes.Length; i++) {
            VolumeManager.Get(audioTypes[i]).MasterVolumeChanged();
        }
    }

    /// <summary>
    /// The key joins both parts, so path "Sounds" and name "Step" give "Sounds/Step".
    /// Resources.Load runs only on the first request for a key.
    /// </summary>
    public static AudioClip LoadClip(string path, string name) {
        path = string.Format("{0}/{1}", path, name);
        if (!GetInstance.clips.ContainsKey(path)) {
            var result = Resources.Load(path, typeof(AudioClip));
            GetInstance.clips.Add(path, (AudioClip)result);
        }
        return GetInstance.clips[path];
    }

    /// <summary>
    /// Returns false and logs when no source is given. True means PlayAll was called, not that
    /// audio is heard.
    /// </summary>
    public static bool CheckAndPlay(PlayerAudioSource audioSource) {
        if (audioSource == null) {
            Debug.LogWarning("PlayerAudioSource was not set.");
            return false;
        }
        audioSource.PlayAll(false);
        return true;
    }

    public static bool CheckAndPlayRandom(PlayerAudioSource audioSource, bool restart = false) {
        if (audioSource == null) {
            Debug.LogWarning("PlayerAudioSource was not set.");
            return false;
        }
        audioSource.NewRandomizedClipAndPlay(restart);
        return true;
    }

    /// <summary>
    /// Fades the type's modifier, not MasterVolume, at a fixed rate so the change takes about time
    /// seconds. For example, 0.2 to 1.0 over 2 s moves 0.4 per second, and the fade ends by setting
    /// toValue exactly. A direction that does not match the target, such as FadeUp toward a lower
    /// value, exits without changing anything.
    /// </summary>
    public static IEnumerator FadeMasterVolume(AudioType type, AudioCoroutine fadeDirection, float time, float toValue) {
        var currentValue = VolumeManager.Get(type).modifier;
        var volume = VolumeManager.Get(type);
        switch (fadeDirection) {
            case AudioCoroutine.FadeUp: {
                    float valueChange = toValue - currentValue;
                    if (valueChange <= 0f) {
                        yield break;
                    }
                    float rate = valueChange / time;
                    while (volume.modifier < toValue) {
                        volume.SetModifier(volume.modifier + (rate * Time.deltaTime));
                        yield return null;
                    }
                    break;
                }
            case AudioCoroutine.FadeDown: {
                    float valueChange = currentValue - toValue;
                    if (valueChange <= 0f) {
                        yield break;
                    }
                    float rate = valueChange / time;
                    while (volume.modifier > toValue) {
                        volume.SetModifier(volume.modifier - (rate * Time.deltaTime));
                        yield return null;
                    }
                    break;
                }

        }
        volume.SetModifier(toValue);
    }

    /// <summary>
    /// Chooses the direction from the target, then steps after each physics step by
    /// diff/fadeDuration per unit of Time.deltaTime, stopping at the end time or once the target is
    /// passed. With fadeDuration 0 the loop is skipped and the target is set at once. An equal
    /// start and target picks FadeDown, which breaks on the first check.
    /// </summary>
    public static IEnumerator ModifierFade(AudioType type, float fadeDuration, float desiredModifier) {
        var volume = GetVolume(type);
        var fadeDirection = desiredModifier > volume.modifier ? AudioCoroutine.FadeUp : AudioCoroutine.FadeDown;
        float endTime = Time.time + fadeDuration;
        var diff = Mathf.Abs(volume.modifier - desiredModifier);
        float sec = diff / fadeDuration;
        while (Time.time < endTime) {
            if (fadeDirection == AudioCoroutine.FadeUp ? desiredModifier <= volume.modifier : desiredModifier >= volume.modifier) {
                break;
            }
            var i = sec * Time.deltaTime * (fadeDirection == AudioCoroutine.FadeUp ? 1f : -1f);
            volume.SetModifier(volume.modifier + i);
            yield return new WaitForFixedUpdate();
        }
        volume.SetModifier(desiredModifier);
    }
}
