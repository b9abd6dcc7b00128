namespace TexasHoldEmPoker {
	/// <summary>
	/// Values an ICoreRule may return with a special meaning
	/// </summary>
	public static class Rules {
		/// <summary>
		/// No limit, e.g. for GetOneRoundRaiseMax
		/// </summary>
		public const int RULE_INFINITE = -1;
	}
}
