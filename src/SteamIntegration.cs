/*
 * Starts a Facepunch.Steamworks client when the component is enabled, skipping it in the editor,
 * on the two console platforms or when EnableSteam is off, and disposes it when destroyed. Static
 * state records whether start-up succeeded, the client and its app ID, and UnlockAchievement
 * checks that flag before using the client.
 */
using System;
using System.Text;
using Facepunch.Steamworks;
using UnityEngine;

public class SteamIntegration : PersistentSingleton<SteamIntegration> {
	private const uint SteamAppID = 0u;

	[SerializeField]
	private bool EnableSteam = true;

	public static bool IsSteamInitialized {
		get;
		private set;
	}

	public static uint CurrentGameID {
		get;
		private set;
	}

	public static Client steamClient {
		get;
		private set;
	}

	private static void SteamAPIDebugTextHook (int severity, StringBuilder debugText) {
		Debug.LogWarning (debugText.ToString ());
	}

	private void OnEnable () {
		if (!EnableSteam) return;

		if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.OSXEditor)
			return;

		if (Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.XboxOne)
			return;

		Config.ForUnity (Application.platform.ToString ());
				
		steamClient = new Client (SteamAppID);

		if (steamClient.IsValid) {
			IsSteamInitialized = true;
			Debug.Log ("Connected To Steam");
			CurrentGameID = steamClient.AppId;
		} else {
			// On failure IsSteamInitialized stays false, so OnDestroy and UnlockAchievement leave
			// the client alone.
			Debug.LogError ("[Steamworks] Failed to load [lib]steam_api.dll/so/dylib. It is probably not in the correct location.\n", this);
			return;
		}

		Debug.Log ("Steamworks successfully initialized!");
	}

	private void OnDestroy () {
		// Only a client that reported valid is disposed and cleared.
		if (IsSteamInitialized) {
			Debug.Log ("Shutting down Steamworks");
			steamClient.Dispose ();
			steamClient = null;
		}
	}

	private void Update () {
	}

	public static void UnlockAchievement (string achievementID) {
		Debug.Log ("congralutation!!!! you unlock " + achievementID + "!!! you're winner!!");
		if (IsSteamInitialized) {
			// Triggers the achievement and then stores stats; without Steam only the log line
			// above is written.
			var unlocked = steamClient.Achievements.Trigger (achievementID, true);
			steamClient.Stats.StoreStats ();
			Debug.Log (String.Format ("[Steam] Set achievement '{0}': {1}", achievementID, unlocked ? "Success" : "Failure"));
		}
	}
}
