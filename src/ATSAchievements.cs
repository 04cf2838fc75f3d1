/*
 * Declares a persistent singleton type that adds no members of its own.
 */
using UnityEngine;

public class ATSAchievements : PersistentSingleton<ATSAchievements> {
}
