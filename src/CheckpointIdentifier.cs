/// <summary>
/// The checkpoints a save records. Saves hold the names, so values must not be renamed; None is 0
/// because a save leaves an unset checkpoint out and reads it back as 0.
/// </summary>
public enum CheckpointIdentifier
{
	None = 0,
	Level00KidRoom,

	Level01MotherBedroom,
	Level01Hallway,
	Level01FirstFloorStairs,

	Level02Shed,
	Level02NearSmallSlide,
	Level02NearSeesaw,

	Level03LeftWingStart,
	Level03LeftWingMid,
	Level03LeftWingEnd,
	Level03RightWingStart,
	Level03Well,
	Level03HydaIsland,
	Level03RightWingEnd,
	Level03LibraryStart,
	Level03LibraryEnd,

	Level04AfterFirstEndlessDrawer,
	Level04PostIntroRoom1,
	Level04MoonKeyRoom,
	Level04AfterEndlessDrawer,
	Level04AfterKitchen,

	Level06Hub,
	Level06KidRoom,
}
