/*
 * Shows the present box and claims gifts through the server. Show clears the grid and fetches all
 * gifts asynchronously. OnFetchAllGifts keeps the raw list, converts each entry with
 * getPresentBox, and instantiates one PresentItem per entry, wired to GetPresent. GetPresent
 * claims one gift and OnClickAllPresent claims every listed gift. Both post to /boxes/get, store
 * the rotated access_token from each response, update local parts, report gem/coin achievements,
 * and show a dialog whose OK logs in again and refetches, reopening the present screen through the
 * header. OnClickAllPresent relies on listPresents from a completed fetch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Utilities.Jallerio;

public class PresentPanel : MonoBehaviour
{
	public PresentItem presentPref;
	public GameObject frame;
	public UIButton closeButton;
	public UIGrid gridContents;

	public UIScrollView scrollView;
	/// <summary>
	/// Raw present list from the latest fetch, read by OnClickAllPresent for ids, counts and
	/// per-item processing.
	/// </summary>
	List<object> listPresents;
	/// <summary>
	/// 全部受け取るかどうか
	/// 受取可能なフラグ代わりに使う
	/// </summary>
	private bool isGetParts = true;

	public void Show()
	{
		// Old rows are destroyed first so reopening the panel does not stack duplicates.
		this.DeleteScrollViewChildren();

		Header header = GameMaster.Header;
		// TakeUntilDestroy drops the callback if the panel is destroyed before the fetch
		// completes; SubscribeWithState passes this instead of capturing it.
		header.FetchAllGiftsAsync()
			.TakeUntilDestroy(base.gameObject)
			.SubscribeWithState(this, (root, self) => self.OnFetchAllGifts(root));
	}

	void OnFetchAllGifts (Dictionary<string, object> root)
	{
		listPresents = MiniJsonUtils.GetList (root, "presents");

		// UIGridへの追加の処理が非同期だと効かないので先行してDictionary化しておく
		var presents = new List<Dictionary<string, string>> ();
		// Each element is cast to IDictionary; a non-dictionary element would throw
		// InvalidCastException.
		foreach (IDictionary present in this.listPresents)
		{
			presents.Add (this.getPresentBox(present));
		}

		// The panel is activated before rows are created and laid out.
		gameObject.SetActive (true);

		gridContents.repositionNow = true;

		foreach(var data in presents)
		{
			PresentItem item = Instantiate(this.presentPref);
			item.PresentData = data;
			// Each row's claim button routes back to GetPresent with that row's dictionary.
			item.PresentGetSelected = this.GetPresent;
			item.gameObject.transform.parent = this.gridContents.gameObject.transform;
			// Setting transform.parent keeps the world transform, so scale and local position are
			// reset to fit the grid's local space.
			item.gameObject.ResetScale();
			item.gameObject.ResetLocalPosition();
		}
		
		// Requests a grid layout pass now that all rows are parented, then returns the scroll view
		// to its start.
		this.gridContents.repositionNow = true;
		this.scrollView.ResetPosition();
	}

    void DeleteScrollViewChildren () {
        // Destroy is deferred to the end of the frame, so the children are still counted until
        // then.
        foreach (var go in this.gridContents.GetChildList()) {
            Destroy(go.gameObject);
        }
    }

	/// <summary>
	/// プレゼントを取得する
	/// </summary>
	/// <param name="value">プレゼントのデータ</param>
	void GetPresent(Dictionary<string, string> value)
	{
		
        // CheckPresentGet currently returns true for every item, so this branch always sends the
        // claim.
        if(this.CheckPresentGet(value["item_id"])){			
			Dictionary<string, string> param = new Dictionary<string, string>();
			// Concatenating with string.Empty turns a null token into an empty string instead of
			// null.
			param.Add("access_token", string.Empty + GameMaster.Instance.access_token);
			param.Add("present_ids", string.Empty + value["present_id"]);
			
			// WWW生成＆送信
			ApiManager.Request(this, "/boxes/get", param, (WWW response) => {
				// JSON像生成
				IDictionary rootJson = (IDictionary)Json.Deserialize(response.text);
				
				// アクセストークンチェック
				GameMaster.Instance.access_token = (string)rootJson["access_token"];
				var message=string.Empty;
                // The category decides both the message name and whether a part is added locally;
                // coins and gems add nothing here.
                string itemCategoryID = Utilities.Jallerio.Common.GetItemCategoryID(value["item_id"]);
                if (itemCategoryID == PartsCategory.Coin)
                {
                    message = Localization.Get("PresentGetMessage", true).Replace("%%NAME%%", string.Empty + Localization.Get("Coin", true));
                }
                else if (itemCategoryID == PartsCategory.Gem)
                {
                    message = Localization.Get("PresentGetMessage", true).Replace("%%NAME%%", string.Empty + Localization.Get("Gem", true));
                }
                else {
                    var itemMaster = PartsManager.ItemMasterByPartsKey(Utilities.Jallerio.Common.GetItemPartsKeyByItemID(value["item_id"]));
                    message = Localization.Get("PresentGetMessage", true).Replace("%%NAME%%", string.Empty + itemMaster.GetName());
                    // Adds a single copy of the part, independent of "num".
                    PartsManager.AddMyParts(string.Empty + itemMaster.PartsKey,1);
                }
				// For gems and coins the dialog only appears after the second request (achievement
				// type 5 with the present's num) returns; other items show it straight away.
				if (itemCategoryID == PartsCategory.Gem || itemCategoryID == PartsCategory.Coin)
                {
					//プレゼントで宝玉が貰った時、実績解除処理を行う
					Dictionary<string, string> achievementParam = new Dictionary<string, string>();
					achievementParam.Add ("access_token", string.Empty + GameMaster.Instance.access_token);
					achievementParam.Add ("num", value["num"]);
					achievementParam.Add ("achievement_type", "5");
					ApiManager.Request (this, "/achievements/progress", achievementParam, delegate (WWW achieveResponse) {
						IDictionary achievementJson = (IDictionary)Json.Deserialize (achieveResponse.text);
						// The achievement response rotates the token again, so it must be stored
						// before any later request.
						GameMaster.Instance.access_token = (string)achievementJson ["access_token"];

						// The single-claim dialog always reports a count of 1.
						var dialog = DefaultDialog.Instantiate (
							DialogStyle.Buttons,
							Localization.Get ("gift_receiving_screen", true).Replace ("{0}", "1"),
							string.Empty);
						DefaultDialogButton btn = dialog.AddOKButton(() => {
							// OK logs in again, then refetches gifts and calls
							// Header.OnClickPresent to rebuild the present screen.
							GameMaster.Login (this, () => {
								GameMaster.Header.FetchAllGiftsAsync()
									.TakeUntilDestroy(this.gameObject)
									.Subscribe(
									_ => GameMaster.Header.OnClickPresent());
							});
						}, true);
						// Escape triggers the same action as OK.
						btn.SetClickOnEscape (true);
						dialog.Show ();
					
					},	      
					     null
					);
				}
                else {
					var dialog = DefaultDialog.Instantiate (
						DialogStyle.Buttons,
						Localization.Get ("gift_receiving_screen", true).Replace ("{0}", "1"),
						string.Empty);
					DefaultDialogButton btn = dialog.AddOKButton(() => {
						GameMaster.Login (this, () => {
							GameMaster.Header.FetchAllGiftsAsync()
								.TakeUntilDestroy(this.gameObject)
								.Subscribe(
								_ => GameMaster.Header.OnClickPresent());
						});
					}, true);
					btn.SetClickOnEscape (true);
					dialog.Show ();
				}
			}, null);
		}else
        {

            // Shown when CheckPresentGet rejects the item; nothing is sent.
            var message = Localization.Get("Present_LimitOverError", true);
            var dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, message, string.Empty);
            
            dialog.AddButton(DDButtonColor.White, "OK", () => { });
            dialog.Show();
        }
    }

    /// <summary>
    /// 全プレゼントを取得する
    /// </summary>
    public void OnClickAllPresent()
	{
        // Does nothing when the last fetch returned no presents.
        if (this.listPresents.Count > 0)
        {
            SoundManager.PlaySE("ButtonPositive");
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("access_token", string.Empty + GameMaster.Instance.access_token);
			// GetPresentIds also updates isGetParts, so it runs before the response handler reads
			// that flag.
			param.Add("present_ids", string.Empty + this.GetPresentIds(this.listPresents));

			// WWW生成＆送信
			ApiManager.Request(this, "/boxes/get", param, (WWW response) => {
				// JSON像生成
				IDictionary rootJson = (IDictionary)Json.Deserialize(response.text);
				
				// アクセストークンチェック
				GameMaster.Instance.access_token = (string)rootJson["access_token"];
				var message=string.Empty;
                if (!isGetParts)
                {
                    message = Localization.Get("AllPresentGetErrorMessage", true);
                }
                else {
                    message = Localization.Get("AllPresentGetMessage", true);
                }

                //全部プレゼント受け取る時、実績解除処理を行う用の、変数
                int gemNum = 0;
                // Iterates every fetched present, not just the ids sent. Gimmick, Enemy and BGSeal
                // items add one part each; gem nums are summed, e.g. "3" and "5" give 8; coins are
                // neither added nor counted.
                foreach (IDictionary present in this.listPresents)
                {
                    var itemMaster = PartsManager.ItemMasterByPartsKey(Common.GetItemPartsKeyByItemID((string)present["item_id"]));
                    string itemCategoryID = Common.GetItemCategoryID((string)present["item_id"]);
                    if (itemCategoryID == PartsCategory.Gimmick || itemCategoryID == PartsCategory.Enemy || itemCategoryID == PartsCategory.BGSeal) {
                        if (CheckPresentGet((string)present["item_id"])) {
                            PartsManager.AddMyParts(string.Empty + itemMaster.PartsKey, 1);
                        }
                    }
                    else if (itemCategoryID == PartsCategory.Gem)
                    {
                        gemNum += int.Parse((string)present["num"]);
                    }
                }
                //プレゼントで宝玉が貰った時、実績解除処理を行う（全部訪問）
                if (gemNum > 0)
                {
                    // One achievement request carries the gem total; the dialog below does not
                    // wait for it.
                    Dictionary<string, string> achievementParam = new Dictionary<string, string>();
                    achievementParam.Add ("access_token", string.Empty + GameMaster.Instance.access_token);
                    achievementParam.Add ("num", string.Empty + gemNum);
                    achievementParam.Add ("achievement_type", "5");
										ApiManager.Request(this, "/achievements/progress",achievementParam,delegate (WWW achieveResponse) {
						IDictionary achievementJson = (IDictionary)Json.Deserialize(achieveResponse.text);
						GameMaster.Instance.access_token = (string)achievementJson["access_token"];

					}, null);
				}
				// The count shown is the whole fetched list, e.g. 4 presents replace "{0}" with
				// "4".
				var dialog = DefaultDialog.Instantiate(
					DialogStyle.Buttons,
					Localization.Get("gift_receiving_screen", true).Replace("{0}", string.Empty + this.listPresents.Count),
					string.Empty);
				dialog.AddOKButton(() => { GameMaster.Login(this, 
				    	() => {
					        GameMaster.Header.FetchAllGiftsAsync()
                                .TakeUntilDestroy(base.gameObject)
                                .Subscribe(
                                _ => GameMaster.Header.OnClickPresent());
				}); }, true);
				dialog.Show();
			}, null);
		}
	}
		
    /// <summary>
    /// Returns true whatever the arguments, so every present passes the checks in GetPresent,
    /// OnClickAllPresent and GetPresentIds.
    /// </summary>
    bool CheckPresentGet(string itemID,int AddCount = 0)
    {
        return true;
    }

    /// <summary>
    /// プレゼントボックスの中身を取り出す
    /// </summary>
    /// <returns>The present box.</returns>
    /// <param name="box">プレゼントボックスの</param>
    public Dictionary<string, string> getPresentBox(IDictionary box)
	{
		// Builds the string map PresentItem expects; concatenating with string.Empty turns null
		// values into "" and numbers into their text.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("present_id", string.Empty + box["present_id"]);
		data.Add("item_id", string.Empty + box["item_id"]);
		data.Add("num", string.Empty + box["num"]);
		data.Add("date", string.Empty + box["created"]);

        //メッセージ
        data.Add("message", string.Empty + box["message"]);

        //受け取ったかどうか
        data.Add("is_get", "false");

		// A non-empty message2 is used directly as the title; otherwise the message key selects a
		// localized template.
		string title = (string)box ["message2"];
		//プレゼントメンテナンスのタイトル
		if (title.Length > 0) {
			data.Add ("title", title);
		} else {
            // InvitePresent fills %%NAME%% with from_user_name, play-count and favorite keys fill
            // %%NAME%% with name, EventBounsPressent fills %%POINT%% with name, and unknown keys
            // fall back to DefaultPresent.
            switch ((string)box["message"]) {
            case "InvitePresent":
    			data.Add("title", Localization.Get("InvitePresent", true).Replace("%%NAME%%", string.Empty + box["from_user_name"]));
                break;
            case "SerialcodePresent":
    			data.Add("title", Localization.Get("SerialcodePresent", true));
                break;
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
    			data.Add("title", Localization.Get((string)box["message"], true).Replace("%%NAME%%", string.Empty + box["name"]));
                break;
            case "NewRegisterBonus":
            case "LoginBonus1":
            case "LoginBonus2":
            case "LoginBonus3":
            case "LoginBonus4":
            case "LoginBonus5":
            case "LoginBonus6":
            case "LoginBonus7":
    			data.Add("title", Localization.Get((string)box["message"], true));
                break;
			case "EventBounsPressent":
				data.Add("title", Localization.Get((string)box["message"], true).Replace("%%POINT%%", string.Empty + box["name"]));
				break;
            default:
			    data.Add("title", Localization.Get("DefaultPresent", true));
                break;
            }
		}
		return data;
	}

	private string GetPresentIds(IList Presents)
	{
		// Joins accepted present ids with commas, e.g. "11","12","13" gives "11,12,13"; count
		// decides whether a comma is needed.
		string ret = string.Empty;
		int count = 0;
        // Running total of accepted part items, passed to CheckPresentGet as AddCount.
        int MyPartsCount = 0;
		foreach(IDictionary box in Presents)
		{
            if (this.CheckPresentGet((string)box["item_id"], MyPartsCount))
            {
                if (count > 0)
				{
					ret += ",";
				}
				ret += (string)box["present_id"];

                //受け取るパーツの数を数える
                string itemCategoryID = Common.GetItemCategoryID((string)box["item_id"]);
                if (itemCategoryID == PartsCategory.Gimmick || itemCategoryID == PartsCategory.Enemy || itemCategoryID == PartsCategory.BGSeal)
                {
                    MyPartsCount += 1;
                }



                count++;
			}else
            {
                // Marks that at least one present was skipped.
                this.isGetParts = false;
            }
		}
		


		return ret;
	}

	public void OnClickClose()
	{
		SoundManager.PlaySE("CloseWindow");
		// Deactivates the whole panel, whereas the close-button path only hides the frame.
		this.gameObject.SetActive(false);
	}
	
	void Start()
	{
		// Close-button clicks hide the frame until the panel is destroyed.
		this.closeButton.onClick.AsObservable()
			.TakeUntilDestroy(this.gameObject)
			.SubscribeWithState(this, (_, self) => self.Close());

	}
	
	private void Close()
	{
		this.frame.SetActive(false);
	}
    
}
