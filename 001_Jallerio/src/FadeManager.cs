using System;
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
    /// フェードの濃さ(0:透明 〜 1:真っ暗)
    /// </summary>
    public static float Alpha { get; private set; }

    /// <summary>
    /// time秒かけてフェードアウトしてシーンをロードし、time秒かけてフェードインしてからcompletionを呼ぶ
    /// </summary>
    public static void LoadLevel(string level, float time, Utilities.Jallerio.VoidDelegate completion, InterstitialAdConfig interstitialAdConfig = null)
    {
        if (IsFading) return;
        IsFading = true;
        // シーンをまたいで動かすため、消えないGameMasterで回す
        SingletonMonoBehaviour<GameMaster>.Instance.StartCoroutine(Fade(time, () => UnityEngine.SceneManagement.SceneManager.LoadScene(level), completion));
    }

    /// <summary>
    /// time秒かけてフェードアウトしてactionを呼び、time秒かけてフェードインする
    /// </summary>
    public static void TransFade(float time, Action action)
    {
        if (IsFading) return;
        IsFading = true;
        SingletonMonoBehaviour<GameMaster>.Instance.StartCoroutine(Fade(time, action, null));
    }

    static IEnumerator Fade(float time, Action action, Utilities.Jallerio.VoidDelegate completion)
    {
        for (float t = 0f; t < time; t += Time.unscaledDeltaTime)
        {
            Alpha = t / time;
            yield return null;
        }
        Alpha = 1f;
        action();
        // ロードはフレームの終わりに行われる
        yield return null;
        for (float t = 0f; t < time; t += Time.unscaledDeltaTime)
        {
            Alpha = 1f - t / time;
            yield return null;
        }
        Alpha = 0f;
        IsFading = false;
        if (completion != null) completion();
    }
}
