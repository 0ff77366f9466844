/*
 * Plays worlds in the Level scene and checks GameManager's lives, coins, times and stage flow.
 * Play starts the program, fills ItemList with nine free items, sets offline mode, logs in and
 * runs the online step when online, then starts the world through Program.Play and waits for
 * StageLogic. Die, Retry and Started drive the failure panel and the start from the loading panel.
 * The tests cover the goal and world clear, items, retries, video continues, a skin purchase and
 * the shadow.
 */
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using Jallerio.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Jallerio.Tests
{
	public class StageTests : Game
	{
		// Two stages: coins at (1,1) and (2,1), the goal at (4,1), blocks below.
		const string World = "{\"id\":\"101\",\"name\":\"World\",\"StageDatas\":["
			+ "{\"name\":\"1\",\"time\":300,\"start_x\":2,\"start_y\":3,\"data\":\"0,8,8,0,9\\n1,1,1,1,1\"},"
			+ "{\"name\":\"2\",\"time\":90,\"start_x\":2,\"start_y\":3,\"data\":\"0,8,0,9\\n1,1,1,1\"}]}";

		/// <summary>The start up to MyPage, the item list as the server gives it (the nine characters), then a world played as the Select scene starts it (online: after the login and what online does).</summary>
		internal static void Play(GameMode mode, bool offline = true, string world = World, System.Action online = null)
		{
			Program.Start();
			Run(() => Application.loadedLevelName == "MyPage" && !FadeManager.IsFading);
			// The nine items have ids 1001 to 1009, category "7", and zero for every cost.
			for (int i = 0; i < 9; i++)
			{
				string id = (1001 + i).ToString();
				GameMaster.Instance.ItemList[id] = new Dictionary<string, object> { { "id", id }, { "item_id", id }, { "category_id", "7" }, { "parts_key", id },
					{ "cost_coin", "0" }, { "buy_coin", "0" }, { "buy_dia", "0" }, { "sort", id }, { "max_size", "1" }, { "is_show", "1" } };
			}
			// The mode is set before Program.Play so the stage starts offline or online.
			GameMaster.Instance.isOfflineMode = offline;
			if (!offline)
			{
				LogIn();
				online?.Invoke();
			}
			Program.Play(world, mode);
			Run(() => Stage != null);
			// One frame after StageLogic appears lets the stage finish its start before the tests
			// act.
			Engine.Frame();
		}

		/// <summary>Jump on the loading panel (online) starts the stage, as a pad's jump does.</summary>
		internal static bool Started()
		{
			// Used as a Run predicate, so jump is pressed again on every poll until the stage is
			// playing.
			Input.Press(KeyCode.Space);
			return GameManager.IsPlaying();
		}

		static StageLogic Stage => Object.FindObjectOfType<StageLogic>();
		internal static PlayerControl Player => GameObject.FindWithTag("Player").GetComponent<PlayerControl>();
		internal static Collider2D Body => Player.playerBody.bodyCollider;
		static StageFailurePanel Failure => Stage.resultPanel.failurePanel;

		internal static void Click(DefaultDialog dialog, string title)
			=> dialog.gridButtonsContainer.GetComponentsInChildren<DefaultDialogButton>().First(b => b.lblButtonTitle.text == title).SendMessage("OnClick");

		/// <summary>A death (as a hit with the last HP or the timer at 0 ends in), then the frames until the result shows.</summary>
		static void Die()
		{
			Player.Death();
			// Waits until the failure panel shows with either its retry button or its centered
			// give-up button.
			Run(() => Failure.gameObject.activeSelf && Failure.okButton.gameObject.activeSelf | Failure.cancelButtonCenter.gameObject.activeSelf);
		}

		static void Retry(int lives)
		{
			// The retry button restarts the stage, and the wait requires the expected remaining
			// lives and the panel gone.
			Failure.okButton.SendMessage("OnClick");
			Run(() => Started() && GameManager.InstanceReference.Lives == lives && !Failure.gameObject.activeSelf);
		}

		[Fact]
		public void LivesCoinsAndTimesFollowGameManagersRules()
		{
			Program.Start();
			WorldManager.SetWorldData(LitJson.JsonMapper.ToObject<WorldData>(World));
			GameMaster.SetGameMode(GameMode.PlayUser);
			GameManager.WorldStart();
			var manager = GameManager.InstanceReference;
			// A user world starts with 3 lives.
			Assert.Equal(3, manager.Lives);
			manager.EnableVideoBonus();
			manager.EnableVideoBonus();
			// After two video bonuses there are 4 lives and 1 extra HP.
			Assert.Equal(new[] { 4, 1 }, new[] { manager.Lives, manager.ExtraHP });

			// Five coins are counted before the stage starts, and the stage and the total both
			// report 5.
			GameManager.CoinCountUp(5);
			GameManager.StageStart();
			Engine.Frames(30);
			for (int i = 0; i < 30; i++) GameManager.CountDownTime();
			GameManager.StageGoal();
			Assert.Equal(new[] { 5, 5 }, new[] { GameManager.StageGetCoin(), GameManager.TotalGetZeni() });
			// After 30 countdowns the time score is 1 to three decimals.
			Assert.Equal(1f, GameManager.GetTimeScoreValue(), 3);
			// 125.5 seconds reads as 02:05.50. A negative time with false reads as 00:00, without
			// hundredths.
			Assert.Equal("02:05.50", GameManager.ExchangeTimeScore(125.5f));
			Assert.Equal("00:00", GameManager.ExchangeTimeScore(-4f, false));

			// In PlayTest mode, WorldStart gives 0 lives and collected coins add to displayCoin
			// but not to the total.
			GameMaster.SetGameMode(GameMode.PlayTest);
			GameManager.WorldStart();
			GameManager.CoinCountUp();
			Assert.Equal(new[] { 0, 0, 1 }, new[] { manager.Lives, GameManager.TotalGetZeni(), manager.displayCoin });
			Assert.Equal(PlayItem.State.UnSet, GameManager.PlayItemState2);
		}

		[Fact]
		public void TheGoalLeadsToTheNextStageAndTheLastOneToWorldClear()
		{
			Play(GameMode.PlayUser);
			// The coin (8) is touched first, then the goal (9).
			Physics2D.Contact(GameObject.Find("StageContainer/8").GetComponent<Collider2D>(), Body);
			Physics2D.Contact(GameObject.Find("StageContainer/9").GetComponent<Collider2D>(), Body);
			Assert.Equal(GamePlayState.Clear, GameManager.GetGamePlayState());
			// The next stage, index 1, plays in the same Level scene.
			Run(() => WorldManager.GetStageIndex() == 1 && GameManager.IsPlaying());
			Assert.Equal("Level", Application.loadedLevelName);
			// The one coin taken is recorded for stage 0.
			Assert.Equal(1, GameManager.InstanceReference.coins[0]);

			// The goal of the last stage leads to WorldClear with both stages' times recorded.
			Physics2D.Contact(GameObject.Find("StageContainer/9").GetComponent<Collider2D>(), Body);
			Run(() => Application.loadedLevelName == "WorldClear");
			Assert.True(GameManager.GetTimeScoreValue(0) > 0f && GameManager.GetTimeScoreValue(1) > 0f);
		}

		[Fact]
		public void ABossStagesBackgroundIsPlacedAlongItsAreasWidth()
		{
			// Only the first stage has time 300, so only that stage becomes a boss stage of area
			// type 2.
			Play(GameMode.PlayUser, world: World.Replace("\"time\":300,", "\"time\":300,\"is_boss\":1,\"area_type_no\":2,"));
			var background = Object.FindObjectOfType<StageMaterial>().bgFixation.transform;
			Run(() => background.childCount > 0);
			// The first background piece sits at StageWidth[1] / 2.2 along x.
			Assert.Equal(WorldManager.StageWidth[1] / 2.2f, background.GetChild(0).localPosition.x, 3);
		}

		[Fact]
		public void WithoutBoughtItemsAHitCostsHPAndTheNextStageGivesNoShuriken()
		{
			// The id becomes "1" so the played world matches the first world the online step
			// uploads.
			string world = World.Replace("\"101\"", "\"1\"");
			Play(GameMode.PlayUser, false, world, () => Post(Server, "/games/upload", "access_token", GameMaster.Instance.access_token, "name", "World", "games", world));
			Run(() => Started() && !Player.IsInvincible);
			Player.TakeDamage();
			// With no bought items, one hit takes HP down to 1.
			Assert.Equal(1, Player.HP);
			Physics2D.Contact(GameObject.Find("StageContainer/9").GetComponent<Collider2D>(), Body);
			// A second /games/play request marks the start of the next stage, where the attack
			// button is off.
			Run(() => Started() && Server.Requests.Count(r => r.StartsWith("POST /games/play")) == 2);
			Assert.False(Object.FindObjectOfType<InputController>().attackButtonEnable);
		}

		[Fact]
		public void ADecoyItemTakesTheNextHitAndAChangeItemSwapsToItsCharacter()
		{
			// The two coin cells are replaced by a decoy item and a change item.
			Play(GameMode.PlayUser, world: World.Replace("0,8,8,0,9", "0,MigawariItem,ChangeItem,0,9"));
			Run(() => Started() && !Player.IsInvincible);
			Physics2D.Contact(GameObject.Find("StageContainer/MigawariItem").GetComponent<Collider2D>(), Body);
			Player.TakeDamage();
			// With the decoy taken, the hit leaves HP at 2 and a Dummy appears.
			Assert.Equal(2, Player.HP);
			Assert.NotNull(Object.FindObjectOfType<Dummy>());

			var item = GameObject.Find("StageContainer/ChangeItem").GetComponent<ChangeItem>();
			// The target character is set on the item before the player touches it.
			item.state = PlayerControl.PlayerState.PIGUMON;
			Physics2D.Contact(item.GetComponent<Collider2D>(), Body);
			Engine.Frame();
			Assert.Null(GameObject.Find("StageContainer/ChangeItem"));
			Assert.Equal((int)PlayerControl.PlayerState.PIGUMON, Player.currentCharacter);
		}

		[Fact]
		public void AfterACharacterChangeInTheMiddleOfAWallJumpThePlayerRunsAgain()
		{
			Play(GameMode.PlayUser);
			Player.Jumping(JumpPattern.Wall);
			Player.ChangeState(PlayerControl.PlayerState.PIGUMON);
			// Waits until the player accepts input again after the character change interrupted
			// the wall jump.
			Run(() => Player.CheckPlayerInput, 2400);
			Input.Hold(KeyCode.RightArrow);
			Engine.Frames(5);
			// Holding right then moves the player rightward.
			Assert.True(Player.rigid.velocity.x > 0f);
		}

		[Fact]
		public void TheLastLifeLostShowsTheFailurePanelAndGivingUpLeadsToSelect()
		{
			Play(GameMode.PlayUser);
			// Dying and retrying twice uses up the spare lives: 3 → 2 → 1.
			Die();
			Retry(2);
			Die();
			Retry(1);
			Die();
			// With 0 lives the retry button is hidden and only giving up remains.
			Assert.Equal(0, GameManager.InstanceReference.Lives);
			Assert.False(Failure.okButton.gameObject.activeSelf);
			Failure.cancelButtonCenter.SendMessage("OnClick");
			Run(() => Application.loadedLevelName == "Select");
			// Giving up leads to Select, with the failed-world flag cleared and no stage cache.
			Assert.True(GameMaster.IsShowAtFailedWorld == false && GameManager.GetStageCache() == null);
		}

		[Fact]
		public void GivingUpAStoryStageLeadsToTheJourneyMap()
		{
			Play(GameMode.PlayStory);
			Die();
			// For a story world, giving up asks for a confirmation, and its first button leads to
			// the Journey map.
			Failure.cancelButton.SendMessage("OnClick");
			Click(Dialogs.Single(), "generic_button_1");
			Run(() => Application.loadedLevelName == "Journey");
		}

		[Fact]
		public void ARetryKeepsTheLifeLostAndTheCoinsTaken()
		{
			Play(GameMode.PlayUser);
			// One of the two coins is taken before the death.
			Physics2D.Contact(GameObject.Find("StageContainer/8").GetComponent<Collider2D>(), Body);
			Engine.Frame();
			Die();
			// With lives left, offline, the side give-up button shows, and neither the centered
			// one nor the video icon does.
			Assert.True(Failure.cancelButton.gameObject.activeSelf && !Failure.cancelButtonCenter.gameObject.activeSelf && !Failure.movieIcon.gameObject.activeSelf);
			Retry(2);
			Assert.True(GameManager.InstanceReference.Retry);
			// After the retry only one coin remains in the stage and one coin is still counted.
			Assert.Single(GameObject.Find("StageContainer").transform.Cast<Transform>(), t => t.name == "8");
			Assert.Equal(1, GameManager.InstanceReference.displayCoin);
		}

		[Fact]
		public void AVideoContinueIsGivenOncePerRun()
		{
			Play(GameMode.PlayUser, offline: false);
			Run(Started);
			// Two deaths, each retried, bring lives down to 1.
			for (int lives = 2; lives > 0; lives--)
			{
				Die();
				Retry(lives);
			}
			// The last death offers a video continue, and the reward queued next makes it pay.
			Die();
			Assert.True(Failure.movieIcon.gameObject.activeSelf);
			RewardBasedVideoAd.Instance.RewardNextShow(new Reward());
			Failure.okButton.SendMessage("OnClick");
			Run(() => Object.FindObjectOfType<VideoRewardDialog>() != null);
			Engine.Frames(40);
			Object.FindObjectOfType<VideoRewardDialog>().okButton.SendMessage("OnClick");
			// The continue restarts with 1 life and counts one video continue.
			Run(() => Started() && GameManager.InstanceReference.Lives == 1);
			Assert.Equal(1, GameManager.InstanceReference.VideoContinueCount);

			// A second last death offers only the centered give-up, so the continue is given once.
			Die();
			Assert.True(Failure.cancelButtonCenter.gameObject.activeSelf && !Failure.okButton.gameObject.activeSelf);
		}

		[Fact]
		public void AnUnaffordableSkinLeavesTheLoadingPanelUpAndAHeldJumpPaysForASkinOnce()
		{
			Play(GameMode.PlayUser, offline: false);
			// Choosing the PIGUMON skin with 100 coins makes jump leave the loading panel up
			// without starting.
			GameMaster.CharacterId = (int)PlayerControl.PlayerState.PIGUMON;
			GameMaster.Coin = 100;
			Stage.SetFavarite();
			Input.Press(KeyCode.Space);
			Engine.Frames(2);
			Assert.True(Stage.loadingPanel.gameObject.activeSelf && !GameManager.IsPlaying());

			// With 1000 coins, a held jump starts the stage and pays the skin's Remote Config
			// price once, through a single use_dia request.
			GameMaster.Coin = 1000;
			Input.Hold(KeyCode.Space);
			Engine.Frames(5);
			Input.Release(KeyCode.Space);
			Assert.True(GameManager.IsPlaying());
			Assert.Equal(1000 - RemoteConfig.PlayerSkinPigumonCoins(), GameMaster.Coin);
			Assert.Single(Server.Requests, r => r.StartsWith("POST /items/use_dia"));
		}

		[Fact]
		public void ThePaidShadowIsRefusedWithFewerThan300Coins()
		{
			Play(GameMode.PlayUser);
			// 299 coins is one short of the shadow's 300.
			GameMaster.Coin = 299;
			Stage.statusHeader.OnClickShadow();
			// Choosing the shadow sets its position even though the coins do not cover it.
			Assert.NotEqual(Vector2.zero, GameManager.InstanceReference.ShadowPosition);
			Die();
			// Retrying with the shadow chosen asks for confirmation, then shows the
			// not-enough-coins dialog.
			Failure.okButton.SendMessage("OnClick");
			Engine.Frames(10);
			Click(Dialogs.Single(), "generic_button_1");
			Engine.Frames(10);
			Assert.Equal("gacha_purchase_screen_4", Dialogs.Single().body1.text);
			Assert.Equal(299, GameMaster.Coin);
			// The coins stay at 299, and neither the shadow nor a retry is in use.
			Assert.False(GameManager.InstanceReference.UsingShadow || GameManager.InstanceReference.Retry);
		}
	}
}
