/*
 * Draws the build label with the version string in the top-left corner. When useF10ToReload is
 * set, it also reloads the current level on F10. Other scripts read the public version string.
 */
using UnityEngine;

public class LevelCCMaster: MonoBehaviour {
    public string version = string.Empty;

    [SerializeField]
    private bool useF10ToReload = true;

    void OnGUI( ) {
        GUI.Label(new Rect(10, 50, 300, 500), "Among The Sleep Character feedback build\nVersion " + version +
            "\n\n" + ((useF10ToReload) ? "Press F10 to reload the Level" : ""));
    }

    void Update( ) {
        if (useF10ToReload && Input.GetKeyDown(KeyCode.F10)) {
            Application.LoadLevel(Application.loadedLevel);
        }
    }

}
