/*
 * Tests of the player camera: mouse look and its pitch and yaw limits, the camera shake and the
 * full-screen fade, the scary image effects, the fog that level setup and fog zones give the
 * camera and shader materials, the stand-alone MouseLook, and damage shown through the camera
 * effect. Each test builds a player rig, drives input through Driver axes and keys, steps or runs
 * simulated time, then reads transforms and component fields.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J16_CameraTests : EngineTest
    {
        /// <summary>
        /// Negates the local x euler angle, since a positive x rotation tilts the view down, so
        /// looking up reads as a positive pitch that can be compared with the signed maximum and
        /// minimum limits.
        /// </summary>
        static float Pitch(PlayerRig r) => Obvaria.MathUtils.ClampDegrees180(-r.CameraBehaviour.transform.localEulerAngles.x);
        static float Yaw(PlayerRig r) => Obvaria.MathUtils.ClampDegrees180(r.Player.transform.eulerAngles.y);
        /// <summary>
        /// Reads the alpha of the full-screen texture that the iTween camera fade creates: 1 covers
        /// the view, 0 leaves it clear.
        /// </summary>
        static float FadeAlpha() => GameObject.Find("iTween Camera Fade").GetComponent<GUITexture>().color.a;

        [Fact]
        public void MouseLooksWithinLimitsAndTheCameraShakesAndFades()
        {
            var r = PlayerRig.Build();
            Driver.Step();
            // The level opens fully faded and has cleared within 3.2 seconds.
            Assert.Equal(1f, FadeAlpha(), 1);
            Driver.Run(3.2f);
            Assert.Equal(0f, FadeAlpha(), 2);

            Driver.SetAxis("mouse x", 5f);
            Driver.Step(10);
            // Ten steps at a mouse x of 5 turn the player's body, not only the camera, to between
            // 40 and 50 degrees of yaw.
            Assert.InRange(Yaw(r), 40f, 50f);
            Assert.Equal(r.CameraBehaviour.transform.forward, r.Camera.transform.forward);
            Driver.SetAxis("mouse x", 0f);

            Driver.SetAxis("mouse y", 5f);
            Driver.Run(1f);
            // A full second of mouse input pushes the pitch past any limit, so the asserted value
            // must be the clamp itself; the two seconds down likewise reach the standing minimum.
            Assert.Equal(r.CameraBehaviour.standingMaximumY, Pitch(r), 2);
            Driver.SetAxis("mouse y", -5f);
            Driver.Run(2f);
            Assert.Equal(r.CameraBehaviour.standingMinimumY, Pitch(r), 2);
            Driver.SetAxis("mouse y", 0f);

            r.CameraBehaviour.CameraShakeAngular(new CameraShake.CameraShakeData(5f, 0.5f, 0f));
            var shaken = 0f;
            for (int i = 0; i < 20; i++)
            {
                Driver.Step();
                var y = Obvaria.MathUtils.ClampDegrees180(r.CameraBehaviour.transform.localEulerAngles.y);
                // Each sampled yaw of the shake stays within plus or minus 5 degrees, and at least
                // one sample is nonzero.
                Assert.InRange(y, -5f, 5f);
                shaken = Mathf.Max(shaken, Mathf.Abs(y));
            }
            Assert.True(shaken > 0f);
            Driver.Run(0.5f);
            // Half a second after the twenty steps the shake has ended and left the local yaw at
            // exactly zero, not at a small remainder.
            Assert.Equal(0f, r.CameraBehaviour.transform.localEulerAngles.y);

            r.CameraBehaviour.FadeCameraTo(Color.black, 0.5f, 0f);
            Driver.Run(0.6f);
            Assert.Equal(1f, FadeAlpha(), 2);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void CrawlingAndScriptedLimitsNarrowTheLook()
        {
            var r = PlayerRig.Build();
            Driver.PressKey(KeyCode.LeftControl);
            Driver.Run(0.5f);
            Driver.SetAxis("mouse y", 5f);
            Driver.Run(1f);
            // After the crouch key the pitch clamps at the crawling maximum instead of the
            // standing one.
            Assert.Equal(r.CameraBehaviour.crawlingMaximumY, Pitch(r), 2);

            r.CameraBehaviour.SetAngleLimits(-30f, 30f);
            Driver.SetAxis("mouse x", 5f);
            Driver.Run(2f);
            // With mouse x still at 5, the yaw stops between 25 and 30 under the scripted limit of
            // 30; once ResetHorizontalLimits runs, five more steps carry it past 40.
            Assert.InRange(Yaw(r), 25f, 30f);
            r.CameraBehaviour.ResetHorizontalLimits();
            Driver.Step(5);
            Assert.True(Yaw(r) > 40f);
        }

        [Fact]
        public void ScaryEffectsSetTheCameraImageEffectsAndAreUndone()
        {
            var r = PlayerRig.Build();
            Driver.Step();
            var cam = r.Camera.gameObject;
            r.CameraBehaviour.ScaryFx(0f, ScaryFXDistortAndOverlay.DistortionType.Stress, true, 0.5f, 25f);
            Driver.Step();
            Assert.Equal(ScaryFXDistortAndOverlay.DistortionType.Stress, cam.GetComponent<ScaryFXDistortAndOverlay>().Get("distortionType"));
            Assert.Equal(0.5f, cam.GetComponent<Desaturate>().amount);
            // The grain intensity is asserted at 1 for this call.
            Assert.Equal(1f, cam.GetComponent<NoiseEffect>().grainIntensity, 3);

            r.CameraBehaviour.DisableScaryFx(0.2f);
            Driver.Run(0.5f);
            Assert.Equal(ScaryFXDistortAndOverlay.DistortionType.None, cam.GetComponent<ScaryFXDistortAndOverlay>().Get("distortionType"));
            Assert.Equal(0f, cam.GetComponent<Desaturate>().amount);
            // DisableScaryFx with 0.2 has undone the distortion type, the desaturation and the
            // grain well within the half second run.
            Assert.Equal(0f, cam.GetComponent<NoiseEffect>().grainIntensity);

            r.CameraBehaviour.CameraShakeEnabled = false;
            r.CameraBehaviour.CameraShakeAngular(5f, 1f);
            Driver.Step(10);
            // With CameraShakeEnabled false, a shake request leaves the yaw at zero.
            Assert.Equal(0f, r.CameraBehaviour.transform.localEulerAngles.y);
        }
    
        [Fact]
        public void LevelSetupAndFogZonesSetTheCameraFogAndFarClip()
        {
            PlayerRig r = null;
            Material shaderMaterial = null;
            // Level02's scene: the player, the level's camera setup and a fog zone ahead.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                r = PlayerRig.Build();
                var levelCamera = Scene.Object("LevelCameraController");
                levelCamera.SetActive(false);
                var controller = levelCamera.AddComponent<LevelCameraController>();
                var setup = (LevelCameraController.CameraSetup)controller.Get("level02");
                setup.camera.farClipPlane = 80f;
                setup.fog.useFog = true;
                setup.fog.fogStartDistance = 2f;
                setup.fog.fogEndDistance = 20f;
                levelCamera.AddComponent<FogFarClipSetter>();
                shaderMaterial = new Material(Shader.Find("Standard"));
                levelCamera.AddComponent<FogTransferToShader>().materials = new[] { shaderMaterial };
                levelCamera.SetActive(true);

                // The zone is centred at z 2.5 and is 3 deep, so it spans z 1 to 4, the range the
                // walk below has to end in.
                var zone = new GameObject("FogZone").AddComponent<BoxCollider>();
                zone.transform.position = new Vector3(0f, 0.5f, 2.5f);
                zone.size = new Vector3(4f, 1f, 3f);
                zone.isTrigger = true;
                var fade = zone.gameObject.AddComponent<FogFadeMode>();
                fade.fogDensity = 0.1f;
                fade.transitionTime = 0.5f;
                fade.revertToPreviousOnExit = true;
            };
            Application.LoadLevel("Level02");
            Driver.Step();
            var fog = r.Camera.GetComponent<Fog>();
            Assert.True(fog.enabled);
            Assert.Equal(Fog.FogMode.Linear, fog.fogMode);
            // On the first step the far clip is still the setup's 80; on the second it has become
            // 20, the linear fog's end distance.
            Assert.Equal(80f, r.Camera.farClipPlane);
            Driver.Step();
            Assert.Equal(20f, r.Camera.farClipPlane);

            Driver.SetKey(KeyCode.W, true);
            Driver.Run(1f);
            Driver.SetKey(KeyCode.W, false);
            Driver.Run(1f);
            Assert.InRange(r.Player.transform.position.z, 1f, 4f);
            Assert.Equal(Fog.FogMode.Exponential, fog.fogMode);
            Assert.Equal(0.1f, fog.fogDensity, 3);
            // Exponential fog falls off as exp(-density times distance), so with density 0.1 the
            // far clip is the distance where that reaches 0.0019: ln(1/0.0019) is about 6.27,
            // divided by 0.1 gives about 62.7.
            Assert.Equal(Mathf.Log(1f / 0.0019f) / 0.1f, r.Camera.farClipPlane, 2);
            // The shader material receives mode 1 for exponential fog here and mode 0 once the
            // linear fog returns.
            Assert.Equal(1, shaderMaterial.GetFloat("_FogMode"));
            Assert.Equal(0.1f, shaderMaterial.GetFloat("_FogDensity"), 3);

            Driver.SetKey(KeyCode.W, true);
            Driver.Run(2f);
            Driver.SetKey(KeyCode.W, false);
            Driver.Run(1f);
            // Past z 4.5 the player has left the zone, and revertToPreviousOnExit brings back the
            // linear fog with its far clip of 20.
            Assert.True(r.Player.transform.position.z > 4.5f);
            Assert.Equal(Fog.FogMode.Linear, fog.fogMode);
            Assert.Equal(20f, r.Camera.farClipPlane, 2);
            Assert.Equal(0, shaderMaterial.GetFloat("_FogMode"));
        }

        [Fact]
        public void MouseLookTurnsItsParentAndClampsThePitch()
        {
            var r = PlayerRig.Build();
            var bone = Scene.Object("Bone");
            var look = Scene.Add<MouseLook>("Look", bone.transform);
            Driver.SetAxis("mouse x", 5f);
            Driver.SetAxis("mouse y", 5f);
            Driver.Step(5);
            // The MouseLook sits on a child of Bone, yet it is Bone whose yaw turns and whose
            // pitch clamps at minus maximumY.
            Assert.True(Obvaria.MathUtils.ClampDegrees180(bone.transform.localEulerAngles.y) > 10f);
            Driver.Run(1f);
            Assert.Equal(-look.maximumY, Obvaria.MathUtils.ClampDegrees180(bone.transform.localEulerAngles.x), 2);
        }
    
        [Fact]
        public void DamageShowsOnTheCameraEffectAndHealthRegrowsAfterAPause()
        {
            var r = PlayerRig.Build(rig => rig.Player.AddComponent<CharacterCameraFX>());
            // The level's SpawnManager and its death room, which the player's health asks whether it is dead.
            var deathCube = Scene.Object("DeathCube");
            deathCube.transform.position = Vector3.down * 100f;
            var continueText = Scene.Object("Continue", deathCube.transform);
            continueText.AddComponent<TextMesh>();
            continueText.AddComponent<Rigidbody>().isKinematic = true;
            PlayerRig.Sound("amb_Death", deathCube.transform);
            var spawning = Scene.Object("SpawnManager");
            spawning.SetActive(false);
            spawning.AddComponent<SpawnManager>().deathCubePrefab = deathCube;
            spawning.SetActive(true);
            var health = r.Player.GetComponent<CharacterCameraFX>();
            var fx = r.Camera.GetComponent<CameraFX>();
            Driver.Run(0.5f);

            health.AfflictDmg(30);
            Assert.Equal(fx.maxHealth - 30, fx.health);
            Assert.True(fx.isHit);
            health.AfflictDmg();
            Assert.Equal(fx.maxHealth - 30 - health.attackDmgAmount, fx.health);
            // The second hit clears isHit. The later check of maxHealth minus 40 holds only if
            // attackDmgAmount is 10 and no health regrows within 4.5 seconds; three seconds later,
            // 2 to 4 points have come back.
            Assert.False(fx.isHit);
            Driver.Run(4.5f);
            Assert.Equal(fx.maxHealth - 40, fx.health);
            Driver.Run(3f);
            Assert.InRange(fx.health, fx.maxHealth - 38, fx.maxHealth - 36);

            health.aggroedEnemies.Add(Scene.Object("Monster"));
            Driver.Step();
            // One added entry in aggroedEnemies is enough to set haveAggro on the next step.
            Assert.True(fx.haveAggro);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }
    }
}
