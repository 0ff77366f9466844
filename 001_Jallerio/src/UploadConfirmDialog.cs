/*
 * Confirmation dialog loaded from Resources by Create, which stores optional analytics event names
 * that are logged through FirebaseUtils on click. OK logs its event and passes the click to
 * ObserveOKClick subscribers without closing the dialog. Cancel logs its event and destroys the
 * dialog.
 */
using System;
using UnityEngine;
using UniRx;
using Utilities.Jallerio;

public class UploadConfirmDialog : MonoBehaviour
{
    public UIButton okButton;
    public UIButton cancelButton;

    private string okEventName;
    private string cancelEventName;
    private Subject<Unit> okClick;

    public IObservable<Unit> ObserveOKClick()
    {
        // The subject is created on first request, so OK clicks before anyone calls this are
        // logged but not forwarded.
        return okClick ?? (okClick = new Subject<Unit>());
    }

    public static UploadConfirmDialog Create(string okEventName = null, string cancelEventName = null)
    {
        var dialog = Instantiate(Resources.Load<UploadConfirmDialog>("Dialogs/UploadConfirmDialog"));
        dialog.okEventName = okEventName;
        dialog.cancelEventName = cancelEventName;
        return dialog;
    }

    void Start()
    {
        okButton.onClick.AsObservable().TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            if (okEventName != null)
                FirebaseUtils.LogEvent(okEventName);
            if (okClick != null)
                okClick.OnNext(Unit.Default);
        });
        
        cancelButton.onClick.AsObservable().TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            if (cancelEventName != null)
                FirebaseUtils.LogEvent(cancelEventName);
            Destroy(gameObject);
        });
    }
}
