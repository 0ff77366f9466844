// Stand-in for UnityEngine.Input: there is no keyboard or touch screen. The host (and tests) hold, release or
// press keys by name (Input.Hold/Release/Press); the axes and buttons answer from the held keys as Unity's
// default input settings map them (Horizontal: arrows and A/D, Jump: Space, Fire1: left Ctrl or mouse 0,
// Fire2: left Alt or mouse 1). A key goes down or up at the start of the next frame. There are no touches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32, A = 97, D = 100,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		LeftControl = 306, LeftAlt = 308, Mouse0 = 323, Mouse1 = 324,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly Dictionary<KeyCode, int> downAt = new Dictionary<KeyCode, int>();
		static readonly Dictionary<KeyCode, int> upAt = new Dictionary<KeyCode, int>();

		static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
		{
			{ "Jump", new[] { KeyCode.Space } },
			{ "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } },
			{ "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } },
		};

		static readonly Dictionary<string, KeyCode[][]> axes = new Dictionary<string, KeyCode[][]>
		{
			{ "Horizontal", new[] { new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D } } },
		};

		/// <summary>Presses a key: it is down during the next frame only (GetKeyDown answers true then).</summary>
		public static void Press(KeyCode key)
		{
			Hold(key);
			Release(key);
		}

		/// <summary>Holds a key down from the next frame on (GetKeyDown answers true in that frame only).</summary>
		public static void Hold(KeyCode key)
		{
			if (GetKey(key) && !upAt.ContainsKey(key)) return;
			downAt[key] = Time.frameCount + 1;
			upAt.Remove(key);
		}

		/// <summary>Releases a key: up from the next frame on.</summary>
		public static void Release(KeyCode key)
		{
			if (!downAt.ContainsKey(key)) return;
			upAt[key] = Math.Max(Time.frameCount + 1, downAt[key] + 1);
		}

		/// <summary>Lets go of every key (between tests).</summary>
		public static void ReleaseAll()
		{
			downAt.Clear();
			upAt.Clear();
		}

		public static bool GetKey(KeyCode key)
			=> downAt.TryGetValue(key, out int down) && down <= Time.frameCount && (!upAt.TryGetValue(key, out int up) || Time.frameCount < up);
		public static bool GetKeyDown(KeyCode key) => downAt.TryGetValue(key, out int down) && down == Time.frameCount;

		public static bool GetButton(string buttonName) => buttons.TryGetValue(buttonName, out var keys) && keys.Any(GetKey);

		public static float GetAxisRaw(string axisName)
		{
			if (!axes.TryGetValue(axisName, out var keys)) return 0f;
			return (keys[1].Any(GetKey) ? 1f : 0f) - (keys[0].Any(GetKey) ? 1f : 0f);
		}

		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

		public static int touchCount => 0;
		public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
	}
}
