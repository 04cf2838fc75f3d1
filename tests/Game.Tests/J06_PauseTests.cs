using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class J06_PauseTests : EngineTest
    {
        readonly ITestOutputHelper o;
        public J06_PauseTests(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Explore()
        {
            var rig = MenuScene.Level();
            Driver.Run(1f);
            o.WriteLine("state " + GameManager.State);
            Driver.PressKey(KeyCode.Escape);
            for (int i = 0; i < 8; i++) { Driver.Run(0.5f); o.WriteLine(Time.time + " state " + GameManager.State + " ts " + Time.timeScale + " vol " + AudioListener.volume + " " + string.Join(" | ", Driver.GuiText)); }
            Driver.PressKey(KeyCode.Escape);
            for (int i = 0; i < 8; i++) { Driver.Run(0.5f); o.WriteLine(Time.time + " state " + GameManager.State + " ts " + Time.timeScale + " vol " + AudioListener.volume + " " + string.Join(" | ", Driver.GuiText)); }
            foreach (var l in Driver.Log.Distinct()) o.WriteLine(l);
        }
    }
}
