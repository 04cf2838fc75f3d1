// The stand-in's driver (not part of Unity): the host and the tests step frames, reset the scene, feed input and
// read the frame's GUI text and the log through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static class Driver
    {
        static readonly List<string> s_Log = new List<string>();
        static string s_DataRoot;
        static bool s_QuitSent;

        static Driver()
        {
            DeltaTime = 1f / 60f;
            EchoLog = true;
            SetDataRoot(Path.Combine(Path.GetTempPath(), "StandIn", "default"));
        }

        // Makes sure the static constructor (default data root) has run.
        internal static void Touch()
        {
        }

        // Seconds a frame lasts (unscaled).
        public static float DeltaTime { get; set; }

        // Whether Debug.Log* also prints to Console.Out.
        public static bool EchoLog { get; set; }

        // The lines logged with Debug.Log*; warnings, errors and exceptions start with "Warning: ", "Error: ",
        // "Exception: ". A copy, since a worker thread may log meanwhile (Unity's logging is thread-safe).
        public static IReadOnlyList<string> Log
        {
            get { lock (s_Log) { return s_Log.ToArray(); } }
        }

        public static void ClearLog()
        {
            lock (s_Log) { s_Log.Clear(); }
        }

        internal static void AddLog(string line)
        {
            lock (s_Log) { s_Log.Add(line); }
        }

        public static bool QuitRequested
        {
            get { return Application.s_QuitRequested; }
        }

        // The loaded level's name; setting it names the current level without a load.
        public static string LoadedLevel
        {
            get { return Scenes.s_ActiveName; }
            set
            {
                Scenes.s_ActiveName = value ?? "";
                Scenes.IndexOf(Scenes.s_ActiveName);
            }
        }

        // Clears everything: objects (destroyed without messages), coroutines, time (frames of 1/60 s again), input, level, log; the
        // persistent and data paths live under dataRoot, and PlayerPrefs are reloaded from there.
        public static void Reset(string dataRoot)
        {
            DeltaTime = 1f / 60f;
            Engine.ResetStatics();
            Coroutines.ResetStatics();
            Time.ResetStatics();
            Input.ResetStatics();
            UnityEngine.Random.ResetStatics();
            Application.ResetStatics();
            UnityEngine.SceneManagement.SceneManager.ResetStatics();
            UnityEngine.Resources.ResetStatics();
            Scenes.ResetStatics("");
            UnityEngine.Debug.isDebugBuild = false;
            ClearLog();
            s_QuitSent = false;
            SetDataRoot(dataRoot);

            InControl.InputManager.ResetStatics();
            Physics.ResetStatics();
            GUIFrame.ResetStatics();
            Camera.ResetStatics();
            iTween.ResetStatics();
            PluginStatics.Reset();
        }

        static void SetDataRoot(string dataRoot)
        {
            s_DataRoot = Path.GetFullPath(dataRoot);
            Application.s_PersistentDataPath = Path.Combine(s_DataRoot, "persistent");
            Application.s_DataPath = Path.Combine(s_DataRoot, "data");
            Directory.CreateDirectory(Application.s_PersistentDataPath);
            Directory.CreateDirectory(Application.s_DataPath);
            PlayerPrefs.Load(Path.Combine(s_DataRoot, "PlayerPrefs.json"));
        }

        public static void Step()
        {
            float dt = DeltaTime;
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = dt;
            Time.s_UnscaledTime += dt;
            Time.s_DeltaTime = dt * Time.s_TimeScale;
            Time.s_Time += Time.s_DeltaTime;

            // 1. input
            Input.Sample();
            Guard(InControl.InputManager.Sample);
            ForEachBehaviour(null, true);

            // 2. fixed steps
            while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1e-6f)
            {
                float fdt = Time.s_FixedDeltaTime;
                Time.s_FixedTime += fdt;
                Time.s_InFixedStep = true;
                try
                {
                    ForEachBehaviour(t => t.FixedUpdate, true);
                    foreach (Component c in Engine.s_Components.ToArray())
                    {
                        if (Runs(c))
                        {
                            Guard(() => c.EngineFixedUpdate(fdt));
                        }
                    }
                    Guard(() => Physics.Step(fdt));
                    Coroutines.ResumeFixed();
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }

            // 3. Update
            ForEachBehaviour(t => t.Update, true);

            // 4. coroutines and Invoke
            Coroutines.ResumeUpdate();

            // 5. the engine's components
            float deltaTime = Time.s_DeltaTime;
            foreach (Component c in Engine.s_Components.ToArray())
            {
                if (Runs(c))
                {
                    Guard(() => c.EngineUpdate(deltaTime));
                }
            }

            // 6. LateUpdate
            ForEachBehaviour(t => t.LateUpdate, true);

            // 6b. rendering: the renderers' visibility, then each camera's OnPreRender and OnPostRender
            Guard(Camera.RenderAll);

            // 7. OnGUI
            Guard(() => GUIFrame.Run(ev => ForEachBehaviour(t => t.OnGUI, false, true)));

            // 8. end of frame
            Coroutines.ResumeEndOfFrame();

            // 9. destroys, then a level load
            Engine.RunPendingDestroys();
            Scenes.RunPendingLoads();

            if (Application.s_QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                ForEachBehaviour(t => t.OnApplicationQuit, false);
            }
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        // Steps whole frames of DeltaTime until at least the given number of seconds has passed.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / DeltaTime - 1e-4);
            Step(frames < 1 ? 1 : frames);
        }

        static bool Runs(Component c)
        {
            if (c.m_Destroyed || (object)c.m_GameObject == null || !c.m_GameObject.activeInHierarchy)
            {
                return false;
            }
            Behaviour b = c as Behaviour;
            return (object)b == null || b.m_Enabled;
        }

        // Calls the selected message on every active and enabled MonoBehaviour; with startFirst, Start runs first
        // for those that have not started yet.
        static void ForEachBehaviour(Func<MessageTable, MethodInfo> select, bool startFirst, bool onGUI = false)
        {
            foreach (Component c in Engine.s_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_Destroyed || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                if (startFirst && !mb.m_Started)
                {
                    Engine.CallStart(mb);
                    if (mb.m_Destroyed || !mb.isActiveAndEnabled)
                    {
                        continue;
                    }
                }
                MethodInfo m = select == null ? null : select(MessageTable.For(mb.GetType()));
                if (m != null && onGUI)
                {
                    Messages.CallOnGUI(mb, m);
                }
                else if (m != null)
                {
                    Messages.Call(mb, m, null);
                }
            }
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        // ---- input ----

        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                Input.s_WantedKeys.Add(key);
            }
            else
            {
                Input.s_WantedKeys.Remove(key);
            }
        }

        // Down in the next frame, up in the one after.
        public static void PressKey(KeyCode key)
        {
            Input.s_PressOnce.Add(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            Input.s_Axes[axisName] = value;
        }

        // Held named button ("Action", "Fire1"): Input.GetButton is true from the next frame until it is released.
        public static void SetButton(string buttonName, bool held)
        {
            if (held)
            {
                Input.s_WantedButtons.Add(buttonName);
            }
            else
            {
                Input.s_WantedButtons.Remove(buttonName);
            }
        }

        // The pointer's screen position in pixels, origin at the bottom left: Input.mousePosition from the next frame.
        public static void SetPointer(float x, float y)
        {
            Input.s_WantedPointer = new Vector3(x, y, 0f);
        }

        // Characters typed in the next frame (Input.inputString, and the GUI's key events).
        public static void TypeText(string text)
        {
            Input.s_PendingText += text ?? "";
        }

        public static void SetMouseButton(int button, bool held)
        {
            SetKey(KeyCode.Mouse0 + button, held);
        }

        // ---- scene data ----

        // A state of the animator's controller with its clip's length, entered when the bool parameter is true.
        public static void AddAnimatorState(Animator animator, string state, float clipLength, string boolParameter)
        {
            animator.m_Lengths[state] = clipLength;
            animator.m_Transitions.Add(new AnimatorTransition { parameter = Animator.StringToHash(boolParameter), state = state });
        }

        // A state of the animator's controller with its clip's length, entered when the int parameter equals value.
        public static void AddAnimatorState(Animator animator, string state, float clipLength, string intParameter, int value)
        {
            animator.m_Lengths[state] = clipLength;
            animator.m_Transitions.Add(new AnimatorTransition { parameter = Animator.StringToHash(intParameter), value = value, state = state });
        }

        // ---- GUI ----

        public static IReadOnlyList<string> GuiText
        {
            get { return GUIFrame.LastFrameText; }
        }

        // The GUI texts of the buttons the last frame drew a highlight over (a texture at the button's place).
        public static IReadOnlyList<string> GuiHighlighted
        {
            get { return GUIFrame.LastFrameHighlighted; }
        }

        // The GUI button with this caption returns true in the next frame's OnGUI.
        public static void PressGuiButton(string caption)
        {
            GUIFrame.PendingButtonPress = caption;
        }
    }
}
