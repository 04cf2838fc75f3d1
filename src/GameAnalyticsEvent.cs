using UnityEngine;

/// <summary>
/// Sends named analytics events such as "Event:Death". There is no analytics service in this
/// build, so events are written to the log in development builds.
/// </summary>
public static class GameAnalyticsEvent
{
	public static void Send(string eventName)
	{
		Log(eventName);
	}

	public static void SendEvent(string eventName)
	{
		Log(eventName);
	}

	public static void SendWithPlayerPosition(string eventName, float value = 0f)
	{
		GameObject player = AssetManager.Player;
		string position = player != null ? player.transform.position.ToString() : "unknown";
		Log(eventName + " at " + position + " value " + value);
	}

	public static void PickupObject(string objectName)
	{
		Log("PickupObject:" + objectName);
	}

	private static void Log(string message)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("Analytics: " + message);
		}
	}
}
