// Stand-in for Unity's physics bodies: Rigidbody keeps its velocity, which forces change (mass 1,
// no simulation: the transform is not moved by it), and CharacterController moves its transform
// by the motion asked (nothing blocks it).
namespace UnityEngine
{
	public enum CollisionFlags { None = 0 }

	[ClonedFields]
	public partial class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		/// <summary>A force over one physics step: velocity grows by force × fixedDeltaTime.</summary>
		public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }
		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
	}

	public partial class CharacterController : Collider
	{
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			return CollisionFlags.None;
		}
	}
}
