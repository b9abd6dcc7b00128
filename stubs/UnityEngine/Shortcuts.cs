// Stand-in for Unity's old shortcut properties (animation, renderer, collider, camera, …) on
// Component and GameObject: each returns the object's component of that kind.
namespace UnityEngine
{
	public partial class Component
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}

	public sealed partial class GameObject
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}
}
