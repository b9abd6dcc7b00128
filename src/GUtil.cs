using UnityEngine;

/// <summary>
/// Small helpers on game objects.
/// </summary>
public class GUtil
{
	/// <summary>
	/// Sets the object's layer and, when recursive, that of everything below it.
	/// </summary>
	public static void SetLayer(GameObject obj, int layer, bool recursive)
	{
		obj.layer = layer;
		if (recursive)
		{
			foreach (Transform child in obj.transform)
			{
				SetLayer(child.gameObject, layer, true);
			}
		}
	}
}
