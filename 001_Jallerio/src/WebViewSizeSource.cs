/*
 * Pairs an NGUI widget with the camera that renders it, so WebViewPanel can fit a web view to that
 * widget's screen rectangle.
 */
using System;
using UnityEngine;

[Serializable]
public class WebViewSizeSource
{
	[SerializeField]
	private UIWidget widget;

	[SerializeField]
	private Camera camera;

	public UIWidget Widget
	{
		get
		{
			return widget;
		}
	}

	public Camera Camera
	{
		get
		{
			return camera;
		}
	}

	public WebViewSizeSource(UIWidget widget, Camera camera)
	{
		this.widget = widget;
		this.camera = camera;
	}
}
