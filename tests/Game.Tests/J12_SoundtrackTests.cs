using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J12_SoundtrackTests : EngineTest
    {
        static (PlayerRig, SoundtrackManager) Museum()
        {
            AudioScene.Manager("Music/Soundtrack/Lullaby=Lullaby", "Music/Soundtrack/Attic=Attic", "Music/Soundtrack/Storm=Storm");
            var rig = PlayerRig.Build();
            // The player's layer, which the soundtrack area looks for.
            rig.Player.layer = 8;
            Driver.Step(5);
            var eye = rig.Camera.transform;
            var jukebox = AudioScene.Jukebox(eye.position + eye.forward * 0.8f, "Lullaby", "Attic", "Storm");
            Driver.Run(2f);
            return (rig, jukebox);
        }

        static void Press(KeyCode key)
        {
            Driver.PressKey(key);
            Driver.Step(2);
        }

        static void Click()
        {
            Driver.SetMouseButton(0, true);
            Driver.Step();
            Driver.SetMouseButton(0, false);
            Driver.Step();
        }

        // Job: clicking the museum's jukebox opens the soundtrack screen with its track list; Space plays, the
        // right arrow skips to the next track, Escape goes back to playing with the music still on.
        [Fact]
        public void Jukebox_plays_the_track_list_and_Escape_returns_to_playing()
        {
            var (_, jukebox) = Museum();
            Click();
            Assert.Equal(GameManager.SystemState.SoundtrackScreen, GameManager.State);
            Assert.Equal("Lullaby (Stopped)", jukebox.Title());

            Driver.PressKey(KeyCode.Space);
            Driver.Run(0.5f);
            Assert.Equal("Lullaby (Playing)", jukebox.Title());
            Assert.True(jukebox.Tracks[0].Audio().isPlaying);

            Driver.PressKey(KeyCode.RightArrow);
            Driver.Run(0.5f);
            Assert.Equal("Attic (Playing)", jukebox.Title());
            Assert.True(jukebox.Tracks[1].Audio().isPlaying);
            Assert.False(jukebox.Tracks[0].Audio().isPlaying);

            Driver.PressKey(KeyCode.Escape);
            Driver.Run(1f);
            Assert.Equal(GameManager.SystemState.Playing, GameManager.State);
            Assert.False(((SoundtrackCanvasManager)jukebox.Get("canvasManager")).enabled);
            Assert.True(jukebox.Tracks[1].Audio().isPlaying);
        }
        // Walking out of the soundtrack's area fades the track out and pauses it; walking back resumes it where it
        // stopped.
        [Fact]
        public void Leaving_the_area_pauses_and_coming_back_resumes()
        {
            var (rig, jukebox) = Museum();
            Click();
            Press(KeyCode.Space);
            Press(KeyCode.Escape);
            Driver.Run(1f);

            rig.Player.transform.position = new Vector3(15f, 0f, 0f);
            Driver.Run(0.5f);
            Assert.InRange(jukebox.Tracks[0].Audio().volume, 0.05f, 0.8f);
            Driver.Run(1f);
            Assert.Equal("Lullaby (Paused)", jukebox.Title());
            Assert.False(jukebox.Tracks[0].Audio().isPlaying);
            float pausedAt = jukebox.Tracks[0].Audio().time;
            Assert.True(pausedAt > 1f);

            rig.Player.transform.position = Vector3.zero;
            Driver.Run(1.2f);
            Assert.Equal("Lullaby (Playing)", jukebox.Title());
            Assert.True(jukebox.Tracks[0].Audio().time > pausedAt);
            Assert.Equal(1f, jukebox.Tracks[0].Audio().volume, 3);
        }

        // A finished track is followed by the next, the last by the first; the left arrow restarts a track past
        // its first second and otherwise goes back, from the first to the last.
        [Fact]
        public void Track_order_wraps_round_both_ways()
        {
            var (_, jukebox) = Museum();
            Click();
            Press(KeyCode.Space);
            Press(KeyCode.RightArrow);
            Press(KeyCode.RightArrow);
            Assert.Equal("Storm (Playing)", jukebox.Title());

            Driver.Run(5.2f);
            Assert.Equal("Lullaby (Playing)", jukebox.Title());
            Assert.True(jukebox.Tracks[0].Audio().isPlaying);

            Driver.Run(1.5f);
            Press(KeyCode.LeftArrow);
            Assert.Equal("Lullaby (Playing)", jukebox.Title());
            Assert.True(jukebox.Tracks[0].Audio().time < 0.5f);
            Press(KeyCode.LeftArrow);
            Assert.Equal("Storm (Playing)", jukebox.Title());
        }
    }
}
