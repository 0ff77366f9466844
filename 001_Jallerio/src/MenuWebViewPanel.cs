/*
 * Holds one web view at a time under this panel: setting a URL destroys the current view before
 * showing a new one, and disabling the panel destroys the current view.
 */
using UnityEngine;
using Utilities.Jallerio;

/// <summary>
/// メニュー(ヘルプなど)の枠の中に出すWebView
/// </summary>
public class MenuWebViewPanel : MonoBehaviour
{
    public WebViewSizeSource webViewSizeSource;

    private GameObject webView;

    public void SetURL(string url, VoidDelegate closed)
    {
        if (webView)
        {
            Destroy(webView);
        }
        webView = DialogManager.ShowHelpWebView(url, gameObject, 0, closed, webViewSizeSource).gameObject;
    }

    void OnDisable()
    {
        if (webView)
        {
            Destroy(webView);
        }
    }
}
