/*
 * Drives the home screen as a user of the app would. The constructor clears the login flag, starts
 * the program and runs 70 frames to reach the title. LogInFromTheTitle stores a registered user,
 * restarts the app, taps the start panel and waits until home is filled in. Send delivers UI
 * messages to objects found by path, and Paths reads the paths of the requests the local server
 * received. Dispose clears the static login and title flags before the base teardown, so the next
 * test starts like a fresh app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jallerio.Host;
using Jallerio.Remake.StageSelect;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Jallerio.Tests
{
	/// <summary>
	/// Inherits from Game a fresh engine, data folder and local server for each test.
	/// </summary>
	public class MyPageTests : Game
	{
		public MyPageTests()
		{
			GameMaster.IsLogin = false; // as at a fresh start of the app
			Program.Start();
			// 70 frames are enough for the app to reach its title.
			Engine.Frames(70);
		}

		/// <summary>What the title sets for the scenes after it (a fresh start of the app sets it again).</summary>
		public override void Dispose()
		{
			// A chained assignment that sets both flags to false.
			GameMaster.IsLogin = SearchManagement.fromTitle = false;
			base.Dispose();
		}

		static MyPageLogic Logic => Object.FindObjectOfType<MyPageLogic>();

		/// <summary>
		/// Finds the object by its path and calls the named handler, for example "OnClick" or
		/// "OnPointerClick".
		/// </summary>
		static void Send(string path, string message) => Commands.Find(path).SendMessage(message);

		/// <summary>
		/// Each logged request looks like "METHOD /path", so the second word is the path. The
		/// "/services/check" requests are left out.
		/// </summary>
		List<string> Paths => Server.Requests.Select(r => r.Split(' ')[1]).Where(p => p != "/services/check").ToList();

		/// <summary>A player registered on an earlier run starts the app again and taps the title.</summary>
		void LogInFromTheTitle(Action onTheTitle = null)
		{
			GameMaster.RegistedUserData(0L, "Alice", "", "device-1");
			// Stopping, resetting and starting again makes the app open as a returning player with
			// the stored registration.
			Program.Stop();
			Engine.Reset();
			Program.Start();
			Engine.Frames(70);
			// The header stays hidden while the title shows.
			Assert.False(GameMaster.Header.gameObject.activeSelf);
			// The optional action runs on the title, before the tap.
			onTheTitle?.Invoke();
			Send("MyPageLogic/startPanel", "OnClick");
			// Home counts as reached once the user is logged in, the start panel is destroyed and
			// the achievement count has text.
			Run(() => GameMaster.IsLogin && Logic.startPanel == null && Logic.achieveCount.text.Length > 0);
		}

		[Fact]
		public void ANewPlayerGetsTheTutorialNamesThemselvesRegistersAndReachesHomeWithTheGrantedCoins()
		{
			Assert.True(GameMaster.IsProvisional);
			Send("MyPageLogic/startPanel", "OnClick");
			Engine.Frames(5);
			// Three clicks on next page through the carousel to the name step.
			for (int i = 0; i < 3; i++) Send("Tutorial_Home(Clone)/Carousel/nextButton", "OnPointerClick");
			var name = Object.FindObjectOfType<NameInput>();
			name.input.text = "shitbird";
			Send("Tutorial_Home(Clone)/Name/OK", "OnPointerClick");
			// A rejected name shows the ngContains warning in place of the normal view, and after
			// 61 frames the normal view returns.
			Assert.True(name.ngContains.activeSelf && !name.normal.activeSelf);
			Engine.Frames(61);
			Assert.True(name.normal.activeSelf && !name.ngContains.activeSelf);

			name.input.text = "Alice";
			Send("Tutorial_Home(Clone)/Name/OK", "OnPointerClick");
			// The greeting is the text key followed by the chosen name.
			Assert.Equal("tutorial_home_hello_Alice", GameObject.Find("Tutorial_Home(Clone)/Message/Hello_a").GetComponent<Text>().text);
			Send("Tutorial_Home(Clone)/Message/Next", "OnPointerClick");
			Send("Tutorial_Home(Clone)/Message/Next", "OnPointerClick");
			Run(() => GameMaster.Header.gameObject.activeSelf);
			Engine.Frames(30);

			Assert.Null(GameObject.Find("Tutorial_Home(Clone)"));
			Assert.True(GameMaster.IsRegistedUser() && GameMaster.IsLogin);
			Assert.Equal("Alice", GameMaster.Instance.CreatorName);
			Assert.Equal(10000, GameMaster.Coin);
			// The coins are formatted with a thousands separator, so 10000 reads "10,000".
			Assert.Equal("10,000", GameMaster.Header.lblCoin.text);
			// Only these requests are made, in this order: product list, register, login, item
			// query, achievement progress.
			Assert.Equal(new[] { "/files/product.json", "/users/register", "/users/login", "/items/dia", "/achievements/progress" }, Paths);
		}

		[Fact]
		public void ATutorialClosedWithoutTheNewApiGivesTheTouchBack()
		{
			GameMaster.Instance.NewAPI = false;
			Send("MyPageLogic/startPanel", "OnClick");
			Engine.Frames(5);
			for (int i = 0; i < 3; i++) Send("Tutorial_Home(Clone)/Carousel/nextButton", "OnPointerClick");
			Object.FindObjectOfType<NameInput>().input.text = "Alice";
			Send("Tutorial_Home(Clone)/Name/OK", "OnPointerClick");
			Send("Tutorial_Home(Clone)/Message/Next", "OnPointerClick");
			// After the first Next every UI camera is disabled, which blocks touches, and the
			// second Next enables them all again.
			Assert.DoesNotContain(Object.FindObjectsOfType<UICamera>(), c => c.enabled);
			Send("Tutorial_Home(Clone)/Message/Next", "OnPointerClick");
			Assert.True(Object.FindObjectsOfType<UICamera>().All(c => c.enabled));
		}

		[Fact]
		public void AnExistingPlayerTapsStartLogsInAndReachesHomeWithTheHeaderShowingCoinsStaminaAndBadges()
		{
			LogInFromTheTitle();
			var header = GameMaster.Header;
			Assert.True(header.gameObject.activeSelf);
			// "#,0" puts in thousands separators and no decimals.
			Assert.Equal(GameMaster.Coin.ToString("#,0"), header.lblCoin.text);
			// A fresh login shows full stamina: as many active icons as MaxStamina.
			Assert.Equal(Utilities.Jallerio.Config.MaxStamina, header.staminaUI.activeIconGrid.Cast<Transform>().Count(t => t.gameObject.activeSelf));
			Assert.Equal("2", header.lblPresentCount.text); // the register and login bonuses
			Assert.Equal("1", Logic.achieveCount.text);
			Assert.Contains("/users/login", Paths);
			Assert.Contains("/achievements/get", Paths);
		}

		[Fact]
		public void HomeAfterALoginShowsTheDailyBonusCardOnceADay()
		{
			Func<DailyBonusPanel[]> cards = () => Logic.UIRoot.GetComponentsInChildren<DailyBonusPanel>();
			LogInFromTheTitle();
			Engine.Frames(5); // the card sets its stamps 0.1 s after it opens
			// On the first day only the first stamp is on.
			Assert.Equal(new[] { true, false }, cards().Single().imgStamps.Take(2).Select(s => s.imgStamp.activeSelf));
			Engine.LoadScene("MyPage");
			Engine.Frames(5);
			// Reloading home on the same day shows no card.
			Assert.Empty(cards());

			Server.Age(1);
			GameMaster.IsLogin = false; // the app starts again the next day
			LogInFromTheTitle();
			Engine.Frames(5);
			// After the server ages by a day and the user logs in again, the second stamp is on as
			// well.
			Assert.Equal(new[] { true, true, false }, cards().Single().imgStamps.Take(3).Select(s => s.imgStamp.activeSelf));
		}

		[Fact]
		public void TheCharactersTextBoxStillHidesAfterATapWhileItIsShown()
		{
			LogInFromTheTitle(); // the greeting shows the box
			var box = Logic.favarite.textBox.GetComponent<TweenAlpha>();
			Assert.Equal(1f, box.to);
			Logic.favarite.OnClickCharacter();
			// Before the tap the box tween targets alpha 1. After the tap frames run until the
			// tween targets 0 and has stopped.
			Run(() => box.to == 0f && !box.enabled, 300);
		}

		[Fact]
		public void TheBannerCarouselShowsTheServersBannersPagesOnTheArrowsAroundTheEndsAndItsVideoBannerOffersTheAd()
		{
			// The tap comes before any banner has loaded, and the login must still go through.
			LogInFromTheTitle(() => Send("MyPageLogic/banner/bannerTexture", "OnClick")); // before the banners load
			var dots = Logic.banner.dotGrid.GetComponentsInChildren<Jallerio.Remake.UI.NewsBannerDot>();
			// The server gives two banners, so there are two dots.
			Assert.Equal(2, dots.Length);
			Func<bool[]> lit = () => dots.Select(d => d._enableGameObject.activeSelf).ToArray();
			Assert.Equal(new[] { true, false }, lit());
			Send("MyPageLogic/banner/rightArrow", "OnClick");
			Assert.Equal(new[] { false, true }, lit());
			Send("MyPageLogic/banner/rightArrow", "OnClick");
			// Going right from the last banner wraps back to the first, and going left from the
			// first wraps to the last.
			Assert.Equal(new[] { true, false }, lit());
			Send("MyPageLogic/banner/leftArrow", "OnClick");
			Assert.Equal(new[] { false, true }, lit());
			// The second banner's image has to be fetched before it can be tapped.
			Run(() => Server.Requests.Contains("GET /Banner/2.png"));
			Send("MyPageLogic/banner/bannerTexture", "OnClick"); // the second is a video ad
			Run(() => Object.FindObjectOfType<VideoRewardDialog>() != null, 30);
		}

		[Fact]
		public void HomeReloadingTheBannersStartsTheCarouselAgainAtTheFirst()
		{
			LogInFromTheTitle();
			var banner = GameMaster.Instance.slideBanner; // kept across the scenes
			Send("GameMaster/slideBanner/rightArrow", "OnClick");
			var old = banner.dotGrid.GetComponentsInChildren<Jallerio.Remake.UI.NewsBannerDot>();
			Engine.LoadScene("MyPage");
			// Reloading home destroys the old dots and builds two new ones.
			Run(() => old.All(d => d == null) && banner.dotGrid.transform.childCount == 2);
			Send("GameMaster/slideBanner/rightArrow", "OnClick");
			// One step right lights the second dot, which shows the carousel started again at the
			// first.
			Assert.Equal(new[] { false, true }, banner.dotGrid.GetComponentsInChildren<Jallerio.Remake.UI.NewsBannerDot>().Select(d => d._enableGameObject.activeSelf));
		}

		[Fact]
		public void EachMenuHandlerLoadsItsSceneOnlyOnceTheTitleIsGone()
		{
			Send("MyPageLogic/Menu/Shop", "OnClick");
			Engine.Frames(30);
			// Before login the Shop button leaves the scene on MyPage.
			Assert.Equal("MyPage", Application.loadedLevelName);

			LogInFromTheTitle();
			// Each entry is a button name and the scene it should load, separated by a space.
			foreach (var pair in new[] { "PlayTitle Select", "EditTitle Main", "Shop Shop", "Dictionary Book", "Missions Mission" }.Select(p => p.Split(' ')))
			{
				Send("MyPageLogic/Menu/" + pair[0], "OnClick");
				// Frames run until that scene is loaded and its fade has finished.
				Run(() => Application.loadedLevelName == pair[1] && !FadeManager.IsFading);
				Engine.LoadScene("MyPage");
				Engine.Frames(5);
				Assert.True(Logic.startPanel == null); // logged in: home straight away
			}
		}

		[Fact]
		public void TheHomeCharactersStandIdleOnlyWhenTheyStandStill()
		{
			var roots = Object.FindObjectOfType<HomeKaburinManager>().homeView.GetComponentsInChildren<Script_SpriteStudio_Root>();
			var last = roots.Select(r => r.transform.parent.position).ToArray();
			for (int frame = 0; frame < 2400; frame++) // a random move every 1.5 s may pick one still on its first walk
			{
				Engine.Frame();
				for (int i = 0; i < roots.Length; i++)
				{
					var now = roots[i].transform.parent.position;
					// A character passes only if it plays "Wait" while its parent's position is
					// unchanged since the previous frame.
					Assert.False(roots[i].NameAnimation == "Wait" && now != last[i], "idle while moving at frame " + frame);
					last[i] = now;
				}
			}
		}

		[Fact]
		public void TheCharactersWalkOutWhenOneEndsItsAppearanceAndTheNextSceneIsRequested()
		{
			LogInFromTheTitle();
			var home = Object.FindObjectOfType<HomeKaburinManager>();
			// Ending a character's appearance by hand must start the walk-out, which shows as a
			// fade within 30 frames.
			home.AwakeEnd(home.homeView.GetComponentInChildren<Script_SpriteStudio_Root>(), null);
			Run(() => FadeManager.IsFading, 30);
		}

		[Fact]
		public void OfflineModeGoesToSelectWithOfficialWorldsOnlyAndSendsNothing()
		{
			int sent = Server.Requests.Count;
			Send("MyPageLogic/startPanel/btnOffline", "OnClick");
			SearchManagement select = null;
			Run(() => (select = Object.FindObjectOfType<SearchManagement>()) != null && select.scrollView.grid.transform.childCount == 3);
			Assert.True(GameMaster.Instance.isOfflineMode && select.offlineLogo.activeSelf);
			Assert.False(select.newButton.gameObject.activeSelf);
			// Offline mode lists three official worlds, hides the new button and sends no request
			// at all.
			Assert.Equal(sent, Server.Requests.Count);
		}

		[Fact]
		public void TheBackKeyAsksToQuitAndItsOkQuits()
		{
			Input.Press(KeyCode.Escape);
			Engine.Frames(10);
			var dialog = Dialogs.Single();
			Assert.Equal("dialog_end_1", dialog.subject.text);
			// The last button of the quit dialog is its OK.
			dialog.gridButtonsContainer.GetComponentsInChildren<DefaultDialogButton>().Last().SendMessage("OnClick");
			Engine.Frames(10);
			Assert.True(Engine.QuitRequested);
		}

		[Fact]
		public void StaminaBelowTheMaximumRefillsOnePerPeriodAndTheCountdownSaysHowLong()
		{
			var gm = GameMaster.Instance;
			var header = GameMaster.Header;
			gm.Stamina = 3;
			gm.StaminaLastRecover = DateTime.Now.AddSeconds(-1200);
			Engine.Frames(31);
			Assert.Equal(3, gm.Stamina);
			// The period is 1800 s. With 1200 s gone and no point earned yet, about 600 s remain;
			// a few frames of time passing gives the 590–600 range.
			Assert.InRange(gm.RecoverTime, 590, 600);
			Assert.Equal(GameManager.ExchangeTimeScore(gm.RecoverTime, false), header.lblTime.text);
			Assert.True(header.NextRecoverGameObject.activeSelf);

			// two periods behind: one point a tick, each moving the last recovery on by one period
			var last = DateTime.Now.AddSeconds(-3601);
			gm.StaminaLastRecover = last;
			// A point is added on a tick that comes after 30 frames, and the next one 30 frames
			// later.
			Engine.Frames(30);
			Assert.Equal(4, gm.Stamina);
			Engine.Frames(30);
			Assert.Equal(5, gm.Stamina);
			// Two points earned move the last recovery on by 2 × 1800 = 3600 s.
			Assert.Equal(last.AddSeconds(3600), gm.StaminaLastRecover);
			Assert.Equal(5, header.staminaUI.activeIconGrid.Cast<Transform>().Count(t => t.gameObject.activeSelf));
			Assert.Equal(1, header.staminaUI.inactiveIconGrid.Cast<Transform>().Count(t => t.gameObject.activeSelf));

			// One more period gets stamina to the maximum, which clears the countdown text and
			// hides its object.
			gm.StaminaLastRecover = DateTime.Now.AddSeconds(-1801);
			Engine.Frames(60);
			Assert.Equal(Utilities.Jallerio.Config.MaxStamina, gm.Stamina);
			Assert.Equal("", header.lblTime.text);
			Assert.False(header.NextRecoverGameObject.activeSelf);
		}
	}
}
