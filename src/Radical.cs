using System;

/// <summary>
/// Array helpers.
/// </summary>
public static class Radical
{
	/// <summary>
	/// The index of value in array, or -1 when it is absent.
	/// </summary>
	public static int IndexOf(string[] array, string value)
	{
		return array != null ? Array.IndexOf(array, value) : -1;
	}
}
