// Stand-in for Unity's ParticleSystem as the table uses it (the win effects): it keeps whether it
// is playing. No particles are simulated or drawn.
namespace UnityEngine
{
	[ClonedFields]
	public partial class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
