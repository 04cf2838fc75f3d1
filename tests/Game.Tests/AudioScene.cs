/*
 * Builds audio test scenes in code: the audio manager with its clip catalogue, player audio
 * sources, trigger zones and the soundtrack jukebox, wired by field name the way a level holds
 * them. Manager must run first, because it resets the shared zone state and Settings and fills the
 * catalogue that the paths given to Source and Jukebox name. Source, Zone and Jukebox keep most of
 * their objects inactive while they add components and set fields, and activate them last, so
 * Awake and OnEnable run on a finished setup. Title and Audio read back what the builders wired.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Game.Tests
{
    /// <summary>
    /// Builds the audio part of a level as its scene holds it: the AudioManager with the clip catalogue the
    /// editor imported ("list/type/group=clip,clip"), and PlayerAudioSources whose groups were set up in the editor.
    /// Manager() starts from new Settings: build it first (before PlayerRig) and change the settings after.
    /// </summary>
    public static class AudioScene
    {
        public static AudioManager Manager(params string[] groups)
        {
            // The audio zones' shared state is static and outlives a level.
            StaticAudio.priorityOwner = null;
            StaticAudio.activeZonePriority = Priority.Off;
            Settings.Instance = new Settings();

            // Only NewbZoneManager is added here; the MaterialReverbManager and AudioClipManager
            // reads below expect those components to be on the object already, and GetComponent
            // gives null if they are not.
            var manager = Scene.Add<AudioManager>("AudioManager");
            manager.gameObject.AddComponent<NewbZoneManager>();
            manager.GetComponent<MaterialReverbManager>().types.Add(new MaterialType("Default"));
            var clips = manager.GetComponent<AudioClipManager>();
            foreach (var entry in groups)
            {
                // For example, "Music/Soundtrack/Intro=Intro" gives list "Music", type
                // "Soundtrack", group "Intro" and the single clip "Intro"; an entry with no '=' or
                // with fewer than three path parts throws on the index.
                var parts = entry.Split('=');
                var path = parts[0].Split('/');
                // A list is created only the first time its name appears, so listTypes gets each
                // list name once even when several entries share it.
                var master = clips.groupMasterLists.Find(m => m.groupName == path[0]);
                if (master == null)
                {
                    master = new AudioGroupMaster(path[0]);
                    clips.groupMasterLists.Add(master);
                    clips.listTypes.Add(path[0]);
                }
                // An existing type is reused whenever Find returns one; otherwise a new type is
                // created and added under the list.
                var type = master.Find(path[1]);
                if (type == null)
                {
                    type = new AudioGroupType(path[1]);
                    master.Add(type);
                }
                // A new group is made for every entry, so two entries with the same path give two
                // groups rather than one merged group.
                var group = new AudioClipGroup(path[2], path[0] + "/" + path[1] + "/" + path[2]);
                // After Clear, the group holds only the clips listed after '=' in the entry.
                group.Clear();
                foreach (var clip in parts[1].Split(','))
                {
                    group.Add(clip);
                }
                type.Add(group);
            }
            return manager;
        }

        /// <summary>Sets the length of a catalogue clip ("list/type/group/clip"); clips are 1 s otherwise.</summary>
        public static void ClipLength(string clipPath, float seconds)
        {
            // The catalogue path is looked up under "AudioManager/", so Jukebox's
            // ClipLength("Music/Soundtrack/Intro/Intro", 5f) changes the resource
            // "AudioManager/Music/Soundtrack/Intro/Intro".
            Resources.Load<AudioClip>("AudioManager/" + clipPath).length = seconds;
        }

        /// <summary>A PlayerAudioSource with one group per "list/type/group" path, its first clip set.</summary>
        public static PlayerAudioSource Source(string name, AudioType audioType, string path, Transform parent = null, bool loop = false)
        {
            var go = Scene.Object(name, parent);
            // Components added to an inactive object do not wake until it is activated, so
            // PlayerAudioSource first sees its group only once the group is set and already in
            // groups.
            go.SetActive(false);
            var source = go.AddComponent<PlayerAudioSource>();
            var parts = path.Split('/');
            var group = new AudioSourceGroup(go)
            {
                audioType = audioType,
                list = parts[0],
                type = parts[1],
                group = parts[2],
                loop = loop,
                source = go.AddComponent<AudioSource>(),
            };
            // This is the first group in groups, so the Audio extension below returns this group's
            // AudioSource.
            source.UpdateGroupAndSetFirst(group);
            source.groups.Add(group);
            go.SetActive(true);
            return source;
        }

        /// <summary>An audio zone: AudioTrigger, a 4 m trigger box (CompoundTrigger) and the AudioObject with its sound.</summary>
        public static AudioTrigger Zone(string name, Vector3 center, Priority priority, string path)
        {
            var go = Scene.Object(name);
            // The zone is moved to center while still inactive, so its trigger box and looping
            // ambient source are already in place when AudioTrigger first runs.
            go.SetActive(false);
            var zone = go.AddComponent<AudioTrigger>();
            zone.priority = priority;
            var box = Scene.Object("Trigger", go.transform);
            box.AddComponent<BoxCollider>().isTrigger = true;
            box.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
            box.AddComponent<CompoundTrigger>();
            // The sound object is parented to the zone, so it stays inactive until the zone is
            // activated and moves with it.
            Source("AudioObject", AudioType.Ambient, path, go.transform, true).gameObject.AddComponent<AudioObject>();
            go.transform.position = center;
            go.SetActive(true);
            return zone;
        }

        /// <summary>
        /// The museum's soundtrack player: the tracks (catalogue "Music/Soundtrack/name=name", each 5 s), the canvas,
        /// the jukebox the player clicks (a ClickableButton toggling the SoundtrackCanvasManager) at the given
        /// position, and the area around it (SoundtrackExitTrigger, 6 m). The scene's buttons call the managers.
        /// </summary>
        public static SoundtrackManager Jukebox(Vector3 position, params string[] tracks)
        {
            var canvasGo = Scene.Object("SoundtrackCanvas");
            var canvas = canvasGo.AddComponent<Canvas>();
            canvasGo.AddComponent<CanvasGroup>();
            // Button indices are fixed below: 0 play/pause, 1 next, 2 previous, 3 close the
            // player, 4 mute.
            var buttons = new Button[5];
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = Scene.Add<Button>("Button" + i, canvasGo.transform);
            }

            var jukeboxGo = Scene.Object("Jukebox");
            jukeboxGo.SetActive(false);
            jukeboxGo.transform.position = position;
            jukeboxGo.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            // A kinematic Rigidbody is not moved by physics, so the jukebox and its 0.5 m box stay
            // where they are placed.
            jukeboxGo.AddComponent<Rigidbody>().isKinematic = true;
            var screen = jukeboxGo.AddComponent<SoundtrackCanvasManager>().Set("_canvas", canvas);
            jukeboxGo.AddComponent<ClickableButton>().Set("monoBehavioursToToggle", new MonoBehaviour[] { screen })
                .Set("gameObjectsToToggle", new GameObject[0]);

            var managerGo = Scene.Object("SoundtrackManager");
            managerGo.SetActive(false);
            var manager = managerGo.AddComponent<SoundtrackManager>();
            var sources = new PlayerAudioSource[tracks.Length];
            for (int i = 0; i < tracks.Length; i++)
            {
                // Each track's clip is set to 5 s under "Music/Soundtrack/name/name", which only
                // works when Manager was given a matching "Music/Soundtrack/name=name" entry.
                ClipLength("Music/Soundtrack/" + tracks[i] + "/" + tracks[i], 5f);
                // The track sources are children of the inactive manager object, so they stay
                // inactive in the hierarchy even after Source activates them, until managerGo is
                // activated below.
                sources[i] = Source(tracks[i], AudioType.Music, "Music/Soundtrack/" + tracks[i], managerGo.transform);
            }
            manager.Set("canvasManager", screen).Set("_tracks", sources)
                .Set("_currentTrackNameText", Scene.Add<Text>("Title", canvasGo.transform))
                .Set("_volumeSlider", Scene.Add<Slider>("Volume", canvasGo.transform))
                .Set("_progressSliderStatic", Scene.Add<Slider>("Progress", canvasGo.transform))
                .Set("_progressTime", Scene.Add<Text>("Time", canvasGo.transform))
                .Set("_progressRemainingTime", Scene.Add<Text>("Remaining", canvasGo.transform))
                .Set("_playButton", buttons[0]).Set("_nextButton", buttons[1]).Set("_prevButton", buttons[2])
                .Set("_exitButton", buttons[3]).Set("_muteButton", buttons[4])
                .Set("_playPauseImage", Scene.Add<Image>("PlayPause", canvasGo.transform))
                .Set("_pauseImage", new Sprite()).Set("_playImage", new Sprite())
                .Set("_visualizerVideoFrame", Scene.Add<RawImage>("Waveform Video", canvasGo.transform))
                .Set("_visualizerOn", new VideoClip()).Set("_visualizerOff", new VideoClip());
            buttons[0].onClick.AddListener(manager.PlayPause);
            buttons[1].onClick.AddListener(manager.NextSong);
            buttons[2].onClick.AddListener(manager.PreviousSong);
            buttons[3].onClick.AddListener(screen.CloseSoundtrackPlayer);
            buttons[4].onClick.AddListener(manager.Mute);

            var area = Scene.Object("SoundtrackArea");
            area.SetActive(false);
            area.transform.position = position;
            var box = area.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(6f, 6f, 6f);
            area.AddComponent<SoundtrackExitTrigger>().Set("_soundtrackManager", manager);

            // The objects are activated only after every field is set; the area's exit trigger
            // already holds the manager by then.
            foreach (var go in new[] { jukeboxGo, managerGo, area })
            {
                go.SetActive(true);
            }
            return manager;
        }

        public static string Title(this SoundtrackManager manager)
        {
            // This reads whatever text the manager has written to the Title label that Jukebox
            // wired into it.
            return ((Text)manager.Get("_currentTrackNameText")).text;
        }

        public static AudioSource Audio(this PlayerAudioSource source)
        {
            return source.groups[0].source;
        }
    }
}
