/// <summary>
/// Voice-over languages offered in the options menu. Each name must be a language name in the
/// loaded language list; the first value is the one shown.
/// </summary>
public enum AudioLanguage
{
	English,
}
