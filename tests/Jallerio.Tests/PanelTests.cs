/*
 * Tests the home panels against a server filled through its HTTP API. The constructor starts the
 * app, registers three users with Post, makes them follow each other, then takes over the first
 * user on this device with its takeover code. It then shows the header and loads the item master.
 * Each test opens a panel and uses Run to wait for the rows that come from the server. ClickOk
 * confirms the gift dialog that claiming a present opens.
 */
using System;
using System.Linq;
using Jallerio.Host;
using Jallerio.Scripts.UI.Panel;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Jallerio.Tests
{
	public class PanelTests : Game
	{
		/// <summary>
		/// tokens[i] belongs to the user with id i + 1, which the follow calls rely on.
		/// </summary>
		readonly string[] tokens;

		/// <summary>
		/// Three players: the first (the one this device takes over) follows the second, the third follows the
		/// first and the second.
		/// </summary>
		public PanelTests()
		{
			GameMaster.IsLogin = false;
			Program.Start();
			Engine.Frames(70);
			// Post takes its fields as name and value pairs, here "datas" with "x".
			tokens = Enumerable.Range(0, 3).Select(_ => (string)Post("/users/register", "datas", "x")["access_token"]).ToArray();
			Follow(tokens[0], 2);
			Follow(tokens[2], 2);
			Follow(tokens[2], 1);

			var takeover = Object.FindObjectOfType<MyPageLogic>().panelTakeover;
			takeover.ShowPanel();
			var code = Server.TakeoverCode(1);
			// The takeover code comes as a pair: the code, then the password.
			takeover.inputCode.value = code[0];
			takeover.inputPassword.value = code[1];
			takeover.OnClickDone();
			// The takeover is done once its panel has hidden itself.
			Run(() => !takeover.gameObject.activeSelf);
			GameMaster.SetHeader(true); // as home shows it
			bool items = false;
			GameMaster.Header.GetItemMaster(() => items = true);
			// Frames run until the item master has loaded.
			Run(() => items);
		}

		void Follow(string token, int userId) => Post("/users/follow", "access_token", token, "user_id", userId.ToString(), "follow", "1");

		static void ClickOk()
		{
			DefaultDialog dialog = null;
			// Frames run until a default dialog is open, and the newest one is taken.
			Run(() => (dialog = DialogManager.Instance.dialogContainer.Select(d => d.GetComponent<DefaultDialog>()).LastOrDefault(d => d != null)) != null);
			Assert.Equal("gift_receiving_screen", dialog.body1.text);
			dialog.gridButtonsContainer.GetComponentInChildren<DefaultDialogButton>().SendMessage("OnClick");
		}

		static T[] Rows<T>(UIGrid grid) where T : Component => grid.GetComponentsInChildren<T>();

		[Fact]
		public void ProfileShowsTheNameTheFollowAndFollowerCountsAndTheWeeklyLikes()
		{
			var profile = Object.FindObjectOfType<NewMyPagePanel>();
			profile.Show();
			Run(() => profile._playerName.text != "");
			// The user follows one player and has one follower, has no likes this week and holds
			// rank 1.
			Assert.Equal(new[] { "Player1", "1", "1", "0", "1" },
				new[] { profile._playerName.text, profile._followNumber.text, profile._followerNumber.text, profile.weeklyLike.text, profile.rankLabel.text });
			// The week starts on Monday: (DayOfWeek + 6) % 7 counts the days since Monday, so
			// Sunday (0) gives 6 and Monday gives 0. The range ends at the next Monday.
			var begin = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
			Assert.Equal(begin.ToString("yyyy-MM-dd") + "~" + begin.AddDays(7).ToString("yyyy-MM-dd"), profile.rankDate.text);
		}

		[Fact]
		public void FollowListFromTheProfileShowsWhoThePlayerFollowsAndTheFollowerTabWhoFollowsThePlayer()
		{
			var profile = Object.FindObjectOfType<NewMyPagePanel>();
			profile.friendDetailButton.SendMessage("OnClick");
			var popup = profile.GetComponentsInChildren<FollowFollowerPopUp>().Last();
			Run(() => Rows<MyPageFollowingSelectItem>(popup.ScrollView).Length == 1);
			var row = Rows<MyPageFollowingSelectItem>(popup.ScrollView).Single();
			// Player2 has no stages and two followers.
			Assert.Equal(new[] { "Player2", "0", "2" }, new[] { row.lblName.text, row.lblStageCount.text, row.lblFollowCount.text });

			popup.FollowerButton.SendMessage("OnClick");
			Run(() => Rows<MyPageFollowingSelectItem>(popup.ScrollView).Any(r => r.IsFollower));
			Assert.Equal("Player3", Rows<MyPageFollowingSelectItem>(popup.ScrollView).Single().lblName.text);

			popup.closeButton.SendMessage("OnClick");
			Engine.Frame();
			// Closing destroys the popup one frame later.
			Assert.True(popup == null);
		}

		[Fact]
		public void CreatorRankingShowsRankOneFirstInYellowAndOutOfRankingForRankZero()
		{
			var ranking = Object.FindObjectOfType<CreatorRankingPanel>();
			ranking.Show();
			Run(() => Rows<CreatorRankingItem>(ranking.gridContents).Length == 2);
			var rows = Rows<CreatorRankingItem>(ranking.gridContents);
			// Rank 1 shows in yellow colour tags with an outline: Player2 with two followers. A
			// rank reads as its number followed by the suffix key.
			Assert.Equal(new[] { "[FFFF00]1Ranking_Suffix[-]", "[FFFF00]Player2[-]", "2" }, new[] { rows[0].lblRank.text, rows[0].lblUserName.text, rows[0].lblFollower.text });
			Assert.Equal(UILabel.Effect.Outline, rows[0].lblUserName.effectStyle);
			Assert.Equal(new[] { "2Ranking_Suffix", "[000000]Player1[-]" }, new[] { rows[1].lblRank.text, rows[1].lblUserName.text });
			Assert.Equal("2Ranking_Suffix", ranking.lblCurrentRankings.text);
			// Besides the two rows, only the template item exists.
			Assert.Equal(rows.Length + 1, Object.FindObjectsOfType<CreatorRankingItem>().Length); // the rows and the template only

			ranking.btnSwitches[1].SendMessage("OnClick");
			Run(() => ranking.lblCurrentRankings.text == "Zeni_Weekly_Ranking_Out");
			Engine.Frame();
			Assert.Empty(Rows<CreatorRankingItem>(ranking.gridContents));
			// On the second list the user has rank 0, so it shows the out-of-ranking key, an empty
			// list and a grey button.
			Assert.Equal(Color.grey, ranking.btnSwitches[1].defaultColor);
		}

		[Fact]
		public void NoticesShowTheNewsWithReadFlagsKeptAfterARestartAndALogOfTheLastSevenDays()
		{
			var notices = Object.FindObjectOfType<NoticePanel>();
			notices.Show();
			Run(() => Rows<NoticeItem>(notices.gridContents).Length == 2);
			var news = Rows<NoticeItem>(notices.gridContents);
			Assert.Equal(new[] { "Ranking", "Welcome" }, news.Select(n => n.lblTitle.text));
			// "new" is "1" for unread news.
			Assert.Equal(new[] { "1", "1" }, news.Select(n => n.NoticeData["new"]));
			news[1].OnClickNotice();
			Assert.True(notices.noticeDetailPanel.gameObject.activeSelf);
			Assert.Equal("Welcome", notices.noticeDetailPanel.subjectLabel.text);
			// Opening a notice clears the header's notice badge.
			Assert.False(GameMaster.Header.Notice.badge.activeSelf);

			Program.Stop();
			Engine.Reset();
			Program.Start();
			Engine.Frames(70);
			notices = Object.FindObjectOfType<NoticePanel>();
			notices.Show();
			Run(() => Rows<NoticeItem>(notices.gridContents).Length == 2);
			// After a restart Welcome is still read ("0"), while Ranking stays unread.
			Assert.Equal(new[] { "1", "0" }, Rows<NoticeItem>(notices.gridContents).Select(n => n.NoticeData["new"]));

			Server.Age(8);
			// After 8 days the older log entries fall out of the 7-day window, so this new follow
			// is the only entry.
			Follow(tokens[1], 1);
			notices.ShowLog();
			Run(() => Rows<LogItem>(notices.gridContents).Length > 0);
			Engine.Frames(10);
			var log = Rows<LogItem>(notices.gridContents).Single();
			Assert.Equal(new[] { "0分前", "Log_Follower_Done" }, new[] { log.lblDate.text, log.lblTitle.text });
			// No log row is left without a parent.
			Assert.DoesNotContain(Object.FindObjectsOfType<LogItem>(), l => l.transform.parent == null);
		}

		[Fact]
		public void TheNewsAndTheLogFillTheListOnlyWhileTheirTabIsOpen()
		{
			var notices = Object.FindObjectOfType<NoticePanel>();
			notices.Show();
			notices.ShowLog(); // before the news has come
			Run(() => Rows<LogItem>(notices.gridContents).Length == 2);
			Engine.Frames(10);
			// The news that arrives after the switch to the log adds no rows.
			Assert.Empty(Rows<NoticeItem>(notices.gridContents));

			notices.ShowLog();
			notices.Show(); // before the log has come
			Run(() => Rows<NoticeItem>(notices.gridContents).Length == 2);
			Engine.Frames(30);
			// The same holds the other way round: the late log adds no rows to the news list.
			Assert.Empty(Rows<LogItem>(notices.gridContents));
		}

		[Fact]
		public void ClaimingOnePresentAndThenAllEmptiesTheBoxAndTheCoinsRise()
		{
			var box = GameMaster.Header.presentPanel;
			GameMaster.Header.OnClickPresent();
			Run(() => Rows<PresentItem>(box.gridContents).Length == 2);
			Assert.Equal(new[] { "NewRegisterBonus", "LoginBonus1" }, Rows<PresentItem>(box.gridContents).Select(r => r.lblTitle.text));
			Assert.Equal("Coin", Rows<PresentItem>(box.gridContents)[0].lblName.text);
			Assert.Equal(0, GameMaster.Coin);

			Rows<PresentItem>(box.gridContents)[0].btnGet.SendMessage("OnClick");
			ClickOk();
			// Claiming the first present gives 300 coins. Claiming all then adds 100, for 400 in
			// total.
			Run(() => GameMaster.Coin == 300 && Rows<PresentItem>(box.gridContents).Length == 1);

			box.OnClickAllPresent();
			ClickOk();
			Run(() => GameMaster.Coin == 400 && Rows<PresentItem>(box.gridContents).Length == 0);
			// Apart from the two claims, only one achievement progress request is sent, and it
			// comes between them.
			Assert.Equal(new[] { "/boxes/get [access_token, present_ids]", "/achievements/progress [datas]", "/boxes/get [access_token, present_ids]" },
				Server.Requests.Select(r => r.Substring(r.IndexOf(' ') + 1)).Where(r => r.StartsWith("/boxes/get") || r.StartsWith("/achievements")));
		}

		[Fact]
		public void DailyBonusCardStampsTheLoginDayOncePerDay()
		{
			var card = Object.Instantiate(Object.FindObjectOfType<MyPageLogic>().DailyBonusPanelPref);
			// ShowDay is true while the card is still to be shown today, and it turns false once
			// the card has been shown.
			Assert.True(DailyBonusPanel.ShowDay());
			card.Show();
			Engine.Frames(5);
			Assert.Equal(new[] { true, false, false, false, false, false, false }, card.imgStamps.Select(s => s.imgStamp.activeSelf));
			// Today's stamp is animated with its scale tween.
			Assert.True(card.imgStamps[0].imgStamp.GetComponent<TweenScale>().enabled);
			Assert.False(DailyBonusPanel.ShowDay());

			Server.Age(1);
			LogIn();
			Assert.True(DailyBonusPanel.ShowDay());
			card.Show();
			Engine.Frames(5);
			Assert.Equal(new[] { true, true, false, false, false, false, false }, card.imgStamps.Select(s => s.imgStamp.activeSelf));
			Assert.True(card.imgStamps[1].imgStamp.GetComponent<TweenScale>().enabled);
		}

		[Fact]
		public void DailyBonusDayIsTheStreakWithinItsWeekAndNoStreakShowsNoCard()
		{
			// Each case pairs a streak with the day expected: day = ((n − 1) % 7) + 1, so 8 gives
			// 1 and 14 gives 7. An empty streak or 0 shows no card.
			foreach (var (days, day) in new[] { ("", 0), ("0", 0), ("8", 1), ("14", 7) })
			{
				GameMaster.Instance.UserData["login_serial_days"] = days;
				// The stored key is cleared in each case, so only the streak value decides.
				PlayerPrefs.DeleteKey("ShowLoginBonusKey");
				Assert.Equal(day > 0, DailyBonusPanel.ShowDay());
				if (day > 0) Assert.Equal(day, DailyBonusPanel.ShowDayIndex);
			}
		}
	}
}
