using UnityEngine;

/// <summary>
/// Loading background that recolours its suit sprites every frame and scales its parent to the
/// screen aspect.
/// </summary>
public class Loading : MonoBehaviour {

	public tk2dSprite spade_Sprite;					// Reference to spade background
	public tk2dSprite heart_Sprite;					// Reference to heart background
	public tk2dSprite club_Sprite;					// Reference to club background
	public tk2dSprite diamond_Sprite;				// Reference to diamond background
	
	public Color spade_Color;						// The color of the background
	public Color heart_Color;						// The color of the background
	public Color club_Color;
	public Color diamond_Color;						
	
	private Transform resolution_Transform;			// The transform of the background
	
//**************************************************	
//********************* MONOBEHAVIOR ***************
//**************************************************
	
	// Use this for initialization
	void Awake () {
	
		// Get a reference to the scene ratio's transform
		resolution_Transform = transform.parent;
		
		// Scale the background to fit the length ratio
		SceneResolution(resolution_Transform);
	}
	
	// Update is called once per frame
	void Update () {
		
		// Change the spade, heart, club, diamond background color
		spade_Sprite.color = spade_Color;
		heart_Sprite.color = heart_Color;
		club_Sprite.color = club_Color;
		diamond_Sprite.color = diamond_Color;
		
	}
	
//************************************************
//************************ METHOD ****************
//************************************************
	
	// Make the background ratio follow the window ratio
	private void SceneResolution(Transform tempTransform) 
	{
		// the scale that will be scaled proportionally
		float scaleRatio = (float)Screen.width / (float)Screen.height / (1136.0f / 640.0f);
		
		Vector3 point = Camera.main.WorldToScreenPoint(tempTransform.position);
		
		// determine if the background object is touching the center or edge of the viewport border 
		if (tempTransform.position.x != 0.0f && tempTransform.position.y != 0.0f)
		{
			point = new Vector3(point.x / Screen.width, point.y / Screen.height, 0.0f);
		}
		// if only touches the x border and detached from y border
		else if (tempTransform.position.x == 0.0f && tempTransform.position.y != 0.0f)
		{
			point = new Vector3(0.5f, point.y / Screen.height, 0.0f);
		}
		// if only touches the y border and detached from x border
		else if (tempTransform.position.x != 0.0f && tempTransform.position.y == 0.0f)
		{
			point = new Vector3(point.x / Screen.width, 0.5f, 0.0f);
		}
		// if the background object in the middle of the world camera
		else
		{
			point = new Vector3(0.5f, 0.5f, 0.0f);
		}
		
		// Caculate the point of the background
		point = Camera.main.ViewportToWorldPoint(point);
		
		// Set the position of the scale by point.z
		tempTransform.position = new Vector3(point.x, point.y, tempTransform.position.z);
		
		// Scale the background
		tempTransform.localScale = new Vector3(scaleRatio, scaleRatio, 1.0f);
	}
}
