/*
 * Puts this mesh and all meshes beneath it into one sorting layer, using "Text" when none is set,
 * and draws the root one step above its descendants.
 */
using UnityEngine;

public class ChangeTextOrder : MonoBehaviour {
	public int sortingOrder = 0;
	public string layerName = null;
	
	void Start () {
		if (layerName == null || layerName == string.Empty) {
			layerName = "Text";
		}

		GetComponent<MeshRenderer>().sortingLayerName = layerName;
		// Plus one puts the root ahead of its children, which all share sortingOrder; for example,
		// 0 gives the root 1 and every child 0.
		GetComponent<MeshRenderer>().sortingOrder = sortingOrder + 1;
		
		ChildOrder (transform, sortingOrder);
	}
	
	void ChildOrder(Transform root, int order) {
		foreach (Transform child in root) {
			// Every descendant must carry a MeshRenderer, because the result of GetComponent is
			// used without a check.
			child.GetComponent<MeshRenderer>().sortingLayerName = layerName;
			child.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
			ChildOrder (child, order);
		}
	}
}
