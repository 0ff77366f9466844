/*
 * Runs the shop screen: Start builds one gem item per product key for the player's locale and
 * opens the lineup named by DefaultShopLineupEnum, and the click handlers switch between the gem
 * lineup and the coin lineup's sub panels. Buying gems asks the player's age to pick a monthly
 * limit, checks the price against what PlayerPrefs records as paid this month, confirms, charges
 * through Billing, records the amount and then adds the gems on the server and locally.
 */
using System;
using UnityEngine;
using UniRx;
using Utilities.Jallerio;
using Jallerio.Remake.UI;

/// <summary>
/// ショップ画面
/// </summary>
public class ShopLogic : BaseLogic
{
	/// <summary>
	/// ショップの並び(宝玉、コイン、スタミナ)
	/// </summary>
	public enum ShopLineupEnum
	{
		Money,
		GameCurrency,
		Stamina
	}

	/// <summary>
	/// ショップを開いた時に見せる並び(開く前に決める)
	/// </summary>
	public static ShopLineupEnum DefaultShopLineupEnum = ShopLineupEnum.Money;

	// 年齢ごとの月の課金上限(円)と、今月の課金額を残すキー
	const double LimitUnder16 = 5000, LimitUnder20 = 10000;
	/// <summary>
	/// PaymentMonth stores the yyyyMM of the running total so PaidThisMonth can reset it when the
	/// month changes.
	/// </summary>
	const string PaymentMonthKey = "PaymentMonth", PaymentTotalKey = "PaymentTotal";

	[SerializeField] UiChangeManager lineupPanel;      // 宝玉とコインの並びの切り替え
	[SerializeField] UiChanger moneyPanel;             // 宝玉(課金)の並び
	[SerializeField] UiChanger gameCurrencyPanel;      // コインで買うものの並び
	[SerializeField] UiChangeManager mainPanel;        // コインで買うもの(トップ、スタミナ、ステージ枠)
	[SerializeField] UiChanger topPanel;
	[SerializeField] UiChanger staminaPanel;
	[SerializeField] UiChanger stagePanel;
	[SerializeField] UIGrid paymentGrid;               // 宝玉の項目を並べるグリッド
	[SerializeField] PaymentItem paymentItemPrefab;

	protected override void Start()
	{
		GameMaster.SetHeader(true);
		// Keys of the locale's product list are gem amounts; each becomes an item labelled with
		// thousands separators, e.g. 1200 as 1,200.
		foreach (var gems in (Config.IsLocalJapane ? Config.ProductKeyListJA : Config.ProductKeyListEN).Keys)
		{
			var item = NGUITools.AddChild(paymentGrid.gameObject, paymentItemPrefab.gameObject).GetComponent<PaymentItem>();
			item.lblGemValue.text = gems.ToString("#,0");
			item.BuyGem = gems;
			item.SelectedDelegate = Purchase;
		}
		paymentGrid.Reposition();
		switch (DefaultShopLineupEnum)
		{
			case ShopLineupEnum.Money:
				lineupPanel.ShowPanel(moneyPanel);
				break;
			case ShopLineupEnum.GameCurrency:
				// The coin lineup always opens on its top panel here.
				ShowMainPanel(topPanel);
				break;
			case ShopLineupEnum.Stamina:
				ShowMainPanel(staminaPanel);
				break;
		}
	}

	void ShowMainPanel(UiChanger panel)
	{
		lineupPanel.ShowPanel(gameCurrencyPanel);
		mainPanel.ShowPanel(panel);
	}

	public void OnClickMoney()
	{
		SoundManager.PlaySE("ButtonPositive", 1f);
		lineupPanel.ShowPanel(moneyPanel);
	}

	public void OnClickGameCurrency()
	{
		SoundManager.PlaySE("ButtonPositive", 1f);
		ShowMainPanel(topPanel);
	}

	public void OnClickStamina()
	{
		SoundManager.PlaySE("ButtonPositive", 1f);
		// Swaps only the sub panel, not the lineup.
		mainPanel.ShowPanel(staminaPanel);
	}

	public void OnClickStage()
	{
		SoundManager.PlaySE("ButtonPositive", 1f);
		mainPanel.ShowPanel(stagePanel);
	}

	public void OnClickBack()
	{
		SoundManager.PlaySE("ButtonNegative", 1f);
		myLoadLevel("MyPage", 0.3f);
	}

	//----------------------------------------------------------------------------
	//	宝玉の購入: 年齢を聞き、月の上限までなら確認してストアで支払い、支払われた分をサーバーに足す
	//----------------------------------------------------------------------------
	void Purchase(int gems)
	{
		var keys = Config.IsLocalJapane ? Config.ProductKeyListJA : Config.ProductKeyListEN;
		// The price goes from gem amount to product key to yen; a missing key throws before any
		// dialog opens.
		double yen = Config.ProductPriceListEN2JPY[keys[gems]];
		var age = AgeConfirmDialog.Create();
		DialogManager.Show(age.gameObject);
		Observable.Merge(
				age.ObserveUnder16ButtonClick().Select(_ => LimitUnder16),
				age.ObserveUnder20ButtonClick().Select(_ => LimitUnder20),
				age.ObserveOver20ButtonClick().Select(_ => double.MaxValue),
				age.ObserveCloseButtonClick().Select(_ => -1d))
			.Take(1)
			.Do(_ => DialogManager.Dismiss(age.gameObject))
			.Where(limit => limit >= 0)
			.Subscribe(limit =>
			{
				// Example: under 16 with 4000 yen paid this month, a 1500 yen item makes 5500,
				// over 5000, so the limit dialog shows.
				if (PaidThisMonth() + yen > limit)
				{
					DefaultDialog.ShowDialog(Localization.Get("Payment_LimitOver"), string.Empty, () => { });
					return;
				}
				DefaultDialog.ShowFixedStyleDialog(DefaultDialog.DialogFixedStyle.GemBuyConfirmation, gems, () =>
					Billing.Purchase(gems.ToString("D"), paid =>
					{
						if (!paid)
						{
							DefaultDialog.ShowDialog(Localization.Get("Payment_Failed"), string.Empty, () => { });
							return;
						}
						// The total is recorded as soon as the store reports payment, whatever the
						// server call below returns.
						PlayerPrefs.SetFloat(PaymentTotalKey, (float)(PaidThisMonth() + yen));
						ObservableApis.AddCoins(SingletonMonoBehaviour<GameMaster>.Instance, gems, 0)
							.CatchIgnore((ApiErrorException e) => { })
							.TakeUntilDestroy(gameObject)
							.Subscribe(_ =>
							{
								// Local coins, save and header change only after the server call
								// succeeds.
								GameMaster.Coin += gems;
								GameMaster.SetSaveData();
								GameMaster.Header.ResetStatus();
								SoundManager.PlaySE("Purchase", 1, 0, false);
							});
					}), () => { });
			});
	}

	// 今月の課金額(円、月が変わったら0から)
	static double PaidThisMonth()
	{
		// The total is kept as a PlayerPrefs float, so the yen amount is held in single precision.
		string month = DateTime.Now.ToString("yyyyMM");
		// A missing month or a different stored month resets the total to 0 before it is read.
		if (PlayerPrefs.GetString(PaymentMonthKey, string.Empty) != month)
		{
			PlayerPrefs.SetString(PaymentMonthKey, month);
			PlayerPrefs.SetFloat(PaymentTotalKey, 0f);
		}
		return PlayerPrefs.GetFloat(PaymentTotalKey, 0f);
	}
}
