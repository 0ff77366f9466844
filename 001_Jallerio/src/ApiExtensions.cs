/*
 * Extension methods that download an image over HTTP and put it on a UITexture, using the shared
 * request timeout and running an optional callback once the texture is set.
 */
using UnityEngine;
using Utilities.Jallerio;

public static class ApiExtensions
{
    /// <summary>
    /// path is appended to the bucket base URL; completion is called only from OnDone, since no
    /// failure or timeout handler is set here.
    /// </summary>
    public static void LoadingTexture( this UITexture self, string path, VoidDelegate completion = null )
    {
        // download sprite from S3
        string url = S3Urls.GetBucket() + path;
        Debug.Log( url );
        // Unlike ApiManager.Request, this skips the offline-mode check, the reachability check and
        // the loading overlay counter.
        var client = new WWWKit.WWWClient( self, url );
        client.Timeout = (float)ApiManager.DefaultTimeOut.TotalSeconds;
        client.OnDone = (www) => {
            self.mainTexture = www.texture;
            if( completion != null )
            {
                completion();
            }
        };

        client.Request();
   }
   
    /// <summary>
    /// クイズバナーセット
    /// </summary>
    /// <param name="self"></param>
    /// <param name="bannerId"></param>
    /// <param name="completion"></param>
    public static void LoadingBanner( this UITexture self, string bannerId, VoidDelegate completion = null )
    {
        // download sprite from S3
        string url = S3Urls.GetBannerURL( bannerId );
        Debug.Log( url );
        var client = new WWWKit.WWWClient( self, url );
        client.Timeout = (float)ApiManager.DefaultTimeOut.TotalSeconds;
        client.OnDone = (www) => {
            self.mainTexture = www.texture;
            if( completion != null )
            {
                completion();
            }
        };

        client.Request();
    }

}
