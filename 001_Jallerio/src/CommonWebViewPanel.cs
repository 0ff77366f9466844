/*
 * Hosts a web view sized from sizeSource and viewed through the camera tagged DefaultUICamera.
 * SetURL replaces any existing view, Start loads startURL when it is set, and disabling the panel
 * destroys the view.
 */
using System;
using UniRx;
using UnityEngine;

public class CommonWebViewPanel : MonoBehaviour
{
    public UIWidget sizeSource;
    public UILabel titleLabel;
    public UIButton closeButton;
    [SerializeField]
    private string startURL;

    private GameObject webView;

    public void SetTitle(string title)
    {
        titleLabel.text = title;
    }

    public void SetURL(string url)
    {
        if (webView)
        {
            Destroy(webView);
        }
        webView = DialogManager.ShowHelpWebView(url, gameObject, sourceSize: new WebViewSizeSource(sizeSource, FindDefaultUICamera())).gameObject;
        // The close button destroys the whole panel, not just the view, and TakeUntilDestroy ends
        // this subscription along with the panel.
        closeButton.onClick.AsObservable().TakeUntilDestroy(gameObject).Subscribe(_ => Destroy(gameObject));
    }

    static Camera FindDefaultUICamera() {
        return GameObject.FindWithTag("DefaultUICamera").GetComponent<Camera>();
    }

    void OnDisable()
    {
        if (webView)
        {
            Destroy(webView);
        }
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(startURL))
        {
            SetURL(startURL);
        }
    }
}
