// Stand-in for Unity's AssetBundle Manager package (namespace AssetBundles): there are no bundles here, so an
// asset loaded from a bundle is the engine's blank placeholder for its name, ready as soon as it is asked for.
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current => null;
		public bool MoveNext() => !IsDone();
		public void Reset() { }
		public abstract bool IsDone();
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		readonly Object asset;

		public AssetBundleLoadAssetOperation(Object asset) { this.asset = asset; }
		public override bool IsDone() => true;
		public T GetAsset<T>() where T : Object => asset as T;
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperation
	{
		public AssetBundleLoadManifestOperation() : base(null) { }
	}

	public static class AssetBundleManager
	{
		public static string BaseDownloadingURL { get; set; } = "";

		public static AssetBundleLoadManifestOperation Initialize()
		{
			Debug.Log("AssetBundleManager: bundles from " + BaseDownloadingURL);
			return new AssetBundleLoadManifestOperation();
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			return new AssetBundleLoadAssetOperation(Resources.Load(assetName, type));
		}
	}
}
