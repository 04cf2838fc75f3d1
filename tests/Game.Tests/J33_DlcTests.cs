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
