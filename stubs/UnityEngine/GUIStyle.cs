// Stand-in for the Unity engine: GUI styles, holding their values.
namespace UnityEngine
{
	public class GUIStyle
	{
		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			normal.textColor = other.normal.textColor;
		}

		public static GUIStyle none { get { return new GUIStyle(); } }

		public GUIStyleState normal { get; } = new GUIStyleState();
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = new Color(0f, 0f, 0f, 1f);
	}
}
