using UnityEngine;

//----------------------------------------------------------------------------
//	各シーンのロジックの基底クラス
//----------------------------------------------------------------------------
public class BaseLogic : MonoBehaviour
{
    //----------------------------------------------------------------------------
    //	画面起動/更新処理
    //----------------------------------------------------------------------------
    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    //----------------------------------------------------------------------------
    //	シーン遷移(time秒かけてフェードする。0ならすぐに遷移)
    //----------------------------------------------------------------------------
    public void myLoadLevel(string level, float time, Utilities.Jallerio.VoidDelegate completion = null, InterstitialAdConfig interstitialAdConfig = null)
    {
        SceneHelper.LoadScene(level, time, completion, interstitialAdConfig);
    }
}
