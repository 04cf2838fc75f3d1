/*
 * Covers the main menu: the gamma screen on a first start, then the entries, which the pointer and
 * arrow keys move through, with Quit ending the game. New Story loads the prologue behind a fade,
 * taking a key only once the load is ready. Chapter Select locks chapters until saved progress
 * unlocks them, and starting over asks for confirmation first. Progress is saved through BootScene
 * and the engine is restarted on the same DataRoot, so the menu reads it back as on a new launch.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J02_MainMenuTests : EngineTest
    {
        /// <summary>
        /// These are the entries in their drawn order. On a first start there is no Continue row,
        /// so Options is the third entry but stands in the fourth row.
        /// </summary>
        static readonly string[] Entries = { "New Story", "Chapter Select", "Options", "Quit" };

        [Fact]
        public void FirstStartShowsTheGammaScreenThenTheEntriesThatThePointerAndTheKeysMoveThroughAndQuitEnds()
        {
            BootScene.Menu();
            Assert.Equal(new[] { "OK" }, Driver.GuiText);

            // Return leaves the gamma screen; the first four texts are then the entries, with New
            // Story in focus.
            BootScene.Press(KeyCode.Return);
            Assert.Equal(Entries, Driver.GuiText.Take(4));
            Assert.Equal(new[] { "New Story" }, Driver.GuiHighlighted);

            // The entries stand in a column from 0.4 of the screen down, 128 by 30 px and 50 px apart, the first
            // row kept for Continue: the pointer onto the middle of the fourth, Options, takes the focus there.
            Driver.SetPointer(Screen.width * 0.3f + 64f, Screen.height - (Screen.height * 0.4f + 3 * 50f + 15f));
            // For Options, the middle point is 0.3 of the width plus 64 px across, and 0.4 of the
            // height plus 3 × 50 + 15 px down. The pointer y is that height subtracted from the
            // screen height, because pointer y counts from the bottom.
            Driver.Step(2);
            Assert.Equal(new[] { "Options" }, Driver.GuiHighlighted);
            // Off the column the focus stays for the keys to move on.
            Driver.SetPointer(0f, 0f);
            // UpArrow moves from Options to the entry above it. Return opens its chapter list, and
            // Escape closes the list again.
            BootScene.Press(KeyCode.UpArrow);
            Assert.Equal(new[] { "Chapter Select" }, Driver.GuiHighlighted);
            BootScene.Press(KeyCode.Return);
            Assert.Contains("Chapter 1", Driver.GuiText);
            BootScene.Press(KeyCode.Escape);
            Assert.DoesNotContain("Chapter 1", Driver.GuiText);

            Driver.PressGuiButton("Quit");
            Driver.Step(2);
            Assert.True(Driver.QuitRequested);
        }

        [Fact]
        public void NewStoryLoadsThePrologueBehindAFadeOnceAKeyFollowsTheLoad()
        {
            // The first Return leaves the gamma screen and the second starts the focused New
            // Story, after which the menu draws nothing.
            BootScene.Menu();
            BootScene.Press(KeyCode.Return);
            BootScene.Press(KeyCode.Return);
            Assert.Empty(Driver.GuiText);

            Driver.Run(0.8f);
            Assert.True(GameObject.Find("iTween Camera Fade").GetComponent<GUITexture>().color.a > 0.9f);

            // A key before the load is ready is not taken.
            BootScene.Press(KeyCode.Space, 1f);
            Assert.Equal(LevelNameConverter.MainMenuName, Driver.LoadedLevel);

            BootScene.Press(KeyCode.Space);
            // The second Space comes once the load is ready and brings in Level00.
            Assert.Equal("Level00", Driver.LoadedLevel);
        }

        [Fact]
        public void ChapterSelectUnlocksTheChaptersOfTheProgressAndAChapterStartsFromAProfileMadeForIt()
        {
            BootScene.Menu();
            BootScene.Press(KeyCode.Return);
            BootScene.Click("Chapter Select");
            // Locked: drawn, but a click starts nothing (the menu stays, no fade).
            BootScene.Click("Chapter 2", 2f);
            Assert.Contains("Chapter 2", Driver.GuiText);
            Assert.DoesNotContain("Continue Story", Driver.GuiText);

            // The volume and an owl are set before progress is saved at Level02. The restart reads
            // that profile back, so Continue Story becomes the first entry.
            Settings.MasterVolume = 0.25f;
            Inventory.AddItem(InventoryItem.Level2Owl);
            BootScene.SaveProgressAtLevel02();
            BootScene.Restart(DataRoot);
            BootScene.LevelsHoldAnInventory();
            Assert.Equal(new[] { "Continue Story" }, Driver.GuiText.Take(1));
            BootScene.Click("Chapter Select");
            BootScene.Click("Chapter 2");
            BootScene.FinishLoading();

            Assert.Equal("Level02", Driver.LoadedLevel);
            GameStateSerializer.Data saved = BootScene.Saved();
            // The chapter's profile records Level02 as current and the two earlier levels as
            // completed. It holds no items even though the owl was held, and it keeps the 0.25
            // volume.
            Assert.Equal(GameLevel.Level02, saved.gameProgress.currentLevel);
            Assert.Equal(new[] { GameLevel.Level00, GameLevel.Level01 }, saved.gameProgress.completedMainLevels);
            Assert.Empty(saved.inventoryItems);
            Assert.Equal(0.25f, saved.settings.Get("masterVolume"));
            // The chapter begins holding what its saved state holds, not the old profile's items.
            Driver.Run(0.1f);
            Assert.Empty(Inventory.Items);
        }

        [Fact]
        public void NewStoryWithProgressAsksFirstAndStartsOverKeepingTheUnlockedChapters()
        {
            BootScene.Menu();
            BootScene.Press(KeyCode.Return);
            Inventory.AddItem(InventoryItem.Level3SquareKey);
            BootScene.SaveProgressAtLevel02();
            BootScene.Restart(DataRoot);
            BootScene.LevelsHoldAnInventory();

            // Cancel leaves the progress alone and returns to the menu with Continue Story.
            BootScene.Click("New Story");
            BootScene.Click("Cancel");
            Assert.Contains("Continue Story", Driver.GuiText);

            BootScene.Click("New Story");
            Assert.Contains("Reset progress and start a new story", Driver.GuiText);
            BootScene.Click("Reset progress and start a new story");
            BootScene.FinishLoading();

            Assert.Equal("Level00", Driver.LoadedLevel);
            GameProgress saved = BootScene.Saved().gameProgress;
            // Starting over clears the current and completed levels. The persistent list keeps
            // Level00 and Level01, so those chapters stay unlocked, and the square key held before
            // is gone.
            Assert.Equal(GameLevel.Level00, saved.currentLevel);
            Assert.Empty(saved.completedMainLevels);
            Assert.Equal(new[] { GameLevel.Level00, GameLevel.Level01 }, saved.persistentCompletedMainLevels);
            Driver.Run(0.1f);
            Assert.Empty(Inventory.Items);
        }
    }
}
