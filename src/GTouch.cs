using UnityEngine;

/// <summary>
/// Follows a press (a touch, or the mouse's left button) that began on this object's collider, as
/// seen through a camera that draws the object's layer (highest depth first). Objects above it
/// do not hide it. getState: 0 none, 1 down (the frame the press began), 2 move (each later
/// frame it is held), 3 up (the frame it ended, wherever the pointer is then).
/// </summary>
public class GTouch : MonoBehaviour
{
	public const int STATE_NONE = 0;
	public const int STATE_DOWN = 1;
	public const int STATE_MOVE = 2;
	public const int STATE_UP = 3;

	private int state = STATE_NONE;
	private int stateFrame = -1;
	// The finger followed (-1 for the mouse) and the camera the press was seen through.
	protected int pointerId;
	protected Camera pointerCamera;

	void Update()
	{
		refresh();
	}

	void OnDisable()
	{
		state = STATE_NONE;
	}

	/// <summary>
	/// The state for this frame, whichever script asks first.
	/// </summary>
	public int getState()
	{
		refresh();
		return state;
	}

	private void refresh()
	{
		if (stateFrame == Time.frameCount)
		{
			return;
		}
		stateFrame = Time.frameCount;
		if (!isActiveAndEnabled)
		{
			state = STATE_NONE;
			return;
		}
		if (state == STATE_DOWN || state == STATE_MOVE)
		{
			state = isHeld() ? STATE_MOVE : STATE_UP;
			return;
		}
		state = STATE_NONE;
		if (Input.touchCount > 0)
		{
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Began && hits(touch.position))
				{
					pointerId = touch.fingerId;
					state = STATE_DOWN;
					return;
				}
			}
		}
		else if (Input.GetMouseButtonDown(0) && hits(Input.mousePosition))
		{
			pointerId = -1;
			state = STATE_DOWN;
		}
	}

	private bool isHeld()
	{
		if (pointerId < 0)
		{
			return Input.GetMouseButton(0);
		}
		foreach (Touch touch in Input.touches)
		{
			if (touch.fingerId == pointerId)
			{
				return touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
			}
		}
		return false;
	}

	private bool hits(Vector3 screenPosition)
	{
		Collider box = GetComponent<Collider>();
		if (box == null || !box.enabled)
		{
			return false;
		}
		foreach (Camera cam in getCameras())
		{
			RaycastHit hit;
			if (cam.pixelRect.Contains(screenPosition) && box.Raycast(cam.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity))
			{
				pointerCamera = cam;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The enabled cameras drawing this object's layer, highest depth first.
	/// </summary>
	protected Camera[] getCameras()
	{
		Camera[] cameras = System.Array.FindAll(Camera.allCameras, delegate(Camera c) { return (c.cullingMask & (1 << gameObject.layer)) != 0; });
		System.Array.Sort(cameras, delegate(Camera a, Camera b) { return b.depth.CompareTo(a.depth); });
		return cameras;
	}
}
