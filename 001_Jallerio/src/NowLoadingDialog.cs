/*
 * Loading dialog with no content of its own: Create makes it from the prefab and shows it,
 * starting the loading animation and registering with DialogManager. An escape session is held for
 * as long as the subscription in session lives, which ends on Dismiss or when the object is
 * destroyed.
 */
using UnityEngine;
using System;
using UniRx;
using UniRxExtensions;
using Utilities.Jallerio;

public class NowLoadingDialog : MonoBehaviour
{
    public UITexture backdrop;  //!< 背景

    private IDisposable session;

    // インスタンスの生成
    public static NowLoadingDialog Create()
    {
        var instance = Instantiate(DialogManager.NowLoadingDialogPrefab());
        var dialog = instance.GetComponent<NowLoadingDialog>();
        dialog.Show();
        return dialog;
    }

    // ダイアログを閉じます
    public void Dismiss()
    {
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
