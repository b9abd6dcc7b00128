using UnityEngine;

/// <summary>
/// Loads the splash texture for the screen size and moves to scene 1 when the animation ends.
/// </summary>
public class Splash : MonoBehaviour {

	public Material menu_Material;					// Reference to the loading material
	
	private string textureType;						// Set the preload prefab's graphic  size
	
	//*******************************************
	//********************* MONOBEHAVIOR ********
	//*******************************************
	
	// Use this for initialization
	void Awake () {
	
		// Set texture's size from screen resolution
		if (Screen.width >= 1500)
		{
			textureType = "UHD";
		}
		else
		{
			textureType = "HD";
		}
		
		// Load texture
		LoadTextures(menu_Material, "Menu");
	}
	
	// Load the texture from the resource folder 
	public void LoadTextures(Material mat, string textureName)
	{
		// Only loads when the material has no texture, so a texture already assigned is kept.
		if ( mat.mainTexture == null)
		{
			// Load the textures from the Resources folder
			TextAsset textureFile = Resources.Load( textureName + "_" + textureType) as TextAsset;
			
			// Read the texture bytes from file
			Texture2D testTexture = new Texture2D (0, 0, TextureFormat.ARGB32, false);
			testTexture.LoadImage(textureFile.bytes);
			// Making it no longer readable frees the CPU copy of the pixels.
			testTexture.Apply (false, true);
			
			// Apply texture
			mat.mainTexture = testTexture;
		}
	}
	
	private void Update()
	{
		// Play "Splash" animation
		if (!animation.IsPlaying("Splash"))
		{
			// Load to main menu
			Application.LoadLevel(1);
		}
	}
}
