/*
 * Shows one notice's subject and body and opens a help web view for its URL. The web view is
 * created at most once while the panel is active and is destroyed when the panel is disabled.
 */
using UnityEngine;

/// <summary>
/// お知らせ詳細パネル
/// </summary>
public class NoticeDetailPanel : MonoBehaviour
{
	public UILabel subjectLabel;
	public UILabel bodyLabel;

	public WebViewSizeSource webViewSizeSource;

	private GameObject webView;

	public void Show (string url, string subject, string body)
	{
		subjectLabel.text = subject;
		bodyLabel.text = body;
		gameObject.SetActive (true);

		// The check stops a second Show from opening another web view; OnDisable clears the field,
		// so the next activation creates a fresh one.
		if (!webView)
			webView = DialogManager.ShowHelpWebView (url, transform.gameObject, 0, null, webViewSizeSource).gameObject;
	}

	public void OnClickClose ()
	{
		gameObject.SetActive (false);
	}

	private void OnDisable ()
	{
		if (webView) {
			Destroy (webView);
			webView = null;
		}
	}
}
