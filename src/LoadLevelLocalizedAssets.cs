/*
 * Holds inspector-set pairs of language and texture; LoadLevelFade draws the first pair whose
 * language matches the active one.
 */
using UnityEngine;

public class LoadLevelLocalizedAssets : MonoBehaviour
{
		[System.Serializable]
		public class LoadingText
		{
			public string language;
			public Texture2D loadingText;
		}
		
		[SerializeField]
		LoadingText[] LoadingTexts;
		
		public LoadingText[] GetLoadingTexts()
		{
			return LoadingTexts;
		}
}
