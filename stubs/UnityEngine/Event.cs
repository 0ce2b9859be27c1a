// Stand-in for the Unity engine: the GUI event being handled, which the host sets.
namespace UnityEngine
{
	public sealed class Event
	{
		/// <summary>The event being handled; the host may set another.</summary>
		public static Event current { get; set; } = new Event();

		public EventType type { get; set; } = EventType.Repaint;
		public Vector2 mousePosition { get; set; }

		public EventType GetTypeForControl(int controlID) { return type; }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7 }
}
