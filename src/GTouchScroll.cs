using UnityEngine;

/// <summary>
/// A GTouch that also tells where a pointer is in this object's local space, on the plane of
/// the object, for dragging things across it.
/// </summary>
public class GTouchScroll : GTouch
{
	/// <summary>
	/// Touch number index, or the mouse when there is no touch.
	/// </summary>
	public Vector3 getPointerInLocal(int index)
	{
		Vector3 screen = Input.touchCount > index ? (Vector3)Input.GetTouch(index).position : Input.mousePosition;
		Camera cam = pointerCamera;
		if (cam == null)
		{
			Camera[] cameras = getCameras();
			if (cameras.Length == 0)
			{
				return Vector3.zero;
			}
			cam = cameras[0];
		}
		screen.z = Vector3.Dot(transform.position - cam.transform.position, cam.transform.forward);
		return transform.InverseTransformPoint(cam.ScreenToWorldPoint(screen));
	}
}
