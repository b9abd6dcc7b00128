/*
 * Shows a rectangular window of a target camera's view through an extra camera created as a child
 * of this object. Each LateUpdate, updateClipping copies the target's settings and gets the
 * rectangle from updateMixRange, cut down to the nearest ancestor's clipping rectangle. It then
 * places the extra camera at the rectangle's centre and turns the rectangle into a screen viewport
 * rect and an orthographic size. Parts outside the target camera's viewport are cut off, and the
 * camera is re-centred on what remains. The rectangle is measured along the target camera's right
 * and up axes from this object's position plus clippingOrigin, and clippingAlign decides where
 * that anchor sits on it.
 */
using UnityEngine;

public class GCameraClipping : MonoBehaviour {
	
	public enum Align
	{
		TopLeft,
		TopCenter,
		TopRight,
		
		MidLeft,
		MidCenter,
		MidRight,
		
		BotLeft,
		BotCenter,
		BotRight
	}
	
	public Camera clippingTarget;
	
	/// <summary>
	/// Offset of the rectangle's anchor point from this object's position, in units along the
	/// target camera's right and up axes.
	/// </summary>
	public Vector2 clippingOrigin;
	
	public Align clippingAlign = Align.MidCenter;
	
	public Vector2 clippingSize;
	
	/// <summary>
	/// Divides the computed orthographic size. A value of 1 keeps the target's scale, 2 halves the
	/// size so content appears twice as large, and 0 gives a size of 0.
	/// </summary>
	public float orthographicSizeRate = 1;
	
	public Color editorDebugColor = Color.blue;
	
	[HideInInspector]
	public Camera clippingCamera;
	
	// real clipping range for clipping camera
	private Rect clippingRange;
	
	private void Start()
	{ 
		if(clippingTarget != null)
		{
			createClippingCamera();
		}
	}
	
	private void LateUpdate()
	{
		updateClipping();
	}
	
	/// <summary>
	/// Enabling or disabling this component shows or hides the extra camera along with it, and
	/// OnDestroy removes the camera object.
	/// </summary>
	private void OnEnable()
	{
		if(clippingCamera != null)
		{
			clippingCamera.gameObject.SetActive(true);
		}
	}
	
	private void OnDisable()
	{
		if(clippingCamera != null)
		{
			clippingCamera.gameObject.SetActive(false);
		}
	}
	
	private void OnDestroy()
	{
		if(clippingCamera != null)
		{
			Destroy(clippingCamera.gameObject);
		}
	}
	
	/// <summary>
	/// Creates the camera only once. It is parented to this object, but its position is overwritten
	/// on every update.
	/// </summary>
	private void createClippingCamera()
	{
		if(clippingCamera == null)
		{
			GameObject cameraObject = new GameObject("ClippingCamera");
			cameraObject.transform.parent = transform;
			clippingCamera = cameraObject.AddComponent("Camera") as Camera;
		}
	}
	
