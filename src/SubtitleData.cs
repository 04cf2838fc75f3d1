/*
 * Subtitle entry whose constructor assigns it the next shared counter value as its id. That id and
 * isSelected are left out of JSON.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class SubtitleData
{
	[JsonIgnore]
	public static int counter = 1;

	[JsonIgnore]
	public bool isSelected;

	[JsonIgnore]
	public int id;

	public string text = string.Empty;

	public float wait = -1f;

	public string audio = string.Empty;

	public SubtitleData()
	{
		id = counter;
		counter++;
	}
}
