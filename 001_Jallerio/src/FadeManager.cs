/*
 * Runs one fade at a time as a coroutine on the GameMaster singleton. It fades to black, may show
 * an interstitial ad, runs the action, waits a frame, then fades back in. Alpha is shared state
 * for whatever draws the fade, and LoadLevel or TransFade calls made while a fade runs are
 * ignored.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// フェードしながらのシーン遷移
/// </summary>
public static class FadeManager
{
    // フェードを回しているGameMaster(シーンをまたいで残る。これが消えるとフェードも終わる)
    static GameMaster runner;

    /// <summary>
    /// フェード中かどうか
    /// </summary>
    public static bool IsFading
    {
        get { return runner != null; }
    }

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
        runner = SingletonMonoBehaviour<GameMaster>.Instance;
        runner.StartCoroutine(Fade(time, () => UnityEngine.SceneManagement.SceneManager.LoadScene(level), completion, interstitialAdConfig));
    }

    /// <summary>
    /// time秒かけてフェードアウトしてactionを呼び、time秒かけてフェードインする
    /// </summary>
    public static void TransFade(float time, Action action)
    {
        if (IsFading) return;
        runner = SingletonMonoBehaviour<GameMaster>.Instance;
        runner.StartCoroutine(Fade(time, action, null));
    }

    static IEnumerator Fade(float time, Action action, Utilities.Jallerio.VoidDelegate completion, InterstitialAdConfig interstitialAdConfig = null)
    {
        // Unscaled time keeps the fade running when timeScale is 0; with time 0 the loop is
        // skipped and Alpha jumps straight to 1.
        for (float t = 0f; t < time; t += Time.unscaledDeltaTime)
        {
            Alpha = t / time;
            yield return null;
        }
        Alpha = 1f;
        // 真っ暗なうちに、設定の順番が来ていればインタースティシャル広告を出して閉じるまで待つ
        if (interstitialAdConfig != null)
        {
            // Update runs whether or not the ad was shown, so the config counts every transition.
            if (interstitialAdConfig.CanShow())
            {
                // Ad errors are logged and swallowed, so the scene change still happens.
                yield return new ObservableInterstitialAd(interstitialAdConfig.AdUnitId)
                    .CatchIgnore((Exception e) => Debug.Log("Interstitial ad failed: " + e.Message))
                    .ToYieldInstruction();
            }
            interstitialAdConfig.Update();
        }
        action();
        // ロードはフレームの終わりに行われる
        yield return null;
        for (float t = 0f; t < time; t += Time.unscaledDeltaTime)
        {
            Alpha = 1f - t / time;
            yield return null;
        }
        Alpha = 0f;
        runner = null;
        if (completion != null) completion();
    }
}
