using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class J07_ConsoleTests : EngineTest
    {
        readonly ITestOutputHelper o;
        public J07_ConsoleTests(ITestOutputHelper o) { this.o = o; }
        void Show(string what) { o.WriteLine(what + ": " + string.Join(" | ", Driver.GuiText)); }

        [Fact]
        public void Explore()
        {
            var rig = MenuScene.Level();
            var console = Scene.Add<ConsoleCommands>("Console");
            KeybindingsMapper.SetKeybinding(KeyCode.BackQuote, KeybindingsMapper.Action.Console);
            Driver.Run(1f);
            Driver.PressKey(KeyCode.BackQuote);
            Driver.Step(3);
            Show("open");
            Driver.TypeText("tme 0.5");
            Driver.Step(2);
            Show("typed");
            Driver.PressKey(KeyCode.Return);
            Driver.Step(2);
            Show("ran");
            o.WriteLine("ts " + Time.timeScale);
            Driver.TypeText("time 0.5"); Driver.Step(2);
            Driver.PressKey(KeyCode.Return); Driver.Step(2);
            o.WriteLine("ts " + Time.timeScale);
            Driver.TypeText("version"); Driver.Step(2);
            Driver.PressKey(KeyCode.Return); Driver.Step(2);
            Driver.TypeText("pos 1 2 3"); Driver.Step(2);
            Driver.PressKey(KeyCode.Return); Driver.Step(2);
            o.WriteLine("pos " + rig.Player.transform.position);
            Driver.TypeText("blow 5"); Driver.Step(2);
            Driver.PressKey(KeyCode.Return); Driver.Step(2);
            Show("after");
            foreach (var l in Driver.Log) o.WriteLine(l);
        }
    }
}
