/*
 * Groups a profile GameObject with its name, picture, per-frame textures, colors and materials,
 * and a level that starts at 1; the arrays start empty, never null.
 */
using UnityEngine;

public class CPUProfile
{
	public GameObject profile;
	public string name;
	public Texture profileSprite;
	public Texture[] frameTextures;
	public Color[] frameColors;
	public Material[] frameMaterials;
	public int level;

	public CPUProfile()
	{
		profile			= null;
		name			= string.Empty;
		profileSprite	= null;
		frameTextures	= new Texture[0];
		frameColors 	= new Color[0];
		frameMaterials 	= new Material[0];
		level			= 1;
	}

	/// <summary>
	/// Requires profile to have a child named "Profile" with a SpriteRenderer. Its material texture
	/// and sprite are destroyed before the GameObject, because destroying the object does not free
	/// those separate assets.
	/// </summary>
	public void Destroy()
	{
		if(profile.transform.FindChild("Profile").GetComponent<SpriteRenderer>().material.mainTexture != null)
		{
			UnityEngine.Object.Destroy(profile.transform.FindChild("Profile").GetComponent<SpriteRenderer>().material.mainTexture);
		}

		if(profile.transform.FindChild("Profile").GetComponent<SpriteRenderer>().sprite != null)
		{
			UnityEngine.Object.Destroy(profile.transform.FindChild("Profile").GetComponent<SpriteRenderer>().sprite);
		}

		UnityEngine.Object.Destroy(profile);
	}
}
