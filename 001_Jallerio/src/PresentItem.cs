/*
 * Displays one gift entry and the time left to claim it. Assigning PresentData picks the name and
 * icon by item category, shows the localized message, computes a deadline 30 days after the gift's
 * date, and hides the claim button once claimed. OnClickGet plays a sound and hands the same
 * dictionary to the callback set through PresentGetSelected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレゼントを選んだ時(プレゼントのデータ)
/// </summary>
public delegate void PresentDataDelegate(Dictionary<string, string> presentData);

/// <summary>
/// プレゼントの表示と期限までの時間を計算するクラス
/// </summary>
public class PresentItem : MonoBehaviour {

	/// <summary>
	/// 86400 seconds; IsToday compares against this.
	/// </summary>
	private const double OneDaySeconds = 24 * 60 * 60; // １日の秒数
	private const int LimitDay = 30;

    // あと何日
    [SerializeField]
    private UILabel _anotherDay;

	/// <summary>
	/// アイテム名ラベル
	/// </summary>
	public UILabel lblName;

	/// <summary>
	/// タイトルラベル
	/// </summary>
	public UILabel lblTitle;

	/// <summary>
	/// アイテム画像
	/// </summary>
	public UI2DSprite imgItem;

	/// <summary>
	/// プレゼント受け取る場合のボタン
	/// </summary>
	public UIButton btnGet;

	/// <summary>
	/// プレゼントのデータのセット
	/// </summary>
	public PresentDataDelegate PresentGetSelected
	{
		// Write-only; OnClickGet reads the stored delegate.
		set { this.presentGetSelected = value; }
	}
	/// <summary>
	/// プレゼントのデータのセット
	/// </summary>
	private PresentDataDelegate presentGetSelected;

	/// <summary>
	/// プレゼントのデータゲット
	/// </summary>
	public Dictionary<string, string> PresentData
	{
		get { return this.presentData; }
		set
		{
			this.presentData = value;
            // Coin and gem presents use the atlas sprite and disable the UI2DSprite, while part
            // items do the reverse, so exactly one image component stays enabled per branch.
            if (Utilities.Jallerio.Common.GetItemCategoryID(this.presentData["item_id"]) == PartsCategory.Coin)
                {
                    this.lblName.text = Localization.Get("Coin", true);
                    this.imgItem.GetComponent<UISprite>().enabled = true;
                    this.imgItem.GetComponent<UISprite>().spriteName = "coin";
                    this.imgItem.GetComponent<UI2DSprite>().enabled = false;
                }
                else if (Utilities.Jallerio.Common.GetItemCategoryID(this.presentData["item_id"]) == PartsCategory.Gem)
                {
                    // Gems show the quantity from "num"; the coin branch shows no quantity.
                    this.lblName.text = Localization.Get("Item_Name_8", true) + " x " + this.presentData["num"];
                    this.imgItem.GetComponent<UISprite>().enabled = true;
                    this.imgItem.GetComponent<UISprite>().spriteName = "Icon_Coin_small";
                    this.imgItem.GetComponent<UI2DSprite>().enabled = false;
                }
                else {
                    // Part items resolve their master record from the item id's parts key, and the
                    // sprite is loaded by that parts key.
                    var itemMaster = PartsManager.ItemMasterByPartsKey(Utilities.Jallerio.Common.GetItemPartsKeyByItemID(this.presentData["item_id"]));
                    this.lblName.text = itemMaster.GetName() + " x " + this.presentData["num"];
                    var itemName = string.Empty + itemMaster.PartsKey;
                    this.imgItem.GetComponent<UI2DSprite>().enabled = true;
                    this.imgItem.GetComponent<UI2DSprite>().sprite2D = PartsManager.GetSprite(itemName);
                    this.imgItem.GetComponent<UISprite>().enabled = false;
                }

			// "message" is used as a localization key here, not as display text.
			this.lblTitle.text = Localization.Get(this.presentData["message"], true);

            //ボックスの使用期限
            string getDate = this.presentData["date"].Replace('.', '/');
            // Dots in the stored date are replaced with slashes before Convert.ToDateTime parses
            // it; an unparseable string throws here.
            DateTime getdate = System.Convert.ToDateTime(getDate);
            // The deadline is fixed at 30 days after the stored date, measured against the local
            // clock when the row is filled.
            DateTime limitDate = getdate.AddDays(30);

            //プレゼントボックス画面を開いた時点での時刻を取得
            DateTime now = DateTime.Now;
            //期限までにかかる時間を求める
            TimeSpan restDate = limitDate - now;

            //表示する
            var targetString = IsToday(restDate.TotalSeconds) 
                               ? string.Format("{0}:{1}", restDate.Hours, restDate.Minutes)
                               : string.Format("{0}", restDate.Days);
            // Under one day left shows "hours:minutes" without zero padding, e.g. 3660 seconds
            // gives "1:1"; 90000 seconds gives "1" (whole days). A deadline already passed yields
            // negative seconds, which also takes the hours:minutes branch.
            this._anotherDay.text = targetString;

			// bool.Parse accepts only "true"/"false" (case-insensitive); PresentPanel always
			// supplies "false", so the button starts visible.
			bool isGet = bool.Parse(this.presentData["is_get"]);
			this.btnGet.gameObject.SetActive(!isGet);
		}
	}
	private Dictionary<string, string> presentData;


	/// <summary>
	/// プレゼント受け取る場合の処理
	/// </summary>
	public void OnClickGet()
	{
		SoundManager.PlaySE("ButtonPositive");
		// Without an assigned callback the click only plays the sound.
		if (this.presentGetSelected != null) {
			this.presentGetSelected (this.presentData);
		}
	}
	/// <summary>
	/// １日以内かどうか
	/// </summary>
	/// <returns>　１日以内true、それ以外 false　</returns>
	/// <param name="seconds">プレゼントを開いた時点の時刻と期限までの差　秒単位</param>
    static bool IsToday(double seconds) {
        // Strictly less than one day; exactly 86400 seconds counts as days.
        return (seconds < OneDaySeconds) ? true : false;
    }
}
