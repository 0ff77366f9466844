/*
 * Tests sound, options, ads, the web view and the share dialog from a started game. StartGame runs
 * the start up to MyPage and waits for Remote Config defaults and the title voice, and StartOnline
 * adds a login. Output redirects Console.Out while an action runs and returns what was written.
 * Ad, analytics, web-view and URL calls announce themselves in that text, which is how the tests
 * detect them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GoogleMobileAds.Api;
using Jallerio.Host;
using UniRx;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Jallerio.Tests
{
	public class SoundAdsTests : Game
	{
		/// <summary>The start up to MyPage, then frames until Remote Config has set its defaults (its SDK answers off the main thread) and the title call has ended.</summary>
		static void StartGame()
		{
			Program.Start();
			Engine.Frames(70);
			// The loop is capped at 200 frames, and the 5 ms sleeps give the answer from another
			// thread time to arrive. A count still 0 at the cap just ends the wait.
			for (int i = 0; i < 200 && RemoteConfig.VideoKanbanKaburinAdsPerCooldown() == 0; i++)
			{
				Engine.Frame();
				Thread.Sleep(5);
			}
			// Waits for the title voice to end so that later sound checks start from a quiet
			// state.
			Run(() => !SoundManager.IsPlayingVoice());
		}

		/// <summary>The start, logged in to the stand-in server as a new user.</summary>
		static void StartOnline()
		{
			StartGame();
			LogIn();
		}

		static string Output(Action run)
		{
			// The console writer is restored in finally, so an assertion that fails inside run
			// does not leave the output redirected.
			var console = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try { run(); }
			finally { Console.SetOut(console); }
			return output.ToString();
		}

		[Fact]
		public void PlayBGMPlaysTheClipOfTheLogicalNameAndFadesOverToAnother()
		{
			StartGame();
			SoundManager.Loading(true);
			// The first AudioSource on GameMaster is the one the BGM checks read.
			var bgm = GameObject.Find("GameMaster").GetComponents<AudioSource>()[0];
			Assert.True(bgm.isPlaying); // the title's
			Assert.Equal("bgm_out_001", bgm.clip.name);

			// Neither of these names changes the title clip within 5 frames.
			SoundManager.PlayBGM("Menu");
			SoundManager.PlayBGM("boss");
			Engine.Frames(5);
			Assert.Equal("bgm_out_001", bgm.clip.name);

			// Home still plays the old clip after 5 frames and has faded over to bgm_out_002 after
			// 30 more.
			SoundManager.PlayBGM("Home");
			Engine.Frames(5);
			Assert.Equal("bgm_out_001", bgm.clip.name);
			Engine.Frames(30);
			Assert.True(bgm.isPlaying);
			Assert.Equal("bgm_out_002", bgm.clip.name);

			// stopped during a fade, the next track plays on
			SoundManager.PlayBGM("Shop");
			Engine.Frames(5);
			SoundManager.StopBGM();
			SoundManager.PlayBGM("Gacha");
			Engine.Frames(30);
			Assert.True(bgm.isPlaying);
			Assert.Equal("bgm_out_005", bgm.clip.name);
		}

		[Fact]
		public void OptionsAreKeptAndReadBackAfterARestart()
		{
			StartGame();
			var panel = UnityEngine.Object.FindObjectOfType<OptionsSettingPanel>();
			// The chosen values are BGM 0.2, SE 0.3, range button 1 and size button 0.
			panel.sliderBGM.value = 0.2f;
			panel.sliderSE.value = 0.3f;
			panel.gridRange.GetChild(1).SendMessage("OnClick");
			panel.gridSize.GetChild(0).SendMessage("OnClick");
			// Stopping, resetting the engine and starting again means the values below can only
			// come from what was kept.
			Program.Stop();

			Engine.Reset();
			StartGame();
			panel = UnityEngine.Object.FindObjectOfType<OptionsSettingPanel>();
			panel.Show();
			Engine.Frame();
			Assert.Equal(0.2f, panel.sliderBGM.value);
			Assert.Equal(0.3f, panel.sliderSE.value);
			// The BGM source's volume follows the kept slider value of 0.2.
			Assert.Equal(0.2f, GameObject.Find("GameMaster").GetComponents<AudioSource>()[0].volume);
			// The size button that was chosen is shown disabled.
			Assert.False(panel.gridSize.GetChild(0).GetComponent<UIButton>().isEnabled);

			// a small pad with the large range: the right and attack buttons move apart, unscaled
			Program.Play("{\"name\":\"W\",\"StageDatas\":[{\"time\":90,\"start_x\":1,\"start_y\":2,\"data\":\"0,9\\n1,1\"}]}", GameMode.PlayUser);
			Run(() => UnityEngine.Object.FindObjectOfType<InputController>() != null);
			Engine.Frame();
			var pad = UnityEngine.Object.FindObjectOfType<InputController>();
			// The right button is anchored 20 from the left and keeps a scale of one.
			Assert.Equal(20, pad.rightButton.GetComponent<UISprite>().leftAnchor.absolute);
			Assert.Equal(Vector3.one, pad.rightButton.transform.localScale);
		}

		[Fact]
		public void ARewardedVideoThroughItsDialogPaysOnlyWhenTheAdReportsAReward()
		{
			StartOnline();

			Reward Watch(bool ok)
			{
				Reward paid = null;
				bool done = false;
				var dialog = VideoRewardDialog.Create(0, "ad_001_Agira", "video_kanban_ok", "video_kanban_cancel");
				// SingleOrDefault turns a show that ends without a reward into null, and the
				// subscription records the result and marks it done.
				VideoAd.ShowAsync(VideoAdConfig.Ads.LoadHome(), dialog).SingleOrDefault().Subscribe(r => { paid = r; done = true; });
				// Forty frames let the dialog open before one of its buttons is clicked.
				Engine.Frames(40);
				(ok ? dialog.okButton : dialog.cancelButton).SendMessage("OnClick");
				Run(() => done);
				return paid;
			}

			// No reward is queued, so watching pays nothing.
			Assert.Null(Watch(true));
			RewardBasedVideoAd.Instance.RewardNextShow(new Reward());
			// A cancel does not show the ad, so the reward queued above stays for the next watch,
			// which then pays.
			Assert.Null(Watch(false));
			string log = Output(() => Assert.NotNull(Watch(true)));
			Assert.Contains("FirebaseAnalytics.LogEvent: video_kanban_ok", log);
			// The paid watch sends exactly one achievement progress request.
			Assert.Single(Server.Requests, r => r == "POST /achievements/progress [datas]");
			// The listener volume is back at 1 and no dialog remains afterwards.
			Assert.Equal(1f, AudioListener.volume);
			Assert.Empty(DialogManager.Instance.dialogContainer);
		}

		[Fact]
		public void TheVideoCooldownRefusesAViewPastItsCountUntilItsTimePasses()
		{
			StartGame();
			// The count key, the time key, the cooldown minutes and the count per cooldown all
			// come from the arguments, so each new timer reads the kept state.
			VideoAdCooldownTimer Timer() => new VideoAdCooldownTimer("videocd_kanbankaburin_count", "videocd_kanbanKaburin_time",
				TimeSpan.FromMinutes(RemoteConfig.VideoKanbanKaburinCooldownMinutes()), RemoteConfig.VideoKanbanKaburinAdsPerCooldown());
			var timer = Timer();
			// Four views use up the allowance, so none remain.
			for (int i = 0; i < 4; i++) timer.OnWatched();
			Engine.Frames(3);
			Assert.False(timer.CanWatch);
			Assert.Equal(0, timer.AvailableCount);
			timer.Dispose();

			// A last time 59 minutes ago is still inside the cooldown, and 61 minutes ago (below)
			// is past it.
			PlayerPrefsEx.SetNullableDateTime("videocd_kanbanKaburin_time", DateTime.UtcNow.AddMinutes(-59));
			timer = Timer();
			Engine.Frames(3);
			Assert.False(timer.CanWatch);
			timer.Dispose();

			PlayerPrefsEx.SetNullableDateTime("videocd_kanbanKaburin_time", DateTime.UtcNow.AddMinutes(-61));
			timer = Timer();
			Engine.Frames(3);
			Assert.Equal(3, timer.AvailableCount);
			// Once the cooldown has passed, the last time is reset to about now.
			Assert.True(timer.LastTime > DateTime.UtcNow.AddMinutes(-2));
			timer.Dispose();
		}

		[Fact]
		public void TheGameClearInterstitialShowsOnTheThirdSceneChangeOnlyAndAFailedLoadStillChangesTheScene()
		{
			StartGame();
			var shown = new List<int>();
			int completed = 0;
			for (int change = 1; change <= 6; change++)
			{
				// Only the sixth change fails its ad load.
				if (change == 6) InterstitialAd.FailNextLoad("no fill");
				string log = Output(() =>
				{
					SceneHelper.LoadScene("MyPage", 0.3f, () => completed++, AdConfig.Interstitial.GameClear());
					Engine.Frames(30);
				});
				// A change counts as shown when the captured output holds the interstitial's Show
				// call.
				if (log.Contains("InterstitialAd.Show")) shown.Add(change);
			}
			// Only the third change shows the ad, and every change, including the failed one,
			// still runs its completion: 6 in all.
			Assert.Equal(new[] { 3 }, shown);
			Assert.Equal(6, completed);
		}

		[Fact]
		public void TheTokushoPageOpensInAWebViewAndAnOpenUrlMessageGoesToTheBrowser()
		{
			StartGame();
			// The button is built as a new scene object and given one frame before it is clicked.
			var tokusho = Engine.Activate(Engine.NewSceneObject("TokushoButton", typeof(TokushoButton))).GetComponent<TokushoButton>();
			Engine.Frame();
			string log = Output(() =>
			{
				tokusho.button.SendMessage("OnClick");
				Engine.Frames(3);
			});
			Assert.Contains("UniWebView.Load: " + S3Urls.Tokusho(), log);
			var webView = UnityEngine.Object.FindObjectOfType<UniWebView>();
			Assert.True(webView.GetComponent<WebViewPanel>().btnClose.gameObject.activeSelf);

			log = Output(() =>
			{
				// The open_url message carries its target URL escaped, and the output shows it
				// passed to Application.OpenURL.
				webView.SendMessage("ReceivedMessage", "uniwebview://open_url?url=" + Uri.EscapeDataString("https://example.org/law.html"));
				Engine.Frames(2);
			});
			Assert.Contains("Application.OpenURL: https://example.org/law.html", log);
			// The web view has been destroyed, which Unity's overloaded equality reports as null.
			Assert.True(webView == null);
		}

		[Fact]
		public void DialogShareLikeAndReportCallTheirServerPathsAndAReportedWorldIsNotReportedAgain()
		{
			StartOnline();
			string gameId = null;
			// The world's game_id comes from the upload answer, and the run waits for it before
			// the share dialog uses it.
			ObservableApis.RequestWithAccessToken("/games/upload", new Dictionary<string, string> { { "name", "World" }, { "games", "[]" } }, GameMaster.Instance)
				.Subscribe(r => gameId = r.GetString("game_id"));
			Run(() => gameId != null);
			WorldManager.SetWorldData(new WorldData { id = gameId, name = "World", user_id = "2" });
			var share = Engine.Activate(Engine.NewSceneObject("DialogShare", typeof(DialogShare))).GetComponent<DialogShare>();
			share.Show();
			Engine.Frames(10);

			share.btnFavorite.SendMessage("OnClick");
			// The like request sets the world's favorite flag to "1" and the button's title to the
			// done text.
			Run(() => WorldManager.GetWorldData().favorite == "1");
			Assert.Equal("Share_Text_Favorite_Done", share.btnFavorite.lblButtonTitle.text);
			// Resetting favorite to "0" and showing the dialog again brings back the plain title.
			WorldManager.SetWorldData(new WorldData { id = gameId, name = "World", user_id = "2", favorite = "0" });
			share.Show();
			Assert.Equal("Share_Text_Favorite", share.btnFavorite.lblButtonTitle.text);

			share.btnBad.SendMessage("OnClick");
			Engine.Frames(10);
			var confirm = DialogManager.Instance.dialogContainer.Last().GetComponent<DefaultDialog>();
			Assert.Equal("Report_Conf_Title", confirm.subject.text);
			// The last button of the confirmation sends the report.
			confirm.gridButtonsContainer.GetComponentsInChildren<DefaultDialogButton>().Last().SendMessage("OnClick");
			Run(() => WorldManager.GetWorldData().bad == "1");
			// A second report on a world already marked bad sends nothing and shows the
			// already-reported message.
			share.btnBad.SendMessage("OnClick");
			Engine.Frames(10);

			// Exactly one like and one bad request were sent.
			Assert.Equal(new[] { "POST /games/like [access_token, game_id]", "POST /games/bad [access_token, game_id]" },
				Server.Requests.Where(r => r.Contains("/games/like") || r.Contains("/games/bad")));
			Assert.Equal("DialogMessage_AlreadyBad", DialogManager.Instance.dialogContainer.Last().GetComponent<DefaultDialog>().body1.text);
		}
	}
}
