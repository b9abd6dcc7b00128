/// <summary>
/// Tab.
///
/// Tabs of the main menu. Being a tab if it is the main, coin, diamond, played or won.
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
