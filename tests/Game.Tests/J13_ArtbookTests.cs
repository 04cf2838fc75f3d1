using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J13_ArtbookTests : EngineTest
    {
        static void Press(KeyCode key)
        {
            Driver.PressKey(key);
            Driver.Step(2);
        }

        // Job: clicking the artbook opens it on its first page; the arrows turn the pages (wrapping at both ends)
        // and the counter follows; Escape closes it and gives the player back the controls.
        [Fact]
        public void ArtbookTurnsPagesAndEscapeClosesIt()
        {
            var rig = PlayerRig.Build();
            Driver.Step(5);
            var artbook = MuseumScene.Artbook(MuseumScene.Ahead(rig, 0.8f), 3);
            Driver.Run(1f);
            Assert.False(artbook.enabled);
            Assert.False(artbook.CanvasOn());

            EarlyLevelsScene.Click();
            Driver.Run(1f);
            Assert.Equal(GameManager.SystemState.ArtbookScreen, GameManager.State);
            Assert.True(artbook.CanvasOn());
            Assert.Equal("00/02", artbook.Counter());
            Assert.False(rig.Motor.canControl.NoneSet());

            Press(KeyCode.RightArrow);
            Assert.Equal("01/02", artbook.Counter());
            Assert.Equal("Page1", artbook.Shown().name);
            Press(KeyCode.LeftArrow);
            Press(KeyCode.LeftArrow);
            Assert.Equal("02/02", artbook.Counter());
            Assert.Equal("Page2", artbook.Shown().name);

            Press(KeyCode.Escape);
            Assert.Equal(GameManager.SystemState.Playing, GameManager.State);
            Driver.Run(1f);
            Assert.False(artbook.CanvasOn());
            Assert.False(artbook.enabled);
            Assert.True(rig.Motor.canControl.NoneSet());
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        // The picture viewer opens on the picture clicked, pages through the whole wall from there, and Escape
        // closes it; the player's look then finds pictures again.
        [Fact]
        public void PictureViewerOpensOnTheClickedPictureAndEscapeClosesIt()
        {
            var rig = PlayerRig.Build();
            Driver.Step(5);
            var viewer = MuseumScene.PictureWall(MuseumScene.Ahead(rig, 1.5f), 3);
            var wall = Object.FindObjectOfType<PictureViewerComponent>();
            Driver.Run(1f);
            Assert.False(viewer.CanvasOn());

            EarlyLevelsScene.Click();
            Driver.Run(1f);
            Assert.True(wall.view);
            Assert.Equal(GameManager.SystemState.ArtbookScreen, GameManager.State);
            Assert.Equal("01/02", viewer.Counter());
            Assert.Equal("Page1", viewer.Shown().name);
            Press(KeyCode.RightArrow);
            Assert.Equal("Page2", viewer.Shown().name);

            Press(KeyCode.Escape);
            Driver.Run(1f);
            Assert.False(wall.view);
            Assert.False(viewer.CanvasOn());
            Assert.Equal(GameManager.SystemState.Playing, GameManager.State);
            Assert.True(rig.Motor.canControl.NoneSet());
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }
    }
}
