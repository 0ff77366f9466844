// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha): each plays over engine time in
// Update (unscaled unless ignoreTimeScale is off) and, played once to its end, disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public static UITweener current;

	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mAmountPerDelta = 1000f;
	float mFactor;

	float amountPerDelta => duration > 0f ? (1f / duration) * Mathf.Sign(mAmountPerDelta) : 1000f * Mathf.Sign(mAmountPerDelta);

	public float tweenFactor { get => mFactor; set => mFactor = Mathf.Clamp01(value); }

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!mStarted)
		{
			delta = 0f;
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += duration == 0f ? (mAmountPerDelta > 0f ? 1f : -1f) : amountPerDelta * delta;
		if (style == Style.Loop && mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
			mAmountPerDelta = -mAmountPerDelta;
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor, true);
			enabled = false;
			if (current == this) return;
			var before = current;
			current = this;
			// Delegates added while these run wait for the next finish; those that stay are kept after them.
			var finished = onFinished;
			onFinished = new List<EventDelegate>();
			EventDelegate.Execute(finished);
			foreach (var del in finished)
				if (del != null && !del.oneShot && !onFinished.Contains(del)) onFinished.Add(del);
			current = before;
		}
		else OnUpdate(mFactor, false);
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta) * (forward ? 1f : -1f);
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		Update();
	}

	public void PlayForward() => Play(true);
	public void PlayReverse() => Play(false);

	public void SetOnFinished(EventDelegate.Callback del)
	{
		onFinished.Clear();
		onFinished.Add(new EventDelegate(del));
	}

	/// <summary>
	/// The factor reaches OnUpdate raw, so every tween in this stub moves linearly. NGUI's
	/// UITweener first passes it through Sample, which applies the tween's easing method and its
	/// animationCurve.
	/// </summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Starts a tween of type T on the object (added where missing) from the beginning.</summary>
	public static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
	{
		var comp = go.GetComponent<T>() ?? go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.delay = delay;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) => transform.localPosition = from * (1f - factor) + to * factor;
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) => transform.localScale = from * (1f - factor) + to * factor;
}

/// <summary>Fades the UIRect (widget or panel) on its object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	/// <summary>
	/// Only a UIRect on this same object is faded here. NGUI's TweenAlpha can also fade a
	/// SpriteRenderer or a renderer's material.
	/// </summary>
	UIRect rect => GetComponent<UIRect>();

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (rect != null) rect.alpha = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay)
	{
		var comp = Begin<TweenAlpha>(go, duration, delay);
		comp.from = comp.rect != null ? comp.rect.alpha : 1f;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.OnUpdate(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
