using UnityEngine;

/// <summary>
/// Picks the texture size class and moves straight to scene 2.
/// </summary>
public class StartUpLoading : MonoBehaviour {

	public Material signIn_Material;				// Reference to the signIn's graphic material
	public Material chest_Material;					// Reference to the dollar's graphic material
	public Material friend_Material;				// Reference to the friend's graphic material
	public Material leaderboards_Material;			// Reference to the leaderboards's graphic material
	public Material level_Material;					// Reference to the level's graphic material
	
	private string textureType;						// The size of the graphic
	
	//*******************************************
	//********************* MONOBEHAVIOR ********
	//*******************************************
	
	// Use this for initialization
	void Awake () {
	
		// Settng the texture's size according to screen ratio
		if (Screen.width >= 1500)
		{
			textureType = "UHD";
		}
		else
		{
			textureType = "HD";
		}
		
	}

	
	void Start () {
		// Load to main menu
		Application.LoadLevel(2);
	}
	
//*************************************
//************************ METHOD *****
//*************************************

	// Load the texture from the resource folder
	private void LoadTextures(Material mat, string textureName)
	{
		// Same rule as Splash: existing textures are kept, and the asset name is built from
		// textureType set in Awake.
		if ( mat.mainTexture == null)
		{
			// Load the textures from the Resources folder
			TextAsset textureFile = Resources.Load( textureName + "_" + textureType) as TextAsset;
			
			// Read the texture bytes from file
			Texture2D testTexture = new Texture2D (0, 0, TextureFormat.ARGB32, false);
			testTexture.LoadImage(textureFile.bytes);
			testTexture.Apply (false, true);
			
			// Apply texture
			mat.mainTexture = testTexture;
		}
	}
}
