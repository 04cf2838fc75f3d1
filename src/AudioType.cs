/// <summary>
/// A mixer channel; AudioManager keeps one Volume per value. Global on purpose: every user also
/// imports UnityEngine, whose own AudioType must not win the lookup.
/// </summary>
public enum AudioType
{
	Ambient,
	Effect,
	Kid,
	Monster,
	Music,
}