	private void updateClipping()
	{
		if(clippingTarget == null)
		{
			return;
		}
		
		// The extra camera clears only depth, so its output is drawn over the target camera's
		// image instead of replacing it.
		createClippingCamera();
		
		// set clipping camera attributes
		clippingCamera.clearFlags = CameraClearFlags.Depth;
		clippingCamera.orthographic = clippingTarget.orthographic;
		clippingCamera.nearClipPlane = clippingTarget.nearClipPlane;
		clippingCamera.farClipPlane = clippingTarget.farClipPlane;
		clippingCamera.depth = clippingTarget.depth + 1;		// higher depth than clipping target camera
		clippingCamera.useOcclusionCulling = clippingTarget.useOcclusionCulling;
		
		// update real clipping range for clipping camera
		updateMixRange();
		
		// camera orient consistency for clipping camera and target camera
		clippingCamera.transform.forward = clippingTarget.transform.forward;
		
		// The anchor point is built along the target camera's axes, so the rectangle stays lined
		// up with that camera's view whatever this object's rotation is.
		Vector3 targetRight = clippingTarget.transform.right;
		Vector3 targetUp = clippingTarget.transform.up;
		
		// api clipping origin position in world space
		Vector3 apiClippingOriginPositionInWorldSpace = transform.position
																+ targetRight * clippingOrigin.x 
																+ targetUp * clippingOrigin.y;

		// api clipping origin position in target camera local space
		Vector3 apiClippingOriginPositionInLocalSpace = clippingTarget.transform.InverseTransformPoint(apiClippingOriginPositionInWorldSpace);
		
		// update clipping camera position and check oversize for clipping target camera
		clippingCamera.transform.position = clippingTarget.transform.position
													+ new Vector3(apiClippingOriginPositionInLocalSpace.x, apiClippingOriginPositionInLocalSpace.y, 0)
													+ targetRight * (clippingRange.x + clippingRange.width * 0.5f)
													+ targetUp * (clippingRange.y + clippingRange.height * 0.5f);
													
		// The rectangle's bottom-left corner is taken back from the camera's centre and converted
		// into the target camera's viewport coordinates, which run 0..1 across the target's rect.
		Vector3 viewportPosition = clippingCamera.transform.position 
											- targetRight * clippingRange.width * 0.5f 
											- targetUp * clippingRange.height * 0.5f;
		
		viewportPosition = clippingTarget.WorldToViewportPoint(viewportPosition);
		
		// rewidth and reheight are the fractions of the screen that the target's rect actually
		// covers after clamping to 0..1. For example, rect x 0.25 with width 0.5 gives 0.75 - 0.25
		// = 0.5, and rect x -0.2 with width 0.6 gives 0.4.
		float rewidth = Mathf.Clamp(clippingTarget.rect.x + clippingTarget.rect.width, 0, 1);
		
		if(clippingTarget.rect.x >= 0)
		{
			rewidth = Mathf.Clamp(rewidth - clippingTarget.rect.x, 0, 1);
		}
		
		float reheight = Mathf.Clamp(clippingTarget.rect.y + clippingTarget.rect.height, 0, 1);
		
		if(clippingTarget.rect.y >= 0)
		{
			reheight = Mathf.Clamp(reheight - clippingTarget.rect.y, 0, 1);
		}
		
		// Scaling by the covered fraction and adding the rect's clamped start turns target
		// viewport coordinates into whole-screen coordinates, which is the space Camera.rect uses.
		// With the example above, a viewport x of 0.5 becomes 0.5 * 0.5 + 0.25 = 0.5.
		viewportPosition.x *= rewidth;
		viewportPosition.x += clippingTarget.rect.x < 0 ? 0 : clippingTarget.rect.x;
		
		viewportPosition.y *= reheight;
		viewportPosition.y += clippingTarget.rect.y < 0 ? 0 : clippingTarget.rect.y;
		
		// calculate the remaining viewport size
		float restWidth = clippingTarget.orthographicSize * 2 * clippingTarget.aspect;
		// The target's visible world area is 2 * orthographicSize high and that times aspect wide,
		// so the ratios below give the rectangle's share of the screen. For example, size 5,
		// aspect 2, rectangle width 4 and rewidth 0.5 give 4 / 20 * 0.5 = 0.1.
		float restHeight = clippingTarget.orthographicSize * 2;
		
		restWidth = restWidth == 0 ? 0 : rewidth * clippingRange.width / restWidth;
		restHeight = restHeight == 0 ? 0 : reheight * clippingRange.height / restHeight;
		
		// labelX..labelRight and labelY..labelTop are the target's rect clamped to the screen, and
		// the extra viewport is trimmed to stay inside them.
		float labelX = clippingTarget.rect.x < 0 ? 0 : clippingTarget.rect.x;
		float labelRight = clippingTarget.rect.x + clippingTarget.rect.width > 1 ? 1 : clippingTarget.rect.x + clippingTarget.rect.width;
		
		// When the rectangle starts left of the visible area, bias is the overhang in screen units
		// and biasScale turns it back into target viewport units. The camera moves right by half
		// the world length of that slice so it stays centred on the part that remains. The left
		// edge is then pinned and the width shrinks by the overhang.
		if(viewportPosition.x < labelX)
		{
	
			float bias = Mathf.Abs(viewportPosition.x - labelX);
			float biasScale = rewidth == 0 ? 0 : bias / rewidth;
			
			Vector3 p1 = clippingTarget.ViewportToWorldPoint(new Vector3(labelX + biasScale, viewportPosition.y, viewportPosition.z));
			Vector3 p2 = clippingTarget.ViewportToWorldPoint(new Vector3(labelX, viewportPosition.y, viewportPosition.z));
			
			// new pos
			clippingCamera.transform.position += clippingCamera.transform.right * Vector3.Distance(p1, p2) * 0.5f;
		
			// new size
			viewportPosition.x = labelX;
			restWidth -= bias;
			
			if(restWidth < 0)
			{
				restWidth = 0;
			}
		}
		// Applies the same trimming at the right edge, moving the camera left by half the cut
		// slice. A rectangle wider than the visible area is trimmed on both sides.
		if(viewportPosition.x + restWidth > labelRight)
		{
			// rebalance viewport
			float bias = Mathf.Abs(viewportPosition.x + restWidth - labelRight);
			
			float biasScale = rewidth == 0 ? 0 : bias / rewidth;
			
			Vector3 p1 = clippingTarget.ViewportToWorldPoint(new Vector3(labelRight, viewportPosition.y, viewportPosition.z));
			Vector3 p2 = clippingTarget.ViewportToWorldPoint(new Vector3(labelRight - biasScale, viewportPosition.y, viewportPosition.z));
			
			// new pos
			clippingCamera.transform.position += (-clippingCamera.transform.right) * Vector3.Distance(p1, p2) * 0.5f;
		
			// new size
			restWidth -= bias;
			
			if(restWidth < 0)
			{
				restWidth = 0;
			}
		}
		
		float labelY = clippingTarget.rect.y < 0 ? 0 : clippingTarget.rect.y;
		float labelTop = clippingTarget.rect.y + clippingTarget.rect.height > 1 ? 1 : clippingTarget.rect.y + clippingTarget.rect.height;
		
		// Vertical trimming mirrors the horizontal case, using up instead of right and the bottom
		// and top bounds.
		if(viewportPosition.y < labelY)
		{
			float bias = Mathf.Abs(viewportPosition.y - labelY);
			
			float biasScale = reheight == 0 ? 0 : bias / reheight;
			
			Vector3 p1 = clippingTarget.ViewportToWorldPoint(new Vector3(viewportPosition.x, labelY + biasScale, viewportPosition.z));
			Vector3 p2 = clippingTarget.ViewportToWorldPoint(new Vector3(viewportPosition.x, labelY, viewportPosition.z));
			
			// new pos
			clippingCamera.transform.position += clippingCamera.transform.up * Vector3.Distance(p1, p2) * 0.5f;
		
			// new size
			viewportPosition.y = labelY;
			restHeight -= bias;
			
			if(restHeight < 0)
			{
				restHeight = 0;
			}
		}
		if(viewportPosition.y + restHeight > labelTop)
		{
			float bias = Mathf.Abs(viewportPosition.y + restHeight - labelTop);
			
			float biasScale = reheight == 0 ? 0 : bias / reheight;
			
			Vector3 p1 = clippingTarget.ViewportToWorldPoint(new Vector3(viewportPosition.x, labelTop, viewportPosition.z));
			Vector3 p2 = clippingTarget.ViewportToWorldPoint(new Vector3(viewportPosition.x, labelTop - biasScale, viewportPosition.z));
			
			// new pos
			clippingCamera.transform.position += (-clippingCamera.transform.up) * Vector3.Distance(p1, p2) * 0.5f;
			
			// new size
			restHeight -= bias;
			
			if(restHeight < 0)
			{
				restHeight = 0;
			}
		}
		
		// restHeight / reheight is the rectangle's share of the target's view height, so scaling
		// the target's orthographic size by it keeps world units per pixel equal. For example,
		// size 5 and a rectangle 2 high give 5 * 0.2 = 1, which is a half-height of 1.
		float orthographicSize = reheight == 0 ? 0 : clippingTarget.orthographicSize * restHeight / reheight;
		orthographicSize = orthographicSizeRate == 0 ? 0 : orthographicSize / orthographicSizeRate;
		
		clippingCamera.orthographicSize = orthographicSize;
		clippingCamera.rect = new Rect(viewportPosition.x, viewportPosition.y, restWidth, restHeight);
	}
	
