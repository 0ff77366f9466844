// Stand-in for UnityEngine.Input: there is no keyboard or touch screen. A key pressed through Press (the
// host's `key` command) is down during the next frame only; there are no touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, RightArrow = 275, LeftArrow = 276 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();

		/// <summary>Presses a key: GetKeyDown answers true for it during the next frame.</summary>
		public static void Press(KeyCode key) => pressed[key] = Time.frameCount + 1;

		public static bool GetKeyDown(KeyCode key) => pressed.TryGetValue(key, out int frame) && frame == Time.frameCount;

		public static int touchCount => 0;
		public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
	}
}
