/// <summary>
/// Direction of a volume fade. FadeIn is another name for FadeUp: callers pass FadeUp into
/// AudioSourceGroup.FadeVolume.Set, and its Tick tests FadeIn to choose the sign.
/// </summary>
public enum AudioCoroutine
{
	FadeUp,
	FadeDown,
	FadeIn = FadeUp,
}
