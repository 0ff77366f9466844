/*
 * Counts open requests to block NGUI touch input and turns every UICamera off while the count is
 * above zero. DisableAllUICameras raises the count through the subject and returns a handle that
 * the caller disposes to end its request. Each change of the subject value re-applies the state to
 * all cameras.
 */
using System;
using UnityEngine.SceneManagement;
using UniRx;
using UniRxExtensions;

/// <summary>
/// NGUIのタッチ入力を無効にする機能を提供する
/// </summary>
public sealed class NguiTouchDisablementManager
{
    /// <summary>
    /// シングルトンなインスタンスへのアクセスを提供する
    /// </summary>
    public static NguiTouchDisablementManager Default
    {
        get
        {
            return instance;
        }
    }

    private static readonly NguiTouchDisablementManager instance = new NguiTouchDisablementManager();

    private BehaviorSubject<int> subject = new BehaviorSubject<int>(0);

    private NguiTouchDisablementManager()
    {
        // BehaviorSubject replays its current value, so this subscription runs at once with 0 and
        // enables every existing camera when the singleton is built.
        subject.
            Select(x => x <= 0).
            Subscribe(enabled => SetAllUICamerasEnabled(enabled));

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    ~NguiTouchDisablementManager()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // FindObjectsOfType only sees cameras that exist at call time, so cameras created by a
        // newly loaded scene need the current state applied here.
        SetAllUICamerasEnabled(subject.Value == 0);
    }

    /// <summary>
    /// 全てのNGUIのタッチ入力を無効にする処理を開始する
    /// </summary>
    /// <returns>処理を終了するにはDisposeを呼び出す</returns>
    public IDisposable DisableAllUICameras()
    {
        return subject.Increment();
    }

    static void SetAllUICamerasEnabled(bool enabled)
    {
        foreach (var camera in UnityEngine.Object.FindObjectsOfType<UICamera>())
        {
            camera.enabled = enabled;
            // Multi-touch is allowed only while the active scene is named "Level", and this is
            // re-evaluated each time the enabled state is applied.
            camera.allowMultiTouch = SceneManager.GetActiveScene().name == "Level";
        }
    }
}
