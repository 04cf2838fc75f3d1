using System;

/// <summary>
/// The gameplay tags of a MultiTag, one bit each.
/// </summary>
[Flags]
public enum Tag
{
	Climbable = 1 << 0,
	Drawer = 1 << 1,
	DynamicWalkable = 1 << 2,
	GravityGunNoRotate = 1 << 3,
	GravityGunPickup = 1 << 4,
	Pillow = 1 << 5,
	Pushable = 1 << 6,
}
