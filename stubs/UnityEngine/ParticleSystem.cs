// Stand-in for the Unity engine: the particle system, holding its settings and whether it plays; nothing is emitted or drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float emissionRate { get; set; } = 10f;
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}
}
