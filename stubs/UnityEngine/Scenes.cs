// Stand-in engine core (internal): the loaded level and scene loads, done at the end of the frame.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Scene requests are queued and carried out at the frame's load step; names get build indices
    /// in first-seen order. A single load destroys live root objects not kept by DontDestroy, sets
    /// the active name and level load time, raises sceneLoaded, then sends OnLevelWasLoaded with
    /// the index; loads held by allowSceneActivation stay pending at 0.9.
    /// </summary>
    internal static class Scenes
    {
        internal static string s_ActiveName = "";
        // Build indices: names get the next index the first time they are seen.
        static readonly List<string> s_Known = new List<string>();
        static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        // A load held back by allowSceneActivation reaches 0.9 at the end of its first frame, which waits until this
        // much real time has passed since the request: a real scene's load takes time, and the main menu reads a
        // load that is ready at once as a missing scene.
        internal static readonly System.TimeSpan s_HeldLoadTime = System.TimeSpan.FromSeconds(0.2);

        internal static void ResetStatics(string activeName)
        {
            s_ActiveName = activeName ?? "";
            s_Known.Clear();
            s_Pending.Clear();
            IndexOf(s_ActiveName);
        }

        internal static int IndexOf(string name)
        {
            name = name ?? "";
            int i = s_Known.IndexOf(name);
            if (i < 0)
            {
                s_Known.Add(name);
                i = s_Known.Count - 1;
            }
            return i;
        }

        internal static string NameOf(int index)
        {
            while (s_Known.Count <= index)
            {
                s_Known.Add("Level" + s_Known.Count);
            }
            return index < 0 ? "" : s_Known[index];
        }

        internal static Scene MakeScene(string name)
        {
            Scene s = new Scene();
            s.m_Name = name;
            return s;
        }

        internal static void Request(string name, bool additive)
        {
            RequestAsync(name, additive);
        }

        internal static AsyncOperation RequestAsync(string name, bool additive)
        {
            AsyncOperation op = new AsyncOperation();
            op.m_SceneName = name ?? "";
            op.m_Additive = additive;
            IndexOf(op.m_SceneName);
            s_Pending.Add(op);
            return op;
        }

        // Frame step 9, after the deferred destroys.
        internal static void RunPendingLoads()
        {
            if (s_Pending.Count == 0)
            {
                return;
            }
            foreach (AsyncOperation op in s_Pending.ToArray())
            {
                if (!op.allowSceneActivation)
                {
                    if (op.m_Progress < 0.9f)
                    {
                        System.TimeSpan left = s_HeldLoadTime - (System.DateTime.Now - op.m_Requested);
                        if (left > System.TimeSpan.Zero)
                        {
                            // This sleep blocks the whole frame, unlike Unity, which loads in the
                            // background.
                            System.Threading.Thread.Sleep(left);
                        }
                        op.m_Progress = 0.9f;
                    }
                    continue;
                }
                s_Pending.Remove(op);
                Load(op.m_SceneName, op.m_Additive);
                op.m_Progress = 1f;
                op.m_IsDone = true;
            }
        }

        static void Load(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in Engine.s_GameObjects.ToArray())
                {
                    if (!go.m_Destroyed && !go.m_IsAsset && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroy)
                    {
                        Engine.DestroyNow(go);
                    }
                }
                s_ActiveName = name;
                Time.s_LevelLoadTime = Time.s_Time;
            }
            int index = IndexOf(name);
            SceneManager.RaiseSceneLoaded(MakeScene(name), additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            if (additive)
            {
                return;
            }
            foreach (Component c in Engine.s_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    MethodInfoCall(mb, index);
                }
            }
        }

        static void MethodInfoCall(MonoBehaviour mb, int index)
        {
            System.Reflection.MethodInfo m = MessageTable.For(mb.GetType()).OnLevelWasLoaded;
            if (m != null)
            {
                Messages.Call(mb, m, new object[] { index });
            }
        }
    }
}
