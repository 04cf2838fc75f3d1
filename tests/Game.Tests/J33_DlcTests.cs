using StandIn;
using UnityEngine;
using Xunit;
using DollHouse = Game.Tests.EndLevelsScene.DollHouse;

namespace Game.Tests
{
    public class J33_DlcTests : EngineTest
    {
        // Job: the basement doll clicked solves the room: its mood turns cozy, and five seconds later the level
        // saves the solved room, its mood and where it was solved; Load Last Checkpoint brings all of it back,
        // with the objects the level turns on after the basement.
        [Fact]
        public void ASolvedDollRoomIsSavedAndRestored()
        {
            var d = DollHouse.Build();
            Driver.Run(0.5f);
            Assert.Equal(0f, d.Cozy.intensity);
            Assert.Equal(1f, d.Scary.intensity);
            EarlyLevelsScene.Click();
            Assert.False(d.Doll.gameObject.activeSelf);
            Assert.True(d.SolvedLamp.activeSelf);
            Assert.True(d.AfterBasement.activeSelf);
            Driver.Run(5.5f);
            Assert.Equal(1f, d.Cozy.intensity, 2);
            Assert.Equal(0f, d.Scary.intensity);
            var saved = BootScene.Saved();
            Assert.Equal(GameLevel.LevelDlc, saved.gameProgress.currentLevel);
            Assert.True(saved.levelDlcState.basementCompleted);
            Assert.False(saved.levelDlcState.atticCompleted);
            Assert.Equal(LevelDLCSerialization.RoomState.Cozy, saved.levelDlcState.roomStates.Find(r => r.type == LevelDLCSerialization.RoomType.Basement).state);

            EarlyLevelsScene.WalkTo(d.Rig, new Vector3(5f, 0f, 5f));
            Levels34Scene.LoadLastCheckpoint(() => d = DollHouse.Build());
            Assert.True(d.Basement.EventCompleted);
            Assert.False(d.Doll.gameObject.activeSelf);
            Assert.True(d.SolvedLamp.activeSelf);
            Assert.True(d.AfterBasement.activeSelf);
            Assert.Equal(1f, d.Cozy.intensity);
            Assert.Equal(Vector3.zero, d.Rig.Player.transform.position);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        // A save made for the bonus level before any of it was played (the chapter's generated profile: no room
        // states) loads as a fresh level: nothing solved, every room scary, and the doll still solves its room.
        [Fact]
        public void ASaveWithNoDollStateLoadsAFreshLevel()
        {
            var d = DollHouse.Build();
            Driver.Run(0.5f);
            GameFileSerializer.SaveGame(ProfileGenerator.GenerateLevelDlcProfile(GameFileSerializer.GetCurrentGameState()));

            Levels34Scene.LoadLastCheckpoint(() => d = DollHouse.Build());
            Driver.Run(0.5f);
            Assert.False(d.Basement.EventCompleted);
            Assert.True(d.Doll.gameObject.activeSelf);
            Assert.Equal(1f, d.Scary.intensity);
            Assert.Equal(0f, d.Cozy.intensity);
            EarlyLevelsScene.Click();
            Driver.Run(5.5f);
            Assert.Equal(1f, d.Cozy.intensity, 2);
            Assert.True(BootScene.Saved().levelDlcState.basementCompleted);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void AFlashbackThatRunsOnEnableAtLoadIsSeenOnce()
        {
            InteractionScene.Player();
            var stage = Scene.Add<MeshRenderer>("Flash stage");
            stage.sharedMaterials = new[] { new Material((Shader)null) };
            var before = Scene.Object("Attic before");
            var go = EarlyLevelsScene.Inactive("Flashback");
            var flashback = go.AddComponent<LevelDLC_Event_Generic_Flashback>();
            flashback.flashbackMaterial = new Material((Shader)null);
            flashback.flashes.Add(new LevelDLC_Event_Generic_Flashback.FlashStage { objects = { stage.gameObject } });
            flashback.Set("firstStageObjects", new[] { before }).Set("finalStageObjects", new GameObject[0]);
            flashback.Set("triggerType", System.Enum.Parse(flashback.Get("triggerType").GetType(), "OnEnable"));
            go.SetActive(true);
            Driver.Run(0.5f);
            Assert.True(stage.enabled);
            Driver.Run(2.5f);
            Assert.False(before.activeSelf);
            Assert.False(stage.enabled);
            go.SetActive(false);
            go.SetActive(true);
            Driver.Run(0.5f);
            Assert.False(stage.enabled);
        }

        // The kitchen doll (its windows shut) clicked as soon as the radio plays, before it has jumped down, still
        // solves the kitchen: the doll goes to the inventory and the level marks the kitchen done.
        [Fact]
        public void TheKitchenDollPickedUpBeforeItJumpsDownStillSolvesTheKitchen()
        {
            var d = DollHouse.Build();
            var kitchen = GameObject.Find("Event Doll Kitchen");
            kitchen.transform.position = new Vector3(10f, 1f, 0f);
            var zone = kitchen.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = Vector3.one * 4f;
            var ev = kitchen.GetComponent<LevelDLC_Event_Doll_Kitchen>();
            foreach (var field in typeof(LevelDLC_Event_Doll_Kitchen).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
            {
                if (field.FieldType.IsArray)
                {
                    field.SetValue(ev, System.Array.CreateInstance(field.FieldType.GetElementType(), 0));
                }
            }
            var audios = ev.Get("audios");
            foreach (var field in audios.GetType().GetFields())
            {
                field.SetValue(audios, field.FieldType == typeof(AmbiencePlayer) ? (object)EarlyLevelsScene.Ambience(field.Name, true) : EarlyLevelsScene.Sound(field.Name));
            }
            var doll = EndLevelsScene.Button("Cat doll", 11f);
            doll.gameObject.AddComponent<Animator>();
            foreach (var snow in new[] { "window1Snow", "window2Snow" })
            {
                ev.Set(snow, Scene.Add<MeshCollider>("Snow", Scene.Object(snow).transform).transform.parent.gameObject);
            }
            ev.Set("catDoll", doll).Set("radio", EndLevelsScene.Button("Radio", 10f)).Set("interactableRadioMaterial", new Material((Shader)null))
                .Set("window1", EarlyLevelsScene.Door("Window 1", new Vector3(9f, 1f, 5f))).Set("window2", EarlyLevelsScene.Door("Window 2", new Vector3(11f, 1f, 5f)))
                .Set("chair", Levels34Scene.Target("Chair", new Vector3(12f, 0.5f, 3f))).Set("window2SnowBlockPushableCollider", Scene.Add<BoxCollider>("Snow block"))
                .Set("dripParticles", Scene.Add<ParticleSystem>("Drips"));
            Scene.Object("Event Mom Kitchen Flash");
            ev.enabled = true;

            EarlyLevelsScene.WalkTo(d.Rig, new Vector3(10f, 0f, 0f));
            Driver.Run(1.5f);
            EndLevelsScene.ClickAt(d.Rig, 10f);
            EndLevelsScene.ClickAt(d.Rig, 11f);
            Assert.False(doll.gameObject.activeSelf);
            Driver.Run(6f);
            Assert.True(ev.EventCompleted);
            Assert.Contains(InventoryItem.LevelDlcDollKitchen, Inventory.Items);
            Assert.True(d.Saver.CurrentLevelState.kitchenCompleted);
        }

        // Job: at the end the bunny doll clicked starts the mother's carry: the kid is held still in her arms for her
        // clip, then the screen fades and the credits load.
        [Fact]
        public void TheBunnyDollStartsTheEndingAndTheCreditsFollow()
        {
            var rig = EarlyLevelsScene.Level(LevelNameConverter.LevelDlcName);
            var ending = DollHouse.Ending(rig);
            Driver.Run(0.5f);
            EarlyLevelsScene.Click();
            Driver.Run(1f);
            Assert.True(ending.EventCompleted);
            Assert.Equal("Kid Attach", rig.Player.transform.parent.name);
            Assert.True(rig.Body.isKinematic);
            Assert.False(rig.Motor.canControl.NoneSet());
            Assert.True(rig.Player.GetComponent<Animation>().IsPlaying("DLCending"));
            Driver.Run(3f);
            Assert.Equal(LevelNameConverter.LevelDlcName, Driver.LoadedLevel);
            Driver.Run(1.5f);
            Assert.Equal("_Credits", Driver.LoadedLevel);
        }
    }
}
