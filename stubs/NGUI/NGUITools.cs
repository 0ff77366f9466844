// Stand-in for NGUI's NGUITools: the helpers the code calls (adding a prefab's copy under a parent, layers).
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab) => AddChild(parent, prefab, parent != null ? parent.layer : 0);

	/// <summary>A copy of the prefab under the parent, at its origin with unit scale, on the given layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab, int layer)
	{
		var go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			var t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = layer;
		}
		return go;
	}

	public static void SetChildLayer(Transform t, int layer)
	{
		foreach (Transform child in t)
		{
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}
}
