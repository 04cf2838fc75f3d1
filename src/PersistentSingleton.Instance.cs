using UnityEngine;

public partial class PersistentSingleton<T> : MonoBehaviour where T : Behaviour {
    /// <summary>
    /// Takes the T in the scene if there is one, else creates it on a new GameObject, and keeps it
    /// across level loads.
    /// </summary>
    private static T MakeInstance() {
        T made = Object.FindObjectOfType<T>();
        if (made == null) {
            made = new GameObject(typeof(T).Name).AddComponent<T>();
        }
        DontDestroyOnLoad(made.gameObject);
        return made;
    }
}
