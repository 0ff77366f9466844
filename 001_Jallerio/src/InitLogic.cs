//============================================================================
//	このクラスはLevel_initGameにアタッチします
//	DefaultUI,GameMasterは起動後消えないように設定する
//	デフォルトのUIを落としてきて
//============================================================================
using UnityEngine;

//----------------------------------------------------------------------------
//	初期起動画面ロジック
//----------------------------------------------------------------------------
public class initLogic : BaseLogic
{
    /// <summary>
    /// Disabled in debug builds before the delayed start.
    /// </summary>
    [SerializeField]
    public Camera WhiteCamera;
    //----------------------------------------------------------------------------
    //	画面起動/終了時処理
    //----------------------------------------------------------------------------
    void Start()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        SingletonMonoBehaviour<GameMaster>.Instance.NewAPI = true;
        // ゲームの実スピード指定
        Time.timeScale = 1f;
        //TargetFramerate
        QualitySettings.vSyncCount = 0;
        // vSyncCount 0 is needed for targetFrameRate to apply, because Unity ignores the 30 fps
        // target while vSync is on.
        Application.targetFrameRate = 30;
        //DefaultUIを取得する
        GameObject.DontDestroyOnLoad(GameObject.Find("DefaultUI"));
        GameObject.DontDestroyOnLoad(GameObject.Find("GameMaster"));

        // Debug builds hold IsDebugConnectMode at 0 and wait 0.5 s through Invoke before starting;
        // release builds set it to -1 and start at once, so both reach StartGame with -1.
        if(Debug.isDebugBuild)
        {
            GameMaster.IsDebugConnectMode = 0;
            WhiteCamera.enabled = false;
            Invoke("ShowDelay",0.5f);
        }
        else
        {
            // Turns off all Debug logging in release builds, including the request logs ApiManager
            // writes.
            Debug.logger.logEnabled = false;
            GameMaster.IsDebugConnectMode = -1;
            StartGame();
        }

    }

    void ShowDelay()
    {
        GameMaster.IsDebugConnectMode = -1;
        StartGame();
    }

    void StartGame()
    {
        //ローカルファイルからゲームアプリの設定･アップデート情報を取ってくる．
        GameMaster.LoadingSaveData();
        //スプラッシュ画面へ遷移する．
        SingletonMonoBehaviour<DialogManager>.Instance.dialogContainer.Clear();

        // Both outcomes of IsRegistedUser pass "Splash" to myLoadLevel.
        myLoadLevel(GameMaster.IsRegistedUser() ? "Splash" : "Splash", 0f, null, null);
    }

}
