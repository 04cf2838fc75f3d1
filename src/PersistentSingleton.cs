/*
 * Creates one shared T through MakeInstance the first time Instance is read, then keeps returning
 * that cached instance. InstanceExists lets callers check for it without creating it, and
 * EnsureInitialization forces creation early.
 */
using UnityEngine;

public partial class PersistentSingleton<T> : MonoBehaviour where T : Behaviour {
    private static T instance;

    public static T Instance {
        get {
            if (!InstanceExists) {
                instance = MakeInstance();
            }
            return instance;
        }
    }

    public static bool InstanceExists {
        get { return instance != null; }
    }

    public static void EnsureInitialization() {
        // Reading Instance triggers creation, so null here means MakeInstance produced no
        // instance.
        if (Instance == null) {
            Debug.LogError("Failed to initialize PersistentSingleton<" + typeof(T).Name + ">");
        }
    }
}
