// Stand-in for the Unity engine: the UI canvas renderer; nothing is drawn.
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		public void Clear() { }
		public void SetMaterial(Material material, Texture texture) { }
		public void SetMesh(Mesh mesh) { }
	}

	public struct UIVertex
	{
	}
}
