// Stand-in for UniWebView 2 (the in-app web view): there is no browser here. A load is logged and
// completes on the next frame; a page's message ("uniwebview://path?key=value") comes in through
// ReceivedMessage, as the native side sends it, e.g. `send <object> ReceivedMessage uniwebview://open_url?url=...`.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public enum UniWebViewOrientation { Portrait, LandScape }

public struct UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public struct UniWebViewMessage
{
	public UniWebViewMessage(string rawMessage)
	{
		int scheme = rawMessage.IndexOf("://", StringComparison.Ordinal);
		string rest = scheme < 0 ? rawMessage : rawMessage.Substring(scheme + 3);
		int query = rest.IndexOf('?');
		path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query));
		args = new Dictionary<string, string>();
		if (query < 0) return;
		foreach (var pair in rest.Substring(query + 1).Split('&'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0) args[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
		}
	}

	public string path { get; }
	public Dictionary<string, string> args { get; }
}

public static class UniWebViewHelper
{
	public static int screenWidth => Screen.width;
	public static int screenHeight => Screen.height;
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate UniWebViewEdgeInsets InsetsForScreenOrientationDelegate(UniWebView webView, UniWebViewOrientation orientation);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event InsetsForScreenOrientationDelegate InsetsForScreenOreitation;

	public string url { get; set; }
	public bool backButtonEnable { get; set; }

	/// <summary>
	/// Does nothing in this stub, which shows no spinner; UniWebView uses it to set whether a
	/// spinner shows while a page loads.
	/// </summary>
	public void SetShowSpinnerWhenLoading(bool show)
	{
	}

	public void Load()
	{
		Debug.Log("UniWebView.Load: " + url);
		Engine.Post(() => { if (this != null) OnLoadComplete?.Invoke(this, true, null); });
	}

	public void LoadHTMLString(string htmlString, string baseUrl)
	{
		url = baseUrl;
		Debug.Log("UniWebView.LoadHTMLString: " + baseUrl);
		Engine.Post(() => { if (this != null) OnLoadComplete?.Invoke(this, true, null); });
	}

	public void Show(bool fade = false, int direction = 0, float duration = 0.4f, Action finishAction = null)
	{
		// Asks for LandScape insets whatever the screen's shape and calls finishAction at once;
		// UniWebView passes the current orientation and calls finishAction after the animation.
		var insets = InsetsForScreenOreitation?.Invoke(this, UniWebViewOrientation.LandScape) ?? new UniWebViewEdgeInsets();
		Debug.Log("UniWebView.Show: " + url + " (insets " + insets.top + ", " + insets.left + ", " + insets.bottom + ", " + insets.right + ")");
		finishAction?.Invoke();
	}

	/// <summary>What the native side sends when a page navigates to a "uniwebview://" address.</summary>
	public void ReceivedMessage(string rawMessage)
	{
		OnReceivedMessage?.Invoke(this, new UniWebViewMessage(rawMessage));
	}
}
