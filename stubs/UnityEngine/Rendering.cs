// Stand-in for Unity's cameras and what they would draw: Camera (projection between screen,
// viewport and world for orthographic and perspective cameras), Renderer, MeshRenderer,
// SpriteRenderer, MeshFilter, Mesh, TextMesh and Font. Nothing is drawn; the values the scripts
// set are kept and read back.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Depth = 3 }
	public enum FontStyle { Normal = 0 }

	/// <summary>A camera looking along its transform's forward axis; rect is its viewport on the screen.</summary>
	[ClonedFields]
	public partial class Camera : Behaviour
	{
		float? aspectValue;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public bool useOcclusionCulling { get; set; } = true;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
		/// <summary>Width over height of the viewport unless set.</summary>
		public float aspect { get { return aspectValue ?? (pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f); } set { aspectValue = value; } }

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera))) if (((Camera)o).isActiveAndEnabled) list.Add((Camera)o);
				return list.ToArray();
			}
		}

		// Half the view's height at the given distance (camera space z).
		float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		/// <summary>Viewport (0..1 in rect, z = distance along forward) to world.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z), w = h * aspect;
			Vector3 local = new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(local.z), w = h * aspect;
			if (h == 0f) h = w = float.Epsilon;
			return new Vector3(local.x / w * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

		/// <summary>The ray from the near plane through a screen pixel.</summary>
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 v = ScreenToViewportPoint(s);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}

		internal bool Sees(Vector3 world)
		{
			Vector3 v = WorldToViewportPoint(world);
			return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f && v.z >= nearClipPlane && v.z <= farClipPlane;
		}
	}

	/// <summary>Keeps the materials and sorting a renderer would draw with.</summary>
	[ClonedFields]
	public partial class Renderer : Component
	{
		Material materialValue;
		bool ownsMaterial;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Material sharedMaterial { get { return materialValue; } set { materialValue = value; ownsMaterial = false; } }
		/// <summary>This renderer's own copy of its material (made on first use, as in Unity).</summary>
		public Material material
		{
			get
			{
				if (!ownsMaterial && materialValue != null) { materialValue = new Material(materialValue) { name = materialValue.name + " (Instance)" }; ownsMaterial = true; }
				return materialValue;
			}
			set { materialValue = value; ownsMaterial = true; }
		}
		/// <summary>Enabled, active and in the view of an enabled camera that draws its layer.</summary>
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return false;
				foreach (Camera c in Camera.allCameras)
					if ((c.cullingMask & (1 << gameObject.layer)) != 0 && c.Sees(transform.position)) return true;
				return false;
			}
		}
	}

	[ClonedFields] public partial class MeshRenderer : Renderer { }

	[ClonedFields]
	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	[ClonedFields]
	public partial class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
	}

	/// <summary>Vertex data kept as set; nothing reads bounds or normals, so none are computed.</summary>
	public partial class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
	}

	public partial class Font : Object { }

	/// <summary>A 3D text: the text and its look are kept; its MeshRenderer holds the sorting.</summary>
	[ClonedFields]
	public partial class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
	}
}
