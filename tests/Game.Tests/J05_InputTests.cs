using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class J05_InputTests : EngineTest
    {
        readonly ITestOutputHelper o;
        public J05_InputTests(ITestOutputHelper o) { this.o = o; }
        void Show(string what) { o.WriteLine(what + ": " + string.Join(" | ", Driver.GuiText)); }

        [Fact]
        public void Explore()
        {
            var rig = MenuScene.Level();
            Driver.Run(1f);
            Driver.PressKey(KeyCode.Escape);
            Driver.Run(2f);
            Driver.PressGuiButton("Options"); Driver.Step(2);
            Driver.PressGuiButton("Controls"); Driver.Step(2);
            Show("controls");
            Driver.PressGuiButton("W"); Driver.Step(2);
            Show("waiting");
            Driver.ClearLog();
            Driver.SetMouseButton(1, true); Driver.Step(1);
            o.WriteLine("down " + Input.GetKeyDown(KeyCode.Mouse1) + Input.GetMouseButtonDown(1) + " " + KeybindingsMapper.GetKeyCodeFromAction(KeybindingsMapper.Action.MoveForward));
            foreach (var l in Driver.Log) o.WriteLine(l);
            Driver.SetMouseButton(1, false); Driver.Step(1);
            Show("bound");
            o.WriteLine(KeybindingsMapper.GetKeyCodeFromAction(KeybindingsMapper.Action.MoveForward) + " throw " + KeybindingsMapper.GetKeyCodeFromAction(KeybindingsMapper.Action.Throw));
            Driver.Run(0.5f);
            Driver.PressGuiButton("Back"); Driver.Step(2);
            Driver.PressKey(KeyCode.Escape);
            Driver.Run(2f);
            o.WriteLine("state " + GameManager.State + " pos " + rig.Player.transform.position);
            Driver.SetMouseButton(1, true); Driver.Run(1f); Driver.SetMouseButton(1, false);
            o.WriteLine("pos " + rig.Player.transform.position);
            Driver.SetKey(KeyCode.W, true); Driver.Run(1f); Driver.SetKey(KeyCode.W, false);
            o.WriteLine("pos " + rig.Player.transform.position);
            Settings.UseJoystick = true;
            Gamepad.Attach();
            Gamepad.SetAxis(InControl.InputControlType.LeftStickY, 1f);
            Driver.Run(1f);
            Gamepad.SetAxis(InControl.InputControlType.LeftStickY, 0f);
            o.WriteLine("pos " + rig.Player.transform.position);
            Gamepad.Set(InControl.InputControlType.Action2, true); Driver.Step(1); Gamepad.Set(InControl.InputControlType.Action2, false);
            Driver.Run(1f);
            o.WriteLine("crawl " + CrawlingController.IsCrawling);
            foreach (var l in Driver.Log) o.WriteLine(l);
        }
    }
}
