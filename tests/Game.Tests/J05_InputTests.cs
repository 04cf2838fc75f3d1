/*
 * Checks player input: rebinding a key through the Controls tab of the pause menu's options,
 * moving the player with a rebound mouse button or a gamepad stick, taking a key that another
 * action already uses, and cancelling a rebind with Escape. RebindInOptions opens the pause menu
 * and leaves the Controls tab waiting for a new key. Forward holds an input for half a second,
 * waits one more second after release, and returns how far the player moved along z. Bindings
 * meant to last are checked again after a Restart on DataRoot.
 */
using StandIn;
using UnityEngine;
using Xunit;
using Action = KeybindingsMapper.Action;
using Control = InControl.InputControlType;

namespace Game.Tests
{
    public class J05_InputTests : EngineTest
    {
        static void Press(string caption)
        {
            Driver.PressGuiButton(caption);
            Driver.Step(2);
        }

        // The controls tab of the options in the pause menu, waiting for a new key for the action bound to this key.
        static void RebindInOptions(string boundKey)
        {
            Driver.Run(1f);
            MenuScene.OpenPauseMenu();
            Press("Options");
            Press("Controls");
            Press(boundKey);
            // The prompt names the key being replaced, which shows the tab is now waiting for the
            // new one.
            Assert.Contains("Press the new key to replace " + boundKey, Driver.GuiText);
        }

        static float Forward(PlayerRig rig, System.Action hold, System.Action release)
        {
            float z = rig.Player.transform.position.z;
            hold();
            // The input is held for 0.5 s, then a further 1 s passes after release before the
            // position is read again.
            Driver.Run(0.5f);
            release();
            Driver.Run(1f);
            return rig.Player.transform.position.z - z;
        }

        [Fact]
        public void AMouseButtonBoundInOptionsMovesThePlayerAndComesBackWithTheProfile()
        {
            var rig = MenuScene.Level();
            RebindInOptions("W");
            // Mouse button 1 is down for one frame and then released; that click becomes the new
            // key for Move Forward, read back as KeyCode.Mouse1.
            Driver.SetMouseButton(1, true);
            Driver.Step();
            Driver.SetMouseButton(1, false);
            Driver.Run(0.5f);
            Assert.Equal(KeyCode.Mouse1, KeybindingsMapper.GetKeyCodeFromAction(Action.MoveForward));
            Press("Back");
            // Back leaves Options, then Escape closes the pause menu; the 2 s run lets the menu
            // close before the state is checked.
            Driver.PressKey(KeyCode.Escape);
            Driver.Run(2f);
            Assert.Equal(GameManager.SystemState.Playing, GameManager.State);

            // The mouse button now moves the player more than 0.5 along z, while W, which lost the
            // binding, moves it less than 0.1.
            Assert.True(Forward(rig, () => Driver.SetMouseButton(1, true), () => Driver.SetMouseButton(1, false)) > 0.5f);
            Assert.True(Forward(rig, () => Driver.SetKey(KeyCode.W, true), () => Driver.SetKey(KeyCode.W, false)) < 0.1f);

            MenuScene.Restart(DataRoot);
            Assert.Equal(KeyCode.Mouse1, KeybindingsMapper.GetKeyCodeFromAction(Action.MoveForward));
        }

        [Fact]
        public void WithAGamepadTheSticksAndButtonsFireTheActions()
        {
            var rig = MenuScene.Level();
            Settings.UseJoystick = true;
            Gamepad.Attach();
            Driver.Run(1f);
            // With UseJoystick set and a pad attached, a full LeftStickY held for half a second
            // must move the player more than 0.5.
            Assert.True(Forward(rig, () => Gamepad.SetAxis(Control.LeftStickY, 1f), () => Gamepad.SetAxis(Control.LeftStickY, 0f)) > 0.5f);

            // Crawl is on the pad's Action2; the keyboard's crawl key does nothing while the pad is used.
            Driver.PressKey(KeyCode.LeftControl);
            Driver.Run(1f);
            Assert.False(CrawlingController.IsCrawling);
            Gamepad.Set(Control.Action2, true);
            Driver.Step();
            Gamepad.Set(Control.Action2, false);
            Driver.Run(1f);
            Assert.True(CrawlingController.IsCrawling);
        }

        [Fact]
        public void AKeyAlreadyBoundMovesToTheNewActionAndLeavesTheOldOneUnbound()
        {
            MenuScene.Level();
            RebindInOptions("W");
            // Typed as a letter: the key goes down and its character is typed in the same frame.
            Driver.PressKey(KeyCode.S);
            Driver.TypeText("s");
            Driver.Step(2);
            Assert.Equal(KeyCode.S, KeybindingsMapper.GetKeyCodeFromAction(Action.MoveForward));
            Assert.Equal(KeyCode.None, KeybindingsMapper.GetKeyCodeFromAction(Action.MoveBackward));
            // The reverse lookup from S also gives Move Forward.
            Assert.Equal(Action.MoveForward, KeybindingsMapper.GetActionFromKeyCode(KeyCode.S));

            MenuScene.Restart(DataRoot);
            Assert.Equal(KeyCode.S, KeybindingsMapper.GetKeyCodeFromAction(Action.MoveForward));
            Assert.Equal(KeyCode.None, KeybindingsMapper.GetKeyCodeFromAction(Action.MoveBackward));
        }

        [Fact]
        public void EscapeWhileWaitingForAKeyKeepsTheBindingAndTheMenuOpen()
        {
            MenuScene.Level();
            RebindInOptions("W");
            // Escape here cancels the wait instead of closing the menu: W stays bound, the prompt
            // is gone, and the state is still IngameMenu.
            Driver.PressKey(KeyCode.Escape);
            Driver.Run(0.5f);
            Assert.Equal(KeyCode.W, KeybindingsMapper.GetKeyCodeFromAction(Action.MoveForward));
            Assert.DoesNotContain("Press the new key to replace W", Driver.GuiText);
            Assert.Contains("Move Forward", Driver.GuiText);
            Assert.Equal(GameManager.SystemState.IngameMenu, GameManager.State);
        }
    }
}
