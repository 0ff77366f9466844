/*
 * Shows a page or an HTML string in the UniWebView component on this object, with a close button
 * that appears after a successful load only when close_show is 1. Both show methods store the
 * options, open a loading dialog and hook the load, inset and message callbacks. The inset
 * callback sizes the view from a widget through Utils, from fixed screen fractions, or to the full
 * screen. Closing, pausing the app or an "open_url" message destroys the object and invokes the
 * stored closed callback.
 */
using UnityEngine;
using Utilities.Jallerio;

public class WebViewPanel : MonoBehaviour
{
	public enum ShowType
	{
		DEFAULT = 0,
		HELP = 1,
		NOTICE = 2
	}

	private static class Utils
	{
		/// <summary>
		/// Converts the widget rectangle to screen pixels and returns its distance from each edge;
		/// screen y grows upward, so the top inset is screenHeight minus max.y. On 1920×1080, a
		/// widget spanning x 160–1760 and y 100–900 gives top 180, left 160, bottom 100, right 160.
		/// </summary>
		public static UniWebViewEdgeInsets EdgeInsetsForWidget(UIWidget widget, Camera camera)
		{
			float screenWidth = Screen.width;
			float screenHeight = Screen.height;
			GetMinMax(widget, out var min, out var max);
			min = camera.WorldToScreenPoint(min);
			max = camera.WorldToScreenPoint(max);
			float scale = PixelConverter();
			return new UniWebViewEdgeInsets(Mathf.RoundToInt((screenHeight - max.y) * scale), Mathf.RoundToInt(min.x * scale), Mathf.RoundToInt(min.y * scale), Mathf.RoundToInt((screenWidth - max.x) * scale));
		}

		private static float PixelConverter()
		{
			return 1f;
		}

		/// <summary>
		/// Corners are built in local space from the pivot: a 200×100 widget with pivot (0.5, 0.5)
		/// runs from (-100, -50) to (100, 50) before being transformed to world space.
		/// </summary>
		private static void GetMinMax(UIWidget widget, out Vector3 min, out Vector3 max)
		{
			Vector2 pivotOffset = widget.pivotOffset;
			float left = -pivotOffset.x * widget.width;
			float bottom = -pivotOffset.y * widget.height;
			float right = left + widget.width;
			float top = bottom + widget.height;
			Transform transform = widget.transform;
			min = transform.TransformPoint(left, bottom, 0f);
			max = transform.TransformPoint(right, top, 0f);
		}
	}

	public UIButton btnClose;

	public static bool isShowWeb = false;

	private UniWebView _webView;

	private VoidDelegate _closed;

	private int _close_show = 1;

	private ShowType showType;

	private WebViewSizeSource sizeSource;

	private GameObject loadingDialog;

