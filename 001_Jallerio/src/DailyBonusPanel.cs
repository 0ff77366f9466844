/*
 * Decides whether the daily login bonus should appear and fills a seven-cell stamp sheet. ShowDay
 * maps the server's consecutive-login count onto a day from 1 to 7. It returns true only when that
 * day differs from the one saved in PlayerPrefs, leaving the day in the static ShowDayIndex. Show
 * saves that day and starts _Show, which briefly shows a loading dialog, switches between normal
 * and event labels, and gives each table row to its DailyBonusItem with a stamp state. Closing
 * waits for canClose and a fully opened twPosMain tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utilities.Jallerio;

public class DailyBonusPanel : MonoBehaviour {
	private const string ShowLoginBonusKey = "ShowLoginBonusKey";
	/// <summary>
	/// Stays -1 until ShowDay succeeds. Show saves whatever value it holds at that moment.
	/// </summary>
	public static int ShowDayIndex = -1;

	public static bool ShowDay()
	{
		string login_serial_days = GameMaster.Instance.UserData["login_serial_days"] as string;
		int longin_serial_days;
		if(int.TryParse(login_serial_days, out longin_serial_days) && 0 < longin_serial_days)
		{
			// Worked example: 8 days gives 8 % 7 = 1 (day 1), and 14 days gives 0, which becomes
			// day 7. A zero, negative or unparsable count returns false.
			longin_serial_days %= 7;
			if(longin_serial_days == 0)longin_serial_days = 7;
			// GetInt returns 0 for a missing key, which never equals 1 to 7, so the first run
			// always shows the sheet.
			if(PlayerPrefs.GetInt(ShowLoginBonusKey) != longin_serial_days)
			{
				ShowDayIndex = longin_serial_days;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Row n is for day n. The item ids are looked up in GameMaster.Instance.ItemList by
	/// DailyBonusItem.
	/// </summary>
	private List<Dictionary<string, string>> NormalBonusData =
		new List<Dictionary<string, string>>() {
			new Dictionary<string, string> (){ {"day", "1"}, {"item_id", "147"} },
			new Dictionary<string, string> (){ {"day", "2"}, {"item_id", "148"} },
			new Dictionary<string, string> (){ {"day", "3"}, {"item_id", "149"} },
			new Dictionary<string, string> (){ {"day", "4"}, {"item_id", "150"} },
			new Dictionary<string, string> (){ {"day", "5"}, {"item_id", "151"} },
			new Dictionary<string, string> (){ {"day", "6"}, {"item_id", "152"} },
			new Dictionary<string, string> (){ {"day", "7"}, {"item_id", "153"} }
		};

	private Dictionary<string, string> EventDetailData =
		new Dictionary<string, string>()
		{
			{"event_title", "期間限定!ログインボーナス10倍!"},
			{"event_about", "開催期間3月27日(金)まで"}
		};

	private List<Dictionary<string, string>> EventBonusData =
		new List<Dictionary<string, string>>() {
			new Dictionary<string, string> (){ {"day", "1"}, {"item_id", "159"} },
			new Dictionary<string, string> (){ {"day", "2"}, {"item_id", "160"} },
			new Dictionary<string, string> (){ {"day", "3"}, {"item_id", "161"} },
			new Dictionary<string, string> (){ {"day", "4"}, {"item_id", "162"} },
			new Dictionary<string, string> (){ {"day", "5"}, {"item_id", "163"} },
			new Dictionary<string, string> (){ {"day", "6"}, {"item_id", "164"} },
			new Dictionary<string, string> (){ {"day", "7"}, {"item_id", "165"} }
		};

	private bool canClose = false;

	public TweenPosition twPosMain;

	public UILabel lblTitle;
	public UILabel lblTitleShadow;
	public UILabel lblAbout;

	public UILabel lblEventTitle;
	public UILabel lblEventTitleShadow;
	public UILabel lblEventAbout;
	public UILabel lblEventAboutShadow;

	public List<DailyBonusItem> imgStamps = new List<DailyBonusItem>();

	/// <summary>
	/// When true, Show uses EventBonusData and _Show shows the event labels instead of the normal
	/// ones.
	/// </summary>
	private bool isDebugEvent=false;
	public void Show()
	{
		// Saving before display makes later ShowDay calls on the same cycle day return false.
		PlayerPrefs.SetInt(ShowLoginBonusKey, ShowDayIndex);
		StartCoroutine(_Show(isDebugEvent ? EventBonusData : this.NormalBonusData));
	}

	IEnumerator _Show(IList bonusData)
	{
		NowLoadingDialog dialog = NowLoadingDialog.Create();
		yield return new WaitForSeconds(0.1f);

		dialog.Dismiss();

		lblTitle.gameObject.SetActive(!isDebugEvent);
		lblAbout.gameObject.SetActive(!isDebugEvent);
		lblEventTitle.gameObject.SetActive(isDebugEvent);
		lblEventAbout.gameObject.SetActive(isDebugEvent);
		yield return null;

		if(isDebugEvent){
			lblEventTitle.text = EventDetailData["event_title"];
			lblEventTitleShadow.text = lblEventTitle.text;
			lblEventAbout.text = EventDetailData["event_about"];
			lblEventAboutShadow.text = lblEventAbout.text;
		}

		//Set bonus setting
		int index = 0;
		// imgStamps needs at least one cell per row (seven), otherwise indexing throws
		// ArgumentOutOfRangeException.
		foreach(IDictionary data in bonusData)
		{
			imgStamps[index].BonusData = data;
			// Example with ShowDayIndex 3: cells 1 and 2 are Display, cell 3 is Anime, and cells 4
			// to 7 are Hide.
			if(ShowDayIndex == index + 1)
			{
				imgStamps[index].OnStamp(DailyBonusItem.StampState.Anime);
			}
			else if(ShowDayIndex < index + 1)
			{
				imgStamps[index].OnStamp(DailyBonusItem.StampState.Hide);
			}
			else
			{
				imgStamps[index].OnStamp(DailyBonusItem.StampState.Display);
			}
			++index;
		}
		yield return null;
	}

	public void OnClickClose()
	{
 		// Closing requires that ClosingOK has run and that the open tween sits at its end (factor
 		// 1), so the close cannot start mid-animation.
 		if(canClose && twPosMain.tweenFactor == 1)
		{
			twPosMain.PlayReverse();
		}
	}

	public void OnFinishShowPanel()
	{
		// A factor of 0 means the tween just finished playing in reverse, so the panel is gone.
		// Otherwise the open finished, and closing unlocks 1.5 s later.
		if(twPosMain.tweenFactor == 0)
		{
			Destroy(gameObject);
		}
		else
		{
			Invoke("ClosingOK", 1.5f);
		}
	}

	void ClosingOK()
	{
			canClose = true;
	}
}
