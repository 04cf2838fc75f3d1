using UnityEngine;

/// <summary>
/// A debug trace for development builds, written to the log.
/// </summary>
public static class OnScreenLog
{
	public static void Add(string line)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log(line);
		}
	}
}
