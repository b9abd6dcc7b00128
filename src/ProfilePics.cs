/*
 * Pairs a long id with a texture; the default is id -1 and no image.
 */
using UnityEngine;

public class ProfilePics {

	public ProfilePics() {
		id = -1;
		image = null;
	}

	public ProfilePics(long _id, Texture2D _image) {
		id = _id;
		image = _image;
	}

	public long id { get; set; }
	public Texture2D image { get; set; }
}
