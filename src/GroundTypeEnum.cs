/// <summary>
/// The floor material under a footstep or impact. ImpactSoundTrigger plays the audio clip group
/// named after the value, so the names must equal the group names (case-sensitive). NONE means no
/// special ground.
/// </summary>
public enum GroundTypeEnum
{
	NONE,
	Default,
	Carpet,
}
