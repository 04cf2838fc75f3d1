/*
 * Plays a random impact clip when its trigger collider enters another collider. It picks the clip
 * group matching the touched object's ground type and applies the reverb preset of any
 * MaterialReverb on that object. It also lowers its volume once the player's idle timer has stayed
 * at zero for a while, and restores it once the timer runs again. Settings normally arrive from an
 * ImpactObjectController through SetInformation, which overrides the field defaults here.
 */
using Obvaria.Rain.unityScripts;
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Obvaria/Audio/Footsteps/Impactsound Trigger")]
[RequireComponent(typeof(AudioSource), typeof(AudioReverbFilter))]
public class ImpactSoundTrigger : MonoBehaviour
{
    [HideInInspector]
    public ImpactObjectController myManager;

    public GroundTypeEnum groundType;

    AudioSource source;

    AudioReverbFilter filter;

    KidController controller;

    float lastTimeIdle;
    float lastTimeLowered;

    public string list = "Interactive";
    public string type = "Default";
    float volume = 1f;
    /// <summary>
    /// The base level Update compares volume against to tell whether the lowered level is in
    /// effect; SetInformation sets both to the same value.
    /// </summary>
    float defaultVolume = 1f;
    float timeBeforeLowerVolume = 3f;
    float timeBeforeResetVolume = 1f;
    float lowerVolumeScale = 0.5f;
    float fadeDownTime = 3f;

    public void SetInformation(ImpactObjectController manager, string type, float volume = 1f, float timeBeforeLowerVolume = 3f, float timeBeforeResetVolume = 1f, float lowerVolumeScale = 0.5f, float fadeDownTime = 3f)
    {
        myManager = manager;
        this.type = type;
        this.volume = volume;
        defaultVolume = volume;
        this.timeBeforeLowerVolume = timeBeforeLowerVolume;
        this.timeBeforeResetVolume = timeBeforeResetVolume;
        this.lowerVolumeScale = lowerVolumeScale;
        this.fadeDownTime = fadeDownTime;

        if (source)
        {
            // Applies only when Awake has already found the source; otherwise Awake applies the
            // stored volume itself.
            AudioSourceExtension.Volume(source, AudioType.Effect, volume);
        }
    }

    void Awake()
    {
        controller = AssetManager.Player.GetComponent<KidController>();

        filter = GetComponent<AudioReverbFilter>();
        if (filter == null)
            Debug.LogWarning("No AudioReverbFilter found on: " + gameObject.name + " - no reverb will be applied to the sound.", this);

        source = this.GetComponent<AudioSource>();
        if (source == null)
        {
            Debug.LogWarning("No AudioSource found on: " + gameObject.name + " - no sound will be played.", this);
        }
        else
        {
            AudioSourceExtension.Volume(source, AudioType.Effect, volume);
            source.loop = false;
        }
        // Turns off collisions between objects that are both in layer 8 for the whole physics
        // scene, not just for this object.
        Physics.IgnoreLayerCollision(8, 8, true);
    }

    void Update()
    {
        // Lowering runs once idleTimer has been zero for longer than timeBeforeLowerVolume since
        // lastTimeIdle was last refreshed. Example: volume 0.3 and scale 0.5 give 0.15; the volume
        // == defaultVolume check stops it from halving again on later frames.
        if (controller.idleTimer == 0)
        {
            if (Time.time > lastTimeIdle + timeBeforeLowerVolume)
            {
                lastTimeLowered = Time.time;
                if (volume == defaultVolume)
                {
                    volume = volume * lowerVolumeScale;
                    StartCoroutine(CoroutineFadeDown(source, fadeDownTime, AudioManager.GetVolume(AudioType.Effect, volume)));
                }
            }
        }
        else
        {
            // Restoring waits until timeBeforeResetVolume has passed since the last lowering, then
            // refreshes lastTimeIdle so the lowering delay starts over. StopAllCoroutines ends any
            // fade still running before the level is set back.
            if (Time.time > lastTimeLowered + timeBeforeResetVolume)
            {
                lastTimeIdle = Time.time;
                if (volume != defaultVolume)
                {
                    volume = defaultVolume;
                    StopAllCoroutines();
                    AudioSourceExtension.Volume(source, AudioType.Effect, volume);
                }
            }
        }
    }
    void OnTriggerEnter(Collider col)
    {
        // Sounds play only when idleTimer is zero or the player is in the air.
        if (controller.idleTimer > 0 && !controller.IsInAir)
        {
            return;
        }

        var reverbZone = col.gameObject.GetComponent<MaterialReverb>();

        GroundType ground = col.gameObject.GetComponent<GroundType>();

        if (source != null)
        {
            if (filter != null && reverbZone != null)
            {
                filter = reverbZone.GetReverbPreset().GetAudioReverbPreset(filter);
            }
            else
                filter.reverbPreset = AudioReverbPreset.Off;

            // The ground type is kept only if the chosen type list has a group with exactly that
            // name (case-sensitive here). Otherwise Default is used, and GetGroup then falls back
            // as it does for any missing name.
            if (ground != null && AudioManager.AudioClipManager.GetTypeList(list, type).Get.Exists(x => x.name == ground.type.ToString()))
            {
                groundType = ground.type;
            }
            else
                groundType = GroundTypeEnum.Default;

            AudioClipGroup thisGroup = AudioManager.AudioClipManager.GetGroup(list, type, groundType.ToString());

            if (thisGroup != null && thisGroup.Count > 0)
            {
                source.Stop();
                // Integer Random.Range excludes its upper bound, so the index runs from 0 to Count
                // - 1.
                int random = UnityEngine.Random.Range(0, thisGroup.Count);

                source.clip = AudioManager.LoadClip(thisGroup.path, thisGroup.Get[random]);

                source.Play();
            }
            else
            {
                Debug.LogWarning("No AudioClipState exists on the object or there are no AudioClips in the state.", gameObject);
            }
        }
    }

    /// <summary>
    /// Subtracts the elapsed fraction of duration from the starting volume each frame, and stops
    /// once the volume reaches desiredVolume or the duration ends. Example: with a start of 0.3, a
    /// target of 0.15 and a duration of 3 s, t is 0.15 at 0.45 s, so the volume reaches 0.15 and
    /// the loop breaks.
    /// </summary>
    IEnumerator CoroutineFadeDown(AudioSource source, float duration, float desiredVolume = 0f)
    {
        float startTime = Time.time;
        float endTime = startTime + duration;
        float currentVolume = source.volume;
        while (Time.time < endTime)
        {
            float t = (Time.time - startTime) / duration;
            source.volume = currentVolume - t;
            if (source.volume <= desiredVolume)
                break;
            yield return 0;
        }
    }
}
