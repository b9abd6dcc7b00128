// Stand-in for Unity's audio playback: AudioSource plays its clip in frame time (isPlaying turns
// false once a non-looping clip's length has passed) and AudioListener. Nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
	[ClonedFields]
	public partial class AudioSource : Behaviour
	{
		bool playing;
		float volumeValue = 1f;
		readonly List<float> oneShotsLeft = new List<float>();
		public AudioClip clip { get; set; }
		public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
		public bool loop { get; set; }
		/// <summary>The play position in the clip, in seconds.</summary>
		public float time { get; set; }
		public bool isPlaying { get { return playing; } }

		/// <summary>Plays the clip from its start.</summary>
		public void Play()
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			time = 0f;
			playing = clip != null;
		}
		public void Stop() { playing = false; time = 0f; oneShotsLeft.Clear(); }
		/// <summary>Plays a clip once beside the source's own clip.</summary>
		public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
			if (oneShot == null) return;
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			oneShotsLeft.Add(oneShot.length);
		}

		internal override void OnDisabled() { Stop(); }
		// Sound runs in real time, whatever Time.timeScale is.
		internal override void EngineTick(float scaledDeltaTime)
		{
			float dt = Time.unscaledDeltaTime;
			for (int i = oneShotsLeft.Count - 1; i >= 0; i--) if ((oneShotsLeft[i] -= dt) <= 0f) oneShotsLeft.RemoveAt(i);
			if (!playing) return;
			if (clip == null) { playing = false; return; }
			time += dt;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else { playing = false; time = 0f; }
		}
	}

	/// <summary>The ears of the scene; nothing is heard.</summary>
	public partial class AudioListener : Behaviour { }
}
