using System.Collections;
using UnityEngine;

/// <summary>
/// フェードしながらのシーン遷移
/// </summary>
public static class FadeManager
{
    /// <summary>
    /// フェード中かどうか
    /// </summary>
    public static bool IsFading { get; private set; }

    /// <summary>
    /// time秒かけてフェードアウトしてシーンをロードし、time秒かけてフェードインする
    /// </summary>
    public static void LoadLevel(string level, float time, Utilities.Jallerio.VoidDelegate completion, InterstitialAdConfig interstitialAdConfig = null)
    {
        if (IsFading) return;
        IsFading = true;
        // シーンをまたいで動かすため、消えないGameMasterで回す
        SingletonMonoBehaviour<GameMaster>.Instance.StartCoroutine(Fade(level, time, completion));
    }

    static IEnumerator Fade(string level, float time, Utilities.Jallerio.VoidDelegate completion)
    {
        yield return new WaitForSeconds(time);
        UnityEngine.SceneManagement.SceneManager.LoadScene(level);
        // ロードはフレームの終わりに行われる
        yield return null;
        if (completion != null) completion();
        yield return new WaitForSeconds(time);
        IsFading = false;
    }
}
