/*
 * Wraps a level name; Newtonsoft.Json skips selectedID when serializing.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class Level
{
	[JsonIgnore]
	public int selectedID;

	public string level;

	public Level(string level)
	{
		this.level = level;
	}
}
