/// <summary>
/// Identifies a collectible or key item. Saves hold the names and assets and scenes hold the
/// numbers, so new values go at the end and none is reordered.
/// </summary>
public enum InventoryItem
{
	Level1Fragment,
	Level2Fragment,
	Level2Owl,
	Level3Fragment,
	Level3HydaDoorKey,
	Level3LeftWingPickup,
	Level3RightWingPickup,
	Level3LibraryPickup,
	Level3SquareKey,
	Level4Fragment,
	Level4MoonShapedKey,
	Level4YellowStarShapedKey,
	Level4ToyElephant,
	Level4TeddyArm,
	LevelDlcDollKidroom,
	LevelDlcDollKitchen,
	LevelDlcDollLivingroom,
	LevelDlcHappyVhs,
}
