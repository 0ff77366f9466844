// Stand-in for the SpriteStudio 4 player for Unity (SsSprite, SsAnimation): there is no animation data, so an
// animation lasts EndFrame frames at FramePerSecond, advances with engine time, and reports its end after
// PlayCount plays (0: endless).
using UnityEngine;

public class SsAnimation : Object
{
	public int EndFrame = 29;
	public int FPS = 30;
}

public class SsSprite : MonoBehaviour
{
	public delegate void AnimationCallback(SsSprite sprite);

	public AnimationCallback AnimationFinished;
	public int PlayCount = 1;
	public float StartFrame;
	public float _animeFrame;
	public float _endAnimeFrame = 29;

	SsAnimation animation;
	bool playing = true;
	int played;

	public SsAnimation Animation
	{
		get => animation;
		set => ChangeAnimation(value);
	}

	public void ChangeAnimation(SsAnimation anm)
	{
		animation = anm;
		_endAnimeFrame = anm != null ? anm.EndFrame : 29;
		ResetAnimationStatus();
	}

	public void ResetAnimationStatus()
	{
		_animeFrame = StartFrame;
		played = 0;
	}

	public void Play() => playing = true;
	public void Pause() => playing = false;

	void Update()
	{
		if (!playing) return;
		_animeFrame += Time.deltaTime * (animation != null ? animation.FPS : 30);
		if (_animeFrame <= _endAnimeFrame) return;
		_animeFrame = StartFrame;
		if (PlayCount == 0 || ++played < PlayCount) return;
		playing = false;
		_animeFrame = _endAnimeFrame;
		if (AnimationFinished != null) AnimationFinished(this);
	}
}

// The SpriteStudio 4 key frame types that the player's interpolation (SsInterpolation, SsKeyAttrDesc) reads.
public enum SsInterpolationType { None, Linear, Hermite, Bezier }

public class SsCurveParams
{
	public SsInterpolationType Type;
	public float StartT, StartV, EndT, EndV;
	public bool IsNone => Type == SsInterpolationType.None;
}

public interface SsKeyFrameInterface
{
	int Time { get; }
	SsCurveParams Curve { get; }
	object ObjectValue { get; }
}

public interface SsInterpolatable
{
	SsInterpolatable GetInterpolated(SsCurveParams curve, float time, SsInterpolatable start, SsInterpolatable end, int startTime, int endTime);
}

public enum SsKeyAttr { }

public enum SsKeyValueType { Param, User, Sound }

public enum SsKeyCastType { }
