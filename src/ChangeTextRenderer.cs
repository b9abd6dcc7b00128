/*
 * Sets this object's MeshRenderer sorting layer ("Text" when unset) and material shader, then
 * recursively gives every descendant, which must have a MeshRenderer, the same layer one sorting
 * order below the root, so the root draws on top.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeTextRenderer : MonoBehaviour {
	public int sortingOrder;
	public Shader textShader;
	public string layerName;

	// Use this for initialization
	void Start () {
		if(layerName == null || layerName == string.Empty) {
			layerName = "Text";
		}
		GetComponent<MeshRenderer> ().sortingLayerName = layerName;
		GetComponent<MeshRenderer> ().sharedMaterial.shader = textShader;
		GetComponent<MeshRenderer> ().sortingOrder = sortingOrder + 1;
		ChildOrder (this.transform, sortingOrder);
	}
	public void ChildOrder(Transform root, int order) {
		foreach (Transform child in root) {
			child.GetComponent<MeshRenderer>().sortingLayerName = layerName;
			child.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
			ChildOrder(child, order);
		}
	}
}
