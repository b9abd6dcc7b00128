/// <summary>
/// Current scene.
///
/// Scenes of the game. Being a scene if it is showing or not.
/// </summary>
public enum CurrentScene{
	/// <summary>
	/// Init is 0, the value a field of this type holds until assigned.
	/// </summary>
	Init,
	Menu,
	Purchase,
	Rank,
	Quest,
	Friend,
	Leaderboard,
	Chest,
	SignIn,
	Daily,
	Level,
	Gameplay,
	GameOver,
	Titles,
	History,
	Setting,
	Rename,
	PopUpMessage,
	Personal
}
