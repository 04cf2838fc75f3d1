using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class W5Scratch : EngineTest
    {
        readonly ITestOutputHelper o;
        public W5Scratch(ITestOutputHelper o) { this.o = o; }
        void Show(string what) { o.WriteLine(what + ": " + string.Join(" | ", Driver.GuiText)); }

        [Fact]
        public void MainMenuOptions()
        {
            BootScene.Menu();
            BootScene.Press(KeyCode.Return);
            Show("menu");
            BootScene.Click("Options");
            Show("opts");
            BootScene.Click("1920:1080@60Hz (16:9)");
            BootScene.Click("Apply");
            Show("applied");
            o.WriteLine(Screen.width + " " + Settings.Resolution);
            BootScene.Press(KeyCode.Escape);
            Show("esc");
            BootScene.Click("Options");
            BootScene.Click("Back");
            Show("back");
            foreach (var l in Driver.Log) o.WriteLine(l);
            BootScene.Restart(DataRoot);
            o.WriteLine("restart " + Settings.Resolution);
        }
    }
}
