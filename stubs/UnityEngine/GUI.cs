// Stand-in for the Unity engine: the immediate-mode GUI, drawing nothing. A button reports a click only when the host
// has clicked the button with that text; text fields and toggles return what they were given.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly List<string> pendingClicks = new List<string>();

		/// <summary>Host: the next button drawn with this text reports a click.</summary>
		public static void ClickButton(string text) { pendingClicks.Add(text); }

		internal static bool TakeClick(string text) { return pendingClicks.Remove(text); }

		public static bool Button(Rect position, string text) { return TakeClick(text); }
		public static void Label(Rect position, string text) { }
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static string TextField(Rect position, string text) { return text; }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return selected; }
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.TakeClick(text); }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUIUtility
	{
		static int nextControlId = 1;

		public static int hotControl { get; set; }

		public static int GetControlID(int hint, FocusType focus) { return nextControlId++; }
	}

	public enum FocusType { Passive = 2 }
}
