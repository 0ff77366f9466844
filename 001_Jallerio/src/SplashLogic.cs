/*
 * Keeps the splash screen up for waitTime seconds, then loads the MyPage scene through
 * myLoadLevel.
 */
using UnityEngine;

//----------------------------------------------------------------------------
//	スプラッシュ画面ロジック
//----------------------------------------------------------------------------
public class SplashLogic : BaseLogic
{
    // ロゴを見せる時間(秒)
    [SerializeField]
    float waitTime = 1f;

    void Start()
    {
        // Invoke finds the method by its name string, so renaming GoMyPage silently stops the
        // transition.
        Invoke("GoMyPage", waitTime);
    }

    void GoMyPage()
    {
        //マイページ(タイトル)へ遷移する．
        myLoadLevel(SceneName.MyPage, 0.3f);
    }
}
