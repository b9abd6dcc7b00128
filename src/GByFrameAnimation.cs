/*
 * Plays a sequence of textures as a flipbook on one quad mesh held by this object's MeshFilter.
 * Calling play() or setting playAutomatic lets Update step playIndex once per frame interval taken
 * from animetionFPS, whose sign sets forward or reverse direction; stop() halts and rewinds. Every
 * frame change goes through updateMesh, which rebuilds the quad at the current texture's size (or
 * a custom size), places it by animationAdjust and swaps it into the filter. When a counted run
 * ends, playMode picks the frame that stays on screen and animationListener receives
 * animationCallback through SendMessage.
 */
using UnityEngine;


[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class GByFrameAnimation : MonoBehaviour {

	public enum Adjust
	{
		TopLeft,
		TopCenter,
		TopRight,
		
		MidLeft,
		MidCenter,
		MidRight,
		
		BotLeft,
		BotCenter,
		BotRight,
	}
	
	public enum PlayMode
	{
		Clamp,
		Repeat
	}
	
	public Texture2D[] animationSequence;
	public bool customSize;
	public Vector2[] animationSize;
	public Adjust animationAdjust = Adjust.MidCenter;
	public Color animationColor = Color.white;
	/// <summary>
	/// Frames per second. A negative value plays the sequence backwards at the same speed, and zero
	/// freezes the current frame.
	/// </summary>
	public float animetionFPS = 30;
	public bool playAutomatic;
	public PlayMode playMode;
	
	public GameObject animationListener;
	public string animationCallback = string.Empty;
	
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	
	/// <summary>
	/// playIndex is the frame on screen and playTimes is the number of full passes requested, where
	/// zero or less means loop forever. playTimesCount counts completed passes, and playTimeCount
	/// holds the seconds gathered since the last frame change.
	/// </summary>
	private int playIndex;
	private int playTimes;
	private int playTimesCount;
	private float playTimeCount;
	
	/// <summary>
	/// callPlay keeps Update advancing after play(); it is cleared by stop() or when the requested
	/// passes complete. animePlaying is the value isPlaying reports.
	/// </summary>
	private bool callPlay;
	private bool animePlaying;
	
	public void play(int playTimes = 0)
	{
		this.playTimes = playTimes;
		playTimesCount = 0;
		playTimeCount = 0;
		callPlay = true;
		animePlaying = true;
		
		// Reverse playback starts from the last texture so its first step moves toward index 0.
		playIndex = animetionFPS >= 0 ? 0 : animationSequence.Length - 1;
		updateMesh(playIndex);
	}
	
	public void stop()
	{
		callPlay = false;
		animePlaying = false;
		// playAutomatic is cleared as well, otherwise Update's condition would still hold and the
		// animation would resume on the next frame.
		playAutomatic = false;
		playTimesCount = 0;
		playTimeCount = 0;
		
		playIndex = animetionFPS >= 0 ? 0 : animationSequence.Length - 1;
		updateMesh(playIndex);
	}
	
	public bool isPlaying()
	{
		return animePlaying;
	}

	private void Update()
	{
		if(playAutomatic || callPlay)
		{
			// At zero fps nothing advances and animePlaying is left unchanged.
			if(animetionFPS != 0)
			{
				animePlaying = true;
				playTimeCount += Time.deltaTime;
				float frameTime = 1.0f / animetionFPS;
				
				// The accumulator is reset to zero, not reduced by frameTime, so at most one frame
				// advances per Update. For example, at 30 fps (0.0333 s per frame) with 0.016 s
				// updates, the frame changes on every third Update.
				if(animetionFPS > 0 && playTimeCount >= frameTime)
				{
					playTimeCount = 0;
					playIndex ++;
					
					bool farewell = false;
					if(playIndex >= animationSequence.Length)
					{
						playTimesCount ++;
						
						playIndex = 0;
						// With playTimes 3, the third wrap past the last index ends playback.
						// Clamp then holds the final texture, while Repeat shows the first one
						// again.
						if(playTimes > 0 && playTimesCount >= playTimes)
						{
							callPlay = false;
							animePlaying = false;
							
							if(playMode == PlayMode.Clamp)
							{
								playIndex = animationSequence.Length - 1;
							}
							else
							{
								playIndex = 0;
							}
							
							farewell = true;
						}
					}
					
					// The mesh is updated before the callback, so a receiver already sees the
					// final frame.
					updateMesh(playIndex);
					
					if(farewell && animationListener != null)
					{
						animationListener.SendMessage(animationCallback, SendMessageOptions.DontRequireReceiver);
					}
				}
				else if(animetionFPS < 0 && playTimeCount >= -frameTime)
				{
					// frameTime is negative in this branch, so its negation is the interval
					// compared against. The rest mirrors the forward case.
					playTimeCount = 0;
					playIndex --;
					
					bool farewell = false;
					if(playIndex < 0)
					{
						playTimesCount ++;
						
						// start at last index when playing in reverse
						playIndex = animationSequence.Length - 1;
						if(playTimes > 0 && playTimesCount >= playTimes)
						{
							callPlay = false;
							animePlaying = false;
							
							// In reverse the final frame is index 0, so Clamp holds index 0 and
							// Repeat returns to the last texture.
							if(playMode == PlayMode.Clamp)
							{
								playIndex = 0;
							}
							else
							{
								playIndex = animationSequence.Length - 1;
							}
							
							farewell = true;
						}
					}
					
					updateMesh(playIndex);
					
					if(farewell && animationListener != null)
					{
						animationListener.SendMessage(animationCallback, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	private void OnDrawGizmosSelected()
	{
		// In the editor outside play mode, selecting the object previews the first texture.
		if(!Application.isPlaying)
		{
			updateMesh(0);
		}
	}
	
	/// <summary>
	/// Rebuilds the quad for one frame. A missing array, an out-of-range index or a null texture
	/// clears the material texture and leaves width and height at zero, which gives a degenerate
	/// quad.
	/// </summary>
	private void updateMesh(int index)
	{ 
		
		float w = 0;
		float h = 0;
		
		if(animationSequence == null
			|| index < 0 || index >= animationSequence.Length 
			|| animationSequence[index] == null)
		{
			getRenderer().sharedMaterial.mainTexture = null;
		}
		else
		{
			Texture2D texture = animationSequence[index]; 
			getRenderer().sharedMaterial.mainTexture = texture;
			
			// A custom size applies only when animationSize has an entry for this index. Otherwise
			// the texture's pixel size is used, so a 64x32 texture makes a quad 64 by 32 local
			// units.
			if(customSize && animationSize != null && animationSize.Length > index)
			{
				w = animationSize[index].x;
				h = animationSize[index].y;
			}
			else
			{
				w = texture.width;
				h = texture.height;
			}
		}
		
		Mesh mesh = new Mesh();
		
		// create vertices, uv, triangles...
		Vector3[] vertices = new Vector3[4];
		// The UVs cover the whole texture, with v = 1 on the top edge to match vertex 0 at the
		// top-left.
		Vector2[] uv = new Vector2[4];
		// Every vertex gets animationColor, so the tint is carried per vertex; this code never
		// sets a material colour.
		Color[] colors = new Color[4];
		// Triangles 0-3-1 and 3-2-1 split the quad along the diagonal from vertex 3 to vertex 1.
		int[] triangles = new int[6];
		
		// set vertices value
		// 0--3
		// | /|
		// |/ |
		// 1--2
		triangles[0] = 0;
		triangles[1] = 3;
		triangles[2] = 1;
		triangles[3] = 3;
		triangles[4] = 2;
		triangles[5] = 1;
		
		// The adjust value sets where the local origin sits on the quad. For example, a 64x32
		// frame with MidCenter spans x -32..32 and y -16..16, while with TopLeft it spans x 0..64
		// and y -32..0.
		switch(animationAdjust)
		{
			case Adjust.TopLeft:
				vertices[0] = new Vector3(0 * w, 0 * h, 0);
				vertices[1] = new Vector3(0 * w, -1 * h, 0);
				vertices[2] = new Vector3(1 * w, -1 * h, 0);
				vertices[3] = new Vector3(1 * w, 0 * h, 0);
				break;
				
			case Adjust.TopCenter:
				vertices[0] = new Vector3(-0.5f * w, 0 * h, 0);
				vertices[1] = new Vector3(-0.5f * w, -1 * h, 0);
				vertices[2] = new Vector3(0.5f * w, -1 * h, 0);
				vertices[3] = new Vector3(0.5f * w, 0 * h, 0);
				break;
				
			case Adjust.TopRight:
				vertices[0] = new Vector3(-1 * w, 0 * h, 0);
				vertices[1] = new Vector3(-1 * w, -1 * h, 0);
				vertices[2] = new Vector3(0 * w, -1 * h, 0);
				vertices[3] = new Vector3(0 * w, 0 * h, 0);
				break;
				
			case Adjust.MidLeft:
				vertices[0] = new Vector3(0 * w, 0.5f * h, 0);
				vertices[1] = new Vector3(0 * w, -0.5f * h, 0);
				vertices[2] = new Vector3(1 * w, -0.5f * h, 0);
				vertices[3] = new Vector3(1 * w, 0.5f * h, 0);
				break;
				
			case Adjust.MidCenter:
				vertices[0] = new Vector3(-0.5f * w, 0.5f * h, 0);
				vertices[1] = new Vector3(-0.5f * w, -0.5f * h, 0);
				vertices[2] = new Vector3(0.5f * w, -0.5f * h, 0);
				vertices[3] = new Vector3(0.5f * w, 0.5f * h, 0);
				break;
								
			case Adjust.MidRight:
				vertices[0] = new Vector3(-1 * w, 0.5f * h, 0);
				vertices[1] = new Vector3(-1 * w, -0.5f * h, 0);
				vertices[2] = new Vector3(0 * w, -0.5f * h, 0);
				vertices[3] = new Vector3(0 * w, 0.5f * h, 0);
				break;
				
			case Adjust.BotLeft:
				vertices[0] = new Vector3(0 * w, 1 * h, 0);
				vertices[1] = new Vector3(0 * w, -0 * h, 0);
				vertices[2] = new Vector3(1 * w, -0 * h, 0);
				vertices[3] = new Vector3(1 * w, 1 * h, 0);
				break;
				
			case Adjust.BotCenter:
				vertices[0] = new Vector3(-0.5f * w, 1 * h, 0);
				vertices[1] = new Vector3(-0.5f * w, -0 * h, 0);
				vertices[2] = new Vector3(0.5f * w, -0 * h, 0);
				vertices[3] = new Vector3(0.5f * w, 1 * h, 0);
				break;
				
			case Adjust.BotRight:
				vertices[0] = new Vector3(-1 * w, 1 * h, 0);
				vertices[1] = new Vector3(-1 * w, -0 * h, 0);
				vertices[2] = new Vector3(0 * w, -0 * h, 0);
				vertices[3] = new Vector3(0 * w, 1 * h, 0);
				break;
		}
	 
		// set uv value
		// 0--3
		// | /|
		// |/ |
		// 1--2
		uv[0] = new Vector2(0, 1);
		uv[1] = new Vector2(0, 0);
		uv[2] = new Vector2(1, 0);
		uv[3] = new Vector2(1, 1);
		
		// set colors value
		colors[0] = animationColor;
		colors[1] = animationColor;
		colors[2] = animationColor;
		colors[3] = animationColor;
		
		// set value to mesh
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		
		// destory old mesh
		if(Application.isPlaying && getFilter().sharedMesh != null)
		{
			// A new Mesh is built on every call, so the previous one is destroyed here. Outside
			// play mode the branch below uses DestroyImmediate instead, because Destroy is not
			// allowed there.
			Destroy(getFilter().sharedMesh);
		}
		else if(getFilter().sharedMesh != null)
		{
			DestroyImmediate(getFilter().sharedMesh);
		}
		
		// save mesh to filter
		getFilter().sharedMesh = mesh;
	}
	
	private MeshFilter getFilter()
	{
		if(meshFilter == null)
		{
			meshFilter = GetComponent<MeshFilter>();
		}
		
		return meshFilter;
	}
	
	/// <summary>
	/// On first access this also replaces the renderer's shared material with a new one that uses
	/// an alpha-blended particle shader, so any material assigned beforehand is discarded.
	/// </summary>
	private MeshRenderer getRenderer()
	{
		if(meshRenderer == null)
		{
			meshRenderer = GetComponent<MeshRenderer>();
			meshRenderer.sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
		}
		
		return meshRenderer;
	}
}
