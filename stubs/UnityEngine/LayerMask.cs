// Stand-in for UnityEngine.LayerMask: Unity's built-in layers, and the project's own layer names (its tag
// manager is not here) numbered from 8 in the order they are first asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public static int NameToLayer(string layerName)
		{
			int layer = names.IndexOf(layerName);
			if (layer >= 0 && layerName != "") return layer;
			if (string.IsNullOrEmpty(layerName) || names.Count >= 32) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}

		int mask;
		public static implicit operator int(LayerMask mask) => mask.mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { mask = intVal };
	}
}
