/// <summary>
/// The icon a safe zone shows when it uses one.
/// </summary>
public enum Icons
{
	SafeIcon,
}
