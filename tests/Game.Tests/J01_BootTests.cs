/*
 * Drives the boot path end to end: the intro video into the main menu, the movie player's slides,
 * the text splash, the intro cutscene, the shader preload after a load, and the logo showcase
 * placing characters where clicks meet the floor. Each test starts from the fresh engine that
 * EngineTest builds, and a test that loops over cases calls Driver.Reset(DataRoot) at the top of
 * each pass so no objects carry over between passes. Time moves only through Driver.Step and
 * Driver.Run, so the checks compare elapsed seconds against each component's own durations.
 */
using System;
using System.Collections;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J01_BootTests : EngineTest
    {
        [Fact]
        public void TheGameBootsThroughTheIntroIntoTheMainMenuOnceTheVideoEnds()
        {
            MenuScene.NewStart();
            FirstScenes.Start();
            Driver.Step();
            Assert.Equal(FirstScenes.IntroPC, Driver.LoadedLevel);

            // Stops 0.2 s short of the intro's length, so the intro is still loaded. The next 0.5
            // s ends 0.3 s past its end, by which point the main menu has loaded.
            Driver.Run((float)FirstScenes.IntroSeconds - 0.2f);
            Assert.Equal(FirstScenes.IntroPC, Driver.LoadedLevel);
            Driver.Run(0.5f);
            Assert.Equal(LevelNameConverter.MainMenuName, Driver.LoadedLevel);
            // One more frame lets the menu draw its first GUI, which on a first start is only the
            // "OK" screen.
            Driver.Step();
            Assert.Equal(new[] { "OK" }, Driver.GuiText);
        }

        [Fact]
        public void TheMoviePlayerLoadsItsLevelAfterItsSlidesOrAtEscape()
        {
            // The false pass lets both slides play out, and the true pass presses Escape after 1
            // s; the reset at the top of each pass gives the second pass an empty scene.
            foreach (bool skip in new[] { false, true })
            {
                Driver.Reset(DataRoot);
                Scene.Add<CameraRigReferences>("CameraRig");
                var go = new GameObject("Movies");
                // The object stays inactive while its private fields are set, so the MoviePlayer's
                // start-up runs only once it is activated at the end with the fields filled.
                go.SetActive(false);
                var player = go.AddComponent<MoviePlayer>();
                // afterPlaying's type is a non-public nested enum, so its value is parsed from the
                // type that Nested finds.
                player.Set("levelToLoad", "_MainMenu").Set("audioSource", go.AddComponent<AudioSource>())
                    .Set("vrGuiSurface", go.AddComponent<MeshRenderer>())
                    .Set("afterPlaying", Enum.Parse(Nested("DonePlayingAction"), "LoadLevel"));
                // The list is read as IList because its element type is the non-public nested
                // Movie. The loop adds two slides of 3 s each, 6 s in all.
                var movies = (IList)player.Get("movies");
                for (int i = 0; i < 2; i++)
                {
                    // The true argument lets Activator use the non-public constructor of the
                    // nested type.
                    object slide = Activator.CreateInstance(Nested("Movie"), true);
                    movies.Add(slide.Set("movie", new Texture2D(1, 1)).Set("customShowDuration", 3f));
                }
                go.SetActive(true);

                Driver.Run(1f);
                if (skip)
                {
                    BootScene.Press(KeyCode.Escape);
                    Assert.Equal("_MainMenu", Driver.LoadedLevel);
                    continue;
                }
                // The slides have run 1 + 4.5 = 5.5 s, short of their 6 s, so the level is not
                // loaded yet. After one more second, at 6.5 s, it is.
                Driver.Run(4.5f);
                Assert.NotEqual("_MainMenu", Driver.LoadedLevel);
                Driver.Run(1f);
                Assert.Equal("_MainMenu", Driver.LoadedLevel);
            }
        }

        [Fact]
        public void TheTextSplashLoadsItsLevelAfterItsTimeOrAtAKey()
        {
            // With pressKeyToContinue off, the splash loads Level02 once 5.5 s have passed; with
            // it on, nothing loads until Space is pressed.
            foreach (bool key in new[] { false, true })
            {
                Driver.Reset(DataRoot);
                var go = new GameObject("Splash");
                go.SetActive(false);
                go.AddComponent<TextSplashScreen>().Set("textToDisplay", "To be continued").Set("levelToLoad", "Level02")
                    .Set("pressKeyToContinue", key);
                go.SetActive(true);

                Driver.Run(4.5f);
                Assert.Equal(new[] { "To be continued" }, Driver.GuiText);
                Assert.Equal("", Driver.LoadedLevel);
                Driver.Run(1f);
                Assert.Equal(key ? "" : "Level02", Driver.LoadedLevel);
                if (key)
                {
                    BootScene.Press(KeyCode.Space);
                    Assert.Equal("Level02", Driver.LoadedLevel);
                }
            }
        }

        [Fact]
        public void TheIntroCutsceneOpensTheDoorAfterTenSecondsAndSpaceCutsToPlay()
        {
            // The camera sits under Rig under the root and stays inactive until every reference is
            // set. The player, crib and audio objects start inactive so the cut can be seen
            // switching them on.
            var rigRoot = Scene.Object("Intro Rig");
            rigRoot.AddComponent<Animation>().AddClip(new AnimationClip { name = "Take 001", length = 30f }, "Take 001");
            var cam = Scene.Object("Intro Camera", Scene.Object("Rig", rigRoot.transform).transform);
            cam.SetActive(false);
            cam.AddComponent<AudioSource>();
            var intro = cam.AddComponent<CameraIntro>();
            intro.door = Scene.Object("Door");
            intro.door.AddComponent<Animation>().AddClip(new AnimationClip { name = "DoorOpenSlowly", length = 2f }, "DoorOpenSlowly");
            intro.haraldIntro = Scene.Object("Harald");
            intro.haraldIntro.AddComponent<Animation>().AddClip(new AnimationClip { name = "Take 001", length = 30f }, "Take 001");
            intro.introCamera = Scene.Object("Intro Scene Camera");
            intro.stairUpLight = Scene.Object("Stair Light");
            intro.player = Scene.Object("PlayerPrefab");
            intro.brokenCrib = Scene.Object("Broken Crib");
            intro.audioSystem = Scene.Object("Audio");
            foreach (GameObject go in new[] { intro.player, intro.brokenCrib, intro.audioSystem })
            {
                go.SetActive(false);
            }
            cam.SetActive(true);

            // At 9.5 s the door is still shut, and by 10.5 s its opening clip is playing.
            Driver.Run(9.5f);
            Assert.False(intro.door.GetComponent<Animation>().IsPlaying("DoorOpenSlowly"));
            Driver.Run(1f);
            Assert.True(intro.door.GetComponent<Animation>().IsPlaying("DoorOpenSlowly"));

            // After Space, the play objects are active and the intro camera, the intro character,
            // the stair light and the whole rig root are off.
            BootScene.Press(KeyCode.Space, 1.6f);
            Assert.True(intro.player.activeSelf && intro.brokenCrib.activeSelf && intro.audioSystem.activeSelf);
            Assert.False(intro.introCamera.activeSelf || intro.haraldIntro.activeSelf || intro.stairUpLight.activeSelf);
            Assert.False(rigRoot.activeSelf);
        }

        [Fact]
        public void AfterALoadTheShaderPreloadWarmsTheTexturedRenderersAndClearsItsWarmup()
        {
            var preload = Scene.Object("Preload Shaders");
            preload.AddComponent<PreloadShaders>();
            UnityEngine.Object.DontDestroyOnLoad(preload);
            Application.LoadLevel("Level01");
            Driver.Step();
            // Of the two renderers, only the one whose material has a main texture counts, which
            // gives the logged count of 1.
            Scene.Add<MeshRenderer>("Textured").sharedMaterial = new Material(Shader.Find("Standard")) { mainTexture = new Texture2D(1, 1) };
            Scene.Add<MeshRenderer>("Plain").sharedMaterial = new Material(Shader.Find("Standard"));
            Debug.isDebugBuild = true;

            Driver.Step(2);
            Assert.Contains("PreloadShaders: Made 1 renderers preload their shaders", Driver.Log);
            Assert.Null(GameObject.Find("ShaderWarmup"));
        }

        /// <summary>A click of the left mouse with the pointer at the screen point given in fractions of the screen.</summary>
        static void ClickAt(float x, float y)
        {
            // Pointer positions are measured from the bottom left, so a y of 0.9 is near the top
            // of the screen and 0.2 is low.
            Driver.SetPointer(Screen.width * x, Screen.height * y);
            BootScene.Press(KeyCode.Mouse0);
        }

        [Fact]
        public void TheLogoShowcasePlacesACharacterWhereEachClickMeetsTheFloor()
        {
            // The full rig with no item kinds gives the camera that the clicks are cast from.
            InteractionScene.Player();
            var go = Scene.Object("Krill Frame Master");
            go.SetActive(false);
            var master = go.AddComponent<KrillFrameMaster>();
            // There are two characters, each inactive until a click places it.
            master.obvariars = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                var krill = Scene.Object("Obvariar " + i);
                krill.AddComponent<Animator>();
                krill.AddComponent<UnityEngine.AI.NavMeshAgent>();
                krill.AddComponent<KrillFollow>();
                krill.SetActive(false);
                master.obvariars[i] = krill;
            }
            master.logo.toggler = InteractionScene.Prop("Toggler", new Vector3(0f, 1f, 30f), Vector3.one).gameObject;
            go.SetActive(true);
            Driver.Step(2);

            // Above the horizon the pointer meets nothing.
            ClickAt(0.5f, 0.9f);
            Assert.False(master.obvariars[0].activeSelf);

            // Low left, then low right: the floor ahead, either side of the player (a click also sends the
            // characters already placed walking there, so each is read as it lands).
            ClickAt(0.3f, 0.2f);
            Assert.True(master.obvariars[0].activeSelf);
            Assert.False(master.obvariars[1].activeSelf);
            var left = master.obvariars[0].transform.position;
            ClickAt(0.7f, 0.2f);
            Assert.True(master.obvariars[1].activeSelf);
            var right = master.obvariars[1].transform.position;
            // Both characters land on the floor at y 0, more than 1 m ahead and at the same depth.
            // Because the clicks at 0.3 and 0.7 lie symmetric about the screen's middle, their x
            // values mirror each other.
            Assert.Equal(0f, left.y, 3);
            Assert.Equal(0f, right.y, 3);
            Assert.True(left.z > 1f);
            Assert.Equal(left.z, right.z, 1);
            Assert.True(left.x < -0.5f);
            Assert.Equal(-left.x, right.x, 1);
        }

        static Type Nested(string name)
        {
            // GetNestedType returns null when no nested type has that name.
            return typeof(MoviePlayer).GetNestedType(name, BindingFlags.NonPublic);
        }
    }
}
