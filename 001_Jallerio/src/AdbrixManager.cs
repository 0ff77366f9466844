/*
 * Drives the IgaworksUnityPluginAOS session. Awake initializes the plugin, opens a session and
 * records the "LoadMainLogo" first-time event. Pausing the app ends the session and resuming
 * starts a new one, so sessions cover only foreground time.
 */
using UnityEngine;
using IgaworksUnityAOS;

public class AdbrixManager : SingletonMonoBehaviour<AdbrixManager>
{
    void Awake()
    {
        IgaworksUnityPluginAOS.InitPlugin();
        IgaworksUnityPluginAOS.Common.startSession();
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience( "LoadMainLogo" );
    }

    /// <summary>
    /// アプリのライフサイクル判定
    /// </summary>
    void OnApplicationPause( bool pauseStatus )
    {
        if( pauseStatus )
        {
            Debug.Log( "go to Background" );
            // Session終了関数
            IgaworksUnityPluginAOS.Common.endSession();
        }
        else
        {
            Debug.Log( "go to Foreground" );
            // Session起動関数
            IgaworksUnityPluginAOS.Common.startSession();
        }
	}
}
