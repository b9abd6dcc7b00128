/*
 * Builds a flat, textured ribbon mesh in local space from the lines array and writes its vertices,
 * triangles, UVs and colors into the MeshFilter's shared mesh. updateMesh runs only from
 * OnDrawGizmosSelected outside play mode, which then draws the mesh edges as gizmos. Vertex pairs
 * sit at the running sum of segment lengths along x, half of lineWidth above and half below.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class BezierRenderer : MonoBehaviour {

	public enum LineType {
		Line,
		Curve
	}

	[System.Serializable]
	public class LineDefine {
		public LineType type;
		public float lineLength;
		public float curveElevationAngle;
		public int curveSegments;
	}

	public Texture2D image;
	public Color imageColor = Color.white;

	public float lineWidth;
	
	public LineDefine[] lines;

	void Start () {
	}
	
	void updateMesh() {
		if(image != null) {
			getRenderer().sharedMaterial.mainTexture = image;
		}

		// Vertices are counted in pairs across the strip, and the first entry also supplies the
		// starting pair, so three Line entries give 4 + 2 + 2 = 8 vertices.
		int vertexTotal = 0;
		for(int i = 0; i < lines.Length; i++) {
			switch(lines[i].type) {
			case LineType.Line:
				if(i == 0) vertexTotal += 4;
				else vertexTotal += 2;
				break;
			case LineType.Curve:
				if(i == 0) vertexTotal += 2;
				vertexTotal += lines[i].curveSegments * 2;
				break;
			}
		}
		
		Quaternion currentRotation = Quaternion.AngleAxis(0, Vector3.forward);
		Vector3 currentDirection = Vector3.right;
		
		Vector3 tmp = Vector3.zero;
		// currentPosition starts at the end of entry 0 and later becomes tmp, the pivot for the
		// segments that follow.
		Vector3 currentPosition = tmp + (lines.Length == 0 ? Vector3.zero : caculateNextPosition(0, currentRotation, currentDirection));
		
		float layer = 0;
		int currentLine = 0;
		int lastLineCount = 0;
		Vector3[] vertexes = new Vector3[vertexTotal];
		
		for (int i = 0; i < vertexes.Length; i++) {
			// p is the vertex pair index. A pair past the current segment's span adds that
			// segment's length to layer, and from pair 2 onward it also moves to the next entry;
			// with lengths 1, 2 and 3 the pairs sit at x = 0, 1, 3 and 6.
			int p = i / 2;

			if(p > lastLineCount + (lines[currentLine].type == LineType.Line ? 0 : lines[currentLine].curveSegments)) {
				lastLineCount = p;

				if(p > 1) {
					currentLine ++;
					tmp = currentPosition;
					currentPosition = tmp + caculateNextPosition(currentLine, currentRotation, currentDirection);

					if(lines[currentLine].type == LineType.Curve) {
						currentRotation = currentRotation * Quaternion.AngleAxis(lines[currentLine].curveElevationAngle, Vector3.forward);
					}
				}

				layer += lines[currentLine].lineLength;
			}

			switch(lines[currentLine].type) {
			case LineType.Line:
				// Within each group of four, the vertices go top, bottom, bottom, top, so
				// consecutive pairs zigzag and the triangle pattern below can share edges between
				// pairs.
				switch (i % 4) {
				case 0:
					vertexes[i] = new Vector3(layer, 0.5f * lineWidth, 0f);
					break;
				case 1:
					vertexes[i] = new Vector3(layer, -0.5f * lineWidth, 0f);
					break;
				case 2:
					vertexes[i] = new Vector3(layer, -0.5f * lineWidth, 0f);
					break;
				case 3:
					vertexes[i] = new Vector3(layer, 0.5f * lineWidth, 0f);
					break;
				}
				// Rotates the point about tmp, the end of the previous segment; with no Curve
				// entries the rotation stays identity and the point is unchanged.
				vertexes[i] = currentRotation * (vertexes[i] - tmp);
				vertexes[i] += tmp;
				break;
			case LineType.Curve:
				break;
			}
		}
		
		// A strip of n vertices holds n - 2 triangles, and each block of 12 indices covers four
		// triangles over vertices 4p to 4p + 5. For 8 vertices the 18 indices are 0,3,1 3,2,1
		// 3,4,2 4,5,2 4,7,5 7,6,5.
		int[] triangles = new int[vertexTotal < 2 ? 0 : (vertexTotal - 2) * 3];
		for (int i = 0; i < triangles.Length; i++) {
			int p = i / 12;
			switch (i % 12) {
			case 0:
				triangles[i] = 0 + 4 * p;
				break;
			case 1:
				triangles[i] = 3 + 4 * p;
				break;
			case 2:
				triangles[i] = 1 + 4 * p;
				break;
			case 3:
				triangles[i] = 3 + 4 * p;
				break;
			case 4:
				triangles[i] = 2 + 4 * p;
				break;
			case 5:
				triangles[i] = 1 + 4 * p;
				break;
			case 6:
				triangles[i] = 3 + 4 * p;
				break;
			case 7:
				triangles[i] = 4 + 4 * p;
				break;
			case 8:
				triangles[i] = 2 + 4 * p;
				break;
			case 9:
				triangles[i] = 4 + 4 * p;
				break;
			case 10:
				triangles[i] = 5 + 4 * p;
				break;
			case 11:
				triangles[i] = 2 + 4 * p;
				break;
			}
		}
		
		// u runs from 0 to 1 across the pairs in equal steps, 1/3 for 8 vertices, and v follows
		// the same top/bottom order as the vertices.
		int uvCount = (vertexTotal - 2) / 2;
		float uvStep = 1.0f / uvCount;
		Vector2[] uvs = new Vector2[vertexTotal];
		for (int i = 0; i < uvs.Length; i++) {
			int p = i / 2;
			switch (i % 4) {
			case 0:
				uvs[i] = new Vector2(uvStep * p, 1);
				break;
			case 1:
				uvs[i] = new Vector2(uvStep * p, 0);
				break;
			case 2:
				uvs[i] = new Vector2(uvStep * p, 0);
				break;
			case 3:
				uvs[i] = new Vector2(uvStep * p, 1);
				break;
			}
		}
		
		Color[] colors = new Color[vertexTotal];
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = imageColor;
		}
		
		if (getFilter().sharedMesh == null) {
			getFilter().sharedMesh = new Mesh();
		}
		// The mesh is cleared before the size check, so with two or fewer vertices it ends up
		// empty and the UVs built from a zero uvCount are never assigned.
		getFilter().sharedMesh.Clear();

		if(vertexTotal <= 2) return;

		getFilter().sharedMesh.vertices = vertexes;
		getFilter().sharedMesh.uv = uvs;
		getFilter().sharedMesh.colors = colors;	
		getFilter().sharedMesh.triangles = triangles;
	}
	
	Vector3 caculateNextPosition(int currentLine, Quaternion rotation, Vector3 direction) {
		Vector3 d = rotation * direction.normalized;
		return d * lines[currentLine].lineLength;
	}
	
	Vector3 bezier(Vector3 from, Vector3 to, Vector3 curve, float t) {
		return Mathf.Pow(1 - t, 2) * from + 2 * t * (1 - t) * curve + Mathf.Pow(t, 2) * to;
	}
	
	MeshFilter getFilter() {
		return GetComponent<MeshFilter>();
	}
	
	MeshRenderer getRenderer() {
		MeshRenderer r = GetComponent<MeshRenderer>();
		if (r.sharedMaterial == null) {
			r.sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
		}
		return r;
	}

	void OnDrawGizmosSelected() {
		if(!Application.isPlaying) {
			updateMesh();
		}
		
		//Draw mesh for editor
		Vector3[] verticles = getFilter().sharedMesh.vertices;
		for (int i = 0; i < verticles.Length; i += 2) {
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(transform.TransformPoint(verticles[i]), transform.TransformPoint(verticles[i + 1]));

			if(i + 2 < verticles.Length) {
				Gizmos.DrawLine(transform.TransformPoint(verticles[i + 1]), transform.TransformPoint(verticles[i + 2]));
			}

			if(i + 3 < verticles.Length) {
				Gizmos.DrawLine(transform.TransformPoint(verticles[i]), transform.TransformPoint(verticles[i + 3]));
			}
		}
	}
}
