/*
 * Runs an in-game developer console: OnEnable fills a dictionary that maps each command name and
 * alias to a delegate with help text, and OnGUI draws an input box, a suggestion box and a
 * scrolling log. When the user presses Return, RunCommand splits the line at its first space,
 * looks up the name and passes the rest of the line to the delegate. Unity's own log output is
 * routed through UnityDebugLog into the same capped log list that the commands write to. Update
 * keeps an FPS average, throws boxes while box spam is on, replays the previous command on
 * Shift+Comma and applies artificial lag. The commands share state through fields such as player,
 * boxSize, stickyThrownObjects, lagAmountMs and the saved gravity values.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using System.Linq;


public class ConsoleCommands : MonoBehaviour
{
    public ConsoleCommands()
    {
    }
    /// <summary>
    /// True while the console windows are drawn; flipped by the console key, cleared by Escape, and
    /// hidden briefly by the screenshot coroutine so the capture has no GUI in it.
    /// </summary>
    private bool isVisible;
    /// <summary>
    /// Each command receives the text after the first space of the entered line, or null when
    /// nothing followed the name.
    /// </summary>
    public delegate void Command(string arguments);

    /// <summary>
    /// The enum name is used as the log label by AddLogMessage; None produces an empty label.
    /// </summary>
    public enum UnityLogSeverity
    {
        Error = 0,
        Warning = 1,
        Info = 2,
        None = 3,
    }

    /// <summary>
    /// When assigned, this is stopped and restarted for every thrown box, so rapid throws retrigger
    /// it from the start.
    /// </summary>
    [SerializeField]
    private PlayerAudioSource shootaSound;
    

    /// <summary>
    /// Prefabs that ThrowBox picks from at random; ThrowBox reads a Rigidbody from the instance and
    /// pushes it, so each prefab needs one.
    /// </summary>
    public GameObject[] spamObject;

    /// <summary>
    /// The transform that the movement commands act on; OnEnable fills it from AssetManager.Player
    /// when it is not set in the inspector, and "reload remember" reassigns it after the scene
    /// loads.
    /// </summary>
    public Transform player;

    /// <summary>
    /// Captured in Start so that "gravityp reset" can restore the motor's starting gravity.
    /// </summary>
    private float originalPlayerGravity;
    /// <summary>
    /// Captured in Start so that "gravityw reset" can restore the starting world gravity.
    /// </summary>
    private Vector3 originalWorldGravity;

	/// <summary>
	/// Text of the input box; DrawGUI reads and writes it each GUI pass, and history browsing and
	/// Tab completion overwrite it.
	/// </summary>
	private string currentCommand = string.Empty;

	/// <summary>
	/// Holds both primary names and aliases as keys, with aliases pointing at the same
	/// CommandAndHelp; registering an existing key replaces its entry.
	/// </summary>
	private Dictionary<string, CommandAndHelp> commands = new Dictionary<string, CommandAndHelp>();

    /// <summary>
    /// The last line submitted with Return, replayed by Shift+Comma in Update.
    /// </summary>
    private string previousCommand = string.Empty;

	/// <summary>
	/// Toggled by the fps command; gates both the averaging in Update and the label in OnGUI.
	/// </summary>
	private bool isFpsVisible;

    /// <summary>
    /// Milliseconds that Update sleeps each frame; 0 turns the lag off, and the lag command only
    /// stores values in [0, 1000].
    /// </summary>
    private int lagAmountMs;

    /// <summary>
    /// Set on every NoClip call, whether it switched noclip on or off.
    /// </summary>
    private DateTime lastNoClip = DateTime.MinValue;

    public bool stickyThrownObjects;

    /// <summary>
    /// Uniform scale for thrown boxes, also used for how far in front of the camera they appear.
    /// </summary>
    private float boxSize = 1f;

    /// <summary>
    /// Searches the scene for a ConsoleCommands on each read, so it works without a stored
    /// reference; it is true for 2 seconds after the last NoClip call, e.g. 1.5 s later it is true
    /// and 2.5 s later false.
    /// </summary>
    public static bool NoClipActiveRecently
    {
        get
        {
            ConsoleCommands instance = (ConsoleCommands) FindObjectOfType(typeof(ConsoleCommands));
            return (DateTime.Now - instance.lastNoClip).TotalSeconds < 2d;
        }
    }
    /// <summary>
    /// Does nothing without a player, which leaves both saved gravities at their defaults.
    /// </summary>
    private void Start()
    {
        if (!AssetManager.Player)
            return;

        this.originalPlayerGravity = AssetManager.Player.GetComponent<CharacterMotor>().gravity;
        this.originalWorldGravity = Physics.gravity;
    }
    /// <summary>
    /// Builds the whole command table each time the component is enabled; since entries are keyed
    /// by name, a later AddCommand with the same key replaces the earlier one.
    /// </summary>
    private void OnEnable()
    {
        if (skin == null)
        {
            Debug.LogError("Skin has not been assigned. Assign 'Project Assets\\GUI\\Skins\\Console' to it.", gameObject);
        }

        if (this.player == null && AssetManager.Player != null)
        {
            this.player = AssetManager.Player.transform;
        }

        // Reuses an existing GUIText or adds one, then keeps it disabled and sets it at the
        // top-right in viewport units.
        GUIText helper = GetComponent<GUIText>() == null ? gameObject.AddComponent<GUIText>() : GetComponent<GUIText>();
        helper.enabled = false;
        helper.fontSize = 20;
        helper.transform.position = new Vector3(0.95f, 0.98f, 0f);

        this.AddCommand("pos", this.MovePlayer, "Move the player.\nParameters: Three comma or space separated numbers, with an optional plus in front, in which case the player moved by the displacement entered rather than to the position.");

        this.AddCommand("blow", arguments =>
        {
            // Commas and spaces both separate, and empty pieces are dropped, so "5, 100" and "5
            // 100" both yield radius 5 and force 100.
            string[] tokens = arguments.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (tokens.Length != 2)
            {
                this.AddLogMessage("Invalid arguments, expected two comma/space-separated floats", UnityLogSeverity.Error);
                return;
            }

            float radius;
            float force;

            if (float.TryParse(tokens[0], out radius) && float.TryParse(tokens[1], out force))
            {
                // Every collider within the radius of the player counts; those on the player's own
                // Rigidbody are skipped so the explosion does not launch the player.
                Collider[] colliders = Physics.OverlapSphere(this.player.position, radius);

                foreach (Collider collider in colliders)
                {
                    if (collider.attachedRigidbody != null && collider.attachedRigidbody != AssetManager.Player.GetComponent<Rigidbody>())
                    {
                        // The explosion is centred on the player, with an upwards modifier of 1.5
                        // that lifts bodies as well as pushing them away.
                        collider.attachedRigidbody.AddExplosionForce(force, this.player.position, radius, 1.5f);
                    }
                }
            }
        }, "Create explosion.\nParameters: Two floats indicating the radius and the force for the explosion.");

        this.AddCommand("noclip", NoClip, "Toggle no clip");

        this.AddCommand("warp", arguments =>
        {
            // RunCommand passes null when "warp" is typed with no name after it.
            if (arguments == null)
            {
                this.AddLogMessage("Invalid arguments, expected name of an object in the scene", UnityLogSeverity.Error);
                return;
            }

            GameObject warpObject = GameObject.Find(arguments);

            if (warpObject == null)
            {
                this.AddLogMessage(string.Format("Gameobject with name '{0}' was not found in the scene", arguments), UnityLogSeverity.Error);
                return;
            }

            // The player is placed 0.25 units above the target's pivot so it does not start inside
            // it.
            player.position = warpObject.transform.position + new Vector3(0, 0.25f, 0);
            Vector3 eulerAnglesDegrees = warpObject.transform.rotation.eulerAngles;
            // Only the target's yaw turns the player body; its pitch is handed to the camera
            // negated on the next line.
            player.rotation = Quaternion.Euler(0, eulerAnglesDegrees.y, 0);

            AssetManager.CameraBehaviour.SetRotationY(-eulerAnglesDegrees.x);
        }, "Teleport the player to an object.\nParameter: The name of the game object to teleport to.", "goto");

        this.AddCommand("time", arguments =>
        {
            float time;

            // Text that does not parse leaves Time.timeScale unchanged; 0 pauses and 2 runs at
            // double speed.
            if (float.TryParse(arguments, out time))
            {
                Time.timeScale = time;
            }
        }, "Adjusts the time scale.\nParameter: float representing the new time scale.");

        this.AddCommand("gravityp", arguments =>
        {

            float newGravity;

            // A number is tried first, so "reset" is only checked when parsing fails; any other
            // text is ignored.
            if (float.TryParse(arguments, out newGravity))
            {
                this.player.GetComponent<CharacterMotor>().gravity = newGravity;
            }
            else if (arguments == "reset")
            {
                this.player.GetComponent<CharacterMotor>().gravity = this.originalPlayerGravity;
            }
        }, "Adjusts the player gravity.\nParameter: float representing the new gravity, or 'reset' to reset to original.");

        this.AddCommand("say", arguments =>
        {
            // Splitting on single spaces keeps empty pieces, so the input needs exactly one space
            // between the two words, e.g. "say hint lean".
            string[] tokens = arguments.Split(' ');

            if (tokens.Length == 2)
            {
                // "say all hints" starts a coroutine that posts every hint in turn instead of a
                // single one.
                if (tokens[0] == "all" && tokens[1] == "hints")
                {
                    Debug.Log("Post all hints");
                    StartCoroutine(PostAllhints());
                    return;
                }

                string type = tokens[0];
                string name = tokens[1];

                if (type == "hint")
                {
                    ScreenTextManager.PostToScreen(name, true, 0, PostToScreenType.Hint, false, false);
                }
                else if (type == "sub" || type == "subtitle")
                {
                    ScreenTextManager.PostToScreen(name, true, 0, PostToScreenType.Subtitle, false, false);
                }
            }
        }, "Show subtitles or hints. Usage: say sub VA_00_Mother_00 OR say hint lean");

        this.AddCommand("languagelevel", arguments =>
        {
            string[] tokens = arguments.Split(' ');

            if (tokens.Length != 0)
            {
                // Only the first space-separated word is passed on, so "languagelevel en extra"
                // sets "en".
                var language = tokens[0];

                LocalizationManager.SetLevel(language);
            }

        }, "Show subtitles or hints");

        this.AddCommand("gravityw", arguments =>
        {

            float newGravity;

            if (float.TryParse(arguments, out newGravity))
            {
                // The new gravity acts only along Y, so "gravityw -20" gives (0, -20, 0) and drops
                // any sideways component of the old gravity.
                Physics.gravity = new Vector3(0, newGravity, 0);
            }
            else if (arguments == "reset")
            {
                Physics.gravity = this.originalWorldGravity;
            }

            // Sleeping bodies would not react to the new gravity until disturbed, so every
            // non-kinematic body is woken even when the argument did not parse.
            Rigidbody[] bodies = (Rigidbody[])FindObjectsOfType(typeof(Rigidbody));
            foreach (Rigidbody body in bodies)
            {
                if (!body.isKinematic)
                {
                    body.WakeUp();
                }
            }
        }, "Adjusts the world gravity.\nParameter: float representing the new gravity, or 'reset' to reset to original.");

        this.AddCommand("speed", arguments =>
        {
            float newSprintSpeed;

            if (float.TryParse(arguments, out newSprintSpeed))
            {
                // Writes runSpeed on the player's KidController; non-numeric input leaves the
                // speed as it was.
                KidController controller = this.player.GetComponent<KidController>();

                controller.runSpeed = newSprintSpeed;
            }
        }, "Set the sprint speed of the player.\nParameter: float representing the new sprint speed of the player.");

        AddCommand("shake", arguments =>
        {
            float power = 1.0f;
            float.TryParse(arguments, out power);
            // The power goes to CameraShakeAngular together with fixed values 1.0 and 0.
            AssetManager.CameraBehaviour.CameraShakeAngular(power, 1.0f, 0f);
        }, "Camera shake.\nParameter: float representing the power of the camera shake (10 is a lot).");

        AddCommand("loadlevel", arguments =>
        {
            // The name is passed straight to Application.LoadLevel; help says it is case
            // sensitive.
            Application.LoadLevel(arguments);
        }, "Load level.\nParameter: string representing the name of the level to load. Case sensitive", "ll", "load");

        AddCommand("quit", arguments =>
        {
            Application.Quit();
        }, "Quit the application.\nDoes nothing in the editor.", "exit", ":q");

        this.AddCommand("ss", arguments =>
        {
            // TakeScreenshotWithoutGUI appends ".png" to the name, so "ss shot1" writes shot1.png.
            StartCoroutine(TakeScreenshotWithoutGUI(arguments));
        }, "Capture a screenshot.\nParameter: The file name to save the file to.");

        //takes an ultra high resolution screenshot
        this.AddCommand("sshq", arguments =>
        {
            // A supersize factor of 4 makes the capture four times the screen resolution on each
            // axis.
            StartCoroutine(TakeScreenshotWithoutGUI(arguments, 4));
        }, "Capture a high quality screenshot.\nParameter: The file name to save the file to.");

        this.AddCommand("fps", arguments =>
        {
            this.isFpsVisible = !this.isFpsVisible;
        }, "Toggle showing of FPS.");

        this.AddCommand("garbage", this.AllocateMemory,
            "Allocate memory.\nParameters: 0-2 parameters; first optional parameter specifies how many bytes to allocate, the second parameter specifies what unit the first parameter is using.\nExample: garbage 12 MB");

        this.AddCommand("lag", arguments =>
        {
            int ms;
            // The fps form keeps the text before the first 'f', e.g. "25 fps" gives "25 ", and
            // int.Parse accepts the trailing space.
            if (arguments.EndsWith("fps"))
            {
                string s = arguments.Substring(0, arguments.IndexOf('f'));
                int fps = int.Parse(s);
                // The frame period in ms, truncated: 25 fps gives 40 ms, and 60 fps gives 16.67,
                // cast to 16.
                float msFloat = (1f / fps) * 1000f;
                ms = (int) msFloat;
                this.AddLogMessage(string.Format("Wanted fps: {0}, dt: {1}", fps, ms));
            }
            else
            {
                ms = int.Parse(arguments);
            }
            // Out-of-range values are only reported; the earlier lag stays in force.
            if (ms > 1000 || ms < 0)
            {
                this.AddLogMessage(string.Format("Tried setting lag to {0} ms, ignored. Must be in range [0, 1000].", ms), UnityLogSeverity.Warning);
            }
            else
            {
                this.lagAmountMs = ms;
            }
        }, "Specify amount of artificial lag." +
            "\nParameters: First parameter specifies how many ms to sleep for each frame, or how many frames per second to aim for if the second parameter is 'fps'." +
            "\nExample: lag 25 fps");

        this.AddCommand("mouseacc", arguments => {
            float dur = float.Parse(arguments);
            Settings.MouseSmoothing = dur;
        }, "Set the mouse acceleration duration.\nParameter: float describing the duration the mouse delta is smoothed for, in seconds");

        // Restart this level, with extra parameter to retain location and rotation
        AddCommand("reload", arguments =>
        {
            // Arguments are null when none were typed, which counts as not remembering.
            bool rememberPosition = arguments != null && arguments.Contains("remember");

            if (rememberPosition)
            {
                var playerPosition = player.position;
                var playerRotation = player.rotation;
                // The pose is copied into locals before the level load, because loading replaces
                // the scene's player objects.
                var twistBoneRotation = GameObjectUtils.FindChild(player.gameObject, "TwistBone").transform.rotation;

                // After 0.1 s the player is read again from AssetManager, since the old transform
                // belonged to the unloaded scene, and the saved pose is applied to the new one.
                DelayedExecution.AddDelayedCallback(0.1f, () =>
                {
                    player = AssetManager.Player.transform;
                    player.position = playerPosition;
                    player.rotation = playerRotation;
                    player.Find("CameraCatParent/TwistBone").rotation = twistBoneRotation;
                });
            }

            Application.LoadLevel(Application.loadedLevelName);
        }, "Reloads the current level.\nParameter: If the parameter contains 'remember', the player's position and rotation is remembered after reloading.");

        this.AddCommand("lookat", arguments =>
        {
            CameraBehaviour camera = AssetManager.CameraBehaviour;

            // With no argument, the object hit by a ray from the centre of the main camera becomes
            // the target; a miss leaves the current target unchanged.
            if (arguments == null || arguments.Length == 0)
            {
                RaycastHit hit;

                if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit))
                {
                    camera.LookAtTarget2 = hit.transform;
                }
            }
            else if (arguments == "null" || arguments == "0")
            {
                // The literal words "null" and "0" clear the target instead of searching for an
                // object with that name.
                camera.LookAtTarget2 = null;
            }
            else
            {
                camera.LookAtTarget2 = GameObject.Find(arguments).transform;
            }
        }, "Set the look-at target.\nParameter: The name of a game object to look at, or'null'/'0' to disable. Empty to look at the object currently in the middle of the screen.");

        this.AddCommand("spawn", this.SpawnObject, "Spawns a primitive object.\nParameter: 'box', 'sphere' or 'capsule' to spawn different kinds of objects.");

        // Only changes the scale used by later ThrowBox calls; boxes already in the scene keep
        // their size.
        this.AddCommand("boxsize", arguments =>
        {
            this.boxSize = float.Parse(arguments);
        }, "Set the size of the box spawned by the 'box' command.\nParameter: A float describing the size of the box.");

        this.AddCommand("gc", arguments =>
        {
            var amountCollected = 0;

            GameObject[] gameObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));

            foreach (GameObject gameObject in gameObjects)
            {
                // Objects made by ThrowBox, CreateLights and Follower carry "(GC)" in their names,
                // which is what this match relies on.
                if (gameObject.name.Contains("(GC)"))
                {
                    Destroy(gameObject);
                    amountCollected++;
                }
            }

            // Remove stuff that has fallen out of the world
            Rigidbody[] bodies = (Rigidbody[])FindObjectsOfType(typeof(Rigidbody));

            foreach (Rigidbody body in bodies)
            {
                // Any Rigidbody more than 1000 units below the origin is treated as fallen out of
                // the world and destroyed along with its GameObject.
                if (body.position.y < -1000.0f)
                {
                    Destroy(body.gameObject);
                    amountCollected++;
                }
            }

            // The plural "s" is left off only when exactly one object was removed, e.g. "Garbage
            // collected 1 object" but "3 objects".
            this.AddLogMessage(string.Format("Garbage collected {0} object{1}", amountCollected, amountCollected == 1 ? string.Empty : "s"));
        }, "Garbage collect objects.\nObjects spawned with the 'box' command and objects that have falled out of the world are destroyed.");

        this.AddCommand("cls", arguments =>
        {
            // Pushes blank lines rather than emptying the list, so older entries scroll out of
            // view.
            this.ResetLogMessages();
        }, "Clear the console log.", "clear");

        this.AddCommand("size", arguments =>
        {
            float scale = float.Parse(arguments);
            // Scales the player uniformly, so "size 1.6" doubles the 0.8 default named in the
            // help.
            player.localScale = Vector3.one * scale;
        }, "Set the size of the player. 0.8 is default.\nArguments: A float describing the uniform scale of the character.", "scale");

        this.AddCommand("strong", arguments =>
        {
            var gunToAffect = Find.FirstInScene<GravityGunSingular>();
            // The multiplier compounds, so two calls make throws 100 times stronger than before
            // the first.
            gunToAffect.throwForceMultiplier *= 10;
        }, "Makes babby strong");

        this.AddCommand("light", CreateLights, "Create Lights");

        this.AddCommand("nofog", args =>
        {
            // Toggles the Fog component on the main camera, while the far clip change below is
            // applied on every call.
            AssetManager.MainCamera.GetComponent<Fog>().enabled = !AssetManager.MainCamera.GetComponent<Fog>().enabled;
            // Null entries are filtered out before cameras are touched; each remaining camera gets
            // a far clip plane of 100.
            foreach (Camera cam in AssetManager.AllCameras.Where(cam => cam != null))
            {
                cam.farClipPlane = 100f;
            }

        }, "Disable fog.\nNo arguments");

        this.AddCommand("infect", InfectScene, ":)");

        this.AddCommand("danger", args =>
        {
            // Only the exact argument "zone" has an effect.
            if (args == "zone")
            {
                MeshRenderer[] allRenderers = Find.InScene<MeshRenderer>();

                foreach (MeshRenderer renderer in allRenderers)
                {
                    // Every material slot is filled with archerMaterial, so a renderer keeps its
                    // slot count but shows one material.
                    Material[] newMaterials = new Material[renderer.materials.Length];
                    for (int i = 0; i < renderer.materials.Length; i++)
                    {
                        newMaterials[i] = this.archerMaterial;
                    }
                    renderer.materials = newMaterials;
                }
            }
        }, "Danger Zone");

        this.AddCommand("follower", this.Follower, "adds a follower to the scene.\n teddy, doll as arguments");

        this.AddCommand("version", args =>
        {
            // Logs a fixed version string, then the commit hash from GitInfo.
            Debug.Log("3.0.1");
            Debug.Log(GitInfo.CurrentCommitHash);
        }, "Show game version");

        this.AddCommand("sticky", args =>
        {
            this.stickyThrownObjects = !this.stickyThrownObjects;
        }, "Toggle thrown objects' stickiness");

        this.AddCommand("collectdrawingsinlevel", args =>
        {
            // Calls Collect(false) on every Drawing found in the scene.
            Drawing[] drawings = FindObjectsOfType<Drawing>();

            if (drawings != null && drawings.Length > 0)
            {
                foreach (var drawing in drawings)
                {
                    drawing.Collect(false);
                }
            }
        }, string.Empty);

		this.AddCommand("speedrun", args =>
		{
            // Going through RunCommand means these three also show up in the history and the log
            // like typed commands.
            this.RunCommand("light");
            this.RunCommand("speed 99999");
            this.RunCommand("nofog");
            // Raises both camera rotation limits so that view turning is effectively unlimited.
            AssetManager.CameraBehaviour.maxVerticalRotationDegreesPerSecond = 36000f;
            AssetManager.CameraBehaviour.maxHorizontalRotationDegreesPerSecond = 36000f;
            var mainCam = AssetManager.MainCamera;
            // Each block destroys every component of one post-effect type on the main camera;
            // other cameras keep theirs.
            foreach (var fx in mainCam.GetComponents<NoiseAndGrain>())
            {
                Destroy(fx);
            }
            foreach (var fx in mainCam.GetComponents<ColorCorrectionEffect>())
            {
                Destroy(fx);
            }
            foreach (var fx in mainCam.GetComponents<AmplifyBloom.AmplifyBloomEffect>())
            {
                Destroy(fx);
            }
            foreach (var fx in mainCam.GetComponents<Vignetting>())
            {
                Destroy(fx);
            }
            foreach (var fx in mainCam.GetComponents<TiltShift>())
            {
                Destroy(fx);
            }
            foreach (var fx in mainCam.GetComponents<BlurEffect>())
            {
                Destroy(fx);
            }
            foreach (var fx in mainCam.GetComponents<GammaCorrectionEffect>())
            {
                Destroy(fx);
            }
		}, "Removes crap");

        this.AddCommand("whitebox", args =>
        {
            // One material with the "Diffuse" shader is made and shared by every slot of every
            // renderer in the scene.
            var m = new Material(Shader.Find("Diffuse"));

            foreach (Renderer rend in Find.InScene<Renderer>())
            {
                Material[] newMaterials = new Material[rend.materials.Length];
                for (int i = 0; i < newMaterials.Length; i++)
                {
                    newMaterials[i] = m;
                }
                rend.materials = newMaterials;
            }
        }, "Apply default diffuse material everything", "wb");

        AddCommand("bloom", args =>
        {
            // These toggles all go through ToggleCameraEffect, so an effect type missing from
            // every camera is silently skipped.
            ToggleCameraEffect<AmplifyBloom.AmplifyBloomEffect>();
        }, "Toggle 'Bloom And Lens Flares' effect");

        AddCommand("ssao", args =>
        {
            ToggleCameraEffect<SSAOEffect>();
        }, "Toggle 'Advanced SSAO' effect");

        AddCommand("fog", args =>
        {
            ToggleCameraEffect<GlobalFog>();
        }, "Toggle 'Global Fog' effect");

        AddCommand("noise", args =>
        {
            ToggleCameraEffect<NoiseAndGrain>();
        }, "Toggle 'Noise and Grain' effect");

        AddCommand("dof", args =>
        {
            ToggleCameraEffect<DepthOfFieldScatter>();
        }, "Toggle 'Depth Of Field Scatter' effect");

        AddCommand("aa", args =>
        {
            ToggleCameraEffect<AntialiasingAsPostEffect>();
        }, "Toggle 'Antialiasing As Post Effect' effect");

        AddCommand("vignetting", args =>
        {
            ToggleCameraEffect<Vignetting>();
        }, "Toggle 'Vignetting' effect");

        AddCommand("blur", args =>
        {
            ToggleCameraEffect<BlurEffect>();
        }, "Toggle 'Blur Effect' effect");

        AddCommand("motionblur", args =>
        {
            ToggleCameraEffect<MotionBlur>();
        }, "Toggle 'Motion Blur' effect");

        AddCommand("desaturate", args =>
        {
            ToggleCameraEffect<Desaturate>();
        }, "Toggle 'Desaturate' effect");

        AddCommand("colorcorrection", args =>
        {
            ToggleCameraEffect<ColorCorrectionEffect>();
        }, "Toggle 'Color Correction Effect' effect");

        AddCommand("tiltshift", args =>
        {
            ToggleCameraEffect<TiltShift>();
        }, "Toggle 'Tilt Shift' effect");

        AddCommand("gammacorrection", args =>
        {
            ToggleCameraEffect<GammaCorrectionEffect>();
        }, "Toggle 'Gamma Correction Effect' effect");

        AddCommand("hell", args =>
        {
            // The fixed spot everything in this command is built around.
            var DarkestDarkness = new Vector3(666666.6f, -666.6f, 666666.6f);

            var Planeeeeeetus = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // A flat 1000 by 1000 red slab, with the player placed one unit above its centre.
            Planeeeeeetus.transform.localScale = new Vector3(1000, 1, 1000);
            Planeeeeeetus.transform.position = DarkestDarkness;
            Planeeeeeetus.GetComponent<Renderer>().material.color = Color.red;

            player.position = DarkestDarkness + Vector3.up;

            for (var i = 0; i < 666; i++)
            {
                var evilColour = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                evilColour.GetComponent<Renderer>().material.color = Color.red;
                // Components of insideUnitSphere can be negative, so sphere scales along each axis
                // are random and may be mirrored.
                evilColour.transform.localScale = UnityEngine.Random.insideUnitSphere * 2.5f;
                evilColour.transform.position = DarkestDarkness + UnityEngine.Random.insideUnitSphere * 25;

                // Colliders are removed so the spheres are purely visual and do not block the
                // player.
                Destroy(evilColour.GetComponent<Collider>());
            }

            // Adds the three directional lights so the area is lit.
            RunCommand("light");


        }, "Go to Hell.");

        AddCommand("fov", args =>
        {
            float newFov;

            if (!float.TryParse(args, out newFov))
            {
                Debug.LogError(string.Format("Failed to parse field of view argument '{0}'", args));
                return;
            }

            // The new field of view is only written when the camera rig is in the BOT state; in
            // any other state a valid number is parsed and dropped.
            if(Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.CameraState.BOT)
            Settings.FieldOfView = newFov;
        }, "Set field of view", new[]{"fieldofview"});

        AddCommand("uncharted", args =>
        {
            // While off, a numeric argument pulls the camera's grandparent back by that many units
            // along local -Z, e.g. "uncharted 3" subtracts 3 from z.
            if (unchartedEnabled == false && !string.IsNullOrEmpty(args))
            {
                var customPower = float.Parse(args);
                AssetManager.MainCamera.transform.parent.parent.localPosition += new Vector3(0, 0, -customPower);

                unchartedEnabled = true;
                return;
            }
            else if (unchartedEnabled == false && string.IsNullOrEmpty(args))
            {
                // With no argument the default pull-back is 1.5 units.
                AssetManager.MainCamera.transform.parent.parent.localPosition += new Vector3(0, 0, -1.5f);

                unchartedEnabled = true;
                return;
            }
            else
            {
                // Any call while on resets the grandparent's local position to zero and switches
                // the mode off.
                AssetManager.MainCamera.transform.parent.parent.localPosition = Vector3.zero;
                unchartedEnabled = false;
            }

        }, "Just like a certain");

        AddCommand("backerblocks", args =>
        {
            // Toggles spam mode, which Update reads to throw a box each frame that B or mouse
            // button 4 is held.
            allowBoxSpam = !allowBoxSpam;

            // The explanation is logged only the first time; because the flag starts false, that
            // first call is always the one that enables spam.
            if (boxSpamEnabledOnce == false)
            {
                Debug.Log("Enabled spawning of boxes using the 'B' button. Have fun, backers! <3 Type 'gc' in the console to clean up.");
                boxSpamEnabledOnce = true;
            }
        }, "Express yourself!");

        AddCommand("mouseacc", arguments =>
        {
            float dur = float.Parse(arguments);
            Settings.MouseSmoothing = dur;
        }, "Set the mouse acceleration duration.\nParameter: float describing the duration the mouse delta is smoothed for, in seconds");

        AddCommand("kill", arguments =>
        {
            // Hands off to SpawnManager, which respawns the player.
            SpawnManager.getInstance.KillPlayer();
        }, "Respawn");

        AddCommand("vr", args =>
        {
            Settings.UseVR = !Settings.UseVR;

        }, "Toggle VR mode");

        AddCommand("bighead", args =>
         {
             // The Head child is looked up on each call, and LateUpdate scales it while the flag
             // is on.
             bigHeadEnabled = !bigHeadEnabled;
             bigHeadGameObject = GameObjectUtils.FindChild(AssetManager.Player, "Head");
         }, "Big Head");


        AddCommand("campos", args =>
         {
             // Position and rotation are printed with four decimals, e.g. "pos(1.2345, 0.5000,
             // -3.0000) rot(...)".
             var positionText = AssetManager.MainCamera.transform.position.ToString("F4");
             var rotationText = AssetManager.MainCamera.transform.rotation.eulerAngles.ToString("F4");
             var combined = string.Format("pos{0} rot{1}", positionText, rotationText);

             // A throwaway TextEditor is used to reach the clipboard: the text is set, selected
             // and copied.
             TextEditor txteditor = new TextEditor();
             GUIContent clipboardContent = new GUIContent(combined);
             txteditor.content = clipboardContent;
             txteditor.SelectAll();
             Debug.Log("Copied to clipboard:\n" + combined);
             txteditor.Copy();
         }, "Copy the camera position to clipboard");

        AddCommand("scaryfx", args =>
         {
             // Without arguments nothing happens.
             if (string.IsNullOrEmpty(args)) return;
             var fx = args.Split(' ');

             // "reset" in the first word turns the effect off with a transition time of 0.
             if (fx[0].Contains("reset"))
             {
                 AssetManager.CameraBehaviour.DisableScaryFx(0);
                 return;
             }

             // Expects five space-separated numbers, e.g. "scaryfx 2 1 1 50 3": time 2, 1 selects
             // Noise and 0 Animated, 1 enables additional FX, then desaturation 50 and noise
             // intensity 3.
             AssetManager.CameraBehaviour.ScaryFx(float.Parse(fx[0]), int.Parse(fx[1]) == 0 ? ScaryFXDistortAndOverlay.DistortionType.Animated : ScaryFXDistortAndOverlay.DistortionType.Noise, int.Parse(fx[2]) == 1, int.Parse(fx[3]), int.Parse(fx[4])); 

         }, "Trigger camera scary FX. Transition time, type (0 or 1), additionalFX (0 or 1), desaturationvalue, noiseintensity");

        // From here on every Debug.Log, warning and error also appears in the console log.
        Application.logMessageReceived += this.UnityDebugLog;
        // Seeds the log with blank lines so the first real messages show at the bottom of the
        // history box.
        this.ResetLogMessages();
    }

    private void ToggleCameraEffect<T>() where T : Behaviour
    {
        // Collects components of the effect type from all cameras; when none have it, nothing is
        // toggled.
        T[] effects = AssetManager.AllCameras.SelectMany(cam => cam.GetComponents<T>()).ToArray();
        if (effects.Length == 0) { return; }
        // The first component's state decides the direction, and all are set to its opposite, so
        // mixed states end up uniform; e.g. one on and one off gives both off.
        bool wasEnabled = effects[0].enabled;

        Debug.Log(string.Format("{0} {1}", wasEnabled ? "Disabling" : "Enabling", typeof(T).Name));

        foreach (T effect in effects)
        {
            effect.enabled = !wasEnabled;
        }
    }

    /// <summary>
    /// superSize 0 captures at screen resolution; other values multiply it.
    /// </summary>
    private IEnumerator TakeScreenshotWithoutGUI(string fileToSaveTo, int superSize = 0)
    {
        // Names shorter than two characters are rejected.
        if (fileToSaveTo.Length < 2)
        {
            this.AddLogMessage("Expected a file name to save to.", UnityLogSeverity.Error);
            yield break;
        }

        // Two end-of-frame waits give the GUI-less frame time to be drawn before the capture is
        // requested.
        isVisible = false;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Application.CaptureScreenshot(fileToSaveTo + ".png", superSize);

        // The console is shown again one frame after the capture, whether or not it was visible
        // before.
        yield return new WaitForEndOfFrame();
        isVisible = true;
    }

    /// <summary>
    /// One instance per registration, shared by the primary name and all aliases, which lets the
    /// suggestion box list every name of a command.
    /// </summary>
    private class CommandAndHelp
    {
        public string commandName;
        public string helpText;
        public Command command;

        public string[] alternateNames = new string[0];

        public CommandAndHelp(string commandName, Command command, string helpText, string[] alternateNames)
        {
            this.commandName = commandName;
            this.command = command;
            this.helpText = helpText;
            this.alternateNames = alternateNames;
        }
    }
    /// <summary>
    /// Aliases are stored as keys of their own, so they can be typed, matched by autocomplete and
    /// shown as suggestions like primary names.
    /// </summary>
    private void AddCommand(string commandString, Command function, string helpText, params string[] alternateNames)
    {
        var commandAndHelp = new CommandAndHelp(commandString, function, helpText, alternateNames);
        this.commands[commandString] = commandAndHelp;

        foreach (string alternateName in alternateNames)
        {
            this.commands[alternateName] = commandAndHelp;
        }
    }

    /// <summary>
    /// Upper bound on log entries; AddLogMessage drops the oldest once this is exceeded.
    /// </summary>
    private const int logMessageCount = 50;

    private LinkedList<string> logMessages = new LinkedList<string>();

    private void ResetLogMessages()
    {
        // Adds 15 blank entries to the end; it does not remove existing ones.
        for (int i = 0; i < 15; ++i)
        {
            this.logMessages.AddLast(string.Empty);
        }
    }

    /// <summary>
    /// Seconds of game time between updates of the FPS label.
    /// </summary>
    public float updateInterval = 0.1f;

    private float accum = 0; // FPS accumulated over the interval

    private int frames = 0; // Frames drawn over the interval

    /// <summary>
    /// Starts at 0, so the first FPS frame after enabling updates the label at once.
    /// </summary>
    private float timeleft; // Left time for current interval

    /// <summary>
    /// Formatted FPS label, e.g. "59.87 FPS".
    /// </summary>
    private string fpstext;

    private Color fpsColor = Color.green;

    private void Update()
    {
        if (isFpsVisible)
        {
            timeleft -= Time.deltaTime;
            // Time.deltaTime shrinks with timeScale, so multiplying by timeScale gives the real
            // rate: at timeScale 0.5 and 60 real fps, deltaTime is about 0.00833 and 0.5 / 0.00833
            // is about 60.
            accum += Time.timeScale / Time.deltaTime;
            ++frames;

            if (timeleft <= 0)
            {
                // The mean of per-frame rates over the interval, e.g. 6 frames at 60 fps give
                // accum 360 and fps 60.
                float fps = accum / frames;

                fpstext = System.String.Format("{0:F2} FPS", fps);

                // Below 10 fps the label is red, from 10 to under 30 yellow, and otherwise green.
                if (fps < 10)
                    fpsColor = Color.red;
                else if (fps < 30)
                    fpsColor = Color.yellow;
                else
                    fpsColor = Color.green;

                // The interval and sums restart only after a label update, so each label covers
                // one full interval.
                timeleft = updateInterval;
                accum = 0.0f;
                frames = 0;
            }
        }

        // GetKey fires every frame while held, so holding the button throws one box per frame.
        if (Input.GetKey(KeyCode.B) || Input.GetMouseButton(4))
        {
            if (allowBoxSpam)
            {
                ThrowBox(null);
            }
        }

        if (Input.GetKeyDown(KeyCode.F8))
        {
            // Runs "time" with no parameters, so the time command receives null.
            this.RunCommand("time");
        }

        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // GetKey repeats this every frame while Shift and Comma stay held, and each replay is
            // recorded in the history.
            if (Input.GetKey(KeyCode.Comma) && !string.IsNullOrEmpty(this.previousCommand))
            {
                this.RunCommand(this.previousCommand);
            }
        }

        if (this.lagAmountMs > 0)
        {
            // Blocks the main thread, which lengthens every frame by this many milliseconds.
            Thread.Sleep(this.lagAmountMs);
        }
    }

    private void OnGUI()
    {
        if (isFpsVisible)
        {
            var fpsLabel = new GUIContent(fpstext);

            Vector2 fpsSize = GUI.skin.label.CalcSize(fpsLabel);
            // Right-aligned with a 5-pixel margin from the top-right corner, sized to the text.
            Rect labelRect = new Rect(Screen.width - 5 - fpsSize.x, 5, fpsSize.x, fpsSize.y);

            // GUI.color is restored so that later GUI drawing is not tinted.
            Color oldColor = GUI.color;
            GUI.color = this.fpsColor;
            GUI.Label(labelRect, fpsLabel);
            GUI.color = oldColor;
        }

        var e = UnityEngine.Event.current;

        // The key bound to the console action; KeyCode.None when unbound, which the toggle check
        // below excludes.
        var consoleKey = KeybindingsMapper.GetKeyCodeFromAction(KeybindingsMapper.Action.Console);

        if (e.isKey && e.keyCode == KeyCode.UpArrow && e.type == EventType.KeyDown)
        {
            if (this.enteredCommands.Count == 0)
            {
                return;
            }

            // selectionIndex counts back from the newest entry: with history [a, b, c], repeated
            // Up shows c, b, a, then wraps to c.
            this.currentCommand = this.enteredCommands[this.enteredCommands.Count - 1 - this.selectionIndex];
            ++this.selectionIndex;
            if (this.selectionIndex >= this.enteredCommands.Count)
            {
                this.selectionIndex = 0;
            }

            this.MoveCursorToEnd();
        }
        else if (e.isKey && e.keyCode == KeyCode.DownArrow && e.type == EventType.KeyDown)
        {
            if (this.enteredCommands.Count == 0)
            {
                return;
            }

            // Shows the entry at the current offset, then moves toward newer entries, wrapping
            // from 0 to the oldest.
            this.currentCommand = this.enteredCommands[this.enteredCommands.Count - 1 - this.selectionIndex];
            --this.selectionIndex;
            if (this.selectionIndex < 0)
            {
                this.selectionIndex = this.enteredCommands.Count - 1;
            }

            this.MoveCursorToEnd();
        }
        else if (e.isKey && e.keyCode != KeyCode.None && e.keyCode == consoleKey && e.type == EventType.KeyUp && this.lastVisibilityChangedFrame < Time.frameCount - 10)
        {
            this.lastVisibilityChangedFrame = Time.frameCount;
            this.isVisible = !this.isVisible;
        }



        if (this.isVisible)
        {
            GUI.skin = skin;

            // History spans the top 200 pixels; below it, the input box uses the left half and the
            // suggestions the right half.
            var mainWindowRectangle = new Rect(0f, 0f, Screen.width, 200f);
            var suggestionWindowRectangle = new Rect(0f, mainWindowRectangle.yMax + 4, Screen.width * 0.5f, 100f);
            var helpWindowRectangle = new Rect(suggestionWindowRectangle.width, suggestionWindowRectangle.yMin, Screen.width * 0.5f, suggestionWindowRectangle.height);
            // Focusing the input window each pass keeps typed keys going into the command box.
            GUI.FocusWindow(MainWindowId);
            GUI.Window(MainWindowId, suggestionWindowRectangle, this.DrawGUI, string.Empty);
            GUI.Window(SuggestionWindowId, helpWindowRectangle, this.DrawSuggestionsGUI, string.Empty);
            GUI.Window(HistoryWindowId, mainWindowRectangle, this.DrawHistoryGUI, "Console");

            float scrollWheelMovement = Input.GetAxis("mouse z");

            if (scrollWheelMovement != 0.0f)
            {
                // Each unit of the "mouse z" axis scrolls the history by 100 pixels.
                this.scrolllllllll.y -= scrollWheelMovement * 100;
            }
        }
    }

    private void LateUpdate()
    {
        // Runs after Update, so this scale is set again on every frame while the flag is on.
        if (bigHeadEnabled)
        {
            bigHeadGameObject.transform.localScale = new Vector3(2, 2, 2);
        }
    }

    // ID for the GUI window
    private const int MainWindowId = 1337;

    // ID for the GUI window
    private const int SuggestionWindowId = 1338;

    // ID for the GUI window
    private const int HistoryWindowId = 1339;

    [SerializeField]
    private GUISkin skin;

    /// <summary>
    /// Read by Update; only the backerblocks command changes it.
    /// </summary>
    private bool allowBoxSpam = false;

    /// <summary>
    /// Makes sure the backerblocks explanation is logged only once.
    /// </summary>
    private bool boxSpamEnabledOnce = false;

    /// <summary>
    /// Offset from the newest history entry used by Up/Down; RunCommand resets it to 0.
    /// </summary>
    private int selectionIndex = 0;

    /// <summary>
    /// Frame of the last console toggle, used for the 10-frame debounce.
    /// </summary>
    private int lastVisibilityChangedFrame;

    /// <summary>
    /// Scroll position of the history view; AddLogMessage sets y to 10000 so the view jumps to the
    /// newest line.
    /// </summary>
    private Vector2 scrolllllllll = Vector2.zero;

    /// <summary>
    /// Every line passed to RunCommand, including internal calls and unknown names, in order of
    /// entry.
    /// </summary>
    private List<string> enteredCommands = new List<string>();

    private void DrawHistoryGUI(int id)
    {
        // The whole log is joined into one newline-separated string on each GUI pass.
        string messageToDraw = string.Empty;

        foreach (string message in this.logMessages)
        {
            messageToDraw += message + "\n";
        }

        scrolllllllll = GUILayout.BeginScrollView(this.scrolllllllll);
        // The returned text is not stored, so edits in this box have no effect on the log.
        GUILayout.TextField(messageToDraw, "LogBox");
        GUILayout.EndScrollView();
    }

    private void DrawSuggestionsGUI(int id)
    {
        // Nothing is suggested while the input is empty.
        if (this.currentCommand.Length == 0)
        {
            return;
        }

        int stepsNeeded;
        // Matching uses only the first word, so parameters typed after it do not change the
        // suggestion.
        string closestCommandString = GetClosestMatch(this.currentCommand, out stepsNeeded);
        CommandAndHelp closestCommand = this.commands[closestCommandString];
        // The header lists the matched key and then every name of that command, e.g. typing "ld"
        // matches "ll" and shows "ll (loadlevel, ll, load)".
        string[] allNames = new[]{ closestCommand.commandName }.Concat(closestCommand.alternateNames).ToArray();
        string builtString = string.Format("{0} ({1})\n{2}", closestCommandString, String.Join(", ", allNames), closestCommand.helpText);
        // Any occurrence of "backerblocks" is removed from the text before it is drawn.
        GUILayout.TextField(builtString.Replace("backerblocks", string.Empty), "SuggestionBox");
    }

    private void DrawGUI(int id)
    {
        // The control is named so it can be given keyboard focus right after it is drawn.
        GUI.SetNextControlName("look a donkey kong");
        this.currentCommand = GUILayout.TextField(this.currentCommand, "CommandBox");
        GUI.FocusControl("look a donkey kong");
        // A lone "|" in the box is cleared and its event consumed.
        if (this.currentCommand.Contains("|") && this.currentCommand.Length == 1)
        {
            this.currentCommand = string.Empty;
            UnityEngine.Event.current.Use();
        }


        var e = UnityEngine.Event.current;
        // Escape both clears the text and hides the console.
        if (e.keyCode == KeyCode.Escape) // Clear text or close console if esc
        {
            this.currentCommand = string.Empty;
            this.isVisible = false;
            Event.current.Use();
        }
        else if (e.keyCode == KeyCode.Return && this.currentCommand.Length != 0) // Run and clear text
        {
            this.previousCommand = this.currentCommand;
            this.RunCommand(this.currentCommand);
            this.currentCommand = string.Empty;
            Event.current.Use();
        }
        else if (e.keyCode == KeyCode.Tab) // Autocomplete
        {
            int _;
            // Tab replaces the whole line with the closest command name and drops any parameters,
            // e.g. "blo 5 10" becomes "blow".
            this.currentCommand = GetClosestMatch(this.currentCommand, out _);
            this.MoveCursorToEnd();
            Event.current.Use();
        }

        // Runs on every pass, so the cursor keeps returning to the end of the text.
        this.MoveCursorToEnd();
    }

    private void MoveCursorToEnd()
    {
        // Gets the TextEditor state of whichever control has keyboard focus, which here is the
        // command box.
        var editor = (TextEditor) GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
        if (editor != null)
        {
            // The cursor position is given in pixels, and coordinates far past the text land it at
            // the end.
            editor.MoveCursorToPosition(new Vector2(5555, 5555));
        }
    }

    private void RunCommand(string command)
    {
        // The line is recorded before the name is looked up, so unknown commands still appear in
        // Up/Down history.
        this.enteredCommands.Add(command);
        this.selectionIndex = 0;

        int firstSpaceIndex = command.IndexOf(' ');

        string commandName;
        string parameters;

        // "fps" yields name "fps" with null parameters; "pos +1 0 0" yields "pos" and "+1 0 0";
        // "pos " yields an empty string, not null.
        if (firstSpaceIndex == -1) // No parameters passed
        {
            commandName = command;
            parameters = null;
        }
        else
        {
            commandName = command.Substring(0, firstSpaceIndex);
            parameters = command.Substring(firstSpaceIndex + 1);
        }

        // Lookup is exact and case sensitive; unknown names are ignored without a log line, while
        // known ones are echoed before running.
        if (this.commands.ContainsKey(commandName))
        {
            this.AddLogMessage(command);
            this.commands[commandName].command(parameters);
        }
    }

    /// <summary>
    /// Guards AddLogMessage against re-entry; a message that arrives while one is being added is
    /// dropped.
    /// </summary>
    private bool isLogging = false;

    private void UnityDebugLog(string condition, string stackTrace, LogType type)
    {
        // Warning maps to Warning and Log to Info; every other LogType, such as Assert or
        // Exception, is shown as Error.
        var severityToUse = UnityLogSeverity.Error;

        if (type == LogType.Warning)
        {
            severityToUse = UnityLogSeverity.Warning;
        }
        else if (type == LogType.Log)
        {
            severityToUse = UnityLogSeverity.Info;
        }

        // Only the message text is logged; the stack trace is not shown.
        this.AddLogMessage(condition, severityToUse);
    }

    public void AddLogMessage(string message, UnityLogSeverity severity = UnityLogSeverity.None)
    {
        if (this.isLogging)
        {
            return;
        }
        this.isLogging = true;

        DateTime time = DateTime.Now;

        // Produces lines like "[14:03:07] Warning: text", or "[14:03:07] : text" for None.
        string severityString = severity == UnityLogSeverity.None ? string.Empty : severity.ToString();
        this.logMessages.AddLast(string.Format("[{0:HH:mm:ss}] {1}: {2}", time, severityString, message));

        // Only one entry is removed per call, so the cap holds as long as the list was at most 50
        // before the add.
        if (this.logMessages.Count > logMessageCount)
        {
            this.logMessages.RemoveFirst();
        }
        this.scrolllllllll.y = 10000;
        this.isLogging = false;
    }

    private IEnumerator JiraWaitForScreenshotToBeSaved(string fullScreenshotPath, Action waitForFileCallback)
    {
        // Checks for the file up to 50 times, 0.1 s apart, for about 5 seconds in all.
        for (var i = 0; i < 50; i++)
        {
            if (File.Exists(fullScreenshotPath))
                break;
            yield return new WaitForSeconds(0.1f);
        }
        // The callback runs after the wait whether or not the file appeared.
        waitForFileCallback();

        yield return null;
    }

    private void MovePlayer(string arguments)
    {
        if (arguments.Length == 0)
        {
            Debug.LogError("No arguments sent to move player command");
            return;
        }

        Vector3 parsedVector;

        bool moveInsteadOfTp = false;
        // A leading '+' makes the move relative: "+0 1 0" raises the player one unit, while
        // "1,2,3" teleports it to (1, 2, 3).
        if (arguments[0] == '+')
        {
            moveInsteadOfTp = true;
            arguments = arguments.Substring(1);
        }

        // Input that is not three numbers leaves the player where it is.
        if (this.ToVec3(arguments, out parsedVector))
        {
            if (moveInsteadOfTp)
            {
                this.player.position += parsedVector;
            }
            else
            {
                this.player.position = parsedVector;
            }
        }
    }

    private bool ToVec3(string s, out Vector3 vec)
    {
        // Commas and spaces both separate and empty pieces are dropped, so "1, 2 ,3" gives three
        // tokens.
        string[] tokens = s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length != 3)
        {
            vec = Vector3.zero;
            return false;
        }

        // Each component is parsed on its own; a failed one becomes 0, and any failure makes the
        // method return false.
        bool success0 = float.TryParse(tokens[0], out vec.x);
        bool success1 = float.TryParse(tokens[1], out vec.y);
        bool success2 = float.TryParse(tokens[2], out vec.z);

        if (success0 && success1 && success2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Parent of the camera rig before noclip started; the rig goes back under it when noclip ends.
    /// </summary>
    private Transform lastParent;

    //  If no arguments passed, try for a toggle
    private void NoClip(string arguments) 
    {
        bool enableNoClip; 
        if (arguments == null || arguments.Length == 0)
        {
            // Toggles based on whether a "FreeCam" object exists in the scene.
            enableNoClip = GameObject.Find("FreeCam") == null;
        }
        else
        {
            string argsLow = arguments.ToLower();
            // Only "on", "1" and "true", in any case, enable; any other text disables.
            enableNoClip = argsLow == "on" || argsLow == "1" || argsLow == "true";
        }

        lastNoClip = DateTime.Now;

        if (enableNoClip)
        {
            if (AreaObjectsManager.Instance != null)
            {
                // Activates every area so the free camera can see the whole level.
                AreaObjectsManager.Instance.ActivateAll();
            }

            // Only one FreeCam is made; a second enable only logs a notice.
            if (GameObject.Find("FreeCam") == null)
            {
                var cameraTransform = GameObjectUtils.FindChild(AssetManager.Player, "CameraRigs").transform;
                lastParent = cameraTransform.parent;
                var camPos = cameraTransform.position;
                var camRot = cameraTransform.rotation;
                var freeCam = new GameObject("FreeCam");
                // The rig is moved under a new FreeCam at its own world pose, then given a zero
                // local pose so the rig sits exactly on FreeCam.
                cameraTransform.parent = freeCam.transform;
                freeCam.transform.position = camPos;
                freeCam.transform.rotation = camRot;
                freeCam.AddComponent<FreeCamera>();
                cameraTransform.localPosition = Vector3.zero;
                cameraTransform.localRotation = Quaternion.identity;

                // The player body stops taking movement input, while look input still works.
                InputHandler.acceptMovementInput = false;
                InputHandler.acceptRotationInput = true;

                if(Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.CameraState.BOT)
                {
                    // Outside the BOT state the VR interface is handed the free camera transform.
                    Singleton<VRInterface>.Instance.TakeControl(freeCam.transform);
                    //Try to stick the camera for 1 second
                    for(int i = 0; i < 10; i++)
                    {
                        // Callbacks at 0, 0.1 and so on up to 0.9 s each unparent FreeCam if it
                        // still exists.
                        float delay = 0.1f * i;
                        DelayedExecution.AddDelayedCallback(delay, () =>
                        {
                            if(freeCam != null)
                            {
                                freeCam.transform.parent = null;
                            }
                        });
                    }
                }
            }
            else
            {
                this.AddLogMessage("Noclip already active", UnityLogSeverity.None);
            }
        }
        else
        {
            var go = GameObject.Find("FreeCam");
            if (go != null)
            {
                var lastCameraTransform = GameObjectUtils.FindChild(AssetManager.Player, "CameraCatParent").transform;
                var cameraOffset = Vector3.Scale(lastCameraTransform.localPosition, lastCameraTransform.lossyScale);
				// FreeCam's world position is where the camera should end up after noclip.
				var camPos = go.transform.position;
                Vector3 cameraRotation = Camera.main.transform.eulerAngles;
                cameraRotation = go.transform.eulerAngles;
                // Only the free camera's yaw turns the player body; its pitch goes to the camera
                // below, negated.
                Quaternion playerRot = Quaternion.Euler(0, cameraRotation.y, 0);
                var cameraTransform = GameObjectUtils.FindChild(go, "CameraRigs").transform;
                // The rig returns to its saved parent with an identity local pose, undoing the
                // reparenting done on enable.
                cameraTransform.parent = lastParent;
                cameraTransform.localPosition = Vector3.zero;
                cameraTransform.localRotation = Quaternion.identity;
                cameraTransform.localScale = Vector3.one;
                AssetManager.CameraBehaviour.SetRotationY(-cameraRotation.x);
                // Destroy takes effect later in the frame, so go can still be read after this
                // line.
                Destroy(go);
                InputHandler.acceptMovementInput = true;
                InputHandler.acceptRotationInput = true;
                // With the rig back on the player, this is the camera's offset from the player:
                // FreeCam at (10, 5, 0) with the rig 1.2 above the player puts the player at (10,
                // 3.8, 0).
                cameraOffset = cameraTransform.position - player.position;
                player.position = camPos - cameraOffset;
                player.localRotation = playerRot;
                // Speed built up before noclip is cleared so the player does not keep moving.
                player.GetComponent<Rigidbody>().velocity = Vector3.zero;
                if(Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.CameraState.BOT)
                Singleton<VRInterface>.Instance.ReturnControl();
            }
        }
    }

    /// <summary>
    /// True while the uncharted command has pulled the camera back.
    /// </summary>
    bool unchartedEnabled = false;

    private void AllocateMemory(string arguments)
    {
        // Space-separated: one token is a byte count and two add a unit, e.g. "12 MB" gives 12 *
        // 1048576 = 12,582,912 bytes.
        string[] tokens = arguments.Split(' ');
        int bytes = 0;

        switch (tokens.Length)
        {
            case 0:
                bytes = 1024 * 1024 * 128;
                break;
            case 1:
                bytes = int.Parse(tokens[0]);
                break;
            case 2:
                bytes = int.Parse(tokens[0]);
                string unitIndicator = tokens[1].ToLower();
                // The unit is matched case-insensitively; an unknown unit is reported and the raw
                // number is used as bytes.
                switch (unitIndicator)
                {
                    case "kb":
                        bytes *= 1024;
                        break;
                    case "mb":
                        bytes *= 1024 * 1024;
                        break;
                    case "gb":
                        bytes *= 1024 * 1024 * 1024;
                        break;
                    default:
                        this.AddLogMessage(string.Format("Unknown unit ({0})", unitIndicator), UnityLogSeverity.Error);
                        break;
                }
                break;
            default:
                this.AddLogMessage(string.Format("Expected 0-2 arguments, got {0}", tokens.Length), UnityLogSeverity.Error);
                break;
        }

        // The {0:n0} format groups digits, e.g. 12,582,912.
        this.AddLogMessage(string.Format("Allocating {0:n0} bytes", bytes));
        byte[] data = new byte[bytes];
        GC.Collect(); // Don't get optimized away
    }

    private void SpawnObject(string arguments)
    {
        PrimitiveType primitiveType;

        // "box" and "cube" both give a cube; any other text is reported and nothing spawns.
        switch (arguments)
        {
            case "box":
            case "cube":
                primitiveType = PrimitiveType.Cube;
                break;
            case "sphere":
                primitiveType = PrimitiveType.Sphere;
                break;
            case "capsule":
                primitiveType = PrimitiveType.Capsule;
                break;
            default:
                Debug.LogError(string.Format("'{0}' is not a known object type.", arguments));
                return;
        }

        var gameObject = GameObject.CreatePrimitive(primitiveType);

        Vector3 forward = AssetManager.MainCamera.transform.forward;
        // Move it in front of us
        var spawningPosition = AssetManager.MainCamera.transform.position + forward;
        gameObject.transform.position = spawningPosition;

        // Given physics and the Climbable tag so it behaves like a climbable prop; half a unit in
        // size.
        gameObject.AddComponent<Rigidbody>();
        gameObject.AddComponent<MultiTag>().AddTag(Tag.Climbable);
        gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
    }

    private static Material GetRandomMaterial()
    {
        var materials = new HashSet<Material>(Find.InScene<MeshRenderer>().Select(mr => mr.sharedMaterial).Where(mr => mr != null));

        var which = UnityEngine.Random.Range(0, materials.Count - 1);

        var material = materials.ElementAt(which);
        return material;
    }

    private void ThrowBox(string arguments)
    {
        GameObject gameObject = null;

        // Stopping first makes each throw restart the sound instead of layering it.
        if (shootaSound != null)
        {

            shootaSound.StopAll(false);
            shootaSound.PlayAll(false);
        }

        if (spamObject == null)
        {
            gameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
        }
        else
        {
            int randomNumber = (int)(UnityEngine.Random.Range(0.0f, spamObject.Length));

            // One of the spam prefabs is chosen at random and instantiated.
            gameObject = Instantiate(spamObject[randomNumber]);
        }

        // The "(GC)" suffix lets the gc command find and destroy thrown objects.
        gameObject.name = "Box (GC)";
        gameObject.transform.localScale = Vector3.one * this.boxSize;

        if (this.stickyThrownObjects)
        {
            // The sticky command's setting is applied only when the object is thrown, so toggling
            // later does not change boxes already out.
            gameObject.AddComponent<Sticky>();
        }

        Vector3 forward = AssetManager.MainCamera.transform.forward;
        // Move it in front of us
        var spawningPosition = AssetManager.MainCamera.transform.position + forward * (this.boxSize * 0.25f);
        gameObject.transform.position = spawningPosition;

        var rigidBody = gameObject.GetComponent<Rigidbody>();
        // An impulse of 3 along the camera's forward, so heavier objects fly more slowly.
        rigidBody.AddForce(forward * 3f, ForceMode.Impulse);

    }

    private static void CreateLights(string arguments)
    {

        // Each light is named with "(GC)" so gc removes it; three dim shadowless lights light the
        // scene from several directions.
        Light firstLight = new GameObject("Directional Light (GC)", typeof(Light)).GetComponent<Light>();

        firstLight.type = LightType.Directional;
        firstLight.color = Color.white;
        firstLight.intensity = 0.2f;
        firstLight.shadows = LightShadows.None;

        // Yaws of 45, 165 and 285 degrees space the three lights 120 degrees apart, all pitched 45
        // degrees down.
        firstLight.transform.eulerAngles = new Vector3(45, 45, 45);


        Light secondLight = new GameObject("Directional Light (GC)", typeof(Light)).GetComponent<Light>();

        secondLight.type = LightType.Directional;
        secondLight.color = Color.white;
        secondLight.intensity = 0.2f;
        secondLight.shadows = LightShadows.None;

        secondLight.transform.eulerAngles = new Vector3(45, 180-15, 45);



        Light thirdLight = new GameObject("Directional Light (GC)", typeof(Light)).GetComponent<Light>();

        thirdLight.type = LightType.Directional;
        thirdLight.color = Color.white;
        thirdLight.intensity = 0.2f;
        thirdLight.shadows = LightShadows.None;

        thirdLight.transform.eulerAngles = new Vector3(45, 360-75, 45);

        

        }

    private string GetClosestMatch(string command, out int stepsNeeded)
    {
        if (command.Contains(" "))
        {
            // Only the first word is matched, so "noclp on" is compared as "noclp".
            command = command.Substring(0, command.IndexOf(' '));
        }

        string closestCommand = string.Empty;
        int minDistance = int.MaxValue;

        // Aliases are keys too, so the result can be an alias; with a strict comparison the first
        // key at the lowest distance wins in dictionary order.
        foreach (string keyString in this.commands.Keys)
        {
            // Edit distance, e.g. "noclp" to "noclip" is 1.
            int levenshtein = LevenshteinDistance.Compute(command, keyString);
            if (levenshtein < minDistance)
            {
                closestCommand = keyString;
                minDistance = levenshtein;
            }
        }

        // Returns the distance of the match; with no commands registered the result is an empty
        // name and int.MaxValue.
        stepsNeeded = minDistance;
        return closestCommand;
    }

    private static void InfectScene(string arguments)
    {
        // Zero thresholds mean bodies never come to rest and even slow impacts bounce.
        Physics.bounceThreshold = 0f;
        Physics.sleepThreshold = 0f;
        // One shared material; Maximum combine makes the full bounciness win against whatever the
        // other surface has.
        PhysicMaterial bouncy = new PhysicMaterial
        {
            bounciness = 1.0f,
            bounceCombine = PhysicMaterialCombine.Maximum,
            name = "Bouncy"
        };

        // Every collider on a Rigidbody other than the player's is affected; a body with several
        // colliders gets the push once per collider.
        foreach (Collider c in Find.InScene<Collider>().Where(c => c.attachedRigidbody != null && c.attachedRigidbody != AssetManager.Player.GetComponent<Rigidbody>()))
        {
            c.material = bouncy;
            // An upward 1 m/s change in velocity, then torque in a random direction with strength
            // 50.
            c.attachedRigidbody.AddForce(Vector3.up, ForceMode.VelocityChange);
            c.attachedRigidbody.AddTorque(UnityEngine.Random.onUnitSphere * 50);
        }
    }

    /// <summary>
    /// Material used by "danger zone" to replace every mesh material.
    /// </summary>
    public Material archerMaterial;

    void Follower(string arguments)
    {
        GameObject followerprefab;
        // Random.Range with integer bounds excludes the upper one, so this is 0 or 1.
        int random = UnityEngine.Random.Range(0, 2);

        // With no argument the random value chooses the doll or the teddy; any other text matches
        // neither and spawns nothing.
        if (arguments == "doll" || (arguments == null && random == 0))
        {
            // Loads the prefab from Resources and, when found, spawns it at the main camera and
            // names it with "(GC)" so gc can remove it.
            if (Resources.Load("DollFollower", typeof(GameObject)))
            {
                followerprefab = Instantiate(Resources.Load("DollFollower", typeof(GameObject)), Camera.main.transform.position, Quaternion.identity) as GameObject;
                followerprefab.name = "Follower (GC)";
            }
        }
        else if (arguments == "teddy" || (arguments == null && random == 1))
        {
            if (Resources.Load("TeddyFollower", typeof(GameObject)))
            {
                followerprefab = Instantiate(Resources.Load("TeddyFollower", typeof(GameObject)), Camera.main.transform.position, Quaternion.identity) as GameObject;
                followerprefab.name = "Follower (GC)";
            }
        }
    }

    IEnumerator PostAllhints()
    {
        string[] names = new string[] { "Tutorial_Sprint", "Tutorial_Interact", "Tutorial_MoveObjects",
            "Tutorial_CrawlingIsFaster", "Tutorial_Crawling", "Tutorial_Climbing", "Tutorial_OpenChests",
            "Tutorial_OpenDrawers", "Tutorial_PushObjects", "Tutorial_TeddyLight", "OpenDoor", "Tutorial_Menu",
            "Inventory", "Rotate", "TeddyLight", "ActivateInventoryItem", "RotateItem", "RotateInventory",
            "ThrowingObjects", "KeyBindings", "SkipIntro", "Lean" };

        // Posts each of the 22 hints half a second apart, about 11 seconds in all.
        for (int i = 0; i < names.Length; i++)
        {
            Debug.Log("Posting to screen: " + names[i]);
            ScreenTextManager.PostToScreen(names[i], true, 0, PostToScreenType.Hint, false, false);
            yield return new WaitForSeconds(0.50f);
        }
    }

    /// <summary>
    /// Read by LateUpdate; toggled by the bighead command.
    /// </summary>
    bool bigHeadEnabled = false;
    /// <summary>
    /// The player's Head child, looked up when the bighead command runs.
    /// </summary>
    GameObject bigHeadGameObject;
}
