// Stand-in for 2D Toolkit (tk2d), the part the table and the shell use: sprites keep their sprite
// name, colour, sorting order and clip rect; text meshes keep their text.
// UI input: each tk2dUICamera casts the pointer's ray (touch 0, else the mouse) through
// its Camera; a tk2dUIItem whose collider the ray hits first both on press and on release raises
// OnClickUIItem. Nothing is drawn.
using System;
using UnityEngine;

[ClonedFields]
public partial class tk2dBaseSprite : MonoBehaviour
{
	public Color color { get; set; } = Color.white;
	public int SortingOrder { get; set; }
	/// <summary>The name of the sprite shown, as last set.</summary>
	public string spriteName { get; private set; }

	public void SetSprite(string name)
	{
		spriteName = name;
	}
}

public partial class tk2dSprite : tk2dBaseSprite { }

public partial class tk2dSlicedSprite : tk2dBaseSprite { }

[ClonedFields]
public partial class tk2dClippedSprite : tk2dBaseSprite
{
	/// <summary>The visible part of the sprite, in its own 0..1 units.</summary>
	public Rect ClipRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}

[ClonedFields]
public partial class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = "";
}

[ClonedFields]
public partial class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>Plays the default clip (nothing is animated).</summary>
	public void Play()
	{
	}
}

public partial class tk2dUIItem : MonoBehaviour
{
	public event Action<tk2dUIItem> OnClickUIItem;

	internal void Click()
	{
		if (OnClickUIItem != null) OnClickUIItem(this);
	}
}

/// <summary>Put beside a Camera: taps seen through that camera reach the tk2dUIItems.</summary>
public partial class tk2dUICamera : MonoBehaviour
{
	tk2dUIItem pressedItem;

	void Update()
	{
		Vector3 position;
		bool down, up;
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			position = touch.position;
			down = touch.phase == TouchPhase.Began;
			up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
		}
		else
		{
			position = Input.mousePosition;
			down = Input.GetMouseButtonDown(0);
			up = Input.GetMouseButtonUp(0);
		}
		if (down)
		{
			pressedItem = ItemAt(position);
		}
		else if (up)
		{
			tk2dUIItem item = ItemAt(position), pressed = pressedItem;
			pressedItem = null;
			if (item != null && item == pressed && item.isActiveAndEnabled) item.Click();
		}
	}

	tk2dUIItem ItemAt(Vector3 screenPosition)
	{
		Camera cam = GetComponent<Camera>();
		RaycastHit hit;
		if (!Physics.Raycast(cam.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity, cam.cullingMask)) return null;
		return hit.collider.GetComponent<tk2dUIItem>();
	}
}