	// <summary>
	// update clipping area of current camera, combined with parent
	// </summary>
	private void updateMixRange()
	{
		// Starts from this object's own aligned rectangle. Without a clipping ancestor, or with
		// one facing another direction, that rectangle is the final range.
		clippingRange = getClipping();
		
		GCameraClipping parent = findParent();
		
		if(parent == null)
		{
			return;
		}
		
		// Intersection is done only when both objects face the same direction. Otherwise a message
		// is logged and the uncut range is kept.
		if(transform.forward != parent.transform.forward)
		{
			Debug.Log("GCameraClipping: can not mix range with child[" + gameObject.name + "] and parent[" + parent.gameObject.name + "]");
			return;
		}
		
		// The parent's range is recomputed first, recursively up the chain, so its clippingRange
		// already includes its own ancestors' cuts.
		parent.updateMixRange();
		
		// Both edges are compared in the parent's local frame. childX is this rectangle's left
		// edge shifted by this object's position in that frame, and parentX is the parent's left
		// edge relative to its own position.
		Vector3 localPosition = parent.transform.InverseTransformPoint(transform.position);
		
		bool changed = false;
		
		// x
		float childX = localPosition.x + clippingOrigin.x + clippingRange.x;
		float parentX = parent.clippingOrigin.x + parent.clippingRange.x;
		
		// For example, a parent range starts at x -2 with width 4 and a child starts at -3 with
		// width 2. The child crosses the parent's left edge, so its width becomes 1 and x moves so
		// the left edge sits at -2.
		if(childX < parentX && childX + clippingRange.width > parentX)
		{
			clippingRange.width -= parentX - childX;
			clippingRange.x = parentX - clippingOrigin.x - localPosition.x;
			childX = parentX;
			
			changed = true;
		}
		
		// Crossing the right edge trims the width so it ends at the parent's right edge. A child
		// spanning the whole parent is trimmed on both sides.
		if(childX + clippingRange.width > parentX + parent.clippingRange.width && childX < parentX + parent.clippingRange.width)
		{
			clippingRange.width = parentX + parent.clippingRange.width - childX;
			changed = true;
		}
		
		// If no edge was crossed, a child lying entirely outside the parent gets zero width, while
		// one entirely inside keeps its range.
		if(!changed)
		{
			if(childX > parentX + parent.clippingRange.width || childX + clippingRange.width < parentX)
			{
				clippingRange.width = 0;
			}
		}
		
		changed = false;
		
		// y
		float childY = localPosition.y + clippingOrigin.y + clippingRange.y;
		// The vertical pass repeats the horizontal rules using y and height.
		float parentY = parent.clippingOrigin.y + parent.clippingRange.y;
		
		if(childY < parentY && childY + clippingRange.height > parentY)
		{
			clippingRange.height -= parentY - childY;
			clippingRange.y = parentY - clippingOrigin.y - localPosition.y;
			childY = parentY;
			changed = true;
		}
		
		if(childY + clippingRange.height > parentY + parent.clippingRange.height && childY < parentY + parent.clippingRange.height)
		{
			clippingRange.height = parentY + parent.clippingRange.height - childY;
			changed = true;
		}
		
		if(!changed)
		{
			if(childY > parentY + parent.clippingRange.height || childY + clippingRange.height < parentY)
			{
				clippingRange.height = 0;
			}
		}
	}
	
