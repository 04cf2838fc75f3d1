/*
 * Exercises the teddy light. The F key moves it through Disabled, Enabling, Enabled and Disabling,
 * with light intensities and the animation action state checked along the way. Presses during a
 * transition are ignored, and the light interacts with crawling and sprinting. The DisableTeddy,
 * EnableTeddy and UsedAbility scene components switch the light or the teddy model. Most tests
 * build a default rig, wait a short while and drive F through Driver. The last builds a bare kid
 * object with TeddyLight and UsedAbility and only runs time.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J20_TeddyLightTests : EngineTest
    {
        [Fact]
        public void TheLightKeyTurnsTheTeddyLightOnAndOffThroughItsStates()
        {
            var r = PlayerRig.Build();
            Driver.Run(0.5f);
            Assert.Equal(TeddyLight3.State.Disabled, r.Teddy.CurrentState);
            // While off, the teddy light is at 0 and the player's weak omni light is at 0.5.
            Assert.Equal(0f, r.Teddy.light.intensity);
            var weakOmni = r.Teddy.playerWeakOmniLight;
            Assert.Equal(0.5f, weakOmni.intensity);

            Driver.PressKey(KeyCode.F);
            Driver.Step(2);
            Assert.Equal(TeddyLight3.State.Enabling, r.Teddy.CurrentState);
            // During Enabling, the action state is TeddyLight.
            Assert.Equal(AnimationStateMachine.ActionState.TeddyLight, AnimationStateMachine.CurrentActionState);
            Driver.Run(2.2f);
            Assert.Equal(TeddyLight3.State.Enabled, r.Teddy.CurrentState);
            // Enabling completes within 2.2 s: the light ends between 0.95 and 1, and the weak
            // omni fades to 0.
            Assert.InRange(r.Teddy.light.intensity, 0.95f, 1f);
            Assert.Equal(0f, weakOmni.intensity, 3);
            // A TeddyLightImageEffect is on the camera while the light is lit.
            Assert.True(r.Camera.GetComponent<TeddyLightImageEffect>() != null);

            Driver.PressKey(KeyCode.F);
            Driver.Step(2);
            Assert.Equal(TeddyLight3.State.Disabling, r.Teddy.CurrentState);
            Driver.Run(1.5f);
            Assert.Equal(TeddyLight3.State.Disabled, r.Teddy.CurrentState);
            Assert.Equal(AnimationStateMachine.ActionState.None, AnimationStateMachine.CurrentActionState);
            Assert.Equal(0f, r.Teddy.light.intensity);
            // Disabling completes within 1.5 s and brings the weak omni back to 0.5.
            Assert.Equal(0.5f, weakOmni.intensity, 3);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void PressesDuringATransitionAreIgnored()
        {
            var r = PlayerRig.Build();
            Driver.Run(0.25f);
            Driver.PressKey(KeyCode.F);
            Driver.Step(3);
            // The second F comes 3 frames into Enabling and leaves the state there instead of
            // reversing it.
            Driver.PressKey(KeyCode.F);
            Driver.Step(3);
            Assert.Equal(TeddyLight3.State.Enabling, r.Teddy.CurrentState);
            Driver.Run(2.2f);
            Assert.Equal(TeddyLight3.State.Enabled, r.Teddy.CurrentState);

            Driver.PressKey(KeyCode.F);
            Driver.Step(3);
            // The same holds for Disabling.
            Driver.PressKey(KeyCode.F);
            Driver.Step(3);
            Assert.Equal(TeddyLight3.State.Disabling, r.Teddy.CurrentState);
            Driver.Run(1.5f);
            Assert.Equal(TeddyLight3.State.Disabled, r.Teddy.CurrentState);
        }

        [Fact]
        public void CrawlKeyPutsTheLightOutAndALitTeddyStandsTheKidUpFirst()
        {
            var r = PlayerRig.Build();
            Driver.Run(0.25f);
            Driver.PressKey(KeyCode.F);
            Driver.Run(2.5f);
            // The crawl key pressed while the light is lit puts the light out, and the kid is
            // still not crawling after 1.5 s.
            Driver.PressKey(KeyCode.LeftControl);
            Driver.Run(1.5f);
            Assert.Equal(TeddyLight3.State.Disabled, r.Teddy.CurrentState);
            Assert.False(CrawlingController.IsCrawling);

            // With the light off, a second crawl press starts crawling.
            Driver.PressKey(KeyCode.LeftControl);
            Driver.Run(1f);
            Assert.True(CrawlingController.IsCrawling);
            Driver.PressKey(KeyCode.F);
            Driver.Run(0.5f);
            // F while crawling first stands the kid up, with the light still Disabled, and the
            // light comes on within 3 s more.
            Assert.False(CrawlingController.IsCrawling);
            Assert.Equal(TeddyLight3.State.Disabled, r.Teddy.CurrentState);
            Driver.Run(3f);
            Assert.Equal(TeddyLight3.State.Enabled, r.Teddy.CurrentState);
        }

        [Fact]
        public void TheKidCannotSprintWhileHoldingTheLitTeddy()
        {
            var r = PlayerRig.Build();
            Driver.Run(0.25f);
            Driver.PressKey(KeyCode.F);
            Driver.Run(2.5f);
            Driver.SetKey(KeyCode.W, true);
            Driver.SetKey(KeyCode.LeftShift, true);
            Driver.Run(1f);
            Assert.False(r.Kid.IsSprinting);
            // With W and shift held and the light on, the movement state is Walk, and forward
            // speed equals walkSpeed to two decimals.
            Assert.Equal(AnimationStateMachine.MovementState.Walk, AnimationStateMachine.CurrentMovementState);
            Assert.Equal(r.Kid.walkSpeed, r.Motor.VelocityLastFrame.z, 2);

            Driver.PressKey(KeyCode.F);
            Driver.Run(1.5f);
            // Once the light is off, the held shift takes effect.
            Assert.True(r.Kid.IsSprinting);
        }

        [Fact]
        public void DisableTeddyTakesTheLightAwayAndEnableTeddyGivesItBack()
        {
            var r = PlayerRig.Build();
            Driver.Run(0.25f);
            var teddyMesh = r.Teddy.teddyMesh;
            var off = Scene.Object("NoTeddyHere");
            off.SetActive(false);
            off.AddComponent<DisableTeddy>().Set("teddyLight", r.Teddy).Set("teddyMesh", teddyMesh.gameObject);
            off.SetActive(true);
            Driver.Step();
            // Activating DisableTeddy hides the teddy mesh object, and F then leaves the light
            // Disabled.
            Assert.False(teddyMesh.gameObject.activeSelf);
            Driver.PressKey(KeyCode.F);
            Driver.Run(0.5f);
            Assert.Equal(TeddyLight3.State.Disabled, r.Teddy.CurrentState);

            teddyMesh.gameObject.SetActive(true);
            // The object is active but its renderer is off, so EnableTeddy has something to switch
            // on.
            teddyMesh.enabled = false;
            var on = Scene.Object("TeddyBack");
            on.SetActive(false);
            // EnableTeddy's field takes a Renderer, while DisableTeddy's takes a GameObject.
            on.AddComponent<EnableTeddy>().Set("teddyLight", r.Teddy).Set("teddyMesh", (Renderer)teddyMesh);
            on.SetActive(true);
            Driver.Step();
            Assert.True(teddyMesh.enabled);
            Driver.PressKey(KeyCode.F);
            Driver.Run(2.5f);
            Assert.Equal(TeddyLight3.State.Enabled, r.Teddy.CurrentState);
        }

        [Fact]
        public void UsedAbilityShowsTheMotherAndDropsTheTeddyOnceItsLightHasComeOn()
        {
            var kid = Scene.Object("Kid");
            kid.SetActive(false);
            // A kid built by hand: TeddyLight with one light, a skinned mesh with a Standard
            // material, and particle children named Glare, Shine and Sparkles.
            var teddy = kid.AddComponent<TeddyLight>();
            var light = Scene.Add<Light>("TeddyGlow", kid.transform);
            teddy.lights.Add(new LightData { light = light });
            teddy.teddyMesh = Scene.Add<SkinnedMeshRenderer>("TeddyMesh", kid.transform);
            teddy.teddyMesh.sharedMaterial = new Material(Shader.Find("Standard"));
            Scene.Add<ParticleEmitter>("Glare", kid.transform);
            Scene.Add<ParticleRenderer>("Shine", kid.transform);
            Scene.Add<ParticleEmitter>("Sparkles", kid.transform);
            var mother = Scene.Object("Mother");
            mother.SetActive(false);
            var events = Scene.Object("Level1Event");
            events.SetActive(false);
            var used = events.AddComponent<UsedAbility>();
            used.teddyLight = light;
            used.mother = mother;
            used.teddy = teddy.teddyMesh.gameObject;
            used.player = kid;
            kid.SetActive(true);
            events.SetActive(true);

            Driver.Run(1f);
            // After 1 s the light is at 1 and the mesh is fully opaque.
            Assert.Equal(1f, light.intensity, 3);
            Assert.Equal(1f, teddy.teddyMesh.material.color.a);
            Driver.Run(18f);
            // The mother appears between 19 and 20.5 s.
            Assert.False(mother.activeSelf);
            Driver.Run(1.5f);
            Assert.True(mother.activeSelf);
            // After that, the teddy object is off, UsedAbility has disabled itself and a
            // TeddyRagdoll clone is in the scene.
            Assert.False(used.teddy.activeSelf);
            Assert.False(used.enabled);
            Assert.NotNull(GameObject.Find("TeddyRagdoll(Clone)"));
        }
    }
}
