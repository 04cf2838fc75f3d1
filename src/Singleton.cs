/*
 * Caches the first T found in the scene through Find.FirstInScene on first read of Instance.
 * Subclasses may also assign it directly.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Object {
    private static T instance;

    public static T Instance {
        get {
            // T is constrained to UnityEngine.Object, so a destroyed instance compares equal to
            // null and triggers a new search.
            if (instance == null) {
                instance = Find.FirstInScene<T>();
            }

            return instance;
        }
        protected set {
            instance = value;
        }
    }
}
