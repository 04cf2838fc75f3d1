/*
 * Keeps string-keyed arrays of subtitle data collections in a single persistent instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationDataPersistent : PersistentSingleton<LocalizationDataPersistent>
{
	public Dictionary<string, SubtitleDataCollection[]> dataCollections = new Dictionary<string, SubtitleDataCollection[]>();
}
