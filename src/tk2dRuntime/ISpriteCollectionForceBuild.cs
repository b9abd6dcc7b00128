namespace tk2dRuntime {
	/// <summary>
	/// Interface describing a class that implements forced sprite collection rebuilds for Tk2dSystem
	/// </summary>
	public interface ISpriteCollectionForceBuild {
		/// <summary>
		/// Checks if this class uses a sprite collection object
		/// </summary>
		/// <param name="spriteCollection">tk2dSpriteCollectionData object</param>
		/// <returns>Returns true if sprite collection is used by this class</returns>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

		/// <summary>
		/// For implementing any special sprite collection builds required after rebuilding
		/// </summary>
		void ForceBuild();
	}
}
