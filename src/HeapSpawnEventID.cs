/// <summary>
/// Tags which heap spawn a hide-check trigger or a spawn object belongs to; only equality matters.
/// The Level 4 scenes store the IDs as ints and name no value in code.
/// </summary>
public enum HeapSpawnEventID
{
}
