// Stand-in for the Unity engine: Input, whose state the host (the start or a test) sets; presses show up in the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
		static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		static readonly bool[] pendingMouseDown = new bool[3], pendingMouseUp = new bool[3];
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; }
		public static string[] JoystickNames { get; set; } = new string[0];

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static int touchCount { get { return touchList.Length; } }

		/// <summary>Host: the touches that the screen reports from now on.</summary>
		public static void SetTouches(params Touch[] current) { touchList = current ?? new Touch[0]; }

		/// <summary>Host: a key goes down; GetKeyDown is true in the next frame.</summary>
		public static void PressKey(KeyCode key) { pendingDown.Add(key); }

		/// <summary>Host: a key goes up; GetKeyUp is true in the next frame.</summary>
		public static void ReleaseKey(KeyCode key) { pendingUp.Add(key); }

		/// <summary>Host: a mouse button goes down or up in the next frame.</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed) pendingMouseDown[button] = true;
			else pendingMouseUp[button] = true;
		}

		/// <summary>Host: the value of a named axis.</summary>
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool anyKeyDown { get { return down.Count > 0 || mouseDown[0] || mouseDown[1] || mouseDown[2]; } }
		public static bool GetMouseButton(int button) { return mouseHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static string[] GetJoystickNames() { return JoystickNames; }

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyCode key in pendingDown)
			{
				down.Add(key);
				held.Add(key);
			}
			foreach (KeyCode key in pendingUp)
			{
				up.Add(key);
				held.Remove(key);
			}
			pendingDown.Clear();
			pendingUp.Clear();
			for (int i = 0; i < 3; i++)
			{
				mouseDown[i] = pendingMouseDown[i];
				mouseUp[i] = pendingMouseUp[i];
				if (mouseDown[i]) mouseHeld[i] = true;
				if (mouseUp[i]) mouseHeld[i] = false;
				pendingMouseDown[i] = pendingMouseUp[i] = false;
			}
		}

		internal static void ResetState()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			pendingDown.Clear();
			pendingUp.Clear();
			axes.Clear();
			touchList = new Touch[0];
			for (int i = 0; i < 3; i++) mouseHeld[i] = mouseDown[i] = mouseUp[i] = pendingMouseDown[i] = pendingMouseUp[i] = false;
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
			JoystickNames = new string[0];
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode
	{
		None = 0, Escape = 27,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
		JoystickButton5 = 335, JoystickButton8 = 338, JoystickButton9 = 339,
		JoystickButton10 = 340
	}
}
