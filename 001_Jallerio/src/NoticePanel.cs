/*
 * Lists notices in one shared grid under two tabs. The information tab downloads a news JSON and
 * builds NoticeItem rows, and a click on a row opens the detail panel. The log tab chains five API
 * requests: follows, followers, new games by followed users, trial logs and box history. Each
 * callback stores the returned access token, adds entries younger than seven days to LogDataList
 * and then starts the next request; the last one sorts and draws the list. The tab field decides
 * which result may fill the grid, since either download can finish after the user has switched
 * tabs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WWWKit;

/// <summary>
/// One activity log entry. ts is the entry's age at the moment it was filtered, and ShowLogList
/// sorts by it.
/// </summary>
public class LogData
{
	public System.TimeSpan ts;
	public string title = string.Empty;
	public string created = string.Empty;
}

public class NoticePanel : MonoBehaviour
{
	public NoticeItem newsItemPrefab = null;
	public NoticeItem eventNewsItemPrefab = null;
	public LogItem logPref = null;
	public NoticeTab tab;
	public UIGrid gridContents = null;
	public UIScrollView scrollView = null;
	public NoticeDetailPanel noticeDetailPanel = null;

	/// <summary>
	/// Scratch values written by AddFilteringLog on each call.
	/// </summary>
	private DateTime CreatedDateTime;
	private TimeSpan NowTimeSpan;
	private List<LogData> LogDataList = new List<LogData> ();
	/// <summary>
	/// User ids from the follow list. SetNewGameLog uses them to keep only games made by followed
	/// users.
	/// </summary>
	private List<string> FollowUserIds = new List<string> ();
	/// <summary>
	/// Maximum age in days for a log entry to be kept.
	/// </summary>
	private double ShowLogTotalDays = 7;
	
	public GameObject banner;

	/// <summary>
	/// Sets the news flag for this news_id to 0 and clears the header badge, then opens the detail
	/// panel. Show() runs afterwards and downloads the news again, so the rows are rebuilt with the
	/// updated flag.
	/// </summary>
	private void ShowDetailPanel (Dictionary<string,string> value)
	{
		Utilities.Jallerio.Common.SetNewsFlag (value ["news_id"], 0);
		GameMaster.Header.Notice.SetNoticeBadge (0);
        noticeDetailPanel.Show (
            value ["url"],
            value ["title"],
            value.ContainsKey("message") ? value["message"] : string.Empty
        );

        Show();
    }

	public void Show ()
	{
		gameObject.SetActive (true);
		GetOriginalNews ();
		// OnDone in GetOriginalNews reads tab, so tab has to be Information by the time the
		// download finishes.
		tab = NoticeTab.Information;
	}

	/// <summary>
	/// Clears the grid and resets both lists, so entries from an earlier log load are not added
	/// twice, then starts the request chain.
	/// </summary>
	public void ShowLog ()
	{
		tab = NoticeTab.Log;
		foreach (Transform child in gridContents.GetChildList()) {
			Destroy (child.gameObject);
		}
		
		LogDataList = new List<LogData> ();
		FollowUserIds = new List<string> ();
		SetFollowLog ();
	}
	
	/// <summary>
	/// DateTime.Parse reads created and its age is measured from local DateTime.Now. Example: an
	/// entry created 3 days ago has TotalDays 3, which is below 7, so it is added; one created 8
	/// days ago is dropped.
	/// </summary>
	private void AddFilteringLog (string title, string created)
	{
		CreatedDateTime = DateTime.Parse (created);
		NowTimeSpan = DateTime.Now.Subtract (CreatedDateTime);
		if (NowTimeSpan.TotalDays < ShowLogTotalDays) {
			LogData logData = new LogData ();
			logData.title = title;
			logData.created = created;
			logData.ts = NowTimeSpan;
			LogDataList.Add (logData);
		}
	}

	private void SetFollowLog ()
	{
		var param = new Dictionary <string, string> ();
		param.Add ("access_token", "" + GameMaster.Instance.access_token);
		ApiManager.Request (this, "/users/follow_list", param, delegate (WWW response) {
			var	dict   = Json.Deserialize (response.text) as IDictionary;
			GameMaster.Instance.access_token = (string)dict ["access_token"];
			var list = dict ["follows"] as IList;
			foreach (IDictionary game in list) {
				FollowUserIds.Add ((string)game ["user_id"]);
				// The title is the localized template with %%USERNAME%% replaced by the followed
				// user's name.
				AddFilteringLog (Localization.Get ("Log_Follow_Done", true).Replace ("%%USERNAME%%", "" + (string)game ["username"]), (string)game ["created"]);
			}
			// The next step starts only from inside this callback, so the log requests run one
			// after another in a fixed order.
			SetFollowerLog ();
		}, null);
	}

	private void SetFollowerLog ()
	{
		var param = new Dictionary <string, string> ();
		param.Add ("access_token", "" + GameMaster.Instance.access_token);
		ApiManager.Request (this, "/users/follower_list", param, delegate (WWW response) {
			var	dict   = Json.Deserialize (response.text) as IDictionary;
			GameMaster.Instance.access_token = (string)dict ["access_token"];
			var list = dict ["followers"] as IList;
			foreach (IDictionary game in list) {
				AddFilteringLog (Localization.Get ("Log_Follower_Done", true).Replace ("%%USERNAME%%", "" + (string)game ["username"]), (string)game ["created"]);
			}
			SetNewGameLog ();
		}, null);
	}

	private void SetNewGameLog ()
	{
		var param = new Dictionary <string, string> ();
		param.Add ("access_token", "" + GameMaster.Instance.access_token);
		param.Add ("like_ranking", "0");
		ApiManager.Request (this, "/games/ranking", param, delegate (WWW response) {
			// Wrapping the text in brackets makes it parse as a one-element list, and the loop
			// takes ranking from that element. The same text is parsed again as a dictionary to
			// read the token.
			var	gameList = Json.Deserialize ("[" + response.text + "]") as IList;
			var	dict = Json.Deserialize (response.text) as IDictionary;
			GameMaster.Instance.access_token = (string)dict ["access_token"];
			Dictionary<string,System.Object> ranking = null;
			IList newGames = null;
			foreach (IDictionary game in gameList) {
				ranking = game ["ranking"] as Dictionary<string,System.Object>;
			}
			// Takes the list stored under the "new" key of the ranking object.
			foreach (KeyValuePair<string,System.Object> kvp in ranking) {
				if (kvp.Key == "new") {
					newGames = (IList)kvp.Value;
				}
			}
			foreach (IDictionary game in newGames) {
				// Keeps only new games whose user_id is in FollowUserIds. This depends on
				// SetFollowLog having run earlier in the chain.
				if (System.Array.IndexOf (FollowUserIds.ToArray (), (string)game ["user_id"]) >= 0) {
					AddFilteringLog (Localization.Get ("Log_Follower_Game", true).Replace ("%%USERNAME%%", "" + (string)game ["username"]).Replace ("%%NAME%%", "" + (string)game ["name"]), (string)game ["created"]);
				}
			}
			SetTrialGameLog ();
		}, null);
	}

	private void SetTrialGameLog ()
	{
		var param = new Dictionary <string, string> ();
		param.Add ("access_token", "" + GameMaster.Instance.access_token);
		ApiManager.Request (this, "/logs/trial", param, delegate (WWW response) {
			var	dict   = Json.Deserialize (response.text) as IDictionary;
			GameMaster.Instance.access_token = (string)dict ["access_token"];
			var list = dict ["trials"] as IList;
			foreach (IDictionary game in list) {
				AddFilteringLog (Localization.Get ("Log_First_Clear", true).Replace ("%%USERNAME%%", "" + (string)game ["username"]).Replace ("%%NAME%%", "" + (string)game ["name"]), (string)game ["created"]);
			}
			SetGamePlayCountLog ();
		}, null);
	}
	
	private void SetGamePlayCountLog ()
	{
		var param = new Dictionary <string, string> ();
		param.Add ("access_token", "" + GameMaster.Instance.access_token);
		ApiManager.Request (this, "/boxes/history", param, delegate (WWW response) {
			var	dict   = Json.Deserialize (response.text) as IDictionary;
			GameMaster.Instance.access_token = (string)dict ["access_token"];
			var list = dict ["presents"] as IList;
			string title = string.Empty;
			foreach (IDictionary game in list) {
				title = GetGamePlayCountTitle (game);
				if (title.Length > 0) {
					AddFilteringLog (title, (string)game ["created"]);
				}
			}
			ShowLogList ();
		}, null);
	}
	
	/// <summary>
	/// Only the play-count milestones and UserFavorite get a title. The message itself is the
	/// localization key, %%NAME%% is replaced and newlines are removed. Any other message returns
	/// an empty string, which the caller skips.
	/// </summary>
	private string GetGamePlayCountTitle (IDictionary box)
	{
		switch ((string)box ["message"]) {
		case "UserPlay10":
		case "UserPlay50":
		case "UserPlay100":
		case "UserPlay250":
		case "UserPlay500":
		case "UserPlay1000":
		case "UserPlay2000":
		case "UserPlay5000":
		case "UserPlay10000":
		case "UserFavorite":
			return Localization.Get ((string)box ["message"], true).Replace ("%%NAME%%", "" + box ["name"]).Replace ("\n", string.Empty);
		default:
			return string.Empty;
		}
	}
	
	private void ShowLogList ()
	{
		// A log that comes after the news tab was opened leaves the news as it is.
		if (tab != NoticeTab.Log) return;
		// Sorts by age in whole seconds, ascending, so the newest entry comes first. Example: ages
		// of 60 s and 3600 s give 60 − 3600 < 0, so the 60 s entry is placed first.
		LogDataList.Sort (delegate(LogData a, LogData b) {
			return (int)a.ts.TotalSeconds - (int)b.ts.TotalSeconds;
		});
		foreach (LogData log in LogDataList) {
			LogItem logItem = Instantiate (logPref);
			// The date column shows the created time passed through GetLastTime.
			logItem.LogData = new Dictionary<string,string> {
				{
					"date",
					"" + DateTime.Parse (log.created).GetLastTime ()
				},
				{
					"title",
					"" + log.title
				}
			};
			logItem.transform.SetParent (gridContents.transform);
			logItem.gameObject.ResetScale ();
			logItem.gameObject.ResetLocalPosition ();
		}
		// Repositions the grid, resets the scroll view, and has Invoke call UpdateScrollbars on
		// scrollView after 0.1 seconds.
		gridContents.repositionNow = true;
		scrollView.ResetPosition ();
		scrollView.Invoke ("UpdateScrollbars", 0.1f);
	}
	
	/// <summary>
	/// With no network, shows the connection error dialog; its retry calls this method again.
	/// Otherwise downloads the news JSON from a URL built from the current time in yyMMddhhmmss
	/// format, where hh is the 12-hour clock.
	/// </summary>
	public void GetOriginalNews ()
	{
        if (!ApiManager.CanConnectNetworlk()) {
            ApiManager.ShowConnectErrorDialog(() => {
                GetOriginalNews();
            });
            return;
        }

		WWWClient wwwClient = new WWWClient (this, S3Urls.NewsJsonUrl(DateTime.Now.ToString ("yyMMddhhmmss")));
		wwwClient.Timeout = (float)ApiManager.DefaultTimeOut.TotalSeconds;
		wwwClient.OnDone = delegate (WWW www) {
			// News that comes after the log tab was opened leaves the log as it is.
			if (tab != NoticeTab.Information) return;
			// The grid is cleared only once a news result arrives for the information tab.
			foreach (Transform child in gridContents.GetChildList()) {
				Destroy (child.gameObject);
			}
			// Wrapping the text in brackets lets the loop treat the response as a list of news
			// dictionaries.
			var list = Json.Deserialize ("[" + www.text + "]") as IList;
			foreach (IDictionary news in list) {
				var item = Instantiate (newsItemPrefab);
				item.transform.SetParent (gridContents.transform);
				item.NoticeData = new Dictionary<string, string>() {
					{"message_id", string.Empty},
					{"message", (string)news["message"]},
					{"news_id", "" + (string)news ["news_id"]},
					{"date", "" + (string)news ["date"]},
					{"title", "" + (string)news ["title"]},
					{"url", "" + (string)news ["url"]},
					{"new", "" + Utilities.Jallerio.Common.GetNewsFlag ((string)news ["news_id"])}
				};
				// A click on any row goes to ShowDetailPanel.
				item.NoticeSelected += ShowDetailPanel;
				item.gameObject.ResetScale ();
				item.gameObject.ResetLocalPosition ();
				// Moving each new item to sibling index 0 puts it first, so the rows appear in the
				// reverse of the response order.
				item.transform.SetSiblingIndex (0);
			}
			gridContents.repositionNow = true;
			scrollView.ResetPosition ();
			scrollView.Invoke ("UpdateScrollbars", 0.1f);
		};
		// Both failure and disposal show the error dialog, and its retry restarts the whole
		// download.
		wwwClient.OnFail = delegate(WWW www) {
            ApiManager.ShowConnectErrorDialog(() => {
                GetOriginalNews();
            });
		};
		wwwClient.OnDisposed =  delegate() {
            ApiManager.ShowConnectErrorDialog(() => {
                GetOriginalNews();
            });
		};
		wwwClient.Request ();
	}

	public void ReloadMessages ()
	{

	}

	public void OnClickClose ()
	{
		SoundManager.PlaySE ("CloseWindow");
		gameObject.SetActive (false);
	}
}
