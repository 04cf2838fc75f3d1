using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J34_MuseumTests : EngineTest
    {
        static readonly string[] AllDrawings =
        {
            "Level01_achievement_drawings_completed", "Level02_achievement_drawings_completed", "Level03_achievement_drawings_completed",
            "Level04_achievement_drawings_completed", "LevelDLC_achievement_drawings_completed",
        };

        public J34_MuseumTests()
        {
            Pajamas.HasUnlockedMuseumPajama = false;
            TrophiesPS4.achievementData = new List<string>();
        }

        public override void Dispose()
        {
            Pajamas.HasUnlockedMuseumPajama = false;
            TrophiesPS4.achievementData = new List<string>();
            base.Dispose();
        }

        static void Press(string caption)
        {
            Driver.PressGuiButton(caption);
            Driver.Step(2);
        }

        /// <summary>A left click on an options selector: it steps on with the mouse button's release.</summary>
        static void ClickSelector(string caption)
        {
            Driver.SetMouseButton(0, true);
            Driver.Step();
            Driver.SetMouseButton(0, false);
            Press(caption);
        }

        static PlayerRig Museum()
        {
            var rig = EarlyLevelsScene.Level("LevelMuseum");
            Object.FindObjectOfType<Pajamas>().MuseumPajama = new Pajamas.PajamasPair { name = "Museum", pajamas = new Texture2D(1, 1) { name = "MuseumSuit" } };
            Scene.Add<AchievementDrawings>("AchievementDrawings");
            Driver.Step(5);
            return rig;
        }

        static void OpenPajamaOptions()
        {
            MenuScene.OpenPauseMenu();
            Press("Options");
            Press("General");
        }

        // Job: with every level's drawings found, the museum's chest opens when the player comes near; the pajama
        // clicked in it is unlocked and saved; the options menu then offers it and the kid wears it.
        [Fact]
        public void ChestOpensThePajamaIsUnlockedSavedAndWorn()
        {
            var rig = Museum();
            TrophiesPS4.achievementData.AddRange(AllDrawings);
            var chest = MuseumScene.PajamaChest(MuseumScene.Ahead(rig, 0.6f), new Vector3(0f, 0f, 5f));
            var lid = (DoorBehaviour)chest.Get("_chestDoorBehaviour");
            Driver.Run(1f);
            Assert.Equal(GameLevel.LevelMuseum, BootScene.Saved().gameProgress.currentLevel);
            Assert.True(lid.IsLocked);

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 4.5f));
            EarlyLevelsScene.WalkTo(rig, Vector3.zero);
            Assert.False(lid.IsLocked);
            EarlyLevelsScene.Click();
            Assert.True(Pajamas.HasUnlockedMuseumPajama);
            Assert.False(((MeshRenderer)chest.Get("_pajamaRenderer")).enabled);
            Assert.True(BootScene.Saved().hasUnlockedMuseumPajama);

            OpenPajamaOptions();
            ClickSelector("Default");
            Assert.Contains("Museum", Driver.GuiText);
            Assert.Equal(1, Settings.PajamasType);
            Assert.Equal("MuseumSuit", PersistentSingleton<Pajamas>.Instance.KidSuit.mainTexture.name);
        }

        // Without every level's drawings the chest stays locked, its pajama cannot be taken, and the options
        // offer only the base pajamas: the museum pajama cannot be worn.
        [Fact]
        public void WithoutAllDrawingsThePajamaStaysLockedAndCannotBeWorn()
        {
            var rig = Museum();
            TrophiesPS4.achievementData.AddRange(AllDrawings);
            TrophiesPS4.achievementData.Remove("LevelDLC_achievement_drawings_completed");
            var chest = MuseumScene.PajamaChest(MuseumScene.Ahead(rig, 0.6f), new Vector3(0f, 0f, 5f));
            Driver.Run(1f);
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 4.5f));
            EarlyLevelsScene.WalkTo(rig, Vector3.zero);
            EarlyLevelsScene.Click();
            Assert.True(((DoorBehaviour)chest.Get("_chestDoorBehaviour")).IsLocked);
            Assert.False(Pajamas.HasUnlockedMuseumPajama);

            OpenPajamaOptions();
            ClickSelector("Default");
            Assert.Contains("Default", Driver.GuiText);
            Assert.Equal(0, Settings.PajamasType);
            Assert.Null(PersistentSingleton<Pajamas>.Instance.KidSuit.mainTexture);
        }

        // A pajama unlocked in an earlier session comes back with the profile: the chest is found open and
        // emptied, and the options still offer the pajama.
        [Fact]
        public void AnUnlockedPajamaIsRestoredWithTheProfile()
        {
            Museum();
            PersistentSingleton<Pajamas>.Instance.UnlockMuseumPajama();
            Pajamas.HasUnlockedMuseumPajama = false;

            Driver.Reset(DataRoot);
            var rig = Museum();
            Assert.True(Pajamas.HasUnlockedMuseumPajama);
            var chest = MuseumScene.PajamaChest(MuseumScene.Ahead(rig, 0.6f), new Vector3(0f, 0f, 5f));
            Driver.Run(1f);
            Assert.False(((DoorBehaviour)chest.Get("_chestDoorBehaviour")).IsLocked);
            Assert.False(((MeshRenderer)chest.Get("_pajamaRenderer")).enabled);

            OpenPajamaOptions();
            ClickSelector("Default");
            Assert.Contains("Museum", Driver.GuiText);
        }

        // Job: the commentary teddies show only while developer commentary is on; a clicked teddy says its lines
        // in order, each subtitle for its time and a pause after it.
        [Fact]
        public void CommentaryTeddySaysItsLinesWhileCommentaryIsOn()
        {
            var rig = Museum();
            var enabler = Scene.Object("Commentary");
            enabler.SetActive(false);
            var teddy = Scene.Object("CommentaryTeddy", enabler.transform);
            teddy.transform.position = MuseumScene.Ahead(rig, 0.6f);
            teddy.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            teddy.AddComponent<Rigidbody>().isKinematic = true;
            teddy.AddComponent<Animator>();
            Scene.Add<SkinnedMeshRenderer>("Mesh", teddy.transform);
            teddy.AddComponent<MuseumCommentary>().Set("_voiceID0", MuseumCommentary.MuseumVoiceID.VA_Museum_Teddy_01)
                .Set("_voiceID1", MuseumCommentary.MuseumVoiceID.VA_Museum_Teddy_02);
            enabler.AddComponent<CommentaryEnabler>();
            enabler.SetActive(true);
            Driver.Run(0.5f);
            Assert.False(teddy.activeSelf);

            Settings.ShowCommentary = true;
            Driver.Run(0.5f);
            Assert.True(teddy.activeSelf);
            EarlyLevelsScene.Click();
            Driver.Run(0.5f);
            Assert.Contains(TextScene.Shown(), t => t.StartsWith("Museum commentary, part 1."));
            Driver.Run(5f);
            Assert.Contains(TextScene.Shown(), t => t.StartsWith("Museum commentary, part 2."));
            Assert.DoesNotContain(TextScene.Shown(), t => t.StartsWith("Museum commentary, part 1."));
        }

        // The old ending's room loads its scene beside the museum; walking in fades out and starts that cutscene
        // with the player at its start; when the cutscene reports its end the player is back in the museum.
        [Fact]
        public void TheOldEndingPlaysInItsSceneAndReturnsThePlayer()
        {
            var rig = Museum();
            Level06_Hellge hellge = null;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => hellge = MuseumScene.OldEndingScene();
            var back = Scene.Object("Museum Return").transform;
            back.position = new Vector3(-3f, 0f, 2f);
            var room = EarlyLevelsScene.Zone<MuseumOldEndingSequence>("Old Ending Room", new Vector3(0f, 1f, 8f));
            room.Set("_oldEndingScene", "Level06_OldEnding").Set("_playerReturnPosition", back);
            room.gameObject.SetActive(true);
            Driver.Run(0.5f);
            Assert.NotNull(hellge);
            Assert.Equal("LevelMuseum", Driver.LoadedLevel);

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 8f));
            Driver.Run(2.5f);
            Assert.Equal(new Vector3(15f, 0f, 15f), rig.Player.transform.position);
            Driver.Run(1.5f);
            Assert.True(hellge.hellge.activeSelf);

            // The cutscene's last animation event.
            hellge.TriggerEventOnComplete();
            Assert.Equal(back.position, rig.Player.transform.position);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }
    }
}
