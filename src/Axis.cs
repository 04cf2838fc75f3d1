/// <summary>
/// A rotation axis. The lower-case name doubles as the iTween hash key, e.g. "y".
/// </summary>
public enum Axis
{
	x,
	y,
	z,
}
