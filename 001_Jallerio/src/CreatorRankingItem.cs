/*
 * Renders one row of the creator ranking from a dictionary and hands that dictionary to
 * RankingSelected on click. Rank 1 gets yellow BBCode on both rank and name and an outlined name,
 * while other ranks show a plain rank and a black name.
 */
using UnityEngine;

/// <summary>
/// ランキングの行を選んだ時(その行のデータ)
/// </summary>
public delegate void CreatorRankingDataDelegate(System.Collections.IDictionary rankingData);

public class CreatorRankingItem : MonoBehaviour
{
	public UILabel lblRank;
	public UILabel lblUserName;
	public UILabel lblFollower;
	public UILabel lblTotalPlay;

	public CreatorRankingDataDelegate RankingSelected;

	private System.Collections.IDictionary rankingData;
	private string BBCodeYellow = "[FFFF00]";
	private string BBCodeBlack = "[000000]";
	private string BBCodeEnd = "[-]";

	public System.Collections.IDictionary RankingData {
		get {
			return rankingData;
		}

		set {
			rankingData = value;
			if (rankingData ["rank"] != null)
			{
				// The rank is parsed to long and printed back, so "01" becomes "1"; a non-numeric
				// value throws FormatException.
				long rankValue = long.Parse (rankingData ["rank"].ToString ());
				lblRank.text = setColorFiller (rankValue.ToString(), rankValue.ToString () + Localization.Get ("Ranking_Suffix"), string.Empty);
				lblUserName.text = setColorFiller (rankValue.ToString(), (string)rankingData ["username"], BBCodeBlack);
				if(rankValue.ToString() == "1"){
					lblUserName.effectStyle = UILabel.Effect.Outline;
				}
			}
			if (rankingData ["follow_count"] != null)
			lblFollower.text = (string)rankingData ["follow_count"];
			if (rankingData ["total_play_count"] != null)
			lblTotalPlay.text = (string)rankingData ["total_play_count"];
		}
	}

	/// <summary>
	/// Wraps text in yellow when rank is "1", else in bb_code when it is non-empty, else returns it
	/// unchanged; for example, rank "2" with an empty bb_code gives the plain "2" plus suffix.
	/// </summary>
	private string setColorFiller (string rank, string text, string bb_code = ""){
		if (rank == "1"){
			return BBCodeYellow + text + BBCodeEnd;
		}
		else if(!string.IsNullOrEmpty (bb_code)){
			return bb_code + text + BBCodeEnd;
		}
		return text.ToString();
	}

	public void OnClickRanking ()
	{
		SoundManager.PlaySE ("ButtonPositive");
		if (RankingSelected != null) {
			RankingSelected (rankingData);
		}
	}
}
