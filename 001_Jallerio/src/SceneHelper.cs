/*
 * Loads a scene after recording the current scene's name on the GameMaster singleton and stopping
 * looped sound effects. A time of exactly 0 switches scenes at once through SceneManager, without
 * a fade, so completion and interstitialAdConfig go unused. Any other time passes all four
 * arguments to FadeManager.LoadLevel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sceneの便利メソッド
/// </summary>
public static class SceneHelper
{
    /// <summary>
    /// SceneをフェードしながらResourceからロード
    /// </summary>
    /// <param name="level">遷移先のシーン名</param>
    /// <param name="time">フェードが終わるまでの時間</param>
    /// <param name="completion">シーン遷移後のコールバック</param>
    /// <param name="interstitialAdConfig">フェードアウト中に行われるインタースティシャル広告の設定</param>
    public static void LoadScene(string level, float time = 0.3f, Utilities.Jallerio.VoidDelegate completion = null, InterstitialAdConfig interstitialAdConfig = null)
    {
        SingletonMonoBehaviour<GameMaster>.Instance.fromSceneName = SceneManager.GetActiveScene().name;
        SoundManager.StopLoopSE();
        if (time == 0)
        {
            SceneManager.LoadScene(level);
        }
        else
        {
            FadeManager.LoadLevel(level, time, completion, interstitialAdConfig);
        }
    }
}
