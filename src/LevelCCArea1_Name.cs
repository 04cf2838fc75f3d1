/*
 * Shows an IMGUI name prompt near the screen centre until Return is pressed, then stops drawing
 * it. LevelCCArea1_Feedback reads the name field from here when it saves an entry, so the last
 * typed text stays in use.
 */
using UnityEngine;

public class LevelCCArea1_Name: MonoBehaviour {

    public string name = "YOUR NAME HERE!";

    bool active = true;

    void OnGUI( ) {
        if (active) {
            if (Event.current.Equals(Event.KeyboardEvent("Return"))) {
                active = false;
            }
            GUI.SetNextControlName("Text1");
            Rect rect = new Rect(Screen.width / 2, Screen.height / 2, 200, 100);
            GUI.Label(rect, "Please enter your name");
            rect.y += 20;
            name = GUI.TextField(rect, name, 200);

            // Keeps focus on the text field whenever nothing else has it.
            if (GUI.GetNameOfFocusedControl() == string.Empty) {
                GUI.FocusControl("Text1");
            }
        }
    }


}
