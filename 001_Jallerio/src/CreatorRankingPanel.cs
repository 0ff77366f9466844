/*
 * Shows a creator ranking that toggles between follower and total-play lists. Each switch
 * highlights the chosen button, clears the grid, and requests /rankings/follow or /rankings/play
 * with the stored access token. The reply stores a new token, fills the player's own rank labels
 * and builds one CreatorRankingItem per entry. Tapping a row sends its user_id to OnSelectedUser.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Utilities.Jallerio;

public class CreatorRankingPanel : MonoBehaviour {

	public UIScrollView scrollView;
	public UIGrid gridContents;
	public CreatorRankingItem rankingItem;
	public UILabel lblCurrentRankings;
	public UILabel lblFollowerValue;
	public UILabel lblTotalPlayValue;
	public StringDelegate OnSelectedUser;
	public VoidDelegate OnDissmiss;
	public List<UIButton> btnSwitches = new List<UIButton>();

	private RankingType displayType;
	/// <summary>
	/// Numbers each request so that a reply can tell whether it is still the latest.
	/// </summary>
	private int requestCount;

	private enum RankingType
	{
		/// <summary>
		/// These values double as indexes into btnSwitches, and SwitchRanking compares them with
		/// each button's position.
		/// </summary>
		Follower = 0,
		TotalPlay = 1
	}

	public void Show ()
	{
		SoundManager.PlaySE ("ButtonPositive");
		gameObject.SetActive (true);
		// Reopening reloads the ranking shown last, which is Follower on first show because the
		// field defaults to 0.
		SwitchRanking (displayType);
	}

	public void OnClickSwitch (UIButton btn)
	{
		SoundManager.PlaySE ("ButtonPositive");
		// A button that is not in btnSwitches gives -1 and falls through to the default case.
		switch (btnSwitches.IndexOf(btn))
		{
		case 0:
			SwitchRanking (RankingType.Follower);
			break;
		case 1:
			SwitchRanking (RankingType.TotalPlay);
			break;
		default:
			break;
		}
	}

	public void Dismiss ()
	{
		SoundManager.PlaySE ("CloseWindow");
		gameObject.SetActive (false);
	}

	private void SwitchRanking (RankingType type)
	{
		displayType = type;
		int currentType = (int)type;
		foreach ( UIButton button in btnSwitches )
		{
			// The chosen button is tinted grey and the others white, both as the default color and
			// on the sprite.
			button.defaultColor = btnSwitches.IndexOf (button) == currentType ? UnityEngine.Color.grey : UnityEngine.Color.white;
			button.GetComponent<UISprite>().color = btnSwitches.IndexOf (button) == currentType ? UnityEngine.Color.grey : UnityEngine.Color.white;
		}

		/*
		 * 子要素 削除
		 */
		foreach (Transform tf in gridContents.GetChildList()) {
			GameObject.Destroy (tf.gameObject);
		}
		gridContents.repositionNow = true;

		Dictionary<string, string> data = new Dictionary<string, string>();

		// Concatenating with "" turns a null token into an empty string.
		data.Add ("access_token", "" + SingletonMonoBehaviour<GameMaster>.Instance.access_token);

		string url = "/rankings";
		switch ((int)type)
		{
		case (int)RankingType.Follower:
			url += "/follow";
			break;
		case (int)RankingType.TotalPlay:
			url += "/play";
			break;
		}

		int request = ++requestCount;
		ApiManager.Request (this, url, data, delegate(UnityEngine.WWW response) {
			System.Collections.IDictionary response_dic = (System.Collections.IDictionary)Json.Deserialize(response.text);
			// The token is saved from every reply, stale ones included, before the staleness
			// check.
			SingletonMonoBehaviour<GameMaster>.Instance.access_token = (string)response_dic["access_token"];
			// Only the reply to the latest switch fills the panel.
			if (request != requestCount)
				return;

			System.Collections.IDictionary my_ranking_info = (System.Collections.IDictionary)response_dic["my_ranking"];
			string my_rank = (string)my_ranking_info["rank"];
			// A rank of "0" means outside the ranking and shows a localized message instead of a
			// number.
			lblCurrentRankings.text = my_rank == "0" ? Localization.Get("Zeni_Weekly_Ranking_Out") : my_rank + Localization.Get("Ranking_Suffix");
			lblFollowerValue.text = (string)my_ranking_info["follow_count"];
			lblTotalPlayValue.text = (string)my_ranking_info["total_play_count"];

			System.Collections.IList rankings = (System.Collections.IList)response_dic ["rankings"];
			foreach (System.Collections.IDictionary ranking in rankings)
			{
				CreatorRankingItem item = Instantiate (rankingItem) as CreatorRankingItem;
				item.RankingData = ranking;
				item.RankingSelected = RankingSelected;
				// The instance goes under the grid; position and scale are reset afterwards.
				item.gameObject.SetParent (gridContents.gameObject);
				item.gameObject.ResetLocalPosition ();
				item.gameObject.ResetScale ();
			}

			gridContents.repositionNow = true;
			scrollView.ResetPosition ();
		});
	}

	private void RankingSelected (System.Collections.IDictionary rankingData)
	{
		string userId = (string)rankingData ["user_id"];
		if (OnSelectedUser != null) {
			OnSelectedUser (userId);	
		}
	}
}
