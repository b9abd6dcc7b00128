/*
 * Pairs an avatar frame id with its sprite, starting with no sprite and an empty id.
 */
using UnityEngine;

public class AvatarFrameSprite {

	public Sprite	sprite { get; set; }
	public string	id { get; set; }

	public AvatarFrameSprite()
	{
		sprite = null;
		id = string.Empty;
	}	
}
