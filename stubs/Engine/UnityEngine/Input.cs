// Stand-in for UnityEngine.Input: keys, mouse buttons, touches and axes that a test or the start sets.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only these keys exist, and they are numbered from 0 in order, so a KeyCode cast to int
	/// differs from Unity's. In Unity, Backspace is 8, Return is 13 and Space is 32, and many more
	/// keys are defined.
	/// </summary>
	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, T }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly List<Touch> touchList = new List<Touch>();

		static string Name(KeyCode key)
		{
			switch (key)
			{
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.RightArrow: return "right";
				case KeyCode.LeftShift: return "left shift";
				default: return key.ToString().ToLowerInvariant();
			}
		}
		static string Mouse(int button) { return "mouse " + button; }

		/// <summary>Presses or releases a key by Unity's name ("w", "space", "mouse 0"); down and up last one frame.</summary>
		public static void SetKey(string name, bool pressed)
		{
			if (pressed && held.Add(name)) down.Add(name);
			if (!pressed && held.Remove(name)) up.Add(name);
		}
		public static void SetKey(KeyCode key, bool pressed) { SetKey(Name(key), pressed); }
		public static void SetMouseButton(int button, bool pressed) { SetKey(Mouse(button), pressed); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetTouches(params Touch[] touches) { touchList.Clear(); touchList.AddRange(touches); }

		public static bool GetKey(string name) { return held.Contains(name); }
		public static bool GetKey(KeyCode key) { return GetKey(Name(key)); }
		public static bool GetKeyDown(string name) { return down.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(Name(key)); }
		public static bool GetKeyUp(string name) { return up.Contains(name); }
		public static bool GetKeyUp(KeyCode key) { return GetKeyUp(Name(key)); }
		public static bool GetMouseButton(int button) { return GetKey(Mouse(button)); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(Mouse(button)); }
		/// <summary>
		/// An axis that was never set reads 0 here, and a set axis gives its value at once with no
		/// smoothing. Unity throws an ArgumentException for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void ResetAll() { held.Clear(); EndFrame(); axes.Clear(); touchList.Clear(); }
	}
}
