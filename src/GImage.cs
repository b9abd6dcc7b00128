/*
 * Draws a texture as a flat four-vertex quad on this object's own mesh. The quad is sized from the
 * texture's pixel size or from a custom size, and it is anchored by one of nine alignment points.
 * When a billboard camera is set, the object is turned every LateUpdate to face the same way as
 * that camera. setImage stores the texture and calls updateMesh, which lazily creates a mesh and
 * an alpha-blended particle material through filter() and render(), assigns the texture and
 * rebuilds the vertices, UVs, colours and triangles. Start and the editor gizmo hook both go
 * through setImage, and OnDestroy destroys the cached mesh and material.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class GImage : MonoBehaviour
{
	/// <summary>
	/// Anchor point placed at the object's local origin; the first word picks the horizontal edge
	/// or centre and the second picks the vertical one.
	/// </summary>
	public enum Adjust
	{
		LeftTop ,
		CenterTop ,
		RightTop ,
		LeftMiddle ,
		CenterMiddle,
		RightMiddle ,
		LeftBottom ,
		CenterBottom ,
		RightBottom
	}
	public bool updateOnceInEditor=false;
	public Texture2D image;
	public Camera billboardCamera;
	public Adjust adjust=Adjust.CenterMiddle;
	public Color color=Color.white;
	public bool customSize=false;
	public float customWidth;
	public float customHeight;
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	/// <summary>
	/// Pixel size of the last assigned texture, recorded by updateMesh; one pixel becomes one local
	/// unit unless customSize is set.
	/// </summary>
	private float imageWidth;
	private float imageHeight;


	private void Start()
	{
		setImage(image);
	}
	
	private void LateUpdate()
	{
		// Copying the camera's forward keeps the quad parallel to the view plane rather than
		// pointed at the camera's position.
		if(billboardCamera!=null)
			transform.forward=billboardCamera.transform.forward;
	}
	
	private void OnDestroy()
	{
		if(meshFilter!=null) Destroy(meshFilter.mesh);
		if(meshRenderer!=null) Destroy(meshRenderer.material);
	}
	
	public void setImage(Texture2D image)
	{
		this.image=image;
		updateMesh();
	}
	
	public Texture2D getImage()
	{
		return image;
	}
	
	public float getWidth()
	{
		return customSize?customWidth:imageWidth;
	}
	
	public float getHeight()
	{
		return customSize?customHeight:imageHeight;
	}
	
	/// <summary>
	/// Runs in the editor while the object is selected and rebuilds the mesh on each call, so edits
	/// to the texture, size, anchor and colour show without play mode.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		setImage(image);
		if(billboardCamera!=null)
			transform.forward=billboardCamera.transform.forward;
	}
	
	private void updateMesh()
	{
		// With no texture the previous mesh, if any, is left as it is.
		if(image==null)
			return ;
		material().mainTexture=image;
		imageWidth=material().mainTexture.width;
		imageHeight=material().mainTexture.height;
		float width=customSize?customWidth:imageWidth;
		float height=customSize?customHeight:imageHeight;
		var vertices = new Vector3[4];
		var uv = new Vector2[4];
		var colors = new Color[4];
		var triangles = new int[6];
		// Two triangles, 0-3-1 and 3-2-1, cover the quad; the vertices are ordered top-left,
		// bottom-left, bottom-right, top-right.
		triangles[0] = 0;
		triangles[1] = 3;
		triangles[2] = 1;
		triangles[3] = 3;
		triangles[4] = 2;
		triangles[5] = 1;
		// Each case shifts the same rectangle so the chosen anchor sits at the origin. Example: a
		// 200x100 image with CenterMiddle spans x -100..100 and y -50..50; with LeftTop it spans x
		// 0..200 and y -100..0.
		switch(adjust)
		{
		case Adjust.LeftTop:
			vertices[0] = new Vector3(-width*(0f), height*(+0f), 0);    
			vertices[1] = new Vector3(-width*(0f), height*(-1f), 0);
			vertices[2] = new Vector3(width*(1f), height*(-1f), 0);
			vertices[3] = new Vector3(width*(1f), height*(+0f), 0);
			break;
		case Adjust.CenterTop:
			vertices[0] = new Vector3(-width*(0.5f), height*(+0f), 0);
			vertices[1] = new Vector3(-width*(0.5f), height*(-1f), 0);
			vertices[2] = new Vector3(width*(0.5f), height*(-1f), 0);
			vertices[3] = new Vector3(width*(0.5f), height*(+0f), 0);
			break;
		case Adjust.RightTop:
			vertices[0] = new Vector3(-width*(1f), height*(+0f), 0);
			vertices[1] = new Vector3(-width*(1f), height*(-1f), 0);
			vertices[2] = new Vector3(width*(0f), height*(-1f), 0);
			vertices[3] = new Vector3(width*(0f), height*(+0f), 0);
			break;
		case Adjust.LeftMiddle:
			vertices[0] = new Vector3(-width*(0f), height*(+0.5f), 0);    
			vertices[1] = new Vector3(-width*(0f), height*(-0.5f), 0);
			vertices[2] = new Vector3(width*(1f), height*(-0.5f), 0);
			vertices[3] = new Vector3(width*(1f), height*(+0.5f), 0);
			break;
		case Adjust.CenterMiddle:
			vertices[0] = new Vector3(-width*(0.5f), height*(+0.5f), 0);
			vertices[1] = new Vector3(-width*(0.5f), height*(-0.5f), 0);
			vertices[2] = new Vector3(width*(0.5f), height*(-0.5f), 0);
			vertices[3] = new Vector3(width*(0.5f), height*(+0.5f), 0);
			break;
		case Adjust.RightMiddle:
			vertices[0] = new Vector3(-width*(1f), height*(+0.5f), 0);
			vertices[1] = new Vector3(-width*(1f), height*(-0.5f), 0);
			vertices[2] = new Vector3(width*(0f), height*(-0.5f), 0);
			vertices[3] = new Vector3(width*(0f), height*(+0.5f), 0);
			break;
		case Adjust.LeftBottom:
			vertices[0] = new Vector3(-width*(0f), height*(+1f), 0);    
			vertices[1] = new Vector3(-width*(0f), height*(-0f), 0);
			vertices[2] = new Vector3(width*(1f), height*(-0f), 0);
			vertices[3] = new Vector3(width*(1f), height*(+1f), 0);
			break;
		case Adjust.CenterBottom:
			vertices[0] = new Vector3(-width*(0.5f), height*(+1f), 0);
			vertices[1] = new Vector3(-width*(0.5f), height*(-0f), 0);
			vertices[2] = new Vector3(width*(0.5f), height*(-0f), 0);
			vertices[3] = new Vector3(width*(0.5f), height*(+1f), 0);
			break;
		case Adjust.RightBottom:
			vertices[0] = new Vector3(-width*(1f), height*(+1f), 0);
			vertices[1] = new Vector3(-width*(1f), height*(-0f), 0);
			vertices[2] = new Vector3(width*(0f), height*(-0f), 0);
			vertices[3] = new Vector3(width*(0f), height*(+1f), 0);
			break;
		}
		// UVs follow the vertex order, so the texture's top-left lands on vertex 0 and the image
		// shows upright.
		uv[0] = new Vector2(0, 1);
		uv[1] = new Vector2(0, 0);
		uv[2] = new Vector2(1, 0);
		uv[3] = new Vector2(1, 1);
		// The tint is stored per vertex and is only rewritten by updateMesh, so a change to color
		// shows after the next setImage call.
		colors[0]=color;
		colors[1]=color;
		colors[2]=color;
		colors[3]=color;
		var mesh = getMesh();
		// The same Mesh object is reused; Clear drops the old data before the new arrays are
		// assigned.
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
	}
	
	/// <summary>
	/// On first access a fresh Mesh is assigned, so the quad is never written into a mesh shared
	/// with other objects; later calls return the cached filter.
	/// </summary>
	private MeshFilter filter()
	{
		if(meshFilter==null)
		{
			meshFilter=GetComponent<MeshFilter>();
			meshFilter.mesh=new Mesh();
		}
		return meshFilter;
	}
	
	private Mesh getMesh()
	{
		return filter().mesh;
	}
	
	private MeshRenderer render()
	{
		if(meshRenderer==null)
		{
			meshRenderer=GetComponent<MeshRenderer>();
			// The material is created once, with the alpha-blended particle shader looked up by
			// name.
			meshRenderer.material=new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
		}
		return meshRenderer;
	}

	private Material material()
	{
		return render().material;
	}
	
}
