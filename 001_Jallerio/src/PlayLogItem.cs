/*
 * Fills one play-log row (icon, user name, clear time) from a string dictionary. SetBestLogData
 * maps a best-time record's keys onto the names SetLogData expects and then delegates to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayLogItem : MonoBehaviour
{
	public UISprite imgIcon;
	public UITexture texIcon;
	public UILabel lblName;
	public UILabel lblTime;

	#region setter

	public void SetBestLogData(IDictionary bestData)
	{
		var logData = new Dictionary<string, string>();
		logData.Add("superplayer_id", bestData["best_superplayer_id"] as string);
		logData.Add("username", bestData["besttime_username"] as string);
		string bestTime = bestData["besttime"] as string;
		logData.Add("cleartime", bestTime != null ? bestTime : string.Empty);
		SetLogData(logData);
	}

	public void SetLogData(IDictionary logData)
	{
		int superplayerID;
		// The sprite is only replaced by a downloaded texture when the id parses and is nonzero;
		// otherwise the existing sprite stays visible.
		if(int.TryParse((string)logData["superplayer_id"], out superplayerID) && superplayerID != 0)
		{
			this.imgIcon.gameObject.SetActive(false);
			this.texIcon.LoadingTexture("/superplayer_icon/" + superplayerID + ".png");
		}
		this.lblName.text = (string)logData["username"];
		
		string cleartime = (string)logData["cleartime"];
		if(!string.IsNullOrEmpty(cleartime))
		{
			this.lblTime.text = cleartime;
		}
		else
		{
			// Placeholder shown when the record has no clear time.
			this.lblTime.text = "--:--:--.--";
		}
	}

	#endregion
}
