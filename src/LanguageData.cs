/*
 * Stores subtitle collections for one named language, grouped by level name. Each accessor first
 * resolves the level through GetLevelByName, then reaches into that level's collections either by
 * list position or by collectionID, and sometimes down to individual SubtitleData entries. The
 * lookup methods wrap their work in try/catch, log the failure and return null or 0.
 * AddCollection, InsertCollection and GetLevel have no such guard, so an unknown level name throws
 * from them instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LanguageData
{
	public string name;

	/// <summary>
	/// Private, but Unity still serializes it because of SerializeField.
	/// </summary>
	[SerializeField]
	private List<LevelData> levelData = new List<LevelData>();

	public LanguageData(string languageName)
	{
		name = languageName;
	}

	public void AddLevel(string name, List<SubtitleEditorDataCollection> collection)
	{
		// Shallow copy: the level keeps its own list, while the collection objects stay shared
		// with the caller.
		List<SubtitleEditorDataCollection> values = new List<SubtitleEditorDataCollection>(collection);
		levelData.Add(new LevelData(name, values));
	}

	public void AddCollection(string levelName, SubtitleEditorDataCollection collection)
	{
		GetLevelByName(levelName).data.Add(collection);
	}

	public void InsertCollection(string levelName, int index, SubtitleEditorDataCollection collection)
	{
		GetLevelByName(levelName).data.Insert(index, collection);
	}

	public List<SubtitleEditorDataCollection> GetLevel(string levelName)
	{
		return GetLevelByName(levelName).data;
	}

	public SubtitleEditorDataCollection GetCollection(string levelName, int colID)
	{
		try
		{
			// Find returns null when no collectionID matches. That case is not logged; the catch
			// only runs if the level is missing and .data is read on null.
			return GetLevelByName(levelName).data.Find((SubtitleEditorDataCollection id) => id.collection.collectionID == colID);
		}
		catch (Exception)
		{
			Debug.Log("levelData count: " + levelData.Count);
			Debug.Log("Collection was not found. Level: " + levelName + " - Collection: " + colID);
			return null;
		}
	}

	public SubtitleEditorDataCollection GetCollection(string levelName, string colID)
	{
		try
		{
			return GetLevelByName(levelName).data.Find((SubtitleEditorDataCollection id) => id.collection.collectionName.Equals(colID));
		}
		catch (Exception)
		{
			Debug.Log("Collection was not found. Level: " + levelName + " - Collection: " + colID);
			return null;
		}
	}

	public int GetCollectionID(string levelName, int listID)
	{
		// An index past the end falls back to the first collection. For example, with 3
		// collections, listID 5 gives 5 > 2, so data[0] is used. An empty level throws at data[0].
		if (listID > GetLevelByName(levelName).data.Count - 1)
		{
			return GetLevelByName(levelName).data[0].collection.collectionID;
		}
		return GetLevelByName(levelName).data[listID].collection.collectionID;
	}

	public List<SubtitleData> GetTextDataCollection(string levelName, int listID)
	{
		return GetLevelByName(levelName).data[listID].collection.collection;
	}

	public SubtitleData GetTextDataByListID(string levelName, int listID, int txtID)
	{
		try
		{
			return GetLevelByName(levelName).data[listID].collection.collection[txtID];
		}
		catch (Exception)
		{
			Debug.Log("Collection or Text id was not found. Level: " + levelName + " - Collection: " + listID + " - Text: " + txtID);
			return null;
		}
	}

	public SubtitleData GetTextDataByColID(string levelName, int colID, int txtID)
	{
		try
		{
			// If the collection is missing, reading .collection on null throws, and the catch
			// returns null. If only the text id is missing, Find returns null with no log.
			return GetLevelByName(levelName).data.Find((SubtitleEditorDataCollection id) => id.collection.collectionID == colID).collection.collection.Find((SubtitleData d) => d.id == txtID);
		}
		catch (Exception)
		{
			Debug.Log("Collection or Text id was not found. Level: " + levelName + " - Collection: " + colID + " - Text: " + txtID);
			return null;
		}
	}

	public SubtitleData GetTextDataByTextListID(string levelName, int colID, int txtID)
	{
		try
		{
			// Here colID is matched by collectionID, but txtID is a list index, not
			// SubtitleData.id.
			return GetLevelByName(levelName).data.Find((SubtitleEditorDataCollection id) => id.collection.collectionID == colID).collection.collection[txtID];
		}
		catch (Exception)
		{
			Debug.Log("Collection or Text id was not found. Level: " + levelName + " - Collection: " + colID + " - Text: " + txtID);
			return null;
		}
	}

	public int GetCollectionCount(string levelName, int colID)
	{
		try
		{
			// Any failure, including a missing level or collection, reports a count of 0.
			return GetLevelByName(levelName).data.Find((SubtitleEditorDataCollection id) => id.collection.collectionID == colID).collection.collection.Count;
		}
		catch (Exception)
		{
			Debug.Log("Collection was not found. Returning value 0. Level: " + levelName + " - Collection: " + colID);
			return 0;
		}
	}

	/// <summary>
	/// Returns the first level with this name, or null. A later level with a duplicate name is
	/// never reached.
	/// </summary>
	private LevelData GetLevelByName(string name)
	{
		return levelData.Find((LevelData l) => l.name == name);
	}
}
