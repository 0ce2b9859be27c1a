// Stand-in for the Unity engine: the 3D text mesh, holding its text; nothing is drawn.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
