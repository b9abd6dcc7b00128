/*
 * Plays a named animation through an abstract Player a set number of times. It tracks elapsed time
 * scaled by speedRate and restarts the clip whenever that time reaches the duration the player
 * reports. After the last pass it clears the current name and sends callbackOnEnd, with that name,
 * to listener. Update drives this every frame unless automaticallyUpdate is off, in which case the
 * owner must call updateAnimation.
 */
using UnityEngine;

public class GAnimationMedley : MonoBehaviour {
	public abstract class Player : MonoBehaviour {
		public abstract void playOnce(string name);
		public abstract float getDuration(string name);
		public abstract void setSpeedRate(string name, float speedRate);
	}

	public GAnimationMedley.Player medleyPlayer;
	public bool ignoreTimeScale;

	public bool automaticallyUpdate = true;

	public GameObject listener;
	public string callbackOnEnd;

	private string currentAnimation;

	private int playTimes;
	private int playTimesCount;

	private float timeCount;
	private float speedRate;

	private float timeStamp;

	//*************************************
	//Public method
	//*************************************
	public void play(string name, int times = 0) {
		// When times is 0 or less, passes are never counted, so the animation is neither restarted
		// nor reported as finished here.
		if(medleyPlayer == null) return;
		
		this.currentAnimation = name;

		this.playTimes = times;
		this.playTimesCount = 0;

		timeCount = 0;
		timeStamp = Time.realtimeSinceStartup;

		medleyPlayer.setSpeedRate(name, speedRate);
		medleyPlayer.playOnce(currentAnimation);
	}	

	public string getCurrent() {
		return currentAnimation;
	}
	
	public void setSpeedRate(float speedRate) {
		this.speedRate = speedRate;
		if(medleyPlayer != null && currentAnimation != null) {
			medleyPlayer.setSpeedRate(currentAnimation, speedRate);
		}
	}

	public void updateAnimation() {
		if(medleyPlayer == null || currentAnimation == null) return;

		float deltaTime = 0;
		if(ignoreTimeScale) {
			// Uses the real time since the last update or since play, so a timeScale of 0 does not
			// stop the count.
			deltaTime = Time.realtimeSinceStartup - timeStamp;
			timeStamp = Time.realtimeSinceStartup;
		}
		else {
			deltaTime = Time.deltaTime;
		}

		timeCount += (deltaTime * speedRate);
		float duration = medleyPlayer.getDuration(currentAnimation);
		if(playTimes > 0 && timeCount >= duration) {
			// Any overshoot past duration is dropped. With times 2, a duration of 1 and speedRate
			// 2, the callback comes after about one second.
			timeCount = 0;
			playTimesCount ++;
			if(playTimesCount < playTimes) {
				medleyPlayer.playOnce(currentAnimation);
			}
			else {
				string animationFinished = currentAnimation;
				currentAnimation = null;
				
				if(listener != null) {
					listener.SendMessage(callbackOnEnd, animationFinished, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	//*************************************
	//System method
	//*************************************
	void Awake() {
		currentAnimation = null;

		playTimes = 0;
		playTimesCount = 0;

		timeCount = 0;
		speedRate = 1;
	}
	
	void Update() {
		if (automaticallyUpdate) {
			updateAnimation();
		}
	}
}
