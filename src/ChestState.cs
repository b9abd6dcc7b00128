/// <summary>
/// Chest state.
///
/// States of the chest. Being a chest if it can open, already opened or still unlockable.
/// </summary>
public enum ChestState{
	/// <summary>
	/// Implicit values run CanOpen = 0, Opened = 1, Closed = 2, so reordering renumbers them.
	/// </summary>
	CanOpen,
	Opened,
	Closed
}
