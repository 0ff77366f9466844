/*
 * Shows one day's cell of the login-bonus sheet. Assigning BonusData fills the day label and,
 * depending on the item's category, either a named coin or gem sprite with an amount, or a cached
 * parts sprite with a count. The amounts come from the item's entry in
 * GameMaster.Instance.ItemList. OnStamp separately sets the stamp overlay, and the panel calls it
 * after BonusData for each cell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utilities.Jallerio;

public class DailyBonusItem : MonoBehaviour {
	public UILabel lblDay;
	public UISprite imgBonus;
	public UI2DSprite img2DBonus;
	public UILabel lblBonus;
	public GameObject imgStamp;

	private IDictionary bonusData;
	public IDictionary BonusData
	{
		get
		{
			return bonusData;
		}
		set
		{
			bonusData = value;

			// Both "day" and "item_id" are cast with (string), so the bonus dictionary must hold
			// string values, as the panel's tables do.
			lblDay.text = Localization.Get("LoginBonus_Day").Replace("%%DAY%%", (string)bonusData["day"]);


			Dictionary<string, object> item = (Dictionary<string, object>)GameMaster.Instance.ItemList[(string)bonusData["item_id"]];

			// A category other than the five handled below leaves both images and the bonus label
			// as they were.
			switch(Common.GetItemCategoryID((string)bonusData["item_id"])){

				//Coin
				case PartsCategory.Coin:
					imgBonus.gameObject.SetActive(true);
					imgBonus.GetComponent<UISprite>().spriteName = "coin";
					img2DBonus.gameObject.SetActive(false);
					imgBonus.spriteName = "coin";
					// The amount is stored as text in the item entry, so a non-numeric value makes
					// int.Parse throw FormatException.
					int buy_coin = int.Parse((string)item["buy_coin"]);
					lblBonus.text = Localization.Get("LoginBonus_Coin").ReplaceCoin(buy_coin);
					break;

				//Gem
				case PartsCategory.Gem:
					imgBonus.gameObject.SetActive(true);
					imgBonus.GetComponent<UISprite>().spriteName = "icon_gem";
					img2DBonus.gameObject.SetActive(false);
					imgBonus.spriteName = "icon_gem";
					int buy_dia = int.Parse((string)item["buy_dia"]);
					lblBonus.text = Localization.Get("LoginBonus_Gem").ReplaceGem(buy_dia);
					break;

				//Parts
				case PartsCategory.Enemy:
				case PartsCategory.Gimmick:
				case PartsCategory.BGSeal:
					// Parts categories swap to the 2D sprite, because their picture is a Sprite
					// from the parts cache rather than an atlas sprite name.
					imgBonus.gameObject.SetActive(false);
					img2DBonus.gameObject.SetActive(true);
					img2DBonus.sprite2D = PartsManager.FindPartsFromCache(Common.GetItemPartsKeyByItemID((string)bonusData["item_id"])).sprite;
					int add_count = int.Parse((string)item["add_count"]);
					lblBonus.text = Localization.Get("LoginBonus_Item").ReplaceItem(add_count);
					break;
			}
		}
	}

	public void OnStamp(StampState state)
	{
		switch(state)
		{
			case StampState.Hide:
				imgStamp.SetActive(false);
				break;
			case StampState.Anime:
				imgStamp.SetActive(true);
				// Alpha starts at zero so that the enabled TweenAlpha fades the stamp in while
				// TweenScale plays. Display falls to the default case and simply shows it.
				imgStamp.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
				imgStamp.GetComponent<TweenScale>().enabled = true;
				imgStamp.GetComponent<TweenAlpha>().enabled = true;
				break;
			default:
				imgStamp.SetActive(true);
				break;
		}
	}

	public enum StampState
	{
		Hide,
		Display,
		Anime
	}
}
