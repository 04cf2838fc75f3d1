/*
 * Pairs a level name with its list of subtitle collections.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LevelData
{
	public string name;

	public List<SubtitleEditorDataCollection> data = new List<SubtitleEditorDataCollection>();

	public LevelData(string name)
	{
		this.name = name;
	}

	public LevelData(string name, List<SubtitleEditorDataCollection> list)
	{
		this.name = name;
		// The list is copied, so later changes to the caller's list do not affect data.
		List<SubtitleEditorDataCollection> collection = new List<SubtitleEditorDataCollection>(list);
		data.AddRange(collection);
	}
}
