// Stand-in for Unity's Animator: its controller's states are named after their clips; the first is
// the default state. Play(name) takes effect at the animator's next update, after Update, as in
// Unity. Nothing moves.
namespace UnityEngine
{
	/// <summary>The states an Animator can play: one per clip, named after it.</summary>
	public partial class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		public float length { get; internal set; }
	}

	[ClonedFields]
	public partial class Animator : Behaviour
	{
		AnimationClip current, pending;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		AnimationClip Find(string stateName)
		{
			if (runtimeAnimatorController != null)
				foreach (AnimationClip c in runtimeAnimatorController.animationClips) if (c.name == stateName) return c;
			return null;
		}
		public void Play(string stateName, int layer, float normalizedTime)
		{
			AnimationClip c = Find(stateName);
			if (c == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
			pending = c;
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (current == null) return new AnimatorStateInfo();
			return new AnimatorStateInfo { length = current.length };
		}

		internal override void OnEnabled()
		{
			if (current == null && runtimeAnimatorController != null && runtimeAnimatorController.animationClips.Length > 0)
				current = runtimeAnimatorController.animationClips[0];
		}
		internal override void EngineTick(float dt)
		{
			if (pending != null) { current = pending; pending = null; }
		}
	}
}
