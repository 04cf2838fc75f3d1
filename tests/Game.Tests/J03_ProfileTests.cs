/*
 * Checks that the player profile survives a restart. The first menu boot writes the profile file
 * and puts the same text in PlayerPrefs under "profile". A Restart on the same DataRoot then reads
 * back progress, settings, key bindings and trophy strings. Each case starts from
 * BootScene.Menu(), changes some state, and then either restarts or reads the saved data directly
 * through BootScene.Saved() or GameFileSerializer.LoadProfile. Further cases cover Continue
 * loading the saved level with its inventory, a deleted file being rebuilt, a corrupt file, a
 * gamma confirmation saving only settings, and how long the saving indicator stays up.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J03_ProfileTests : EngineTest
    {
        [Fact]
        public void FirstStartSavesTheProfileAndTheNextStartRestoresProgressSettingsBindingsAndAchievements()
        {
            BootScene.Menu();
            Assert.True(File.Exists(BootScene.ProfilePath));
            // The file text and the PlayerPrefs string under "profile" are expected to be the same
            // text.
            Assert.Equal(File.ReadAllText(BootScene.ProfilePath), PlayerPrefs.GetString("profile"));
            // This log line marks a fresh profile; after the restart below it must not appear
            // again.
            Assert.Contains("CREATING NEW PROFILE: profile", Driver.Log);

            Settings.MasterVolume = 0.25f;
            Settings.ShowSubtitles = false;
            KeybindingsMapper.SetKeybinding(KeyCode.J, KeybindingsMapper.Action.Jump);
            TrophiesPS4.SetString("Drawings01");
            // Volume, subtitles, the Jump binding and the trophy string are all changed before
            // this one save, so a single save has to carry every one of them to disk.
            BootScene.SaveProgressAtLevel02();

            // Restart reuses DataRoot, so the new start reads the profile written above.
            BootScene.Restart(DataRoot);
            Assert.DoesNotContain("CREATING NEW PROFILE: profile", Driver.Log);
            Assert.Equal(GameLevel.Level02, GameProgress.currentProgress.currentLevel);
            // Saving at Level02 records Level00 and Level01 as completed main levels, in that
            // order.
            Assert.Equal(new[] { GameLevel.Level00, GameLevel.Level01 }, GameProgress.currentProgress.completedMainLevels);
            Assert.Equal(0.25f, Settings.MasterVolume);
            Assert.False(Settings.ShowSubtitles);
            Assert.Equal(KeyCode.J, KeybindingsMapper.GetKeyCodeFromAction(KeybindingsMapper.Action.Jump));
            Assert.True(TrophiesPS4.HasKey("Drawings01"));
        }

        [Fact]
        public void ContinueLoadsTheSavedChapterAndRestoresItsInventoryThere()
        {
            BootScene.Menu();
            BootScene.Press(KeyCode.Return);
            Inventory.AddItem(InventoryItem.Level2Owl);
            BootScene.SaveProgressAtLevel02();

            BootScene.Restart(DataRoot);
            // Called after the restart and before Continue is chosen, so it applies to the level
            // that Continue then loads.
            BootScene.LevelsHoldAnInventory();
            // With a saved profile, Continue Story is the only highlighted entry, so the single
            // Return below chooses it.
            Assert.Equal(new[] { "Continue Story" }, Driver.GuiHighlighted);
            BootScene.Press(KeyCode.Return);
            BootScene.FinishLoading();

            Assert.Equal("Level02", Driver.LoadedLevel);
            Assert.Equal(new[] { InventoryItem.Level2Owl }, Inventory.Items);
        }

        [Fact]
        public void AMissingProfileFileIsMadeAgainFromDefaults()
        {
            BootScene.Menu();
            BootScene.SaveProgressAtLevel02();
            // Only the file is deleted; the PlayerPrefs copy is left in place.
            File.Delete(BootScene.ProfilePath);

            BootScene.Restart(DataRoot);
            Assert.True(File.Exists(BootScene.ProfilePath));
            // Both the rebuilt file and the live progress are back at Level00, even though the
            // PlayerPrefs copy still holds the Level02 save.
            Assert.Equal(GameLevel.Level00, BootScene.Saved().gameProgress.currentLevel);
            Assert.Equal(GameLevel.Level00, GameProgress.currentProgress.currentLevel);
        }

        [Fact]
        public void ACorruptProfileLoadsAsInvalidAndIsLeftAsItIs()
        {
            BootScene.Menu();
            File.WriteAllText(BootScene.ProfilePath, "{ not a profile");
            // The log is cleared here so the error checked below can only come from this load.
            Driver.ClearLog();

            GameFileSerializer.Profile profile = GameFileSerializer.LoadProfile("profile");
            Assert.False(profile.isValid);
            Assert.Contains(Driver.Log, line => line.StartsWith("Error: "));
            // The broken text is still in the file, so a failed load does not rewrite it.
            Assert.Equal("{ not a profile", File.ReadAllText(BootScene.ProfilePath));
        }

        [Fact]
        public void ConfirmingTheGammaSavesTheSettingsButNotTheUnsavedProgress()
        {
            BootScene.Menu();
            // The level is changed in memory only, with no save call, before Return confirms the
            // gamma.
            GameProgress.currentProgress.currentLevel = GameLevel.Level03;
            BootScene.Press(KeyCode.Return);

            GameStateSerializer.Data saved = BootScene.Saved();
            Assert.True((bool)saved.settings.Get("gammaAdjustedAtMainMenu"));
            // The saved level is still Level00, so the gamma save wrote the settings but not the
            // in-memory Level03.
            Assert.Equal(GameLevel.Level00, saved.gameProgress.currentLevel);
        }

        [Fact]
        public void ASaveShowsTheSavingIndicatorForItsTimeThenItFades()
        {
            BootScene.Menu();
            var indicator = new GameObject("Saving Indicator");
            // The object is built inactive so the texture field is set before the component
            // becomes active.
            indicator.SetActive(false);
            indicator.AddComponent<SavingIndicatorRenderer>().Set("indicatorTexture", new Texture2D(1, 1));
            indicator.SetActive(true);
            // One step with no save yet must show no text starting with "Saving".
            Driver.Step();
            Assert.DoesNotContain(Driver.GuiText, t => t.StartsWith("Saving"));

            GameFileSerializer.SaveCurrentGame();
            // 3.5 s after the save the indicator still shows; 2 s later, 5.5 s in, it has gone.
            Driver.Run(3.5f);
            Assert.Contains(Driver.GuiText, t => t.StartsWith("Saving"));
            Driver.Run(2f);
            Assert.DoesNotContain(Driver.GuiText, t => t.StartsWith("Saving"));
        }
    }
}
