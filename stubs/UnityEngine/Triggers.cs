// Stand-in for Unity's trigger messages (OnTriggerEnter, OnTriggerStay, OnTriggerExit) and
// Collider.isTrigger. The frame loop sends them each frame after FixedUpdate, as Unity's physics step
// does, from the colliders' world boxes (Physics.cs) and spheres' radii. No simulation: nothing is
// pushed apart.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Collider
	{
		public bool isTrigger { get; set; }
	}

	// Trigger messages, sent each frame after FixedUpdate as Unity's physics step sends them, between
	// two enabled colliders of active objects that overlap (see Overlap), where one is a trigger and one
	// of the two moves with a Rigidbody (its own or a parent's; colliders of one Rigidbody don't meet):
	// OnTriggerEnter on the first frame of an overlap, OnTriggerStay while it lasts, OnTriggerExit when
	// it ends or one of the two is disabled, deactivated or destroyed. Each side's scripts get the other
	// collider.
	internal static class Triggers
	{
		static List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();

		internal static void Reset() { touching.Clear(); }

		internal static void Step()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in EngineLoop.AllObjects())
				foreach (Component c in go.components)
					if (c is Collider col && col.enabled && !col.destroyed && go.activeInHierarchy) all.Add(col);
			if (touching.Count == 0 && !all.Exists(c => c.isTrigger)) return;
			List<Rigidbody> bodies = all.ConvertAll(c => c.GetComponentInParent<Rigidbody>());
			List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!(a.isTrigger || b.isTrigger) || (bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] || !Overlap(a, b)) continue;
					KeyValuePair<Collider, Collider> turned = new KeyValuePair<Collider, Collider>(b, a);
					now.Add(touching.Contains(turned) ? turned : new KeyValuePair<Collider, Collider>(a, b));
				}
			List<KeyValuePair<Collider, Collider>> before = touching;
			touching = now;
			foreach (KeyValuePair<Collider, Collider> pair in now) Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (KeyValuePair<Collider, Collider> pair in before) if (!now.Contains(pair)) Send(pair, "OnTriggerExit");
		}

		// A sphere meets within its radius in world scale (the largest axis): another sphere by the
		// centres, any other collider by the nearest point of its world box. Others meet by their boxes.
		static bool Overlap(Collider a, Collider b)
		{
			if (b is SphereCollider && !(a is SphereCollider)) return Overlap(b, a);
			if (!(a is SphereCollider sphere)) return Overlap(a.bounds, b.bounds);
			Vector3 centre = sphere.transform.position;
			if (b is SphereCollider other) return Vector3.Distance(other.transform.position, centre) <= Radius(sphere) + Radius(other);
			return Vector3.Distance(Vector3.Max(b.bounds.min, Vector3.Min(b.bounds.max, centre)), centre) <= Radius(sphere);
		}

		static float Radius(SphereCollider s)
		{
			Vector3 scale = s.transform.lossyScale;
			return s.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
			return a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y && a0.z <= b1.z && b0.z <= a1.z;
		}

		// To each side's scripts (an inactive or destroyed object gets nothing).
		static void Send(KeyValuePair<Collider, Collider> pair, string message)
		{
			Messages.Send(pair.Key.gameObject, message, pair.Value);
			Messages.Send(pair.Value.gameObject, message, pair.Key);
		}
	}
}
