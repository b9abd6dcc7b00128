using UnityEngine;

/// <summary>
/// Per-level pricing and unlock data; type chooses whether price or condition gates the unlock.
/// </summary>
public class LevelInfo {

	public LevelInfo(int _id, long _price, long _condition, float _commision, int _type, bool _isUnlocked, int _coinLevel) {
		levelID = _id;
		price = _price;
		condition = _condition;
		commision = _commision;
		type = _type;
		isUnlocked = _isUnlocked;
		coinLevel = _coinLevel;
	}

	public int levelID { get; set; }
	public long price { get; set; }				// the price to unlock
	public long condition { get; set; }
	public float commision { get; set; }		// the commision for playing
	public int type { get; set; }				// 0 for price, 1 for condition
	public bool isUnlocked { get; set; }		// lock status
	public int coinLevel { get; set; }
}
