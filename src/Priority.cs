/// <summary>
/// The priority of an audio zone. Ordered: ownership moves only to a strictly higher priority,
/// and Off, the lowest, means no zone owns it.
/// </summary>
public enum Priority
{
	Off,
	Normal,
}
