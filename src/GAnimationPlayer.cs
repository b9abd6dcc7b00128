/*
 * Adapts either an Animator or a legacy Animation component to the GAnimationMedley.Player
 * interface, with playerType choosing which one.
 */
using UnityEngine;

public class GAnimationPlayer : GAnimationMedley.Player {
	public enum Type {
		UnityAnimator,
		UnityAnimation
	}
	
	public Type playerType;
	public Animator unityAnimator;
	public Animation unityAnimation;
	private float speedRate = 1f;
	
	//*************************************
	//Public method
	//*************************************	
	public override void playOnce(string name) {
		switch(playerType) {
		case Type.UnityAnimator:
			// Restarts the state from normalized time 0; layer -1 plays the first state found with
			// that name.
			unityAnimator.Play(name, -1, 0);
			break;
		case Type.UnityAnimation:
			unityAnimation.wrapMode = WrapMode.Once;
			// speedRate is stored so each replay applies it again to the named clip's state.
			unityAnimation[name].speed = speedRate;
			unityAnimation.Play(name, PlayMode.StopAll);
			break;
		}
	}

	public override float getDuration(string name) {
		switch(playerType) {
		case Type.UnityAnimator:
			return unityAnimator.GetCurrentAnimatorStateInfo(0).length;// believe it is current animation, 'length' not normalized
		case Type.UnityAnimation:
			return unityAnimation[name].length;
		}

		return 0;
	}

	public override void setSpeedRate(string name, float speedRate) {
		this.speedRate = speedRate;

		switch(playerType) {
		case Type.UnityAnimator:
			// Animator speed applies to the whole Animator, not only to the named state.
			unityAnimator.speed = speedRate;
			break;
		case Type.UnityAnimation:
			unityAnimation[name].speed = speedRate;
			break;
		}
	}
}
