// Stand-in for the SpriteStudio 5 player's root (Script_SpriteStudio_Root): there is no animation data and
// nothing is drawn, so no animation is found by name and none plays.
using UnityEngine;

public class Script_SpriteStudio_Root : MonoBehaviour
{
	public enum PlayStyle { NO_CHANGE = -1, NORMAL = 0, PINGPONG = 1 }

	public int IndexGetAnimation(string Name) => -1;

	public bool AnimationPlay(int No = -1, int PlayTimes = -1, int FrameInitial = -1, float RateSpeedTimeProgress = 0f, PlayStyle KindStylePlay = PlayStyle.NO_CHANGE,
		string LabelRangeStart = "", int FrameRangeOffsetStart = int.MinValue, string LabelRangeEnd = "", int FrameRangeOffsetEnd = int.MaxValue) => false;
}
