// Stand-in for Unity's old shortcut properties (animation, renderer, collider, camera, …) on
// Component and GameObject: each returns the object's component of that kind.
namespace UnityEngine
{
	public partial class Component
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public sealed partial class GameObject
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}

	// Filled by their own stand-in files (physics bodies, audio).
	public partial class Rigidbody : Component { }
	public partial class AudioSource : Behaviour { }
}
