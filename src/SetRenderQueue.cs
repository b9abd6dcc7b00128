using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour {

    [SerializeField] 
    protected int m_queues = 3000;

    /// <summary>
    /// Applied on every render as well as in Awake, so materials swapped at runtime still get the
    /// queue. Accessing .material creates per-renderer material instances.
    /// </summary>
    void OnWillRenderObject()
    {
        GetComponent<MeshRenderer>().sortingOrder = 50;
        renderer.material.renderQueue = m_queues;
        ChildOrder(transform, m_queues);
    }
  
    
    protected void Awake()
    {
        GetComponent<MeshRenderer>().sortingOrder = 50;  
        renderer.material.renderQueue = m_queues;
        ChildOrder(transform, m_queues);
    }
  
    // If the shader is too simple to change RenderQueue, you can use uDesigner to change RenderQueue after Spawned.
    protected void OnSpawned()
    {
        renderer.material.renderQueue = m_queues;
    }
  
    //----change child renderqueue----
    void ChildOrder(Transform root,int order){
   
  	  // Recurses over all descendants. Every child must have a Renderer, otherwise this throws.
  	  foreach (Transform t in root){
 	     	t.GetComponent<Renderer>().material.renderQueue = order;
      	ChildOrder(t,order);
   	 }
	}
}
