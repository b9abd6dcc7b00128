namespace TexasHoldEmPoker {
	/// <summary>
	/// Provides event mechanism for controlling flow of the core
	/// </summary>
	public interface ICoreListener {
		/// <summary>
		/// Called when a set starts
		/// </summary>
		/// <param name="core">Core the listener is bound to</param>
		/// <param name="setCount">Count the set is</param>
		void OnOneSetStart(Core core, int setCount);
		/// <summary>
		/// Called when a set ends
		/// </summary>
		/// <param name="core">Core the listener is bound to</param>
		/// <param name="setCount">Count the set is</param>
		void OnOneSetEnd(Core core, int setCount);
		/// <summary>
		/// Called when a new round of betting starts
		/// </summary>
		/// <param name="core">Core the listener is bound to</param>
		/// <param name="roundCount">Count the round is</param>
		void OnRoundStart(Core core, int roundCount);
		/// <summary>
		/// Called after a round of betting has finished
		/// </summary>
		/// <param name="core">Core the listener is bound to</param>
		/// <param name="roundCount">Count the round is</param>
		void OnRoundEnd(Core core, int roundCount);
		/// <summary>
		/// Called when a player is about to do his next betting decision
		/// </summary>
		/// <param name="core">Core the listener is bound to</param>
		/// <param name="player">Player making a decision</param>
		void OnPlayerDecisionStart(Core core, Player player);
		/// <summary>
		/// Called when a player finished his betting decision
		/// </summary>
		/// <param name="core">Core the listener is bound to</param>
		/// <param name="player">Player making a decision</param>
		void OnPlayerDecisionEnd(Core core, Player player);
	}
}
