/// <summary>
/// Identifies a scene; LevelNameConverter maps each value to its scene name. Saves hold the
/// names. Level00 is value 0, which is what a new GameProgress and a left-out field read as.
/// </summary>
public enum GameLevel
{
	Level00 = 0,
	Level01,
	Level02,
	Level03,
	Level04,
	Level06Pre,
	Level06,
	LevelHub,
	LevelDlc,
	LevelMuseum,
	ProfileSetup,
	ObvariaIntro,
	MainMenu,
	Credits,
}
