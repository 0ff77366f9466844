// Stand-in for UnityEngine.Input: there is no device; the host presses and releases keys by name
// (Input.Press/Release), and the axes and buttons answer from the held keys as Unity's default input
// settings map them (Horizontal: arrows and A/D, Jump: Space, Fire1: left Ctrl or mouse 0, Fire2: left Alt
// or mouse 1). A key goes down or up at the start of the next frame. No touches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Return, Escape, Space, A, D,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		LeftControl, LeftAlt, Mouse0, Mouse1,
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

		/// <summary>Presses a key: held from the next frame on, GetKeyDown true in that frame only.</summary>
		public static void Press(KeyCode key)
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
	}
}
