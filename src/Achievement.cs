/// <summary>
/// Achievement.
///
/// Achievements of the game. Being an achievement when it all unlocked.
/// </summary>
public enum Achievement
{
	/// <summary>
	/// Members take implicit values from 0 in declaration order (Played = 0, Pair = 6). Inserting
	/// or reordering one renumbers every member after it, so any number stored earlier would then
	/// name another achievement.
	/// </summary>
	Played, //Played a certain number of games,
	Wins, //Won a certain number of games,
	Loses, //Loses a certain number of games,
	Raised, //Raised a certain number of games,
	Coins, //Accumulate a lot of coins in your savings,
	Shares, //Continuously read, share or click on ads

	Pair, //Played a Pair hand,
	TwoPair, //Played a Two Pair hand,
	ThreeOfAKind, //Played a Three of A Kind hand,
	Straight, //Played a Straight hand,
	FullHouse, //Played a Full House hand,
	Flush, //Played a Flush hand,
	FourOfAKind, //Played a Four of A Kind hand,
	StraightFlush, //Played a Straight Flush hand,
	RoyalStraightFlush, //Played a Royal Straight Flush hand,
	KnockOuts,	// Knock Outs every player at a table,
	AllIn, // Went all in,
	Folded, // Folded
	/// <summary>
	/// The LastIs members differ only in the lowest hand that qualifies.
	/// </summary>
	LastIsTwo, // Last play is one of two remaining players to be dealt the hand pair or better
	LastIsFoak, // Last play is one of two remaining players to be dealt the hand anything Four of a Kind or better
	LastIsFlush, // Last play is one of two remaining players to be dealt the hand of anything Flush or better
	LastIsFullHouse, // Last play is one of two remaining players to be dealt the hand of anything Full House or better
	LastIsStraight, // Last play is one of two remaining players to be dealt the hand of a Straight or better
}
