/// <summary>
/// The type of the deprecated MovableTag; it exists so that old scene data still loads.
/// </summary>
public enum MovableType
{
}
