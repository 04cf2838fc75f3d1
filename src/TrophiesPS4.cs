/*
 * Holds unlock state as a static list of string keys, shared by all callers and saved on each
 * change. Drawing and level-completion keys are stored alongside the trophy names. UnlockTrophy
 * stores the PS4 enum name, then casts the same number to the PC enum and sends that name to
 * Steam. LoadAchievementData replaces the list, and GetSerializeableAchievementData returns the
 * live list itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrophiesPS4 : PersistentSingleton<TrophiesPS4> {
    public enum TrophyIndex {
        CompletedAmongTheSleep = 0,
        Strike = 1,
        BadLullaby = 2,
        BabyMozart = 3,
        Drawings01 = 4,
        Drawings02 = 5,
        Drawings03 = 6,
        Drawings04 = 7,
        DrawingsDLC = 8,
        DrawingsAll = 9,
    }

    /// <summary>
    /// Values must stay aligned with TrophyIndex because UnlockTrophy casts by number: Strike, 1,
    /// becomes Level00BowlingStrike.
    /// </summary>
    public enum TrophyIndexPC {
        GameCompleted = 0,
        Level00BowlingStrike = 1,
        Level04DarkMusicBox = 2,
        BabyMozart = 3,
        Drawings01 = 4,
        Drawings02 = 5,
        Drawings03 = 6,
        Drawings04 = 7,
        DrawingsDLC = 8,
        DrawingsAll = 9
    }

    public static List<string> achievementData = new List<string>();

    public void UnlockDrawingAchievement(int index) {
        int baseIndex = (int)TrophyIndex.Drawings01;
        // AchievementDrawings passes 0 to 4, so this maps to Drawings01 through DrawingsDLC.
        int unlockableAchievementIndex = baseIndex + index;

        UnlockTrophy((TrophyIndex)unlockableAchievementIndex);
    }

    public List<string> GetSerializeableAchievementData() {
        return achievementData;
    }

    public void LoadAchievementData(List<string> data) {
        if(data == null)
            achievementData = new List<string>();
        else
            achievementData = data;
    }

    public static bool HasKey(string key) {
        return achievementData.Contains(key);
    }

    public static void SetString(string key) {
        if (!HasKey(key)) {
            achievementData.Add(key);
            // The game is saved only when a key is new, not on duplicates.
            GameFileSerializer.SaveCurrentGame();
        }
    }

    public static void RemoveString(string key) {
        if (HasKey(key)) {
            achievementData.Remove(key);
            GameFileSerializer.SaveCurrentGame();
        }
    }

    public void UnlockTrophy(TrophyIndex index) {
        if (HasKey(index.ToString()))
            Debug.Log("Unlocking already unlocked " + index.ToString());
        else {
            SetString(index.ToString());
        }
        // The Steam unlock is sent even when the trophy key was already stored.
        SteamIntegration.UnlockAchievement(((TrophyIndexPC)index).ToString());
    }
}
