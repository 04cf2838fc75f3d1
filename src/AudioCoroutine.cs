/// <summary>
/// Direction of a volume fade.
/// </summary>
public enum AudioCoroutine
{
	FadeUp,
	FadeDown,
}
