/*
 * Drives the Book and Mission scenes through the host as a player would, and checks the rows,
 * panels and saved state they produce. The constructor clears the login flag and starts the
 * program. It waits until MyPage is loaded with no fade running, logs in, and waits for the item
 * master callback, so every test begins logged in with items known. Load switches scenes and waits
 * on a readiness condition the caller supplies, Rows reads one component from each child of a
 * page's UIGrid, and Own grants parts before a scene is loaded. Book and Missions look the scene's
 * UI up again on every access.
 */
using System;
using System.Linq;
using Jallerio.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Jallerio.Tests
{
	public class BookMissionTests : Game
	{
		/// <summary>The start up to MyPage, a login and the item master.</summary>
		public BookMissionTests()
		{
			GameMaster.IsLogin = false;
			Program.Start();
			// Waiting past the fade keeps LogIn from running while MyPage is still changing.
			Run(() => Application.loadedLevelName == "MyPage" && !FadeManager.IsFading);
			LogIn();
			bool items = false;
			// The item master arrives through a callback, so its flag is polled by Run and no test
			// starts before the items are known.
			GameMaster.Header.GetItemMaster(() => items = true);
			Run(() => items);
		}

		static void Load(string scene, Func<bool> until)
		{
			SceneHelper.LoadScene(scene, 0f);
			// One frame lets the scene change begin before Run polls; until adds the caller's own
			// readiness check on top of the level name and the fade, such as a non-empty girl grid
			// for Book.
			Engine.Frame();
			Run(() => Application.loadedLevelName == scene && !FadeManager.IsFading && until());
		}

		/// <summary>
		/// The true argument includes inactive children, and rows come back in GetChildList order,
		/// so callers can index them by position: [1] is the second child.
		/// </summary>
		static T[] Rows<T>(GameObject page) => page.GetComponentInChildren<UIGrid>(true).GetChildList().Select(t => t.GetComponent<T>()).ToArray();

		/// <summary>
		/// Both are found afresh on each access, so after a reload they return the new scene's
		/// instance.
		/// </summary>
		static BookUI Book => Object.FindObjectOfType<BookUI>();
		static MissionUI Missions => Object.FindObjectOfType<MissionUI>();

		static void Own(params string[] keys)
		{
			// Adds a count of 1 per key, so repeating a key adds again.
			foreach (var key in keys) PartsManager.AddMyParts(key, 1);
		}

		[Fact]
		public void TheBookListsOnlyTheOwnedItemsOfEachTab()
		{
			// 1003 is granted before 1001 but the girl tab lists 1001 first; keys 1 and 14 appear
			// on none of the tabs checked here.
			Own("1003", "4001", "1001", "13", "1", "14");
			Load("Book", () => Book != null && Rows<BookItemUI>(Book.girlPage).Length > 0);

			Assert.Equal(new[] { "1001", "1003" }, Rows<BookItemUI>(Book.girlPage).Select(c => c.thumbnail.sprite2D.name));
			// Each tuple holds a tab button, its page and the expected sprite names; the gimmick
			// tab expects an empty list, and each click must also hide the girl page.
			foreach (var (tab, page, keys) in new[] { (Book.enemyButton, Book.enemyPage, new[] { "13" }), (Book.gimmickButton, Book.gimmickPage, new string[0]),
				(Book.decorationButton, Book.decorationPage, new[] { "4001" }) })
			{
				Click(tab);
				Assert.True(page.activeSelf && !Book.girlPage.activeSelf);
				Assert.Equal(keys, Rows<BookItemUI>(page).Select(c => c.thumbnail.sprite2D.name));
			}
		}

		[Fact]
		public void ANewPlayersBookListsTheStartingGirl()
		{
			// There is no Own call here, yet the girl page still shows 1001, which a new player
			// holds from the start.
			Load("Book", () => Book != null && Rows<BookItemUI>(Book.girlPage).Length > 0);
			Assert.Equal(new[] { "1001" }, Rows<BookItemUI>(Book.girlPage).Select(c => c.thumbnail.sprite2D.name));
		}

		[Fact]
		public void OpeningANewItemClearsItsMarkAndSavesIt()
		{
			Own("13");
			// A disabled girl button is taken as the sign that the Book has finished opening on
			// that tab.
			Load("Book", () => Book != null && !Book.girlButton.isEnabled);
			Click(Book.enemyButton);
			var cell = Rows<BookItemUI>(Book.enemyPage).Single();
			// newObj is the new mark, and the freshly granted part 13 starts with it shown.
			Assert.True(cell.newObj.activeSelf);

			Click(cell.button);
			var panel = Book.commonItemPanel;
			Assert.True(panel.root.activeSelf && panel.newSprite.activeSelf);
			// The labels hold localization keys built from the part key 13, so the panel's text
			// follows the opened cell.
			Assert.Equal(new[] { "-book_category_enemy-", "Item_Name_13", "Item_Desc_13" }, new[] { panel.categoryLabel.text, panel.nameLabel.text, panel.descriptionLabel.text });
			Assert.False(cell.newObj.activeSelf);
			// Reloading the save data before reading isNew shows that the cleared mark was stored
			// and not only changed in memory.
			GameMaster.LoadingSaveData();
			Assert.False(PartsManager.GetMyParts("13").isNew);

			Click(panel.closeButton);
			Assert.False(panel.root.activeSelf);
		}

		[Fact]
		public void ChoosingAFavouriteGirlSetsTheCharacterAndSurvivesARestart()
		{
			Own("1003");
			// A length of 2 is the starting girl plus 1003, and index 1 picks the second row.
			Load("Book", () => Book != null && Rows<BookItemUI>(Book.girlPage).Length == 2);
			Click(Rows<BookItemUI>(Book.girlPage)[1].button);
			var panel = Book.girlItemPanel;
			Assert.False(panel.favoriteSprite.activeSelf);

			Click(panel.favoriteButton);
			Assert.Equal(2, GameMaster.CharacterId);
			Assert.True(panel.favoriteSprite.activeSelf && panel.unfavoriteButton.gameObject.activeSelf && !panel.favoriteButton.gameObject.activeSelf);

			// Stop, zeroing CharacterId, Reset and Start make a restart; after 70 frames the id
			// must be 2 again, so it can only have come from saved data.
			Program.Stop();
			GameMaster.CharacterId = 0;
			Engine.Reset();
			Program.Start();
			Engine.Frames(70);
			Assert.Equal(2, GameMaster.CharacterId);
		}

		[Fact]
		public void TheMissionsListTheServersAchievementsInTheDailyAndPermanentTabs()
		{
			Load("Mission", () => Missions != null && Rows<MissionItemUI>(Missions.dailyMissionPage).Length > 0);

			Assert.Equal(new[] { "achievement_play 1", "achievement_like 1", "achievement_movie 1" }, Rows<MissionItemUI>(Missions.dailyMissionPage).Select(r => r.bodyLabel.text));
			Click(Missions.permanentMissionsTab);
			// One frame after the tab click lets the permanent page fill its grid before Rows
			// reads it.
			Engine.Frame();
			var rows = Rows<MissionItemUI>(Missions.permanentMissionPage);
			// 受け取れるものが先
			Assert.Equal(new[] { "achievement_tutorial 1", "achievement_play 10", "achievement_publish 1", "achievement_coin 1" }, rows.Select(r => r.bodyLabel.text));
			// The first row is complete at 1/1 and shows the receive button, while the second is
			// at 0/10 and shows the try button.
			Assert.Equal(new[] { "1/1", "0/10" }, rows.Take(2).Select(r => r.progressLabel.text));
			Assert.True(rows[0].receiveButton.gameObject.activeSelf && rows[1].tryButton.gameObject.activeSelf);
		}

		[Fact]
		public void AClaimableMissionIsClaimedAndShowsAsClaimed()
		{
			Load("Mission", () => Missions != null && Rows<MissionItemUI>(Missions.dailyMissionPage).Length > 0);
			Click(Missions.permanentMissionsTab);
			Engine.Frame();
			var row = Rows<MissionItemUI>(Missions.permanentMissionPage)[0];
			// The gift count before claiming, used to check that the claim adds exactly one
			// present.
			int gifts = GameMaster.Header.currentPresentCount;

			Click(row.receiveButton);
			// The received state appears only after the server has answered, so the test waits for
			// it.
			Run(() => row.receivedButton.activeSelf);
			Assert.False(row.receiveButton.gameObject.activeSelf);
			Assert.Equal(gifts + 1, GameMaster.Header.currentPresentCount);
			Assert.Contains(Server.Requests, r => r.StartsWith("POST /achievements/get_item"));
			// The result dialog's body names the reward item key and its amount.
			Run(() => DialogManager.Instance.dialogContainer.Any(d => d.GetComponent<DefaultDialog>()?.body1.text == "achievement_get Item_Name_8 300"));
			// Switching away and back rebuilds the list, so the claimed state must come from data
			// and not from the old row.
			Click(Missions.dailyMissionsTab);
			Click(Missions.permanentMissionsTab);
			Engine.Frame();
			Assert.True(Rows<MissionItemUI>(Missions.permanentMissionPage)[0].receivedButton.activeSelf);

			// After a full reload the tutorial mission is still first and still shown as received.
			Load("Mission", () => Missions != null && Rows<MissionItemUI>(Missions.dailyMissionPage).Length > 0);
			Click(Missions.permanentMissionsTab);
			Engine.Frame();
			row = Rows<MissionItemUI>(Missions.permanentMissionPage)[0];
			Assert.Equal("achievement_tutorial 1", row.bodyLabel.text);
			Assert.True(row.receivedButton.activeSelf);
		}

		[Fact]
		public void TryGoesToTheSceneTheMissionNames()
		{
			// Each tuple gives the tab, the row index and the scene that row's try button must
			// load; Run gets 60 as its second argument for the scene change.
			foreach (var (permanent, index, scene) in new[] { (false, 0, "Select"), (false, 2, "MyPage"), (true, 2, "Main"), (true, 3, "Shop") })
			{
				Load("Mission", () => Missions != null && Rows<MissionItemUI>(Missions.dailyMissionPage).Length > 0);
				if (permanent) Click(Missions.permanentMissionsTab);
				Engine.Frame();
				Click(Rows<MissionItemUI>(permanent ? Missions.permanentMissionPage : Missions.dailyMissionPage)[index].tryButton);
				Run(() => Application.loadedLevelName == scene, 60);
			}
			Assert.Equal(ShopLogic.ShopLineupEnum.GameCurrency, ShopLogic.DefaultShopLineupEnum);
		}

		[Fact]
		public void TheCountdownTargetsTheNextFiveOClockInJapan()
		{
			Load("Mission", () => Missions != null && Missions.timeLabel.text != "");

			// The first space-separated token is skipped, and the remaining tokens are parsed as
			// hours, minutes and seconds.
			var shown = Missions.timeLabel.text.Split(' ').Skip(1).Select(int.Parse).ToArray();
			// UTC+9 gives Japan's clock. Before 05:00 the target is 05:00 today, otherwise
			// midnight plus 29 hours, which is 05:00 tomorrow: at 22:00 it is 7 hours away.
			var japan = DateTime.UtcNow.AddHours(9);
			var next = japan.Date.AddHours(japan.Hour < 5 ? 5 : 29);
			// Accepts a shown value from 10 seconds below to 1 second above the computed gap.
			Assert.InRange(new TimeSpan(shown[0], shown[1], shown[2]).TotalSeconds, (next - japan).TotalSeconds - 10, (next - japan).TotalSeconds + 1);
		}
	}
}
