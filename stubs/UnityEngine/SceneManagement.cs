// Stand-in for UnityEngine.SceneManagement: the active scene's name, async loads and the sceneLoaded event.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        /// <summary>
        /// This Scene carries only a name, unlike Unity's, which also has buildIndex, path,
        /// isLoaded and IsValid.
        /// </summary>
        internal string m_Name;

        public string name
        {
            get { return m_Name; }
        }

    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                handler(scene, mode);
            }
        }

        internal static void ResetStatics()
        {
            sceneLoaded = null;
        }

        public static Scene GetActiveScene()
        {
            return Scenes.MakeScene(Scenes.s_ActiveName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Scenes.RequestAsync(sceneName, false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Scenes.RequestAsync(sceneName, mode == LoadSceneMode.Additive);
        }
    }
}
