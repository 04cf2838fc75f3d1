/*
 * Plays collision and sliding ("swipe") sounds for a physics object from its contact events, with
 * caps shared by every instance. Awake adds the instance to a static registry and makes each child
 * ObjectSoundsComponent forward its collisions here; Initiate builds a pool of collision
 * AudioSources plus one swipe source. Collision enter and stay feed OnObjectCollision and
 * OnObjectSwipe, which pick a random clip through GetRandomizedClip and start a free source,
 * storing in its value the time until which it counts as busy. Each frame (Update or the
 * UpdateOptimizer's MassUpdate), CheckSwipeAudio fades the swipe sound out after its wait and
 * CheckCollisionAudio stops finished collision sources.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[AddComponentMenu("Obvaria/Audio/Object Sound")]
public class ObjectSounds : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Compared with Time.time, so nothing plays in the first six seconds after startup.
    /// </summary>
    const float timeBeforeDoAnything = 6f;
    /// <summary>
    /// Shared by all instances through CollisionCount, which counts busy sources in the whole
    /// registry.
    /// </summary>
    const int maxNumberOfCollisionSoundsAtTheTime = 8;
    /// <summary>
    /// Compared with the static numberOfSwipeSoundsPlaying, so it limits swipe loops across all
    /// instances.
    /// </summary>
    const int maxNumberOfSwipeSoundsAtTheTime = 4;

    public string materialHit = "Default";
    public bool managerOnly;
    public string listType = "Objects";
    public string objectType = "Default";
    public int selectedListID;
    public int selectedTypeID;

    public bool useCollision = true;
    public bool collisionFoldout = true;
    public float minCollisionMagnitude = 0.2f;
    public ObjectSoundsAudioType collisionSound = new ObjectSoundsAudioType(AudioClipManager.ObjectGroup.Collision, 0.4f, 1f, 1f, 20f);

    public bool useSwipe = true;
    public bool swipeFoldout = true;
    public ObjectSoundsAudioType swipeSound = new ObjectSoundsAudioType(AudioClipManager.ObjectGroup.Swipe, 0.15f, 1f, 0.3f, 20f);
    
    bool areSwipePlaying;
    int numberOfContactPoints;
    /// <summary>
    /// Time before which a new impact is ignored; both CollisionExit and a played impact set it
    /// waitBeforeNewCol seconds ahead.
    /// </summary>
    float previousCollision;
    const float waitBeforeNewCol = 0.2f;

    private int maxNumberOfSources = 4;
    private List<Vector3> previousContactPoints = new List<Vector3>();
    private List<Vector3> currentContactPoints = new List<Vector3>();
    /// <summary>
    /// Pool of collision sources filled once by Initiate; a source is free while it is not playing.
    /// </summary>
    private List<ObjectAudioSource> sources = new List<ObjectAudioSource>();
    private ObjectAudioSource swipeAudio = new ObjectAudioSource();

    private ObjectSoundsComponent[] compoundChildren;
    private float enabledTime;

    /// <summary>
    /// Registry of every instance, which CollisionCount scans; destroyed entries are dropped there,
    /// at most once per frame.
    /// </summary>
    static List<ObjectSounds> sounds = new List<ObjectSounds>();
    static int lastFrameSoundsNullChecked = -1;
    /// <summary>
    /// Cached result of CollisionCount for the current frame; PlayCollision bumps it so later calls
    /// in the same frame see the new sound.
    /// </summary>
    static int collisionCountThisFrame = -1;

    static int numberOfSwipeSoundsPlaying = 0;

    public bool initialized;

    #endregion

    /// <summary>
    /// Counts collision sources across all instances whose busy-until time is still ahead. The scan
    /// runs at most once per frame; later calls in that frame return the cached value, plus any
    /// increments from PlayCollision.
    /// </summary>
    static int CollisionCount()
    {
        if (Time.frameCount > lastFrameSoundsNullChecked)
        {
            sounds.RemoveAll(objectSounds => objectSounds == null);
            lastFrameSoundsNullChecked = Time.frameCount;

            int count = 0;

            float time = Time.time;
            for (int i = 0; i < sounds.Count; i++)
            {
                ObjectSounds sound = sounds[i];
                for (int j = 0; j < sound.sources.Count; j++)
                {
                    ObjectAudioSource source = sound.sources[j];
                    if (source.value > time)
                        count++;
                }
            }

            collisionCountThisFrame = count;
        }
        return collisionCountThisFrame;
    }

    #region Unity Methods

    void Awake()
    {
        sounds.Add(this);

        // Children carrying ObjectSoundsComponent point back at this instance, so hits on their
        // colliders reach this one, and CollisionEnter can tell them apart from foreign objects.
        compoundChildren = gameObject.GetComponentsInChildren<ObjectSoundsComponent>();
        if (compoundChildren == null) return;

        foreach (ObjectSoundsComponent compound in compoundChildren)
        {
            compound.SetMaster(this);
        }
    }

    void Start()
    {
        // Initiate may already have run if it was called from outside before Start; the guard
        // keeps EditorReset from overriding objectType after setup.
        if (initialized) return;

        EditorReset();
        Initiate();
    }

    void OnEnable()
    {
        // Instances are updated in batches through MassUpdate, which runs the same checks as
        // Update.
        UpdateOptimizer.SetUpdateCallback<ObjectSounds>(MassUpdate);
        UpdateOptimizer.Register<ObjectSounds>(this);
        enabledTime = Time.time;
    }

    public void Initiate()
    {
        if (initialized) return;

        initialized = true;

        // Reuses an existing CollisionSources child if present and only creates one otherwise, so
        // the collision AudioSources all sit on a single child at the object's origin.
        Transform sourceTransform = gameObject.transform.Find("CollisionSources");

        if (sourceTransform == null)
        {
            GameObject sourceObject = new GameObject("CollisionSources");
            sourceTransform = sourceObject.transform;
            sourceTransform.parent = gameObject.transform;
            sourceTransform.localPosition = Vector3.zero;
            sourceTransform.localRotation = Quaternion.identity;
        }

        int startId = -1;
        // One random clip is picked up front and shared by all pooled sources; PlayCollision later
        // assigns a fresh clip to each source it plays.
        AudioClip clip = GetRandomizedClip(collisionSound, ref startId);

        // Creates maxNumberOfSources (4) sources at volume 0, so they stay silent until
        // PlayCollision sets the clip and volume.
        for (int i = maxNumberOfSources - 1; i >= 0; i--)
        {
            AudioSource source = sourceTransform.gameObject.AddComponent<AudioSource>();
            source.rolloffMode = AudioRolloffMode.Linear;
            source.loop = false;
            source.playOnAwake = false;
            source.clip = clip;
            source.pitch = collisionSound.pitch;
            source.Volume(AudioType.Effect, 0);
            source.maxDistance = collisionSound.maxAudioSourceDistance;

            sources.Add(new ObjectAudioSource(source, Time.time, startId));
        }

        // The swipe object is created only if no source has been assigned, so calling this again
        // adds no second swipe object.
        if (swipeAudio.source == null)
        {
            GameObject swipeObject = new GameObject("SwipeAudio");
            swipeObject.transform.parent = gameObject.transform;
            swipeObject.transform.localPosition = Vector3.zero;
            swipeObject.transform.localRotation = Quaternion.identity;
            swipeAudio.source = swipeObject.AddComponent<AudioSource>();
        }
    }

    static void MassUpdate(IEnumerable<MonoBehaviour> objectSounds)
    {
        // player is read but not used in the loop below.
        Transform player = AssetManager.Player.transform;
        foreach (ObjectSounds objectSound in objectSounds)
        {
            if (objectSound.managerOnly) continue;

            if (objectSound.swipeAudio != null)
                objectSound.swipeAudio.UpdateFadeControl();

            objectSound.CheckSwipeAudio();
            objectSound.CheckCollisionAudio();
        }
    }

    void Update()
    {
        if (managerOnly) return;

        if (swipeAudio != null)
            swipeAudio.UpdateFadeControl();

        CheckSwipeAudio();
        CheckCollisionAudio();
    }

    void CheckSwipeAudio()
    {
        // Once the swipe's keep-alive time has passed, the target volume drops to zero and
        // UpdateFadeControl fades it out. When EqualsDesiredVolume(0.3f) reports the target
        // reached, the source is paused and rewound, and the global swipe count is released.
        if (swipeAudio.source != null && swipeAudio.source.isPlaying)
        {
            if (swipeAudio.value < Time.time)
            {
                swipeAudio.desiredVolume = 0;

                if (swipeAudio.EqualsDesiredVolume(0.3f))
                {
                    swipeAudio.source.Pause();
                    swipeAudio.source.time = 0;
                    swipeAudio.value = 0;
                    numberOfSwipeSoundsPlaying--;
                    areSwipePlaying = false;
                }
            }
        }
    }

    void CheckCollisionAudio()
    {
        // A playing source is stopped on any of three conditions: it has reached the clip's end,
        // its busy-until time has passed, or it is past 98% of a clip longer than one second or
        // 95% of a shorter one. For example, a 0.8 s clip is cut at 0.76 s. Pausing and rewinding
        // makes isPlaying false, so PlayCollision can reuse the source.
        for (int i = sources.Count - 1; i >= 0; i--)
        {
            ObjectAudioSource objectSource = sources[i];
            AudioSource source = objectSource.source;

            if (!source.isPlaying) continue;

            float sourceTime = source.time;
            float clipLength = source.clip == null ? 0 : source.clip.length;
            float sourceValue = objectSource.value;

            if (sourceTime > 0 && sourceTime >= clipLength
                || sourceValue > 0 && sourceValue < Time.time
                || sourceTime > 0.01f && source.clip != null && clipLength * (clipLength > 1 ? 0.98f : 0.95f) < sourceTime)
            {
                source.Pause();
                source.time = 0;
                objectSource.value = 0;
            }
        }
    }

    void OnDisable()
    {
        UpdateOptimizer.UnRegister<ObjectSounds>(this);

        // Gives back this instance's slot in the shared swipe count, so a disabled object does not
        // keep blocking swipes elsewhere.
        if (areSwipePlaying)
        {
            if (swipeAudio.source != null)
            {
                swipeAudio.source.Pause();
                swipeAudio.source.time = 0;
            }
            swipeAudio.value = 0;
            numberOfSwipeSoundsPlaying--;
            areSwipePlaying = false;
        }

        if (CollisionCount() > 0 && sources.Count(s => s.value > Time.time) > 0)
        {
            for (int i = sources.Count - 1; i >= 0; i--)
            {
                AudioSource source = sources[i].source;

                source.Pause();
                source.time = 0;
            }
        }
    }

    public void OnCollisionEnter(Collision hit)
    {
        if (managerOnly) return;

        CollisionEnter(hit);
    }

    public void OnCollisionStay(Collision hit)
    {
        // Skips objects whose Rigidbody is asleep, so resting contacts produce no swipe or
        // repeated impact sounds.
        if (managerOnly || !GetComponent<Rigidbody>() || GetComponent<Rigidbody>().IsSleeping())
            return;

        CollisionStay(hit);
    }

    public void OnCollisionExit(Collision hit)
    {
        if (managerOnly) return;

        CollisionExit(hit);
    }

    #endregion

    void CollisionEnter(Collision hit)
    {
        // Impacts are dropped during the startup window and whenever eight collision sounds are
        // already busy across all instances.
        if (Time.time < timeBeforeDoAnything || maxNumberOfCollisionSoundsAtTheTime <= CollisionCount())
            return;

        // Check if we hit our own sounds component
        bool hittingSelf = false;
        ObjectSoundsComponent component = hit.collider.GetComponent<ObjectSoundsComponent>();

        if (component != null) hittingSelf = component.Master == this;
        if (hittingSelf) return;

        // previousCollision enforces the short cooldown after a previous impact or exit, so
        // bounces and contact jitter do not retrigger the sound.
        if (useCollision && previousCollision <= Time.time)
        {
            OnObjectCollision(hit.contacts, hit.relativeVelocity.magnitude, true);
        }

        // Records the other collider's material name, falling back to "Default" when it has no
        // MaterialReverb.
        MaterialReverb reverb = hit.collider.GetComponent<MaterialReverb>();
        if (reverb != null)
        {
            materialHit = reverb.materialName;
        }
        else
        {
            materialHit = "Default";
        }
    }

    void CollisionStay(Collision hit)
    {
        if (Time.time < timeBeforeDoAnything
            || !areSwipePlaying && maxNumberOfSwipeSoundsAtTheTime <= numberOfSwipeSoundsPlaying
            && maxNumberOfCollisionSoundsAtTheTime <= CollisionCount())
            return;

        Rigidbody rigidbody = GetComponent<Rigidbody>();

        // Contacts with colliders on this same Rigidbody are ignored.
        if (hit.collider.attachedRigidbody == rigidbody) return;

        // Sliding needs real motion; a squared speed under 0.001 (about 0.03 m/s) counts as
        // resting.
        if (rigidbody.velocity.sqrMagnitude < 0.001f) return;

        if (useSwipe)
        {
            OnObjectSwipe(hit.contacts, hit.relativeVelocity.magnitude, GetComponent<Rigidbody>());
        }

        if (useCollision)
        {
            ContactPoint[] contacts = hit.contacts;

            // A rise in the contact count during stay counts as a fresh impact, for example when
            // an edge lands after sliding. A drop only lowers the stored count, so a later rise
            // triggers again.
            if (numberOfContactPoints < contacts.Length)
            {
                OnObjectCollision(contacts, hit.relativeVelocity.magnitude, true);
            }
            else if (numberOfContactPoints > contacts.Length)
            {
                numberOfContactPoints = contacts.Length;
            }
        }
    }

    void CollisionExit(Collision hit)
    {
        // The collider can be null if it was destroyed; the reset below still runs in that case.
        if (hit.collider != null)
        {
            bool hittingSelf = false;
            ObjectSoundsComponent component = hit.collider.GetComponent<ObjectSoundsComponent>();

            if (component != null) hittingSelf = component.Master == this;
            if (hittingSelf) return;
        }

        // Starts a 0.2 s cooldown and clears contact tracking, so the next contact starts from
        // zero points and can count as a new impact.
        previousCollision = Time.time + waitBeforeNewCol;
        numberOfContactPoints = 0;
        previousContactPoints.Clear();
        currentContactPoints.Clear();
        materialHit = "Default";
    }

    void PlaySwipe(ObjectSoundsAudioType type, float volume = 1, bool loop = true)
    {
        if (numberOfSwipeSoundsPlaying > maxNumberOfSwipeSoundsAtTheTime)
            return;

        AudioClip clip = null;

        // A new random clip is chosen only when the swipe is silent; while it is playing, only the
        // volume and keep-alive time change.
        if (!swipeAudio.source.isPlaying)
        {
            clip = GetRandomizedClip(type, ref swipeAudio.lastID);
            if (clip == null) return;
        }

        if (swipeAudio.desiredStop)
            swipeAudio.desiredStop = false;

        // The requested volume is clamped to maxVolume and passed through the effect volume
        // setting. The result also raises the pitch below, so faster slides sound higher.
        swipeAudio.desiredVolume = AudioManager.GetVolume(AudioType.Effect, volume > type.maxVolume ? type.maxVolume : volume);

        if (!swipeAudio.source.isPlaying)
        {
            swipeAudio.source.loop = loop;
            swipeAudio.source.clip = clip;
            swipeAudio.source.pitch = type.pitch + swipeAudio.desiredVolume;
            // Starts silent; UpdateFadeControl brings the volume toward desiredVolume.
            swipeAudio.source.volume = 0;
            swipeAudio.source.maxDistance = type.maxAudioSourceDistance;

            swipeAudio.source.Play();

            areSwipePlaying = true;
            numberOfSwipeSoundsPlaying++;
        }

        // Each stay call pushes the keep-alive forward, so the swipe keeps playing for as long as
        // sliding continues and fades out wait seconds after it stops.
        swipeAudio.value = Time.time + type.wait;
    }

    void PlayCollision(ObjectSoundsAudioType type, float volume = 1, bool loop = false)
    {
        // Suppresses impacts in the first half second after enabling, such as objects settling as
        // they are spawned or re-enabled.
        if (Time.time - enabledTime < 0.5f) return;

        if (CollisionCount() >= maxNumberOfCollisionSoundsAtTheTime)
            return;

        // Uses the first idle source in the pool; if all four are busy, the impact is silently
        // dropped.
        List<ObjectAudioSource> sourceList = sources.FindAll(s => !s.source.isPlaying);

        if (sourceList.Count > 0)
        {
            AudioClip clip = GetRandomizedClip(type, ref sourceList[0].lastID);
            if (clip == null) return;

            collisionCountThisFrame++;
            
            volume = volume > type.maxVolume ? type.maxVolume : volume;
            AudioSource source = sourceList[0].source;

            source.loop = loop;
            source.clip = clip;
            source.pitch = type.pitch;
            source.Volume(AudioType.Effect, volume);
            source.maxDistance = type.maxAudioSourceDistance;
            // Busy-until time is clip length plus wait, so with a 0.6 s clip and wait w the source
            // counts toward the global cap until 0.6 + w seconds from now.
            sourceList[0].value = Time.time + source.clip.length + type.wait;

            source.Play();
        }
    }

    void OnObjectSwipe(ContactPoint[] contacts, float velocity, Rigidbody body)
    {
        if (numberOfSwipeSoundsPlaying > maxNumberOfSwipeSoundsAtTheTime)
            return;

        // Point velocities are measured at the contact points cached on the previous stay call,
        // because CacheContactPoints runs only after this check. The first stay call therefore
        // never plays.
        if (body != null && currentContactPoints.Count > 0)
        {
            float maxSqrPointSpeed = 0;

            for (int i = 0; i < currentContactPoints.Count; i++)
            {
                float sqrMag = body.GetPointVelocity(currentContactPoints[i]).sqrMagnitude;
                maxSqrPointSpeed = Mathf.Max(sqrMag, maxSqrPointSpeed);
            }

            // Requires some contact point to move faster than 0.3 m/s (squared 0.09) and a
            // relative velocity above 0.05.
            if (maxSqrPointSpeed > 0.3f * 0.3f && velocity > 0.05f)
            {
                PlaySwipe(swipeSound, velocity);
            }
        }

        CacheContactPoints(contacts);
    }

    void OnObjectCollision(ContactPoint[] contacts, float magnitude = 0, bool play = false, string str = "")
    {
        if (previousCollision > Time.time && !play) return;

        // Logs only when a caller passes a label; the calls in this class pass none.
        if (!string.IsNullOrEmpty(str) && magnitude > 0.15f && play)
        {
            Debug.Log(str + " " + contacts.Length + " - Time: " + Time.time + " - Magnitude: " + magnitude);
        }

        // Plays only for a strong enough hit (default threshold 0.2) that adds contact points
        // beyond the stored count.
        if (play && magnitude > minCollisionMagnitude && numberOfContactPoints < contacts.Length)
        {
            previousCollision = Time.time + waitBeforeNewCol;

            // Volume grows linearly with impact speed: magnitude 2 gives 2 × 0.2 = 0.4, and
            // anything above 5 gives full volume 1, which matches 5 × 0.2.
            float volume = magnitude > 5 ? 1 : magnitude * waitBeforeNewCol;

            PlayCollision(collisionSound, volume);
        }

        // The stored count is updated even when nothing played, so the next comparison is against
        // this contact set.
        numberOfContactPoints = contacts.Length;
    }

    void CacheContactPoints(ContactPoint[] contacts)
    {
        currentContactPoints.Clear();

        for (int i = 0; i < contacts.Length; i++)
        {
            currentContactPoints.Add(contacts[i].point);
        }
    }

    /// <summary>
    /// Looks up the clip group for listType, objectType and the sound's group, and returns a random
    /// clip from it. It redraws until the index differs from lastId, so a clip never repeats twice
    /// in a row when the group has two or more clips. A group of one always yields index 0. It
    /// returns null and logs a warning when the group is missing or empty.
    /// </summary>
    AudioClip GetRandomizedClip(ObjectSoundsAudioType type, ref int lastId)
    {
        AudioClipGroup group = AudioManager.AudioClipManager.GetGroup(listType, objectType, type.group.ToString(), null);

        if (group != null && group.Count > 0)
        {
            int randomId = 0;

            if (group.Count > 1)
            {
                do
                {
                    // Range with int bounds excludes the upper bound, so the index stays within 0
                    // to Count - 1.
                    randomId = UnityEngine.Random.Range(0, group.Count);
                } while (lastId == randomId);
            }

            lastId = randomId;

            return AudioManager.LoadClip(group.path, group.Get[randomId]);
        }

        Debug.LogWarning("No AudioClips of the desired type exists. Type: " + objectType + ", or no clips was added to the group: " + type.group.ToString(), gameObject);
        return null;
    }

    #region Editor

    public void AttachToAllChildren()
    {
        // GetComponentsInChildren includes this object's own Transform, which the check below
        // skips.
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            if (child.gameObject != gameObject)
            {
                ObjectSounds objectSound = child.gameObject.GetComponent<ObjectSounds>();

                if (!objectSound) child.gameObject.AddComponent<ObjectSounds>();
            }
        }
    }

    public void RemoveFromAllChildren()
    {
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            if (child.gameObject != gameObject)
            {
                ObjectSounds objectSound = child.gameObject.GetComponent<ObjectSounds>();

                // DestroyImmediate removes the components at once, which editor-time tools need
                // because Destroy is deferred.
                if (objectSound) DestroyImmediate(objectSound);

                ObjectSoundsComponent component = child.gameObject.GetComponent<ObjectSoundsComponent>();

                if (component) DestroyImmediate(component);
            }
        }
    }

    public void SetThisInAllChildren()
    {
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            if (child.gameObject != gameObject)
            {
                ObjectSounds objectSound = child.gameObject.GetComponent<ObjectSounds>();

                if (objectSound)
                {
                    // Copies this object's type and sound settings to every child that already has
                    // an ObjectSounds; listType and the ID of the selected list are not copied.
                    objectSound.objectType = objectType;
                    objectSound.selectedTypeID = selectedTypeID;
                    objectSound.useCollision = useCollision;
                    objectSound.collisionFoldout = collisionFoldout;
                    objectSound.minCollisionMagnitude = minCollisionMagnitude;
                    objectSound.collisionSound = collisionSound;
                    objectSound.useSwipe = useSwipe;
                    objectSound.swipeFoldout = swipeFoldout;
                    objectSound.swipeSound = swipeSound;
                }
            }
        }
    }

    public void AttachComponentToChildren()
    {
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            if (child.gameObject != gameObject)
            {
                ObjectSoundsComponent component = child.gameObject.GetComponent<ObjectSoundsComponent>();

                if (!component) child.gameObject.AddComponent<ObjectSoundsComponent>();
            }
        }
    }

    public void EditorReset()
    {
        if (initialized) return;
        
        // Resolves objectType to its index in the list's contents without regard to case; an
        // unknown type is replaced by "Default" with a warning, and selectedTypeID is set to the
        // resulting index.
        AudioGroupMaster master = AudioManager.AudioClipManager.GetGroupMaster(listType);

        int index = Array.FindIndex(master.Content(), n => string.Equals(n, objectType, StringComparison.OrdinalIgnoreCase));

        if (index == -1)
        {
            index = Array.FindIndex(master.Content(), n => string.Equals(n, "Default", StringComparison.OrdinalIgnoreCase));

            objectType = "Default";
            Debug.LogWarning("Could not find the desired audiotype for " + gameObject.name + " type will be set to default.", gameObject);
        }

        if (index == selectedTypeID) return;

        selectedTypeID = index;
    }

    #endregion
}
