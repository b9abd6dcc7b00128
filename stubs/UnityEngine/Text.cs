// Stand-in for Unity's font metrics: a Font's glyph table (characterInfo, as a custom font sets it)
// and GetCharacterInfo reading it. Nothing is rasterised.
namespace UnityEngine
{
	public struct CharacterInfo
	{
		/// <summary>The character this glyph draws.</summary>
		public int index;
		/// <summary>The advance, in font pixels.</summary>
		public float width;
		/// <summary>The glyph's box, in font pixels.</summary>
		public Rect vert;
	}

	public partial class Font : Object
	{
		public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];

		/// <summary>The glyph of ch from the table; false (and an empty glyph) when the font lacks it.</summary>
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			foreach (CharacterInfo c in characterInfo) if (c.index == ch) { info = c; return true; }
			info = new CharacterInfo();
			return false;
		}
	}
}
