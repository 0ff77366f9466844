/*
 * Progress dialog made from DialogManager's prefab and shown at once by Create, with setters for a
 * message, a progress text and a slider value. While shown it holds an escape session from
 * EscapeManager. The session begins when the never-ending observable is subscribed and is disposed
 * when that subscription ends, through Dismiss or destruction of the object.
 */
using UnityEngine;
using System;
using UniRx;
using UniRxExtensions;
using Utilities.Jallerio;

public class DownloadDialog : MonoBehaviour
{
    public UITexture backdrop;  //!< 背景
    public UILabel label;  //!< ラベル
    public UILabel progressLabel;  //!< プログレス用ラベル
    public UISlider slider;  //!< プログレスバー

    private IDisposable session;

    // インスタンスの生成
    public static DownloadDialog Create()
    {
        var instance = Instantiate(DialogManager.DownloadDialogPrefab()) as GameObject;
        var dialog = instance.GetComponent<DownloadDialog>();
        dialog.Show();
        return dialog;
    }

    // ラベルを設定
    public void SetLabel(string s)
    {
        label.text = s;
    }

    // プログレス用ラベルを設定
    public void SetProgressLabel(string s)
    {
        progressLabel.text = s;
    }

    // プログレスバーを設定
    public void SetProgress(float value)
    {
        slider.value = value;
    }

    // ダイアログを閉じます
    public void Dismiss()
    {
        // session is assigned only in Show, which Create calls, so Dismiss relies on the dialog
        // having come from Create.
        session.Dispose();
        backdrop.enabled = false;
        DialogManager.Dismiss(this.gameObject);
    }

    // ゲームオブジェクトが破棄された時に呼ばれる
    void OnDestroy()
    {
        session.Dispose();
    }

    // このダイアログを画面上に表示する
    private void Show()
    {
        DialogManager.CreateLoadingAnime();
        DialogManager.Show(this.gameObject);

        session = Observable.Never<Unit>()
            .DoOnSubscribeFinally(() => EscapeManager.Default.BeginSession(), escape => escape.Dispose())
            .TakeUntilDestroy(gameObject)
            .Subscribe();
    }
}
