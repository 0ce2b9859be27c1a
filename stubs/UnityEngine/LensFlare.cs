// Stand-in for the Unity engine: the lens flare, holding its brightness; nothing is drawn.
namespace UnityEngine
{
	public sealed class LensFlare : Behaviour
	{
		public float brightness { get; set; } = 1f;
	}
}