	// <summary>
	// find clipping item in parent gameObjects
	// </summary>
	private GCameraClipping findParent()
	{
		Transform current = transform;
		
		// Walks up the hierarchy and returns the nearest ancestor that has this component,
		// skipping objects without it, or null once the root is reached.
		while(current.parent != null)
		{
			GCameraClipping item = current.parent.GetComponent<GCameraClipping>();
			
			if(item != null)
			{
				return item;
			}
			
			current = current.parent;
		}
		
		return null;
	}
	
	// <summary>
	// get clipping align
	// invoked in updateMixRange
	// </summary>
	private Rect getClipping()
	{
		// clippingAlign picks which point of the rectangle the anchor is. For example, size (4, 2)
		// with MidCenter gives a rect from (-2, -1) of size 4x2, and with TopLeft gives (0, -2),
		// so the rectangle extends right and down.
		switch(clippingAlign)
		{
			case Align.TopLeft:
				return new Rect(-clippingSize.x * 0, -clippingSize.y * 1, clippingSize.x, clippingSize.y);
					
			case Align.TopCenter:
				return new Rect(-clippingSize.x * 0.5f, -clippingSize.y * 1, clippingSize.x, clippingSize.y);

			case Align.TopRight:
				return new Rect(-clippingSize.x * 1, -clippingSize.y * 1, clippingSize.x, clippingSize.y);
					
			case Align.MidLeft:
				return new Rect(-clippingSize.x * 0, -clippingSize.y * 0.5f, clippingSize.x, clippingSize.y);
					
			case Align.MidCenter:
				return new Rect(-clippingSize.x * 0.5f, -clippingSize.y * 0.5f, clippingSize.x, clippingSize.y);
					
			case Align.MidRight:
				return new Rect(-clippingSize.x * 1, -clippingSize.y * 0.5f, clippingSize.x, clippingSize.y);

			case Align.BotLeft:
				return new Rect(-clippingSize.x * 0, -clippingSize.y * 0, clippingSize.x, clippingSize.y);
					
			case Align.BotCenter:
				return new Rect(-clippingSize.x * 0.5f, -clippingSize.y * 0, clippingSize.x, clippingSize.y);
					
			case Align.BotRight:
				return new Rect(-clippingSize.x * 1, -clippingSize.y * 0, clippingSize.x, clippingSize.y);
					
			default:
				return new Rect(0, 0, 0, 0);
		}
	}
	
