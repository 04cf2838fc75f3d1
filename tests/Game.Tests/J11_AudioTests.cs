using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J11_AudioTests : EngineTest
    {
        // Job: the level's audio starts silent and fades up to the settings' master volume; the player walking
        // into an audio zone fades its sound in, walking out fades it away and stops it.
        [Fact]
        public void Zone_sound_fades_in_at_master_volume_and_out_on_leaving()
        {
            AudioScene.Manager("Ambience/Default/Wind=Wind01,Wind02");
            Settings.MasterVolume = 0.8f;
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            var zone = AudioScene.Zone("WindZone", new Vector3(10f, 0f, 0f), Priority.Normal, "Ambience/Default/Wind");
            Driver.Run(6f);
            Assert.Equal(0.8f, AudioListener.volume, 3);
            Assert.False(zone.source.Audio().isPlaying);

            InteractionScene.MoveTo(player, new Vector3(10f, 0f, 0f));
            Driver.Run(3.2f);
            Assert.True(zone.source.Audio().isPlaying);
            Assert.Equal(0.8f, zone.source.Audio().volume, 3);

            InteractionScene.MoveTo(player, Vector3.zero);
            Driver.Run(1.5f);
            Assert.InRange(zone.source.Audio().volume, 0.2f, 0.6f);
            Driver.Run(1.7f);
            Assert.False(zone.source.Audio().isPlaying);
            Assert.Equal(0f, zone.source.Audio().volume);
        }

        // A zone of higher priority silences the lower one it lies in; the lower one comes back only when the
        // player leaves the higher one.
        [Fact]
        public void Higher_priority_zone_owns_the_sound()
        {
            AudioScene.Manager("Ambience/Default/Wind=Wind01", "Ambience/Default/Attic=Attic01");
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            var wind = AudioScene.Zone("WindZone", new Vector3(10f, 0f, 0f), Priority.Normal, "Ambience/Default/Wind");
            // Scenes hold priorities above Normal.
            var attic = AudioScene.Zone("AtticZone", new Vector3(12f, 0f, 0f), (Priority)2, "Ambience/Default/Attic");
            Driver.Run(6f);

            InteractionScene.MoveTo(player, new Vector3(13f, 0f, 0f));
            Driver.Run(3.2f);
            Assert.True(attic.source.Audio().isPlaying);
            InteractionScene.MoveTo(player, new Vector3(11f, 0f, 0f));
            Driver.Run(3.2f);
            Assert.Same(attic, StaticAudio.priorityOwner);
            Assert.True(attic.source.Audio().isPlaying);
            Assert.False(wind.source.Audio().isPlaying);

            InteractionScene.MoveTo(player, new Vector3(9f, 0f, 0f));
            Driver.Run(3.2f);
            Assert.Equal(Priority.Normal, StaticAudio.activeZonePriority);
            Assert.False(attic.source.Audio().isPlaying);
            Assert.True(wind.source.Audio().isPlaying);
            Assert.Equal(1f, wind.source.Audio().volume, 3);
        }

        // A zone the player already stands in when the level starts stays silent; walking out and back in plays it.
        [Fact]
        public void Zone_the_player_starts_in_plays_when_walked_into_again()
        {
            AudioScene.Manager("Ambience/Default/Wind=Wind01");
            var player = InteractionScene.PlainPlayer(new Vector3(10f, 0f, 0f));
            var zone = AudioScene.Zone("WindZone", new Vector3(10f, 0f, 0f), Priority.Normal, "Ambience/Default/Wind");
            Driver.Run(6f);
            Assert.False(zone.source.Audio().isPlaying);

            InteractionScene.MoveTo(player, Vector3.zero);
            Driver.Run(1f);
            InteractionScene.MoveTo(player, new Vector3(10f, 0f, 0f));
            Driver.Run(3.2f);
            Assert.True(zone.source.Audio().isPlaying);

            InteractionScene.MoveTo(player, Vector3.zero);
            Driver.Run(3.2f);
            Assert.False(zone.source.Audio().isPlaying);
        }

        // A group fade up must raise the heard volume while it runs, not only jump at its end; the master
        // modifier fade used by the level events likewise.
        [Fact]
        public void Fades_up_raise_the_volume_while_they_run()
        {
            var manager = AudioScene.Manager("Music/Default/Theme=Theme01");
            AudioScene.ClipLength("Music/Default/Theme/Theme01", 30f);
            var radio = AudioScene.Source("Radio", AudioType.Music, "Music/Default/Theme");
            Driver.Run(2f);

            radio.FadeUpAll(2f, 0.8f);
            Driver.Run(1f);
            float halfway = radio.Audio().volume;
            Assert.InRange(halfway, 0.25f, 0.6f);
            Assert.True(radio.Audio().isPlaying);
            Driver.Run(1.2f);
            Assert.Equal(0.8f, radio.Audio().volume, 3);

            manager.StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Music, AudioCoroutine.FadeDown, 1f, 0.25f));
            Driver.Run(1.2f);
            Assert.Equal(0.2f, radio.Audio().volume, 3);
            manager.StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Music, AudioCoroutine.FadeUp, 2f, 1f));
            Driver.Run(1f);
            Assert.InRange(radio.Audio().volume, 0.4f, 0.6f);
            Driver.Run(1.2f);
            Assert.Equal(0.8f, radio.Audio().volume, 3);
        }

        // The level starts silent, fades up to the settings' master volume, and the options' per-type volumes
        // reach the sources of that type only.
        [Fact]
        public void Settings_volumes_scale_only_their_own_type()
        {
            AudioScene.Manager("Sfx/Default/Door=Creak01", "Music/Default/Theme=Theme01", "Kid/Default/Breath=Breath01");
            Settings.MasterVolume = 0.8f;
            var door = AudioScene.Source("Door", AudioType.Effect, "Sfx/Default/Door");
            var radio = AudioScene.Source("Radio", AudioType.Music, "Music/Default/Theme");
            var breath = AudioScene.Source("Breath", AudioType.Kid, "Kid/Default/Breath");
            Assert.Equal(0f, radio.Audio().volume);
            Driver.Run(2f);
            Assert.Equal(0.8f, AudioListener.volume, 3);
            Assert.Equal(0.8f, radio.Audio().volume, 3);

            var camera = Scene.Add<Camera>("Camera");
            camera.gameObject.AddComponent<AntialiasingAsPostEffect>();
            camera.gameObject.AddComponent<SSAOEffect>();
            camera.gameObject.AddComponent<DepthOfFieldScatter>();
            Scene.Add<AssetManager>("AssetManager").mainCamera = camera;
            Settings.EffectsVolume = 0.5f;
            Settings.MusicVolume = 0.25f;
            new SettingsMenu().ApplySettingsToScene();

            Assert.Equal(0.4f, door.Audio().volume, 3);
            Assert.Equal(0.2f, radio.Audio().volume, 3);
            Assert.Equal(0.8f, breath.Audio().volume, 3);
        }

        // A footstep plays the group named after the ground's GroundType; without a GroundType, or without a
        // group of that name, it plays the Default ground's group.
        [Fact]
        public void Footstep_falls_back_to_the_Default_ground()
        {
            // The Carpet group comes first, as the catalogue's own fallback would take the first group.
            AudioScene.Manager("Interactive/Footsteps/Carpet=StepCarpet01", "Interactive/Footsteps/Default=StepPlain01");
            var rig = PlayerRig.Build();
            var feet = Scene.Object("Footsteps");
            feet.SetActive(false);
            var foot = Scene.Object("LeftFoot", feet.transform);
            foot.AddComponent<SphereCollider>().isTrigger = true;
            foot.GetComponent<SphereCollider>().radius = 0.1f;
            var step = foot.AddComponent<ImpactSoundTrigger>();
            feet.AddComponent<ImpactObjectController>().type = "Footsteps";
            feet.transform.parent = rig.Player.transform;
            feet.transform.localPosition = new Vector3(0f, 0.05f, 0f);
            feet.SetActive(true);
            Ground("Rug", 5f).AddComponent<GroundType>();
            Ground("Boards", 10f);
            Ground("Puddle", 15f).AddComponent<GroundType>().type = GroundTypeEnum.NONE;
            // Walking: a held key keeps the kid from counting as idle.
            Driver.SetKey(KeyCode.W, true);

            var heard = new System.Collections.Generic.List<string>();
            foreach (var x in new[] { 5f, 10f, 15f })
            {
                rig.Player.transform.position = new Vector3(x, 0f, 0f);
                Driver.Run(0.1f);
                heard.Add(step.GetComponent<AudioSource>().clip.name);
            }
            Assert.Equal(new[] { "StepCarpet01", "StepPlain01", "StepPlain01" }, heard);
        }

        // An ambience plays one of its sources and, the overlap before that clip ends, crossfades to another.
        [Fact]
        public void Ambience_crossfades_to_another_source_before_the_clip_ends()
        {
            AudioScene.Manager("Ambience/Default/Rain=Rain01", "Ambience/Default/Creaks=Creaks01");
            AudioScene.ClipLength("Ambience/Default/Rain/Rain01", 4f);
            AudioScene.ClipLength("Ambience/Default/Creaks/Creaks01", 4f);
            var go = Scene.Object("Ambience");
            go.SetActive(false);
            var sources = new System.Collections.Generic.List<PlayerAudioSource>
            {
                AudioScene.Source("Rain", AudioType.Ambient, "Ambience/Default/Rain", go.transform),
                AudioScene.Source("Creaks", AudioType.Ambient, "Ambience/Default/Creaks", go.transform),
            };
            go.AddComponent<AmbiencePlayer>().Set("sources", sources).Set("volumeRange", 0f).Set("pitchRange", 0f)
                .Set("changeOverlap", 1f);
            go.SetActive(true);
            Driver.Run(2f);

            var first = sources.Find(s => s.Audio().isPlaying);
            var second = sources.Find(s => s != first);
            Assert.False(second.Audio().isPlaying);
            Assert.Equal(0.85f, first.Audio().volume, 3);
            Driver.Run(1.5f);
            Assert.True(first.Audio().isPlaying);
            Assert.True(second.Audio().isPlaying);
            Driver.Run(1f);
            Assert.False(first.Audio().isPlaying);
            Assert.Equal(0.85f, second.Audio().volume, 3);
        }

        static GameObject Ground(string name, float x)
        {
            var ground = Scene.Object(name);
            ground.transform.position = new Vector3(x, 0.01f, 0f);
            ground.AddComponent<BoxCollider>().size = new Vector3(2f, 0.02f, 2f);
            return ground;
        }
    }
}
