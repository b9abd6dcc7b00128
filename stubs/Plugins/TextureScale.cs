// Stand-in for the TextureScale script (the Unity wiki's texture resizer): Bilinear resizes a
// texture's pixels in place, each new pixel blended from the four nearest old ones.
using UnityEngine;

public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] old = tex.GetPixels();
		int w = tex.width, h = tex.height;
		Color[] scaled = new Color[newWidth * newHeight];
		for (int y = 0; y < newHeight; y++)
		{
			float sy = newHeight > 1 ? (float)y * (h - 1) / (newHeight - 1) : 0f;
			int y0 = (int)sy, y1 = Mathf.Min(y0 + 1, h - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float sx = newWidth > 1 ? (float)x * (w - 1) / (newWidth - 1) : 0f;
				int x0 = (int)sx, x1 = Mathf.Min(x0 + 1, w - 1);
				Color top = Color.Lerp(old[y1 * w + x0], old[y1 * w + x1], sx - x0);
				Color bottom = Color.Lerp(old[y0 * w + x0], old[y0 * w + x1], sx - x0);
				scaled[y * newWidth + x] = Color.Lerp(bottom, top, sy - y0);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(scaled);
		tex.Apply();
	}
}
