/*
 * Loads the help page URL into a web view on start and destroys the dialog on the close button's
 * first click.
 */
using UnityEngine;
using UniRx;
using Utilities.Jallerio;

//! ヘルプダイアログ
public class HelpDialog : MonoBehaviour
{
    public MenuWebViewPanel webViewPanel;
    public UIButton closeButton;

	void Start()
	{
        closeButton.onClick.AsObservable().Take(1).TakeUntilDestroy(gameObject).Subscribe(_ => Destroy(gameObject));
        webViewPanel.SetURL(S3Urls.HelpUrl(string.Empty), null);
	}
}
