/// <summary>
/// Page.
///
/// Pages of the main menu. Being a page if it is the daily, achievement, main quest or all pages.
/// </summary>
public enum Page
{
	/// <summary>
	/// Daily is 0, so a Page field that is never assigned reads as Daily.
	/// </summary>
	Daily, 
	Achievement,
	MainQuest,
	All,
	Coin,
	Diamond,
	MainDaily,
	Other,
	MainPurchase,
	AvatarFrame,
	MainUpgrade,
	Titles,
	CoinUpgrade
}
