/// <summary>
/// The text channel of ScreenTextManager: subtitles or hints.
/// </summary>
public enum PostToScreenType
{
	Subtitle,
	Hint,
}
