// Stand-in for Unity's AssetBundle Manager package (namespace AssetBundles): there are no bundles here, so an
// asset loaded from a bundle is the engine's blank placeholder for its name, ready as soon as it is asked for.
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	/// <summary>A load, done as soon as it is made (a coroutine may yield it).</summary>
	public class AssetBundleLoadAssetOperation : IEnumerator
	{
		readonly Object asset;

		internal AssetBundleLoadAssetOperation(Object asset) { this.asset = asset; }
		public bool IsDone() => true;
		public T GetAsset<T>() where T : Object => asset as T;

		public object Current => null;
		public bool MoveNext() => false;
		public void Reset() { }
	}

	public static class AssetBundleManager
	{
		public static string BaseDownloadingURL { get; set; } = "";

		public static AssetBundleLoadAssetOperation Initialize()
		{
			Debug.Log("AssetBundleManager: bundles from " + BaseDownloadingURL);
			return new AssetBundleLoadAssetOperation(null);
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			return new AssetBundleLoadAssetOperation(Resources.Load(assetName, type));
		}
	}
}
