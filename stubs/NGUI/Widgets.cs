// Stand-in for NGUI's drawn elements (UIRect, UIWidget, the sprites, UITexture, UILabel, UIPanel, UIRoot):
// nothing is drawn; each keeps the state that the code sets and reads (text, color, alpha, depth, size, anchors).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	/// <summary>The nearest UIRect above this one.</summary>
	public UIRect parent => transform.parent == null ? null : transform.parent.GetComponentInParent<UIRect>();
}

public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mDepth;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	public Color color { get => mColor; set => mColor = value; }
	public override float alpha { get => mColor.a; set => mColor.a = value; }
	public int depth { get => mDepth; set => mDepth = value; }
	public int width { get => mWidth; set => mWidth = Mathf.Max(value, 2); }
	public int height { get => mHeight; set => mHeight = Mathf.Max(value, 2); }
	/// <summary>The pivot within the widget (0..1 on each axis); widgets here are centred.</summary>
	public Vector2 pivotOffset => new Vector2(0.5f, 0.5f);

	/// <summary>There is no art, so the widget keeps its size.</summary>
	public virtual void MakePixelPerfect() { }
}

public class UIBasicSprite : UIWidget
{
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName = "";

	public string spriteName { get => mSpriteName; set => mSpriteName = value ?? ""; }
}

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;

	public Sprite sprite2D { get => mSprite; set => mSprite = value; }
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture { get; set; }
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }

	[SerializeField] string mText = "";
	[SerializeField] Effect mEffectStyle = Effect.None;

	public string text { get => mText; set => mText = value ?? ""; }
	public Effect effectStyle { get => mEffectStyle; set => mEffectStyle = value; }

	/// <summary>The link ([url=...]) under the point: with no glyph layout here, a touch on the label hits its first link.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		var link = System.Text.RegularExpressions.Regex.Match(mText, @"\[url=([^\]]*)\]");
		return link.Success ? link.Groups[1].Value : null;
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;

	public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
	public int depth { get => mDepth; set => mDepth = value; }
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualHeight = 720;
	public int maximumHeight = 1536;

	void OnEnable() => list.Add(this);
	void OnDisable() => list.Remove(this);
}
