/*
 * Shows hint text through BaseGUITextManager. OnGUI draws the current hint while the clock is
 * between its start delay and its end time, then moves on to the next one. Hint data comes from
 * LocalizationManager and is reloaded by collection name when the language changes.
 */
using UnityEngine;


[System.Serializable]
public class HintManager : BaseGUITextManager
{
	public int maxCharactersPerLine = 40;
	public GUIAlignment guiAlignment = GUIAlignment.TopCenter;
	public float fadeInTime = 2f;
	public float fadeOutTime = 2f;


	public void OnGUI()
	{
		if (this.collection.Count > 0 && Time.time >= this.delay)
		{
			if (Time.time < this.duration)
			{
				this.OnGUIShowText(this.guiAlignment, this.fadeInTime, this.fadeOutTime, this.maxCharactersPerLine, false);
			}
			else
			{
				// Past the end time, guiStartup is set so the next entry starts its display afresh
				// before GetNext advances.
				this.guiStartup = true;
				this.GetNext();
			}
		}
	}

	protected override void CheckForLanguageChange()
	{
		if (this.activeLanguage == LocalizationManager.ActiveLanguage.language)
			return;

		for (int i = 0; i < this.collection.Count; i++)
		{
			// This is checked before the entry is replaced, so previousCollectionID can follow to
			// the ID the reloaded collection has in the new language.
			bool cachedCollectionExists = (this.collection[i].collectionID == this.previousCollectionID);

			this.collection[i] = LocalizationManager.GetHintData(this.collection[i].collectionName);
			this.activeDatasetIDList[i].id = this.collection[i].collectionID;

			if (cachedCollectionExists)
				this.previousCollectionID = this.collection[i].collectionID;
		}

		this.activeLanguage = LocalizationManager.ActiveLanguage.language;
	}

	protected override void CustomResetValues()
	{
		this.guiStartup = true;
	}

	public override SubtitleData GetSubtitleData(int collectionID, int dataId)
	{
		if (collectionID < 1)
			collectionID = 1;

		if (dataId < 1)
			dataId = 1;

		return LocalizationManager.GetHintData(collectionID).GetSubtitleData(dataId);
	}

	public override SubtitleDataCollection GetSubtitleCollection(string collectionName)
	{
		try
		{
			SubtitleDataCollection dataCollection = LocalizationManager.GetHintData(collectionName);
			return dataCollection;
		}
		catch (System.Exception ex)
		{
			// Lookup failures are logged with the collection name and turned into a null result.
			Debug.LogError(ex.Message + " - CollectionName: " + collectionName);
			return null;
		}
	}
}
