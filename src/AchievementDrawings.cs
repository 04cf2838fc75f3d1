/*
 * Turns the collection of drawings in the loaded scene into stored keys and trophies. Start
 * gathers every Drawing in the scene, then shortly afterwards re-collects, without effects, each
 * one whose key is already stored. When a drawing is collected it calls CollectDrawing. That
 * method stores the drawing's key and adds a per-level completion key once no drawing in the scene
 * is left. It then unlocks that level's drawing trophy, and unlocks the overall trophy when all
 * five level completion keys exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementDrawings : Singleton<AchievementDrawings> {
    private const string DrawingsCompletedKey = "_achievement_drawings_completed";

    private readonly List<Drawing> drawings = new List<Drawing>();

    public List<Drawing> Drawings {
        get {
            return drawings;
        }
    }

    /// <summary>
    /// Order matters: a level's index here is added to Drawings01 in UnlockDrawingAchievement, so
    /// Level03 gives 2 and unlocks Drawings03.
    /// </summary>
    private static readonly string[] achievementLevels = { "Level01", "Level02", "Level03", "Level04", "LevelDLC" };

    private string _currentLevelCompletedKey {
        get {
            return Application.loadedLevelName + DrawingsCompletedKey;
        }
    }

    void Start() {
        drawings.AddRange(FindObjectsOfType<Drawing>());
        // Restoring collected drawings runs 0.05 seconds after Start rather than inside it. Each
        // restored drawing goes back through Collect and CollectDrawing, so completion keys and
        // trophies are rechecked.
        DelayedExecution.AddDelayedCallback(0.05f, () => {
            foreach(var drawing in drawings) {
                string drawingName = GetFullName(drawing);
                if(TrophiesPS4.HasKey(drawingName))
                    drawing.Collect();
            }
        }, true);
    }

    void Update () {
	}

    public void CollectDrawing(Drawing drawing) {
        // Drawing.Collect sets collected before calling here, so this count already includes the
        // current drawing; it is used only for the log.
        int collectedDrawings = drawings.FindAll(d => d.collected).Count;
        Debug.Log("Collected drawing. " + collectedDrawings + "/" + drawings.Count);
        string drawingName = GetFullName(drawing);
        TrophiesPS4.SetString(drawingName);
        if (CollectedAllInThisLevel()) {
            TrophiesPS4.SetString(_currentLevelCompletedKey);
            int achievementLevelIndex = Radical.IndexOf(achievementLevels, Application.loadedLevelName);
            Debug.Log("Collected all drawings in this level " + achievementLevelIndex);
            // Only a non-negative index unlocks a level trophy; the level completion key above is
            // stored even for scenes not in achievementLevels.
            if (achievementLevelIndex >= 0) {
                PersistentSingleton<TrophiesPS4>.Instance.UnlockDrawingAchievement(achievementLevelIndex);
            }
        }
        if (CheckCompletedAllAchievement()) {
            PersistentSingleton<TrophiesPS4>.Instance.UnlockTrophy(TrophiesPS4.TrophyIndex.DrawingsAll);
            Debug.Log("Collected all drawings in every level");
        }
    }

    /// <summary>
    /// Reads stored keys rather than the live list, so levels completed in other scenes count; all
    /// five keys are required.
    /// </summary>
    public bool CheckCompletedAllAchievement() {
        bool isAllLevelsCompleted = true;
        foreach (string levelName in achievementLevels) {
            string key = levelName + DrawingsCompletedKey;
            if (!TrophiesPS4.HasKey(key)) {
                isAllLevelsCompleted = false;
            }
        }
        return isAllLevelsCompleted;
    }

    private bool CollectedAllInThisLevel() {
        // True when no drawing is uncollected, which also holds for an empty list.
        return !drawings.Exists(drawing => !drawing.collected);
    }

    public string GetFullName(Drawing drawing) {
        // Scene "Level02" with object "Drawing3" gives the key "Level02_Drawing3".
        return Application.loadedLevelName + "_" + drawing.gameObject.name;
    }
}
