/*
 * Loads prefabs from the local asset bundle "prefab" and hands them out as observables. Start
 * points the bundle manager at the platform's folder under StreamingAssets/AssetBundles and starts
 * initialization, and InitDone reports when that operation has finished. LoadAsset wraps a
 * coroutine that loads one asset and emits it once.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;
using System;
using Object = UnityEngine.Object;
using UniRx;

public class AssetBundleLoader : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to whichever instance awoke last.
    /// </summary>
    public static AssetBundleLoader Instance;

    private static readonly string BundleName = "prefab";

    private AssetBundleLoadAssetOperation operation;
    public bool InitDone { get { return operation != null && operation.IsDone(); } }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Fix, Client has not Plugin "iOS" Directory Problem.
        string platformFolderForAssetBundles = Utilities.Jallerio.Common.GetPlatform() + "/";

        AssetBundleManager.BaseDownloadingURL = Application.streamingAssetsPath + "/" + "AssetBundles" + "/" + platformFolderForAssetBundles;
        operation = AssetBundleManager.Initialize();
    }

    public IObservable<GameObject> LoadAsset( string assetName )
    {
        return Observable.FromCoroutine<GameObject>((observer) => LoadAsset<GameObject>(BundleName, assetName, observer));
    }

    /// <summary>
    /// Loads the asset as Object and casts it to T, so a wrong type throws inside the coroutine,
    /// while a null asset is emitted as null.
    /// </summary>
    IEnumerator LoadAsset<T>( string bundleName, string assetName, IObserver<T> observer) where T : Object
    {
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync( bundleName, assetName, typeof(Object));
        // When the request is null, the coroutine completes without emitting a value.
        if( request == null )
        {
            observer.OnCompleted();
            yield break;
        }
        yield return StartCoroutine( request );
        Object asset = request.GetAsset<Object>();
        observer.OnNext( (T)asset );
        observer.OnCompleted();
    }
}
