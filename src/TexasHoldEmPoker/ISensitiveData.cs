namespace TexasHoldEmPoker {
	/// <summary>
	/// Provides encapsulation for long data
	/// </summary>
	public interface ISensitiveData {
		/// <summary>
		/// Gets the value
		/// </summary>
		/// <param name="tag">Get tag</param>
		/// <returns>Value</returns>
		long GetLong(string tag);
		/// <summary>
		/// Sets the value
		/// </summary>
		/// <param name="tag">Set tag</param>
		/// <param name="value">Value</param>
		void SetLong(string tag, long value);
	}
}
