using UnityEngine;

public class LocalizationTester : MonoBehaviour
{
	public Vector4 rectSize = new Vector4(0f, 0f, Screen.width, Screen.height);
	private Vector2 scroller = default(Vector2);
	private SubtitleDataCollection[] subtitleData;

	void Start ()
	{

	}

	void OnGUI ()
	{
		ShowAllStringsForCurrentLanguage();
	}

	private void ShowAllStringsForCurrentLanguage ()
	{
		GUILayout.Label("T, Y: Change level. I, O: Change language");

		if (subtitleData == null || subtitleData.Length == 0)
			RefreshLocalizationData();

		GUILayout.Label(LocalizationManager.ActiveLanguage.language + " - " + LocalizationManager.ActiveLevel.level);

		float inset = 40f;
		// The area starts 40 pixels in from the top-left corner. Width and height shrink by the
		// same 40, so the area still reaches the right and bottom screen edges.
		Rect rect = new Rect(inset, inset, Screen.width - inset, Screen.height - inset);		
		GUILayout.BeginArea(rect);

		scroller = GUILayout.BeginScrollView(scroller);
		// The menu skin is assigned here, so it applies to the labels drawn after this point.
		GUI.skin = Singleton<GameManager>.Instance.menuSkin;

		foreach (SubtitleDataCollection dataCollection in subtitleData)
		{
			if (dataCollection.collection.Count > 0)
			{
				for (int i = 0; i < dataCollection.collection.Count; i++)
				{
					string collectionItem = dataCollection.collection[i].text;
					// FixArabic works by reference on a local copy, so the text stored in the
					// collection is left as it was.
					if (LocalizationManager.IsArabic)
						LocalizationManager.FixArabic(ref collectionItem, false);
					
					GUILayout.Label(dataCollection.collectionName + ": " + collectionItem);
				}
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}

	private void RefreshLocalizationData ()
	{
		LocalizationManager.ExternalLoadLevelDataCollection(LocalizationManager.ActiveLevel.level, ref subtitleData, 0, false);
	}

	private void ShowArabicKeyCodes ()
	{
		int i = 0;
		Rect rect = new Rect(rectSize.x, rectSize.y, rectSize.z, rectSize.w);
		foreach (var keyCode in System.Enum.GetValues(typeof(KeyCode)))
		{
			// Lays labels out in columns of rectSize.w entries. With rectSize.w of 20, i of 25
			// lands in row 5 of column 1, 100 pixels below the first row.
			rect.y = rectSize.x + rectSize.w * (i % rectSize.w);
			rect.x = rectSize.y + rectSize.z * Mathf.FloorToInt(i / rectSize.w);

			GUI.Label(rect, LocalizedArabicKeyCodes.Get(keyCode.ToString()));
			rect.y += rectSize.w / 2;
			GUI.Label(rect, keyCode.ToString());
			i++;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		//LOAD LEVEL
		if (Input.GetKeyDown(KeyCode.Y))
		{
			// IndexOf gives -1 if the active level is not in the list, so Y then moves to index 0.
			int nextLevel = LocalizationManager.LevelList.IndexOf(LocalizationManager.ActiveLevel.level) + 1;
			if (nextLevel > LocalizationManager.LevelList.Count - 1)
				nextLevel = 0;

			Debug.Log(LocalizationManager.LevelList[nextLevel]);
			LocalizationManager.SetLevel(nextLevel);
			RefreshLocalizationData();
		}
		if (Input.GetKeyDown(KeyCode.T))
		{
			int nextLevel = LocalizationManager.LevelList.IndexOf(LocalizationManager.ActiveLevel.level) - 1;
			// Stepping back from the first level wraps to the last; with 5 levels, index 0 becomes
			// 4.
			if (nextLevel < 0)
				nextLevel = LocalizationManager.LevelList.Count - 1;

			Debug.Log(LocalizationManager.LevelList[nextLevel]);
			LocalizationManager.SetLevel(nextLevel);
			RefreshLocalizationData();
		}

		//LOAD LANGUAGE
		if (Input.GetKeyDown(KeyCode.I))
		{
			// Uses the same wrap as the level keys; with 3 languages, stepping forward from index
			// 2 returns to 0.
			int nextLanguage = LocalizationManager.LanguageList.IndexOf(LocalizationManager.ActiveLanguage.language) + 1;
			if (nextLanguage > LocalizationManager.LanguageList.Count - 1)
				nextLanguage = 0;

			Debug.Log(LocalizationManager.LanguageList[nextLanguage]);
			LocalizationManager.SetLanguage(nextLanguage);
			RefreshLocalizationData();
		}
		if (Input.GetKeyDown(KeyCode.O))
		{
			int nextLanguage = LocalizationManager.LanguageList.IndexOf(LocalizationManager.ActiveLanguage.language) - 1;
			if (nextLanguage < 0)
				nextLanguage = LocalizationManager.LanguageList.Count - 1;

			Debug.Log(LocalizationManager.LanguageList[nextLanguage]);
			LocalizationManager.SetLanguage(nextLanguage);
			RefreshLocalizationData();
		}
	}
}
