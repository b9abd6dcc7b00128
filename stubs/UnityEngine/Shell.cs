// Stand-in for the engine members the game shell's screens use: Sprite.Create (a sprite of a
// texture), Texture2D.ReadPixels (nothing is rendered, so the screen reads black) and the on-screen keyboard (TouchScreenKeyboard): Open shows one; the host
// or a test types into the open keyboard and finishes it (Type), as a player would on the device.
namespace UnityEngine
{
	public partial class Texture2D
	{
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
		}
	}

	public partial class Sprite
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, name = texture != null ? texture.name : "" };
		}
	}

	public partial class TouchScreenKeyboard
	{
		/// <summary>The keyboard shown last, which Type fills in.</summary>
		public static TouchScreenKeyboard current { get; private set; }
		public string text { get; set; }
		public bool done { get; private set; }
		public bool active { get; set; }

		public static TouchScreenKeyboard Open(string text)
		{
			return current = new TouchScreenKeyboard { text = text, active = true };
		}

		/// <summary>The player types the text on the open keyboard and presses done.</summary>
		public static void Type(string text)
		{
			if (current == null) return;
			current.text = text;
			current.done = true;
			current.active = false;
		}
	}
}
