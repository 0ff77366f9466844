/*
 * Plays an uploaded one-stage world to its goal against a local GameServer and checks the
 * WorldClear scene that follows. Each test starts its own server, points the program at it, and
 * keeps the server's log and the request lines it received. Clear drives one play: it fetches the
 * world's detail, optionally waits or acts mid-play, touches the goal and waits for the result
 * screen. The tests read the result through WorldClearLogic and count POSTs per path to check the
 * coins and badges, the clear report, like, report and follow, the rewarded video, and the offline
 * panel for official worlds.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using Jallerio.Host;
using Jallerio.Remake.StageSelect;
using UniRx;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using GameServer = Jallerio.Server.GameServer;
using static Jallerio.Tests.StageTests;

namespace Jallerio.Tests
{
	public class WorldClearTests : Game
	{
		// One stage: two coins and the goal. Player 2 uploads it (world 1) after player 1, on this device, has logged in.
		const string World = "{\"id\":\"1\",\"user_id\":\"2\",\"name\":\"World\",\"StageDatas\":["
			+ "{\"name\":\"1\",\"time\":300,\"start_x\":2,\"start_y\":3,\"data\":\"0,8,8,0,9\\n1,1,1,1,1\"}]}";

		readonly StringWriter log = new StringWriter();
		readonly GameServer server;

		public WorldClearTests()
		{
			// Port 0 is passed and the port actually used is read back from server.Port. The log
			// is wrapped with TextWriter.Synchronized so the server's writes and the tests'
			// log.ToString() go through one lock.
			server = GameServer.Start(0, TextWriter.Synchronized(log));
			Program.PointAt("127.0.0.1:" + server.Port);
		}

		public override void Dispose()
		{
			server.Dispose();
			base.Dispose();
		}

		static WorldClearLogic Result => Object.FindObjectOfType<WorldClearLogic>();

		/// <summary>
		/// The trailing space stops a path from also matching longer paths that share its prefix;
		/// request lines look like "POST /games/clear [fields]".
		/// </summary>
		int Sent(string path) => server.Requests.Count(r => r.StartsWith("POST " + path + " "));

		void Upload()
		{
			// The upload is authorised with the access token returned by registration.
			var answer = Post(server, "/users/register", "datas", "x");
			Post(server, "/games/upload", "access_token", (string)answer["access_token"], "name", "World", "games", World);
		}

		/// <summary>The world's detail from the server, as Select fetches it before a play.</summary>
		static void Detail()
		{
			bool fetched = false;
			WorldDetailPanel.FetchGameDetailList("1", _ => fetched = true);
			Run(() => fetched);
		}

		/// <summary>Plays the world as PlayUser (the first time from the start of the program), waits, reaches the goal, and waits for the result to settle.</summary>
		void Clear(bool first = true, int wait = 0, System.Action playing = null)
		{
			// Only the first play goes through StageTests.Play, which is handed Upload; later
			// plays reuse the running program.
			if (first) Play(GameMode.PlayUser, false, World, Upload);
			else Program.Play(World, GameMode.PlayUser);
			Detail();
			Run(() => Object.FindObjectOfType<StageLogic>() != null && Started());
			playing?.Invoke();
			Engine.Frames(wait);
			// Touching the goal object with the player's body is what ends the stage.
			Physics2D.Contact(GameObject.Find("StageContainer/9").GetComponent<Collider2D>(), Body);
			Run(() => Application.loadedLevelName == "WorldClear");
			// Official worlds hide the result UI (see the last test), so the footer and return
			// button are awaited only for other content.
			if (SearchManagementPrefs.LastSearchContent != StageSearchApi.SearchContentEnum.Official)
				Run(() => Result.footer.activeSelf && Result.btnReturn.GetComponent<Collider>().enabled);
		}

		[Fact]
		public void TheClearSendsTheStageTheTimeAndTheEnemiesKilled()
		{
			// An enemy named Usagi is spawned and damaged mid-play, which produces the "Usagi=1"
			// in the log. The 30-frame wait is what the 00:01.0 reading below reflects.
			Clear(wait: 30, playing: () => Engine.Activate(Engine.NewSceneObject("Usagi", typeof(Rigidbody2D), typeof(EnemyBase))).GetComponent<EnemyBase>().Damage());
			// The server's log line carries an extra "00:" ahead of the label's own time text.
			Assert.Contains("user 1 cleared game 1 at stage 1 in 00:" + Result.lblClearTime.text + ", enemies killed: Usagi=1", log.ToString());
			Assert.Contains("POST /games/clear [access_token, game_id, stage_no, playlog_id, drop_item, value, getcoins, getzenis, first_clear, cleartime, killer_enemy]", server.Requests);
			Assert.Equal("00:01.0", Result.lblClearTime.text.Substring(0, 7));
		}

		[Fact]
		public void TheCoinsAreTheStageCoinsWithTheFirstPlayBestTimeAndFirstClearBonuses()
		{
			int coins = 0;
			// Each check waits for the count to settle, compares the coin gain since the previous
			// check, reads the badges in the order first play, best time, first clear, and expects
			// the stage coins alone, x100, on the label.
			System.Action<int, bool[]> check = (added, badges) =>
			{
				Engine.Frames(60);
				Assert.Equal(coins + added, GameMaster.Coin);
				Assert.Equal(badges, new[] { Result.firstPlay.activeSelf, Result.bestTime.activeSelf, Result.firstClear.activeSelf });
				Assert.Equal("x100", Result.lblCoinCount.label.text);
				coins = GameMaster.Coin;
			};
			// the first play of all, slow: 100 for the stage (two coins taken, so the floor), 100 each for the first play,
			// the best time and the first clear, then the server's first clear coins (one play: 100)
			Clear(wait: 90);
			check(500, new[] { true, true, true });
			// faster: a new best time
			Clear(false);
			check(200, new[] { false, true, false });
			// slower again: the stage coins alone
			Clear(false, 90);
			check(100, new[] { false, false, false });
			// Each clear posts exactly once.
			Assert.Equal(3, Sent("/games/clear"));

			// the count sends as it ends, for what waits on it
			bool counted = false;
			// The tween counts from 100 to 200 over half a second and emits only when it ends,
			// leaving "x200".
			Result.lblCoinCount.PlayTweenAsync("x{0}", 0.5f, 100, 200).Subscribe(_ => counted = true);
			Run(() => counted);
			Assert.Equal("x200", Result.lblCoinCount.label.text);
		}

		[Fact]
		public void TheTweenTimerGoesFromItsStartToItsEndOverItsDuration()
		{
			var values = new List<float>();
			ObservableTween.Timer(0.5f, 2, 4).Subscribe(values.Add);
			Engine.Frames(20);
			Assert.Equal(2f, values.First());
			Assert.Equal(4f, values.Last());
			Assert.All(values, v => Assert.InRange(v, 2f, 4f));
		}

		[Fact]
		public void LikeReportAndFollowReachTheServerOnce()
		{
			Clear();
			Assert.True(Result.userFollowFrame.activeSelf && Result.btnFollow.gameObject.activeSelf);
			Assert.Equal("0", Result.lblFollow.text);
			// Each button is pressed twice, yet follow reads 1 and the server sees one request
			// each, so a repeated press neither sends again nor undoes the first.
			for (int i = 0; i < 2; i++)
			{
				Result.btnLike.SendMessage("OnClick");
				Result.btnFollow.SendMessage("OnClick");
				Engine.Frames(10);
			}
			Assert.Equal("1", Result.lblFollow.text);
			Assert.True(Result.likeGlobe.activeSelf);
			Assert.Equal(Color.white, Result.btnFollow.defaultColor);

			for (int i = 0; i < 2; i++)
			{
				Result.btnBad.SendMessage("OnClick");
				Engine.Frames(10);
				// The last DefaultDialog in the container is confirmed by pressing its last
				// button; the null check lets a round with no dialog open pass through.
				var confirm = DialogManager.Instance.dialogContainer.Select(d => d.GetComponent<DefaultDialog>()).LastOrDefault(d => d != null);
				confirm?.gridButtonsContainer.GetComponentsInChildren<DefaultDialogButton>().Last().SendMessage("OnClick");
				Engine.Frames(90);
			}
			Assert.False(Result.btnBad.GetComponent<Collider>().enabled);
			Assert.Equal(new[] { 1, 1, 1 }, new[] { Sent("/games/like"), Sent("/games/bad"), Sent("/users/follow") });
		}

		[Fact]
		public void TheVideoAddsTheCoinsTimesTheRateLessOneOnlyWhenTheAdRewards()
		{
			Clear();
			Engine.Frames(60);
			int coins = GameMaster.Coin;
			var kanban = Result.kanbanKaburin;
			kanban.button.SendMessage("OnClick");
			Engine.Frames(60);
			// Without a reward the tap changes nothing and the button stays.
			Assert.Equal(coins, GameMaster.Coin);
			Assert.True(kanban.button.gameObject.activeSelf);

			RewardBasedVideoAd.Instance.RewardNextShow(new Reward());
			kanban.button.SendMessage("OnClick");
			Run(() => !kanban.button.gameObject.activeSelf);
			Engine.Frames(60);
			// The stage's 100 coins times a rate of 2, less one, adds 100, and the label shows
			// x200.
			Assert.Equal(coins + 100 * (2 - 1), GameMaster.Coin);
			Assert.Equal("x200", Result.lblCoinCount.label.text);
		}

		[Fact]
		public void AnOfficialWorldShowsTheOfflinePanelSendsNothingAndATapLeadsToSelect()
		{
			// This is set before Clear so that Clear skips waiting on the hidden footer.
			SearchManagementPrefs.UpdateSearchContent(StageSearchApi.SearchContentEnum.Official);
			Clear();
			Engine.Frames(90);
			Assert.True(Result.Offline.activeSelf && Result.lblTitle.transform.parent.gameObject.activeSelf);
			Assert.False(Result.UIParent.activeSelf);
			Input.Press(KeyCode.Mouse0);
			Run(() => Application.loadedLevelName == "Select");
			// Neither the clear nor the achievement progress is posted for an official world.
			Assert.Equal(0, Sent("/games/clear") + Sent("/achievements/progress"));
		}
	}
}
