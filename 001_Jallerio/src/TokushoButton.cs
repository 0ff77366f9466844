/*
 * Opens a web view dialog on each click of the button. The dialog is added under "DefaultUI" with
 * a localized "tokusho" title and the URL from S3Urls.Tokusho(). The subscription ends when this
 * object is destroyed.
 */
using UnityEngine;
using UniRx;

public class TokushoButton : MonoBehaviour {
    public UIButton button;
    // Use this for initialization
    void Start() {
        button.onClick.AsObservable().TakeUntilDestroy(gameObject).Subscribe(
            _ => {
                var go = NGUITools.AddChild(GameObject.Find("DefaultUI"), Resources.Load<GameObject>("Dialogs/CommonWebViewPanel"));
                CommonWebViewPanel panel = go.GetComponent<CommonWebViewPanel>();
                panel.SetTitle(Localization.Get("tokusho"));
                panel.SetURL(S3Urls.Tokusho());
            });
    }
}
