// Stand-in for the Unity engine: the render queue values.
namespace UnityEngine.Rendering
{
	public enum RenderQueue
	{
		Geometry = 2000,
		AlphaTest = 2450,
		Transparent = 3000
	}
}
