/*
 * A follow or follower row: setting FollowerData fills the name, stage count and follower count
 * labels, and a click asks the parent popup to show that user's worlds.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// フォロー・フォロワー一覧の1行(名前、ステージ数、フォロワー数)
/// </summary>
public class MyPageFollowingSelectItem : MonoBehaviour
{
	public UILabel lblName;
	public UILabel lblStageCount;
	public UILabel lblFollowCount;

	/// <summary>
	/// フォロワー一覧の行か(falseならフォロー一覧)
	/// </summary>
	public bool IsFollower;

	private Dictionary<string, string> followerData;

	public Dictionary<string, string> FollowerData {
		get {
			return followerData;
		}
		set {
			followerData = value;
			// The dictionary needs name, stage_count and follow_count, and user_id for clicks.
			lblName.text = followerData ["name"];
			lblStageCount.text = followerData ["stage_count"];
			lblFollowCount.text = followerData ["follow_count"];
		}
	}

	void OnClick()
	{
		GetComponentInParent<FollowFollowerPopUp>().ShowFollowerWorldList(followerData ["user_id"]);
	}
}
