/*
 * Tests the Shop scene's coin purchases, store payments behind an age question, and the debug
 * panel options. The constructor clears the login flag, starts the program, registers a new player
 * through ObservableApiRequest and waits until its token is stored. Shop<T> sets the starting
 * lineup, loads the Shop scene and returns the wanted component. Paths lists the request paths
 * sent after the registration, without /services/check, so each test can check exactly what it
 * sent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jallerio.Host;
using Jallerio.Remake.UI;
using UnityEngine;
using UniRx;
using UnityEngine.StandIn;
using Xunit;

namespace Jallerio.Tests
{
	public class ShopDebugTests : Game
	{
		readonly GameMaster gm;

		/// <summary>A player registered from this device, at home.</summary>
		public ShopDebugTests()
		{
			// With the flag cleared, the player comes from the registration below rather than from
			// a login.
			GameMaster.IsLogin = false;
			Program.Start();
			Engine.Frames(70);
			gm = GameMaster.Instance;
			// The token is stored from inside the subscription, so the Run that follows waits
			// until the answer has been parsed.
			new ObservableApiRequest("/users/register", new Dictionary<string, string>()).Subscribe(www =>
				gm.access_token = (string)((IDictionary)Json.Deserialize(www.text))["access_token"]);
			Run(() => !string.IsNullOrEmpty(gm.access_token));
		}

		static T Shop<T>(ShopLogic.ShopLineupEnum lineup) where T : Component
		{
			// The lineup is set before the load so that the new Shop scene opens on it.
			ShopLogic.DefaultShopLineupEnum = lineup;
			SceneHelper.LoadScene("Shop", 0);
			Engine.Frames(2);
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		/// <summary>The paths sent after the registration.</summary>
		IEnumerable<string> Paths => Server.Requests.Select(r => r.Split(' ')[1]).Where(p => p != "/services/check").SkipWhile(p => p != "/users/register").Skip(1);

		[Fact]
		public void StaminaRefillForCoinsFillsStaminaAndTakesTheCoins()
		{
			// One refill takes 1500 coins down to 500 and brings stamina from 2 to 6.
			GameMaster.Coin = 1500;
			gm.Stamina = 2;
			var panel = Shop<StaminaPanel>(ShopLogic.ShopLineupEnum.Stamina);
			Assert.Equal("2", panel._nowCountLabel.text);
			Click(panel.coinButton);
			// This confirms the refill in the dialog that opens.
			Click("generic_button_1");
			Run(() => gm.Stamina == 6);
			Assert.Equal(500, GameMaster.Coin);
			Assert.Equal(new[] { "/items/stamina" }, Paths);
			// After the refill the shop returns to its top panel and closes the stamina panel.
			Run(() => GameObject.Find("ShopLogic/GameCurrencyPanel/TopPanel") != null);
			Assert.False(panel.gameObject.activeSelf);

			// full stamina, or too few coins for another refill: the buttons are off
			Click(GameObject.Find("ShopLogic/GameCurrencyPanel/TopPanel/btnStamina").GetComponent<UIButton>());
			// With full stamina (6) and 500 coins, neither button is enabled.
			Engine.Frame();
			Assert.False(panel.coinButton.isEnabled || panel.videoButton.isEnabled);
			// Stamina below full turns the video button on, but 500 coins remain too few for the
			// coin button.
			gm.Stamina = 5;
			Engine.Frame();
			Assert.False(panel.coinButton.isEnabled);
			Assert.True(panel.videoButton.isEnabled);
		}

		[Fact]
		public void AStageSlotFor2000CoinsRaisesTheStageLevel()
		{
			// A 2000-coin slot leaves 500 coins and raises StageLevel to 1.
			GameMaster.Coin = 2500;
			Shop<ShopLogic>(ShopLogic.ShopLineupEnum.GameCurrency);
			Click(GameObject.Find("ShopLogic/GameCurrencyPanel/TopPanel/btnStage").GetComponent<UIButton>());
			Engine.Frame();
			Click(GameObject.Find("ShopLogic/GameCurrencyPanel/StagePanel/_okButton").GetComponent<UIButton>());
			Run(() => Dialogs.Any(d => d.body1.text == "add_stage_num"));
			Assert.Equal(1, GameMaster.StageLevel);
			Assert.Equal(500, GameMaster.Coin);
			Assert.Equal(new[] { "/items/stagebox" }, Paths);
			Click("generic_button_1");
			Engine.Frames(2);
			// The panel then shows 3 slots, and 500 coins can no longer buy another.
			Assert.Equal("3", GameObject.Find("ShopLogic/GameCurrencyPanel/StagePanel/_currentWorldSlot").GetComponent<UILabel>().text);
			Assert.False(GameObject.Find("ShopLogic/GameCurrencyPanel/StagePanel/_okButton").GetComponent<UIButton>().isEnabled);
		}

		[Fact]
		public void WithTooFewCoinsTheNotEnoughDialogShowsAndLeadsToTheCoinPacks()
		{
			// 2000 coins is enough when the stage panel opens.
			GameMaster.Coin = 2000;
			Shop<ShopLogic>(ShopLogic.ShopLineupEnum.GameCurrency);
			Click(GameObject.Find("ShopLogic/GameCurrencyPanel/TopPanel/btnStage").GetComponent<UIButton>());
			Engine.Frame();
			// the coins went down before the panel's next check
			GameMaster.Coin = 1999;
			Click(GameObject.Find("ShopLogic/GameCurrencyPanel/StagePanel/_okButton").GetComponent<UIButton>());
			// The dialog is checked straight after the click, with no frames in between.
			Assert.Equal("gacha_purchase_screen_4", Dialogs.Single().body1.text);
			Click("generic_button_1");
			Engine.Frames(2);
			Assert.NotNull(GameObject.Find("ShopLogic/MoneyPanel"));
			Assert.Null(GameObject.Find("ShopLogic/GameCurrencyPanel"));
			// A refused purchase sends no request.
			Assert.Empty(Paths);
		}

		static AgeConfirmDialog Age => UnityEngine.Object.FindObjectOfType<AgeConfirmDialog>();

		/// <summary>The shop's gem pack row of that many gems, clicked.</summary>
		static void Buy(int gems)
			=> UnityEngine.Object.FindObjectsOfType<PaymentItem>().Single(i => i.BuyGem == gems).SendMessage("OnClick");

		[Fact]
		public void ACoinPackIsNotPaidAndChangesNothingUnlessTheStorePays()
		{
			GameMaster.Coin = 100;
			Shop<ShopLogic>(ShopLogic.ShopLineupEnum.Money);
			// The money lineup shows seven gem packs.
			Assert.Equal(7, UnityEngine.Object.FindObjectsOfType<PaymentItem>().Length);
			Buy(6);
			Click(Age.over20Button);
			// Answering the age question leads to the purchase confirmation.
			Assert.Equal("Shop_GemBuyDialogTitle", Dialogs.Single().body1.text);
			Click("generic_button_1");
			// Without Billing.PayNext the store reports a failed payment.
			Run(() => Dialogs.Any(d => d.body1.text == "Payment_Failed"));
			Engine.Frames(5);
			// The failed payment leaves the coins unchanged and sends nothing.
			Assert.Equal(100, GameMaster.Coin);
			Assert.Empty(Paths);
			Click("generic_button_1");
			Engine.Frames(10);

			// This makes the next store purchase succeed: 100 coins plus the 6-gem pack gives 106,
			// reported through /items/dia.
			Billing.PayNext();
			Buy(6);
			Click(Age.over20Button);
			Click("generic_button_1");
			Run(() => GameMaster.Coin == 106);
			Assert.Equal(new[] { "/items/dia" }, Paths);
			Assert.Equal("106", GameMaster.Header.lblCoin.text);
		}

		[Fact]
		public void TheAgeBandAskedBeforeAPaymentSetsItsMonthlyLimit()
		{
			Shop<ShopLogic>(ShopLogic.ShopLineupEnum.Money);
			// under 16: up to 5,000 yen a month, so the 9,800 yen pack is refused before the store is asked
			Buy(180);
			Click(Age.under16Button);
			Assert.Equal("Payment_LimitOver", Dialogs.Single().body1.text);
			Click("generic_button_1");
			Engine.Frames(10);
			// under 20: up to 10,000 yen, so it may be bought
			Buy(180);
			Click(Age.under20Button);
			Assert.Equal("Shop_GemBuyDialogTitle", Dialogs.Single().body1.text);
			Click("generic_button_2");
			Engine.Frames(10);
			// closing the question buys nothing
			Buy(180);
			Click(Age.closeButton);
			Engine.Frames(10);
			// Closing the question removes it and opens no dialog.
			Assert.Null(Age);
			Assert.Empty(Dialogs);
		}

		[Fact]
		public void TheDebugPanelsCoinsGoThroughItemsDiaAndShowInTheHeader()
		{
			GameMaster.Coin = 100;
			// Setting the debug Gem value adds 500 to 100 coins through a single /items/dia
			// request that carries only datas.
			SROptions.Current.Gem = 500;
			Run(() => GameMaster.Coin == 600);
			Assert.Equal(new[] { "POST /items/dia [datas]" }, Server.Requests.Where(r => r.Contains("/items/dia")));
			Assert.Equal("600", GameMaster.Header.lblCoin.text);
			// Reloading the save keeps 600, so the new total was saved.
			GameMaster.LoadingSaveData();
			Assert.Equal(600, GameMaster.Coin);
		}

		[Fact]
		public void TheDebugPanelsDeleteSaveEmptiesTheSaveAndReloadsTheFirstScene()
		{
			GameMaster.Coin = 100;
			// The save holds 100 coins before the deletion is asked for.
			GameMaster.SetSaveData();
			SROptions.Current.DeleteSavedata();
			// Declining the question keeps the save and its 100 coins.
			Click("いいえ");
			Engine.Frames(10);
			Assert.Equal(100, GameMaster.Coin);

			SROptions.Current.DeleteSavedata();
			// Accepting reloads initGame with 0 coins and an empty SaveData entry, and the start
			// then leads back to MyPage.
			Click("はい");
			Engine.Frame();
			Assert.Equal("initGame", Application.loadedLevelName);
			Assert.Equal(0, GameMaster.Coin);
			Assert.Equal("", PlayerPrefs.GetString("SaveData", ""));
			Run(() => Application.loadedLevelName == "MyPage");
		}
	}
}
