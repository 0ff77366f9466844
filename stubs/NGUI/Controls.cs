// Stand-in for NGUI's controls (buttons, event triggers, sliders, inputs, grids, scroll views, UICamera, UILocalize).
// A click is Unity's SendMessage("OnClick") on the object, as UICamera sends it; the control then runs its delegates.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	[SerializeField] Color mDefaultColor = Color.white;

	public Color defaultColor { get => mDefaultColor; set => mDefaultColor = value; }
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] string mNormalSprite = "";

	public string normalSprite { get => mNormalSprite; set => mNormalSprite = value; }

	/// <summary>Enabled, and its collider (where it has one) enabled.</summary>
	public bool isEnabled
	{
		get
		{
			var col = GetComponent<Collider>();
			return enabled && (col == null || col.enabled);
		}
		set
		{
			var col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
		}
	}

	protected virtual void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick() => EventDelegate.Execute(onClick);
}

public class UIProgressBar : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	/// <summary>0..1; a change runs onChange.</summary>
	public float value
	{
		get => mValue;
		set
		{
			value = Mathf.Clamp01(value);
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	/// <summary>The typed text, shown on the label; a change runs onChange.</summary>
	public string value
	{
		get => mValue;
		set
		{
			value = value ?? "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}
}

/// <summary>Nothing is drawn, so the view has no bounds to scroll; positions stay where the code puts them.</summary>
public class UIScrollView : MonoBehaviour
{
	public void ResetPosition() { }
	public void UpdatePosition() { }
	public void UpdateScrollbars() { }
}

/// <summary>Lays its children out in cells, row by row (or column by column), on Reposition and when repositionNow is set.</summary>
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive;
	bool mReposition;

	public bool repositionNow
	{
		set
		{
			if (!value) return;
			mReposition = true;
			enabled = true;
		}
	}

	public List<Transform> GetChildList()
	{
		return transform.Cast<Transform>().Where(t => !hideInactive || t.gameObject.activeSelf).ToList();
	}

	public Transform GetChild(int index)
	{
		var list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	public int GetIndex(Transform trans) => GetChildList().IndexOf(trans);

	public void AddChild(Transform trans)
	{
		trans.parent = transform;
		Reposition();
	}

	public virtual void Reposition()
	{
		mReposition = false;
		int x = 0, y = 0;
		foreach (var t in GetChildList())
		{
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z)
				: new Vector3(cellWidth * y, -cellHeight * x, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}

	void Start()
	{
		Reposition();
		enabled = false;
	}

	void Update()
	{
		if (mReposition) Reposition();
		enabled = false;
	}
}

public class UICenterOnChild : MonoBehaviour
{
}

public class UIDragScrollView : MonoBehaviour
{
}

/// <summary>Turns touches into NGUI's messages; here the host sends them, so it only keeps its settings.</summary>
public class UICamera : MonoBehaviour
{
	public bool allowMultiTouch = true;

	/// <summary>Where the last touch hit (nothing is hit-tested here).</summary>
	public static RaycastHit lastHit;
}

/// <summary>Shows the text of its key on the label of its object (on enable and on OnLocalize).</summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	void OnEnable() => OnLocalize();

	void OnLocalize()
	{
		var label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
	}
}
