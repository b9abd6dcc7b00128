/// <summary>
/// The leaderboards' tabs: coin, diamond, played, won, title and village.
/// </summary>
public enum Tab
{
	/// <summary>
	/// Main is 0, the value a Tab field holds until assigned.
	/// </summary>
	Main, 
	Coin,
	Diamond,
	Played,
	Won,
	Title,
	Village
}
