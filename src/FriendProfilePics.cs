/*
 * Pairs a friend id with a profile texture; the parameterless constructor leaves the image null.
 */
using UnityEngine;

public class FriendProfilePics {

	public string  id { get; set; }
	public Texture2D image { get; set; }

	public FriendProfilePics()
	{
		id 		= string.Empty;
		image	= null;
	}

	public FriendProfilePics(string _id, Texture2D _image)
	{
		id		= _id;
		image	= _image;
	}
}
