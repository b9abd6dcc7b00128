using System.Linq;

namespace TexasHoldEmPoker {
	/// <summary>
	/// Rules for Texas Hold'em poker
	/// </summary>
	public interface ICoreRule {
		/// <summary>
		/// Max count of players involved in one game
		/// </summary>
		/// <returns>Max count of players</returns>
		int GetPlayerMaxCount();
		/// <summary>
		/// Big blinds the players have to put at the beginning of a game
		/// </summary>
		/// <returns>Big blinds</returns>
		long GetBigBlinds();
		/// <summary>
		/// The amount maximum a player can bet at once
		/// </summary>
		/// <returns>Bet maximum</returns>
		long GetOneBetMax();
		/// <summary>
		/// The amount required minimum at once
		/// </summary>
		/// <returns>Bet minimum</returns>
		long GetOneBetMin();
		/// <summary>
		/// Maximum time raise by any player in one round
		/// </summary>
		/// <returns>Raise times</returns>
		int GetOneRoundRaiseMax();
		/// <summary>
		/// Commision taken by the dealer from the pool
		/// </summary>
		/// <returns>Commision</returns>
		float GetCommision();
	}
}
