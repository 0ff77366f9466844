/*
 * A purchase-row widget. Setting BuyGem or BuyCoin fills that row's labels for a gem or coin offer
 * and stores the amount. PaymentGem and PaymentCoin later pass the stored amount to
 * SelectedDelegate, so the property must be set before a click, or the handler reports 0.
 */
using UnityEngine;
using Utilities.Jallerio;

public class PaymentItem : MonoBehaviour
{
	[Header("宝玉購入")]
	public UILabel lblGemValue;
	public UILabel lblGemDesc;
	public UILabel lblGemBonusDesc;
	public UILabel lblGemPrice;

	[Header("小判購入")]
	public UILabel lblCoin;
	public UILabel lblGem;
	public IntegerDelegate SelectedDelegate;

	private int buyGem;
	public int BuyGem
	{
		get { return this.buyGem; }
		set
		{
			this.buyGem = value;
			if(this.buyGem > 0)
			{
			}
			else
			{
				// For a zero or negative amount, the "(s)" plural marker is stripped from the
				// value label and the plain description is used.
				this.lblGemValue.text = this.lblGemValue.text.Replace("(s)",string.Empty);
				this.lblGemDesc.text = Localization.Get("BuyGemDescription1", true);
			    this.lblGemBonusDesc.text = string.Empty;
			}
			// Price is formatted with grouping, so 1200 becomes "1,200", after the localized price
			// mark.
			this.lblGemPrice.text = Localization.Get("PriceMark", true) + Common.GetProductPrice(this.buyGem).ToString("#,0");
		}
	}

	private int buyCoin;
	public int BuyCoin
	{
		get { return this.buyCoin; }
		set
		{
			this.buyCoin = value;
			// buyCoin is the key into CoinItemID, and the resulting id is then looked up in the
			// item list.
			string itemID = GameManager.Instance.CoinItemID[this.buyCoin].ToString("D");
			ItemMaster im = ItemMaster.Parse(GameMaster.Instance.ItemList[itemID] as System.Collections.Generic.Dictionary<string, object>);
			this.lblCoin.text = Localization.Get("Coin_Count", true).Replace("%%COIN%%", im.BuyCoin.ToString("#,0"));
			// Japanese text drops the "x " prefix.
			this.lblGem.text = (Application.systemLanguage == SystemLanguage.Japanese ? string.Empty : "x ") + this.buyCoin.ToString("D") + Localization.Get("GemNumber", true);
		}
	}

    // 宝玉購入、小判選択時処理
    public void PaymentGem()
	{
		if(this.SelectedDelegate != null)
		{
			this.SelectedDelegate(this.buyGem);
		}
	}

	public void PaymentCoin()
	{
		if(this.SelectedDelegate != null)
		{
			this.SelectedDelegate(this.buyCoin);
		}
	}
}
