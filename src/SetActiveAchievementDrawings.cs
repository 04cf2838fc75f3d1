/*
 * On enable, shows each listed object only if a drawing with the same object name has been
 * collected in any of the five achievement levels. It reads the same "<level>_<name>" keys that
 * AchievementDrawings stores.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetActiveAchievementDrawings : MonoBehaviour {
    [SerializeField] private List<GameObject> drawings = new List<GameObject>();
    private static readonly string[] achievementLevels = { "Level01", "Level02", "Level03", "Level04", "LevelDLC" };

    bool HasCollectedDrawing(string drawingName) {
        foreach (string levelName in achievementLevels) {
            // For an object named "Cat" this checks "Level01_Cat" through "LevelDLC_Cat" and
            // returns on the first key found.
            string drawingKey = levelName + "_" + drawingName;
            if (TrophiesPS4.HasKey(drawingKey)) {
                return true;
            }
        }
        return false;
    }

    void OnEnable() {
        foreach (var drawing in drawings) {
            drawing.gameObject.SetActive(HasCollectedDrawing(drawing.gameObject.name));
        }
    }
}
