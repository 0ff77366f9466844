// Stand-in for the SpriteStudio 5 player for Unity (Script_SpriteStudio_Root and Library_SpriteStudio):
// there is no animation data, so an animation is known by the name it is asked for, lasts FrameCount
// frames at FramePerSecond, advances with engine time, and reports its end after its plays.
using System.Collections.Generic;
using UnityEngine;

namespace Library_SpriteStudio
{
	public delegate bool FunctionCallBackPlayEnd(Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl);

	public static class Script
	{
		public class Root : MonoBehaviour
		{
			public bool FlagHideForce;
			public Script_SpriteStudio_ManagerDraw InstanceManagerDraw;
			public float RateSpeed = 1f;
		}
	}
}

/// <summary>The animations of a root, numbered in the order their names are first asked for.</summary>
public class Script_SpriteStudio_DataAnimation : ScriptableObject
{
	internal readonly List<string> names = new List<string>();

	public int IndexGetAnimation(string Name)
	{
		int index = names.IndexOf(Name);
		if (index < 0)
		{
			names.Add(Name);
			index = names.Count - 1;
		}
		return index;
	}
}

public class Script_SpriteStudio_ManagerDraw : MonoBehaviour
{
	public Camera CameraTarget;
}

// the prefab control is in the tool namespace that its user imports
namespace SpriteStudioAnimTool
{
	public class Script_SpriteStudio_ControlPrefab : MonoBehaviour
	{
	}
}

public class Script_SpriteStudio_Root : Library_SpriteStudio.Script.Root
{
	public enum PlayStyle { NO_CHANGE = -1, NORMAL = 0, PINGPONG = 1 }

	public const int FrameCount = 30;
	public const float FramePerSecond = 30f;

	public Script_SpriteStudio_DataAnimation DataAnimation = new Script_SpriteStudio_DataAnimation();
	public Library_SpriteStudio.FunctionCallBackPlayEnd FunctionPlayEnd;
	public int IndexAnimation = -1;
	/// <summary>Plays left (0: endless).</summary>
	public int TimesPlay = 1;
	public int FrameOffsetStart;
	public int FrameOffsetEnd;

	float frame;
	bool playing, paused;

	public bool StatusIsPlaying => playing;
	/// <summary>The name of the animation playing (or last played).</summary>
	public string NameAnimation => IndexAnimation >= 0 && IndexAnimation < DataAnimation.names.Count ? DataAnimation.names[IndexAnimation] : "";

	public int IndexGetAnimation(string Name) => DataAnimation.IndexGetAnimation(Name);

	public bool AnimationPlay(int No = -1, int PlayTimes = -1, int FrameInitial = -1, float RateSpeedTimeProgress = 0f,
		PlayStyle KindStylePlay = PlayStyle.NO_CHANGE, string LabelRangeStart = "", int FrameRangeOffsetStart = int.MinValue,
		string LabelRangeEnd = "", int FrameRangeOffsetEnd = int.MaxValue)
	{
		if (No >= 0) IndexAnimation = No;
		if (IndexAnimation < 0) return false;
		if (PlayTimes >= 0) TimesPlay = PlayTimes;
		if (RateSpeedTimeProgress > 0f) RateSpeed = RateSpeedTimeProgress;
		frame = FrameInitial > 0 ? FrameInitial : 0;
		playing = true;
		paused = false;
		return true;
	}

	public bool AnimationPause(bool FlagSwitch)
	{
		paused = FlagSwitch;
		return playing;
	}

	void Update()
	{
		if (!playing || paused) return;
		frame += Time.deltaTime * FramePerSecond * RateSpeed;
		if (frame < FrameCount) return;
		frame -= FrameCount;
		if (TimesPlay == 0) return;
		if (--TimesPlay > 0) return;
		playing = false;
		frame = FrameCount - 1;
		if (FunctionPlayEnd != null) FunctionPlayEnd(this, gameObject);
	}
}
