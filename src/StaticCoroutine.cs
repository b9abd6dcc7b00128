/*
 * Lets static code start a coroutine that downloads an image and shows it on a SpriteRenderer.
 * Awake stores the latest instance in a static field. DoCoroutine packs the URL and renderer into
 * one object array, because starting a coroutine by name passes a single argument.
 */
using UnityEngine;
using System.Collections;

public class StaticCoroutine : MonoBehaviour
{
	public static StaticCoroutine instance;

	private void Awake()
	{
		instance = this;
	}

	IEnumerator LoadCPUProfile(object[] paras)
	{
		string url = (string)paras[0];
		SpriteRenderer sprite = (SpriteRenderer)paras[1];
		
		WWW www = new WWW(url);
		yield return www;
		
		// For this one URL the download still runs first, but its result is ignored and the
		// fallback texture GameManager.originalTexture is shown.
		if (url == "https://lh3.googleusercontent.com/-XdUIqdMkCWA/AAAAAAAAAAI/AAAAAAAAAAA/4252rscbv5M/photo.jpg")
		{
			// show Zendenex logo
			Sprite TempSprite = Sprite.Create(GameManager.originalTexture, new Rect(0, 0, GameManager.originalTexture.width, GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100.0f);		
			sprite.sprite = TempSprite;
		}
		else
		{
			// if download image succeed
			if (www.isDone)
			{
				// check if image is 8x8 , an empty facebook gravatar image
				Texture2D unscaledTexture =  www.texture;
				// Any other size is rescaled in place to 129 by 129 and wrapped in a sprite with a
				// centre pivot at 100 pixels per unit.
				if (unscaledTexture.width != 8 || unscaledTexture.height != 8)
				{
					TextureScale.Bilinear(unscaledTexture, 129, 129);
					// The renderer may have been destroyed while the download ran, so it is
					// checked before use.
					if (sprite != null)
					{
						Sprite TempSprite = Sprite.Create(unscaledTexture, new Rect(0, 0, unscaledTexture.width, unscaledTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
						sprite.sprite = TempSprite;
					}
				}
				else
				{
					Destroy(unscaledTexture);
					if (sprite != null)
					{
						// show Zendenex logo
						Sprite TempSprite = Sprite.Create(GameManager.originalTexture, new Rect(0, 0, GameManager.originalTexture.width, GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
						sprite.sprite = TempSprite;
					}
				}
			}
		}
	}

	public static void DoCoroutine(string tempUrl, SpriteRenderer tempSprite)
	{
		object[] para = new object[2] {tempUrl, tempSprite};
		// An Awake must already have set instance, or this line throws.
		instance.StartCoroutine("LoadCPUProfile", para);
	}
}
