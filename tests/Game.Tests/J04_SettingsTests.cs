/*
 * Checks the options menu opened from the main menu and from the pause menu. It covers switching
 * tabs, cycling the resolution and confirming it with Apply, stepping the quality level, leaving
 * with Escape or Back without saving, and Defaults resetting one tab. Press and Key act on a
 * button caption or a key and then step two frames, so the menu has handled the input before
 * anything is asserted. Cases about lasting values end with a Restart on DataRoot and read
 * Settings back from the profile.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J04_SettingsTests : EngineTest
    {
        /// <summary>
        /// Caption of the resolution button while 1920x1080 at 60 Hz is the chosen mode.
        /// </summary>
        const string FullHd = "1920:1080@60Hz (16:9)";

        static void Press(string caption)
        {
            Driver.PressGuiButton(caption);
            // Two frames pass after the press so the following assertions see the menu after it
            // handled the input.
            Driver.Step(2);
        }

        static void Key(KeyCode key)
        {
            Driver.PressKey(key);
            Driver.Step(2);
        }

        [Fact]
        public void MainMenuOptionsShowTheirTabsApplyAResolutionAndANewStartHasIt()
        {
            BootScene.Menu();
            // Return confirms the gamma screen first, as in the gamma case of the profile tests.
            BootScene.Press(KeyCode.Return);
            Press("Options");
            Assert.Contains("Fullscreen", Driver.GuiText);
            Press("Audio");
            Assert.Contains("Master Volume", Driver.GuiText);
            Press("Controls");
            Assert.Contains("Move Forward", Driver.GuiText);
            Press("General");
            Assert.Contains("Subtitles", Driver.GuiText);
            Press("Video");

            // The resolution steps on from the last mode to the first; Apply shows once it differs.
            Press(FullHd);
            Assert.Contains("800:600@60Hz (4:3)", Driver.GuiText);
            Press("Apply");
            // Apply sets both the screen and the Settings value to 800x600, and the Apply button
            // hides again.
            Assert.Equal(800, Screen.width);
            Assert.Equal(600, Settings.Resolution.height);
            Assert.DoesNotContain("Apply", Driver.GuiText);

            Press("Back");
            Assert.Contains("New Story", Driver.GuiText);
            Assert.DoesNotContain("Fullscreen", Driver.GuiText);
            // Going back through Options must not have logged any exception.
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));

            // The applied mode was saved: the new start reads 800x600 and the button caption shows
            // it.
            BootScene.Restart(DataRoot);
            Assert.Equal(800, Settings.Resolution.width);
            Assert.Equal(600, Settings.Resolution.height);
            Press("Options");
            Assert.Contains("800:600@60Hz (4:3)", Driver.GuiText);
        }

        [Fact]
        public void EscapeLeavesTheMainMenuOptionsWithoutSavingThem()
        {
            BootScene.Menu();
            BootScene.Press(KeyCode.Return);
            Press("Options");
            // Enter leaves the tabs for the tab's first row, Down moves to the quality row, Enter steps it.
            Key(KeyCode.Return);
            Key(KeyCode.DownArrow);
            Key(KeyCode.Return);
            Assert.Contains("Ultra", Driver.GuiText);
            // Escape discards the stepped value, so after the restart the quality level is 4
            // rather than the Ultra shown here.
            BootScene.Press(KeyCode.Escape);
            Assert.Contains("New Story", Driver.GuiText);

            BootScene.Restart(DataRoot);
            Assert.Equal(4, Settings.GraphicsQualityLevel);
        }

        [Fact]
        public void AResolutionChosenWithoutApplyIsDroppedOnBack()
        {
            MenuScene.Level();
            Driver.Run(1f);
            MenuScene.OpenPauseMenu();
            Press("Options");
            Press(FullHd);
            // Choosing a mode only offers Apply; neither the screen nor the setting has changed
            // yet.
            Assert.Contains("Apply", Driver.GuiText);
            Press("Back");
            // Back drops the pending mode, so the screen stays 1920 wide, and so does the saved
            // setting after the restart.
            Assert.Equal(1920, Screen.width);

            MenuScene.Restart(DataRoot);
            Assert.Equal(1920, Settings.Resolution.width);
        }

        [Fact]
        public void KeysStepTheQualityLevelWrappingPastTheLastAndApplyIt()
        {
            MenuScene.Level();
            // Starting from the last quality level means the next step must wrap.
            Settings.GraphicsQualityLevel = QualitySettings.names.Length - 1;
            // With vsync off in Settings, applying the new level is expected to leave
            // QualitySettings.vSyncCount at 0.
            Settings.UseVsync = false;
            Driver.Run(1f);
            MenuScene.OpenPauseMenu();
            Press("Options");
            Assert.Contains("Ultra", Driver.GuiText);

            // The same key path as the main-menu case steps the quality level: Ultra wraps to
            // level 0, shown as Very Low.
            Key(KeyCode.Return);
            Key(KeyCode.DownArrow);
            Key(KeyCode.Return);
            Assert.Equal(0, Settings.GraphicsQualityLevel);
            Assert.Contains("Very Low", Driver.GuiText);
            Assert.Equal(0, QualitySettings.vSyncCount);
        }

        [Fact]
        public void DefaultsResetOnlyTheTabShown()
        {
            MenuScene.Level();
            // One Audio value and one value from another tab are changed, so Defaults on the Audio
            // tab can be seen to reset only the first.
            Settings.MasterVolume = 0.3f;
            Settings.InvertMouseY = true;
            Driver.Run(1f);
            MenuScene.OpenPauseMenu();
            Press("Options");
            Press("Audio");
            // A master volume of 0.3 is shown as 30% on the Audio tab.
            Assert.Contains("30%", Driver.GuiText);
            Press("Defaults");
            Assert.Equal(1f, Settings.MasterVolume);
            Assert.True(Settings.InvertMouseY);
            Assert.DoesNotContain("30%", Driver.GuiText);
        }
    }
}
