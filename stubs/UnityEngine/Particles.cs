// Stand-in for Unity's ParticleSystem as the table uses it (the win effects): Play and Stop;
// no particles are simulated or drawn.
namespace UnityEngine
{
	[ClonedFields]
	public partial class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
	}
}
