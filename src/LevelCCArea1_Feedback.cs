/*
 * Runs an in-world feedback panel. Looking at this object through the screen-centre ray, within 1
 * unit, and clicking opens an IMGUI text area. Pressing Return when the text already ends in a
 * newline (Return pressed twice) appends an entry with version, date, player name and text to a
 * .txt file. It then closes the panel and shrinks the object to nothing with iTween. Start sets
 * the output folder and reads the version from the scene's LevelCCMaster, so both must exist
 * before anything is submitted.
 */
using UnityEngine;

public class LevelCCArea1_Feedback: MonoBehaviour {
    private bool feedbackActive;
    private string feedback = string.Empty;

    /// <summary>
    /// Cleared after a submission, so Update no longer lets a click reopen the panel.
    /// </summary>
    private bool active = true;

    // The folder the feedback files go to, set by the scene; empty means the persistent data path.
    [SerializeField]
    private string pathName = string.Empty;
    public string fileName = string.Empty;
    public string purpose = string.Empty;

    /// <summary>
    /// Read once in Start from the first LevelCCMaster in the scene.
    /// </summary>
    string version = string.Empty;

    void Start( ) {
        // Without a folder setting, the macOS player uses a mounted-volume path and the other
        // platforms the persistent data path.
        if (pathName == string.Empty && Application.platform == RuntimePlatform.OSXPlayer) {
            pathName = @"/Volumes/Projects/Among The Sleep/Feedback/";
        } else if (pathName == string.Empty) {
            pathName = Application.persistentDataPath + "/";
        }

        //### get version
        version = Find.FirstInScene<LevelCCMaster>().version;
    }

    void OnGUI( ) {
        if (feedbackActive) {
            // Escape closes the panel but keeps the typed text for the next time it opens.
            if (Event.current.keyCode == KeyCode.Escape) {
                feedbackActive = false;
            }

            // The first Return puts a newline into the text area. This check runs before the text
            // area is drawn, so the second Return sees the trailing newline and submits.
            if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return && feedback.EndsWith("\n")) {


                string name = Find.FirstInScene<LevelCCArea1_Name>().name;

                // For example, pathName "Out/" and fileName "notes" give "Out/notes.txt".
                // AppendAllText creates the file if it is absent and otherwise adds to its end.
                string path = string.Format("{0}{1}.txt", pathName, fileName);
                // Each entry is a header line "v: <version> [yyyy-MM-dd] <name>:" followed by the
                // text and a newline; the date is local time.
                string text = string.Format("v: {0} [{1:yyyy-MM-dd}] {2}:\n{3}\n", version, System.DateTime.Now, name, feedback);

                System.IO.File.AppendAllText(path, text);

                feedbackActive = false;

                active = false;
                iTween.ScaleTo(gameObject, Vector3.zero, 1);
            }


            // Centres a rectangle half the screen's size: on 1920x1080 it starts at (480, 270) and
            // measures 960x540.
            Rect rect = new Rect(Screen.width / 2 - Screen.width / 2 / 2, Screen.height / 2 - Screen.height / 2 / 2, Screen.width / 2, Screen.height / 2);

            GUI.SetNextControlName("Text1");
            feedback = GUI.TextArea(rect, feedback, 2000);

            // Puts keyboard focus on the text area whenever no control has it, so typing goes
            // straight in.
            if (GUI.GetNameOfFocusedControl() == string.Empty) {
                GUI.FocusControl("Text1");
            }

            // Places the purpose label directly below the text area.
            rect.y += rect.height;
            GUI.Label(rect, purpose + " (press enter twice to submit)");
        }
    }

    void Update( ) {
        if (active) {
            float halfWidth = Screen.width / 2;
            float halfHeight = Screen.height / 2;

            Ray r = Camera.main.ScreenPointToRay(new Vector3(halfWidth, halfHeight));


            RaycastHit hit;

            // Tests the centre ray only against this object's own collider and only within 1 unit
            // of the camera.
            if (GetComponent<Collider>().Raycast(r, out hit, 1f)) {
                if (Input.GetMouseButtonDown(0)) {
                    feedbackActive = true;
                }
            }
        }
    }
}
