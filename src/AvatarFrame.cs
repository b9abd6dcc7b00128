/*
 * Holds one avatar frame's id, unlock flag, level and price, all starting empty, false or zero.
 */
using UnityEngine;

public class AvatarFrame {

	public AvatarFrame()
	{
		id = string.Empty;
		unlocked = false;
		level = 0;
		price = 0L;
	}

	public  string  id { get; set; }
	public  bool    unlocked { get; set; }
	public  int     level { get; set; }
	public  long    price { get; set; }
}