	private void OnDrawGizmosSelected()
	{
		// In the editor outside play mode, selecting the object computes the range, and creates
		// the extra camera if a target is set, so the outline stays current.
		if(!Application.isPlaying)
		{
			updateClipping();
		}
		
		// Empty ranges, including ones zeroed by a parent, draw nothing.
		if(clippingRange.width <= 0 || clippingRange.height <= 0)
		{
			return;
		}
		
		Vector3 right = clippingTarget.transform.right;
		Vector3 up = clippingTarget.transform.up;
		
		Vector3 popPoint = transform.position 
									+ right * clippingOrigin.x 
									+ up * clippingOrigin.y;
		
		// Corners run top-left, top-right, bottom-right, bottom-left along the target camera's
		// axes from the anchor point.
		Vector3 p1 = popPoint + right * clippingRange.x + up * (clippingRange.y + clippingRange.height);
		Vector3 p2 = popPoint + right * (clippingRange.x + clippingRange.width) + up * (clippingRange.y + clippingRange.height);
		Vector3 p3 = popPoint + right * (clippingRange.x + clippingRange.width) + up * clippingRange.y;
		Vector3 p4 = popPoint + right * clippingRange.x + up * clippingRange.y;

		Gizmos.color = editorDebugColor;
		Gizmos.DrawLine(p1, p2);
		Gizmos.DrawLine(p2, p3);
		Gizmos.DrawLine(p3, p4);
		Gizmos.DrawLine(p4, p1);
	}
}
