/*
 * Checks the in-level pause menu. Escape raises the player's hands and pauses time, audio, physics
 * and movement input, and a second Escape undoes each of these. Other cases cover Escape pressed
 * while the hands are still rising, the Resume and Main Menu entries, a mouse click that lands
 * beside every entry, and Escape in the main menu scene, where no in-game menu opens. HandsUp
 * reads the hands' state by reflection because the component type cannot be used from here.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J06_PauseTests : EngineTest
    {
        // CharacterAnimations (the menu hands) is internal to the game's assembly.
        static bool HandsUp(PlayerRig rig)
        {
            // GetComponent by type name returns a plain Component, so the property is read through
            // reflection; a missing component or property would throw here.
            var hands = rig.Player.GetComponent("CharacterAnimations");
            return (bool)hands.GetType().GetProperty("AreHandsInFrontOfFace").GetValue(hands);
        }

        [Fact]
        public void EscapeRaisesTheHandsIntoTheMenuAndEscapeResumesPlay()
        {
            var rig = MenuScene.Level();
            var mesh = rig.Player.transform.Find("Kid").GetComponent<SkinnedMeshRenderer>();
            Driver.Run(1f);
            Assert.Equal(GameManager.SystemState.Playing, GameManager.State);

            MenuScene.OpenPauseMenu();
            Assert.Equal(GameManager.SystemState.IngameMenu, GameManager.State);
            Assert.True(HandsUp(rig));
            // The kid's mesh is hidden while the menu is up and shown again after resuming.
            Assert.False(mesh.enabled);
            // The time scale is near 0 rather than exactly 0, so any value below 0.001 passes.
            Assert.True(Time.timeScale < 0.001f);
            Assert.Equal(0f, AudioListener.volume);
            Assert.True(AudioListener.pause);
            // The rigid body is kinematic while paused, so physics cannot move the player.
            Assert.True(rig.Body.isKinematic);
            Assert.False(InputHandler.acceptMovementInput);
            Assert.Equal(new[] { "Resume", "Options", "Load Last Checkpoint", "Main Menu" }, Driver.GuiText);

            // The master volume turned down two steps in the menu's Options (Audio; Enter, Enter edits, Left).
            Driver.PressGuiButton("Options");
            Driver.Step(2);
            Driver.PressGuiButton("Audio");
            Driver.Step(2);
            foreach (var key in new[] { KeyCode.Return, KeyCode.Return, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.Return })
            {
                Driver.PressKey(key);
                Driver.Step(2);
            }
            Driver.PressGuiButton("Back");
            Driver.Step(2);
            // The volume is compared to two decimal places.
            Assert.Equal(0.95f, Settings.MasterVolume, 2);

            Driver.PressKey(KeyCode.Escape);
            Driver.Run(2f);
            Assert.Equal(GameManager.SystemState.Playing, GameManager.State);
            Assert.False(HandsUp(rig));
            Assert.True(mesh.enabled);
            Assert.Equal(1f, Time.timeScale);
            // After resuming, the listener volume equals the master volume, which is now 0.95 from
            // the change above, not 1.
            Assert.Equal(Settings.MasterVolume, AudioListener.volume);
            Assert.False(AudioListener.pause);
            Assert.False(rig.Body.isKinematic);
            Assert.True(InputHandler.acceptMovementInput);
            Assert.Empty(Driver.GuiText);
            // The whole trip through the menu must not have logged any exception.
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void EscapeDuringTheFadeInResumesAndTimeKeepsRunning()
        {
            MenuScene.Level();
            Driver.Run(1f);
            Driver.PressKey(KeyCode.Escape);
            // The state turns to IngameMenu as the hands reach the face; the pause waits for the fade back.
            while (GameManager.State != GameManager.SystemState.IngameMenu)
            {
                Driver.Step();
            }
            // The second Escape comes on the first frame in IngameMenu, before the pause has set
            // in; 2 s later the time scale and the volume are both back at 1.
            Driver.PressKey(KeyCode.Escape);
            Driver.Run(2f);
            Assert.Equal(GameManager.SystemState.Playing, GameManager.State);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void MainMenuEntryLoadsTheMainMenuAndResumeSavesTheSettings()
        {
            MenuScene.Level();
            Driver.Run(1f);
            MenuScene.OpenPauseMenu();
            // The field of view is changed while the menu is open with no save call; the restart
            // below shows that Resume wrote it.
            Settings.FieldOfView = 70f;
            Driver.PressGuiButton("Resume");
            Driver.Run(2f);
            Assert.Equal(GameManager.SystemState.Playing, GameManager.State);
            MenuScene.OpenPauseMenu();
            Driver.PressGuiButton("Main Menu");
            // Two frames are enough for the Main Menu entry to load _MainMenu.
            Driver.Step(2);
            Assert.Equal("_MainMenu", Driver.LoadedLevel);

            MenuScene.Restart(DataRoot);
            Assert.Equal(70f, Settings.FieldOfView);
        }

        [Fact]
        public void AClickBesideTheEntriesActivatesNoneOfThem()
        {
            MenuScene.Level();
            Gamepad.Attach();
            Driver.Run(1f);
            MenuScene.OpenPauseMenu();
            // The pad's up moves the selection from Resume round to Main Menu; then the mouse is clicked in a corner,
            // beside every entry.
            Gamepad.Set(InControl.InputControlType.DPadUp, true);
            Driver.Step(2);
            Gamepad.Set(InControl.InputControlType.DPadUp, false);
            Driver.Step(2);
            Assert.Equal(new[] { "Main Menu" }, Driver.GuiHighlighted);
            // The pointer sits at (0,0), a corner away from every entry; the click must not
            // activate Main Menu, so Level00 stays loaded and the menu stays open.
            Driver.SetPointer(0f, 0f);
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            Driver.SetMouseButton(0, false);
            Driver.Step(2);
            Assert.Equal("Level00", Driver.LoadedLevel);
            Assert.Equal(GameManager.SystemState.IngameMenu, GameManager.State);
        }

        [Fact]
        public void EscapeInTheMainMenuSceneOpensNoInGameMenu()
        {
            // The level is built under the _MainMenu scene name; Escape there leaves the state at
            // Playing and the time scale at 1.
            MenuScene.Level("_MainMenu");
            Driver.Run(1f);
            MenuScene.OpenPauseMenu();
            Assert.Equal(GameManager.SystemState.Playing, GameManager.State);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
