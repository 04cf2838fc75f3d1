using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J09_SubtitleTests : EngineTest
    {
        [Fact]
        public void TalkTriggerShowsEachLineForItsTimeThenTheQueuedOne()
        {
            var rig = PlayerRig.Build();
            TextScene.AddTo(rig);
            var zone = Scene.Add<BoxCollider>("TalkZone");
            zone.isTrigger = true;
            zone.size = new Vector3(2f, 2f, 2f);
            zone.transform.position = new Vector3(6f, 1f, 0f);
            zone.gameObject.AddComponent<TalkTrigger>().Set("collectionName", "VA_00_Mother_00");
            LocalizationManager.SetLevel("Level00");
            Driver.Step(5);

            rig.Player.transform.position = zone.transform.position;
            Driver.Step();
            ScreenTextManager.PostToScreen("VA_00_Teddy_14d");
            var seen = TextScene.Watch(10f);

            Assert.Equal(new[] { "Good night, sweetheart." + TextScene.Tag, "Sleep tight." + TextScene.Tag, "Warmer." + TextScene.Tag }, seen.Select(s => s.text));
            // Each line has a wait of 3 s, the last half second of it fading out.
            Assert.All(seen, s => Assert.InRange(s.seconds, 2.4f, 3f));
        }

        [Fact]
        public void KeywordsShowTheKeysBoundNow()
        {
            TextScene.Build();
            Driver.Step(3);
            // Rebound in the options menu.
            KeybindingsMapper.SetKeybinding(KeyCode.G, KeybindingsMapper.Action.Sprint);

            ScreenTextManager.PostToScreen("Tutorial_Sprint", false, 0f, PostToScreenType.Hint);
            Driver.Run(1f);
            Assert.Contains("Hold [G] to run " + TextScene.Tag, TextScene.Shown());

            ScreenTextManager.PostToScreen("Tutorial_Menu", true, 0f, PostToScreenType.Hint);
            Driver.Run(1f);
            Assert.Contains("Press ESC to open the menu" + TextScene.Tag, TextScene.Shown());

            ScreenTextManager.PostToScreen("ThrowingObjects", true, 0f, PostToScreenType.Hint);
            Driver.Run(1f);
            Assert.Contains("Press [Right Mouse Button] to throw what you carry " + TextScene.Tag, TextScene.Shown());
        }

        [Fact]
        public void MissingCollectionFallsBackToTheFirstOrShowsNothing()
        {
            TextScene.Build();
            Driver.Step(3);

            // Level03 ships no lines: the lookup fails, nothing is queued and a wait on it ends at once.
            LocalizationManager.SetLevel("Level03");
            ScreenTextManager.PostToScreen("VA_03_Teddy_01");
            Driver.Run(1f);
            Assert.Empty(TextScene.Shown());
            Assert.True(ScreenTextManager.IsFinished("VA_03_Teddy_01"));
            Assert.Contains(Driver.Log, l => l.StartsWith("Error: Could not find any collection with the name: VA_03_Teddy_01"));

            // An unknown name in a level with lines: the text lookup falls back to the first collection, the
            // voice lookup finds nothing, so nothing is queued; an unknown hint shows the first hint.
            LocalizationManager.SetLevel("Level00");
            ScreenTextManager.PostToScreen("NoSuchLine");
            ScreenTextManager.PostToScreen("NoSuchHint", false, 0f, PostToScreenType.Hint);
            Driver.Run(1f);
            Assert.Equal(new[] { "Hold [LeftShift] to run " + TextScene.Tag }, TextScene.Shown());
            Assert.Contains(Driver.Log, l => l.StartsWith("Error: ") && l.EndsWith(" - CollectionName: NoSuchLine"));
        }

        [Fact]
        public void OverrideCutsTheLinesStillToComeAndCountsThemFinished()
        {
            TextScene.Build();
            LocalizationManager.SetLevel("Level00");
            Driver.Step(3);

            ScreenTextManager.PostToScreen("VA_00_Mother_00");
            Driver.Run(1f);
            Assert.False(ScreenTextManager.IsFinished("VA_00_Mother_00"));
            Assert.Contains("Good night, sweetheart." + TextScene.Tag, TextScene.Shown());
            ScreenTextManager.PostToScreen("VA_00_Teddy_14d", true);
            // Two frames: the text's outline copy follows a frame late.
            Driver.Step(2);
            Assert.True(ScreenTextManager.IsFinished("VA_00_Mother_00"));

            Assert.Equal(new[] { "Warmer." + TextScene.Tag }, TextScene.Watch(5f).Select(s => s.text));
        }
    }
}