	public void ShowWeb(string url, int close_show = 1, VoidDelegate closed = null, ShowType type = ShowType.DEFAULT, WebViewSizeSource sizeSource = null)
	{
		this.sizeSource = sizeSource;
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			_webView = GetComponent<UniWebView>();
			if (_webView)
			{
				loadingDialog = NowLoadingDialog.Create().gameObject;
				_close_show = close_show;
				_closed = closed;
				showType = type;
				_webView.SetShowSpinnerWhenLoading(true);
				_webView.OnLoadComplete += OnLoadComplete;
				_webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
				_webView.OnReceivedMessage += OnReceivedMessage;
				_webView.backButtonEnable = true;
			}
			_webView.url = url;
			_webView.Load();
			isShowWeb = true;
			// The close button stays hidden until OnLoadComplete sees a successful load.
			btnClose.gameObject.SetActive(false);
		}
		else
		{
			DefaultDialog defaultDialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("exception_screen_1"), string.Empty);
			defaultDialog.AddButton(DDButtonColor.White, "OK", delegate
			{
				OnClickWebClose();
			});
			defaultDialog.Show();
		}
	}

	private void OnDisable()
	{
		isShowWeb = false;
	}

	/// <summary>
	/// Works like ShowWeb, but loads html with url as its base address and leaves sizeSource as an
	/// earlier ShowWeb call stored it.
	/// </summary>
	public void ShowWebHTML(string html, string url, int close_show = 1, VoidDelegate closed = null, ShowType type = ShowType.HELP)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			_webView = GetComponent<UniWebView>();
			if (_webView)
			{
				loadingDialog = NowLoadingDialog.Create().gameObject;
				_close_show = close_show;
				_closed = closed;
				showType = type;
				_webView.SetShowSpinnerWhenLoading(true);
				_webView.OnLoadComplete += OnLoadComplete;
				_webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
				_webView.OnReceivedMessage += OnReceivedMessage;
				_webView.backButtonEnable = true;
			}
			_webView.LoadHTMLString(html, url);
			isShowWeb = true;
			btnClose.gameObject.SetActive(false);
		}
		else
		{
			DefaultDialog defaultDialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("exception_screen_1"), string.Empty);
			defaultDialog.AddButton(DDButtonColor.White, "OK", delegate
			{
				OnClickWebClose();
			});
			defaultDialog.Show();
		}
	}

	/// <summary>
	/// Pausing the app destroys the panel, which also fires the closed callback.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause && gameObject != null)
		{
			OnClickWebClose();
		}
	}

	private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
	{
		if (loadingDialog != null)
		{
			DialogManager.Dismiss(loadingDialog);
		}
		if (success)
		{
			webView.Show();
			if (_close_show == 1)
			{
				btnClose.gameObject.SetActive(true);
			}
		}
		else
		{
			Debug.Log("Something wrong in webview loading: " + errorMessage);
		}
	}

	private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
	{
		switch (showType)
		{
		case ShowType.HELP:
		case ShowType.NOTICE:
			if (sizeSource != null)
			{
				return Utils.EdgeInsetsForWidget(sizeSource.Widget, sizeSource.Camera);
			}
			// Without a size source, HELP and NOTICE use fixed fractions: on a 1000×600 screen an
			// idiom other than 1 gives top 320, left 72, bottom 120, right 72, and 1 gives top
			// 370, left 72, bottom 210, right 72.
			if (Everyplay.GetUserInterfaceIdiom() != 1)
			{
				return new UniWebViewEdgeInsets((int)(UniWebViewHelper.screenHeight * 0.32f), (int)(UniWebViewHelper.screenWidth * 0.12f), (int)(UniWebViewHelper.screenHeight * 0.12f), (int)(UniWebViewHelper.screenWidth * 0.12f));
			}
			return new UniWebViewEdgeInsets((int)(UniWebViewHelper.screenHeight * 0.37f), (int)(UniWebViewHelper.screenWidth * 0.12f), (int)(UniWebViewHelper.screenHeight * 0.21f), (int)(UniWebViewHelper.screenWidth * 0.12f));
		case ShowType.DEFAULT:
			break;
		}
		// DEFAULT fills the screen, keeping the bottom 12.5% clear while the close button is used:
		// 125 pixels on a 1000-pixel-high screen.
		if (_close_show == 1)
		{
			return new UniWebViewEdgeInsets(0, 0, (int)(UniWebViewHelper.screenHeight * 0.125f), 0);
		}
		return new UniWebViewEdgeInsets(0, 0, 0, 0);
	}

	public void OnClickWebClose()
	{
		if (loadingDialog != null)
		{
			DialogManager.Dismiss(loadingDialog);
		}
		SoundManager.PlaySE("CloseWindow");
		// Destroy takes effect at the end of the frame, so the closed callback below still runs
		// from this object.
		Destroy(gameObject);
		if (_closed != null)
		{
			_closed();
		}
	}

	private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
	{
		if (message.path == "open_url")
		{
			if (gameObject != null && _close_show == 1)
			{
				OnClickWebClose();
			}
			Application.OpenURL(string.Empty + message.args["url"]);
		}
	}
}
