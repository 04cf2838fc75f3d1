/*
 * Holds a language name and postfix. Newtonsoft.Json leaves out selectedID and shouldAutoTranslate
 * but writes isPrimaryLanguage.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class Language
{
	[JsonIgnore]
	public int selectedID;

	public string language;
	public string postfix;

	public bool isPrimaryLanguage;

	[JsonIgnore]
	public bool shouldAutoTranslate;

	public Language(string language, string postfix)
	{
		this.language = language;
		this.postfix = postfix;
	}
	
	public void SetLanguage(string language, string postfix)
	{
		this.language = language;
		this.postfix = postfix;
	}
}
