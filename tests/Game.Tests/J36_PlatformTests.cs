using StandIn;
using UnityEngine;
using Xunit;
using XInputDotNetPure;

namespace Game.Tests
{
    public class J36_PlatformTests : EngineTest
    {
        // The vibration state is static: stop what an earlier scene left running.
        public J36_PlatformTests()
        {
            Settings.Instance = new Settings();
            Settings.UseJoystick = true;
            GamepadVibration.StopVibration();
        }

        static Vector2 Pad()
        {
            float left, right;
            Assert.True(Imports.TryGetLastState(0, out left, out right));
            return new Vector2(left, right);
        }

        static void PadIs(float left, float right)
        {
            Assert.True((Pad() - new Vector2(left, right)).magnitude < 1e-4f, "pad " + Pad());
        }

        static VibrateTest Tester(PlayerRig rig, GamepadVibration.VibrationSettings settings)
        {
            var tester = Scene.Add<VibrateTest>("VibrateTest", rig.Player.transform.parent);
            tester.vibrationSettings = settings;
            return tester;
        }

        // Job: walking into a rumble zone sends its strengths to the pad, remapped onto the motors' range
        // (0.5 → 0.7), kept up while it lasts and stopped by the game manager at its end. With no headset or
        // console, the flat-screen path runs: the VR body follower leaves the body where the animation put it
        // and the console save IO switches itself off.
        [Fact]
        public void ARumbleZoneVibratesThePadUntilItsEndOnTheFlatScreenRig()
        {
            var rig = PlayerRig.Build();
            Settings.UseJoystick = true;
            var zone = InteractionScene.Zone<TriggerControllerVibration>("RumbleZone", new Vector3(0f, 0.6f, 5f), new Vector3(2f, 2f, 2f));
            zone.Set("vibrationSettings", new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 2f));
            zone.gameObject.SetActive(true);
            var body = Scene.Object("KidBody", rig.Player.transform);
            body.transform.localPosition = new Vector3(0.1f, 0f, 0f);
            body.AddComponent<VRBodyFollowCamera>();
            Assert.True(PS4IO.Instance.enabled);
            Driver.Run(0.5f);
            PadIs(0f, 0f);

            InteractionScene.MoveTo(rig.Body, new Vector3(0f, 0f, 5f));
            PadIs(0.7f, 0.7f);
            Assert.True(GamepadVibration.IsVibrating);
            Driver.Run(1f);
            PadIs(0.7f, 0.7f);
            Driver.Run(1.2f);
            PadIs(0f, 0f);
            Assert.False(GamepadVibration.IsVibrating);

            Assert.Equal(new Vector3(0.1f, 0f, 0f), body.transform.localPosition);
            Assert.False(PS4IO.Instance.enabled);
            Assert.False(VR.IsDevicePresent);
        }

        // With the joystick setting off nothing reaches the pad; disabled settings leave a running vibration as
        // it is, and B stops it.
        [Fact]
        public void JoystickOffSendsNothingAndDisabledSettingsKeepTheRunningVibration()
        {
            var rig = PlayerRig.Build();
            var tester = Tester(rig, new GamepadVibration.VibrationSettings(true, 1f, 0.25f, 5f));
            Settings.UseJoystick = false;
            var calls = Imports.CallCount;
            Driver.PressKey(KeyCode.V);
            Driver.Step(2);
            Assert.Equal(calls, Imports.CallCount);

            Settings.UseJoystick = true;
            Driver.PressKey(KeyCode.V);
            Driver.Step(2);
            PadIs(1f, 0.55f);
            tester.vibrationSettings = new GamepadVibration.VibrationSettings(false, 0.1f, 0.1f, 5f);
            Driver.PressKey(KeyCode.V);
            Driver.Step(2);
            PadIs(1f, 0.55f);
            Driver.PressKey(KeyCode.B);
            Driver.Step(2);
            PadIs(0f, 0f);
            Assert.False(GamepadVibration.IsVibrating);
        }

        // A vibration with a strength curve starts at the curve's first value and follows it over its time.
        [Fact]
        public void ACurvedVibrationFollowsItsCurve()
        {
            var rig = PlayerRig.Build();
            Settings.UseJoystick = true;
            Tester(rig, new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 2f, 0f, true, AnimationCurve.Linear(0f, 0f, 1f, 1f)));
            Driver.PressKey(KeyCode.V);
            Driver.Step();
            PadIs(0f, 0f);
            Driver.Run(1f);
            Assert.InRange(Pad().x, 0.33f, 0.37f);
            Driver.Run(1.1f);
            PadIs(0f, 0f);
        }
    }
}
