/*
 * Tests the world Select scene from start to play. The constructor starts the program, waits for
 * MyPage, logs this device in, and registers a second player whose token uploads worlds through
 * Upload. Each test seeds worlds, opens the scene with LoadSelect, reads the grid through Rows and
 * plays a row with PlayRow. The assertions check the rows shown, the requests in Server.Requests,
 * the category saved in SearchManagementPrefs, and the scene or dialog the play button leads to.
 */
using System.Linq;
using Jallerio.Host;
using Jallerio.Remake.StageSelect;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Jallerio.Tests
{
	public class SelectTests : Game
	{
		/// <summary>
		/// The second player's access token. Worlds uploaded with it belong to another player, so
		/// they appear in this device's lists, while the logged-in player's own worlds do not.
		/// </summary>
		readonly string other;

		/// <summary>This device logs in (the server's first player), then a second player registers.</summary>
		public SelectTests()
		{
			Program.Start();
			// LogIn runs only once MyPage is loaded and no fade is running.
			Run(() => Application.loadedLevelName == "MyPage" && !FadeManager.IsFading);
			LogIn();
			// The register answer's access_token becomes the second player's token.
			other = (string)Post("/users/register", "datas", "x")["access_token"];
		}

		/// <summary>A world of one stage uploaded by the player of the token; its game_id.</summary>
		string Upload(string token, string name) => (string)Post("/games/upload", "access_token", token, "name", name,
			"games", "{\"name\":\"" + name + "\",\"StageDatas\":[{\"name\":\"1\",\"time\":120,\"start_x\":1,\"start_y\":2,\"data\":\"0,8,0,9\\n1,1,1,1\"}]}")["game_id"];

		/// <summary>
		/// This is looked up on every access, so after a scene load it finds the new
		/// SearchManagement, or null while the scene is still loading.
		/// </summary>
		static SearchManagement Select => Object.FindObjectOfType<SearchManagement>();
		static Transform Grid => Select.scrollView.grid.transform;
		/// <summary>Each row's first label: the world's name (user rows) or its number (official rows).</summary>
		static string[] Rows => Grid.Cast<Transform>().Select(row => row.GetComponentInChildren<UILabel>().text).ToArray();

		/// <summary>Select, once the list its first category asks the server for has come (each answer brings a new token).</summary>
		static void LoadSelect(int rows)
		{
			// A running fade is waited out first, so the token read next is the one held before
			// Select asks for its list.
			Run(() => !FadeManager.IsFading);
			// The token is captured before the load. A changed token shows that the first
			// category's answer has arrived, because each answer brings a new token.
			string token = GameMaster.Instance.access_token;
			SceneHelper.LoadScene("Select");
			// The scene, the new token, the expected row count and the end of the fade are all
			// required. For example, LoadSelect(0) expects an empty user list when nothing has
			// been uploaded.
			Run(() => Select != null && GameMaster.Instance.access_token != token && Rows.Length == rows && !FadeManager.IsFading);
		}

		/// <summary>
		/// The index counts rows from the top, in the same order as Rows.
		/// </summary>
		static void PlayRow(int index) => Click(Grid.GetChild(index).Find("PlayButton"));

		[Fact]
		public void OfficialWorldsComeFromTheGameAndPlayOfflineWithoutStamina()
		{
			// Nothing has been uploaded, so the first category's list arrives empty.
			LoadSelect(0);
			Click(Select.officialTab);
			Run(() => Rows.Length == 3);
			// Only the last character of each label is compared, because official rows carry their
			// number.
			Assert.Equal(new[] { "1", "2", "3" }, Rows.Select(r => r.Substring(r.Length - 1)));
			Assert.False(Select.newButton.gameObject.activeSelf);

			// Stamina is set to zero so that starting an official world can be shown to need none.
			GameMaster.Instance.Stamina = 0;
			PlayRow(1);
			// StageContainer/9 existing means the stage has been built.
			Run(() => Application.loadedLevelName == "Level" && GameObject.Find("StageContainer/9") != null);
			Assert.True(GameMaster.Instance.isOfflineMode);
			// Row 1, the second official world, loads as "Cave".
			Assert.Equal("Cave", WorldManager.GetWorldData().name);
			Assert.Equal(StageSearchApi.SearchContentEnum.Official, SearchManagementPrefs.LastSearchContent);
			// No detail or play request is sent, so the world runs without the server.
			Assert.DoesNotContain(Server.Requests, r => r.Contains("/games/detail") || r.Contains("/games/play"));

			// back on the official list, a user world found by its id asks for stamina again
			string id = Upload(other, "Hills");
			// Three rows come back after a direct reload because the saved Official category is
			// shown again.
			SceneHelper.LoadScene("Select", 0);
			Run(() => Select != null && Rows.Length == 3);
			Select.idsearchLabel.GetComponent<UIInput>().value = id;
			Click(Select.idSearchButton);
			Run(() => Rows.Length == 1);
			PlayRow(0);
			// Stamina is still 0 from above, so the user world found by id is refused.
			Run(() => Dialogs.Any(d => d.body1.text == "not_enought_stamina"));
		}

		[Fact]
		public void NewListsTheOtherPlayersWorldsButNotTheOwnNorWithdrawnOrStoppedOnes()
		{
			// This world belongs to the logged-in player and must not be listed.
			Upload(GameMaster.Instance.access_token, "Mine");
			Upload(other, "Hills");
			// This world and the next get statuses "0" and "99", which the list must skip.
			Server.SetWorldStatus(Upload(other, "Withdrawn"), "0");
			Server.SetWorldStatus(Upload(other, "Stopped"), "99");
			Upload(other, "Bridge");
			LoadSelect(2);
			// The newest world comes first: Bridge was uploaded last, then Hills.
			Assert.Equal(new[] { "Bridge", "Hills" }, Rows);
			// A request is recorded as its path followed by its parameter names in brackets.
			Assert.Contains(Server.Requests, r => r.EndsWith("/games/search [search_type, access_token]"));

			Click(Select.searchButton);
			Assert.True(Select.searchDialog.gameObject.activeSelf);
			Engine.Frame();
			// Game id 2 is the second upload, Hills, so the favorite list holds only that world.
			Post("/games/like", "access_token", GameMaster.Instance.access_token, "game_id", "2");
			Click(Select.searchDialog.favoriteButton);
			Run(() => Rows.Length == 1);
			Assert.Equal("Hills", Rows[0]);
			Assert.False(Select.searchDialog.gameObject.activeSelf);
			// The favorite search is saved as the user category to reopen.
			Assert.Equal(StageSearchApi.SearchContentEnum.Favorite, SearchManagementPrefs.LastUserSearchContent);
		}

		[Fact]
		public void SearchByIdShowsThatWorldOrNothing()
		{
			Upload(other, "Hills");
			string id = Upload(other, "Bridge");
			LoadSelect(2);
			var input = Select.idsearchLabel.GetComponent<UIInput>();
			input.value = id;
			Click(Select.idSearchButton);
			Run(() => Rows.Length == 1);
			Assert.Equal("Bridge", Rows[0]);

			// No uploaded world has id 42, so the grid empties while the category stays IdSearch.
			input.value = "42";
			Click(Select.idSearchButton);
			Run(() => Rows.Length == 0);
			Assert.Equal(StageSearchApi.SearchContentEnum.IdSearch, SearchManagementPrefs.LastSearchContent);
		}

		[Fact]
		public void DetailShowsTheCreatorTheBestTimeAndTheFirstClearBonus()
		{
			string cleared = Upload(other, "Hills");
			// The second player plays and clears Hills in 1:02.50, which gives it a best time and
			// a clearer.
			Post("/games/play", "access_token", other, "game_id", cleared, "stage_no", "1", "retry", "0");
			Post("/games/clear", "access_token", other, "game_id", cleared, "cleartime", "00:01:02.50");
			string fresh = Upload(other, "Bridge");
			// Bridge is played twice but never cleared, so it has no best time and still offers
			// its first-clear bonus.
			for (int i = 0; i < 2; i++) Post("/games/play", "access_token", other, "game_id", fresh, "stage_no", "1", "retry", "0");

			LoadSelect(2);
			// Newest first puts Hills on row 1.
			PlayRow(1);
			var detail = Detail();
			// "Player2" is both the creator and the fastest player here.
			Assert.Equal(new[] { "Hills", "Player2", "01:02.50", "Player2" }, Labels(detail, "_selectItem/_lblTitle", "_selectItem/_lblCreator", "_fastestTimeLabel", "_fastestUserLabel"));
			// A world that has been cleared shows this text key in place of a bonus number.
			Assert.Equal("world_search_screen_user_world_tab_play_preparation_screen_9", Labels(detail, "_firstClearLabel")[0]);

			LoadSelect(2);
			PlayRow(0);
			detail = Detail();
			// An uncleared world shows "--:--.--", an empty fastest player and a bonus of 300.
			Assert.Equal(new[] { "Bridge", "--:--.--", "", "300" }, Labels(detail, "_selectItem/_lblTitle", "_fastestTimeLabel", "_fastestUserLabel", "_firstClearLabel"));
		}

		static WorldDetailPanel Detail()
		{
			// The panel appears in the Level scene. One frame more lets its labels fill before
			// they are read.
			Run(() => Application.loadedLevelName == "Level" && Object.FindObjectOfType<WorldDetailPanel>() != null);
			Engine.Frame();
			return Object.FindObjectOfType<WorldDetailPanel>();
		}

		/// <summary>
		/// Each path is looked up below the panel, and the texts are returned in the order given.
		/// </summary>
		static string[] Labels(Component panel, params string[] paths) => paths.Select(p => panel.transform.Find(p).GetComponent<UILabel>().text).ToArray();

		[Fact]
		public void StartingAWorldTakesOneStaminaAndWithoutStaminaTheStaminaDialogShows()
		{
			Upload(other, "Hills");
			LoadSelect(1);
			// The stamina is recorded so the single unit taken at the start can be checked.
			int stamina = GameMaster.Instance.Stamina;
			PlayRow(0);
			Run(() => Application.loadedLevelName == "Level" && Object.FindObjectOfType<StageLogic>() != null);
			// Space is pressed on every poll until the stage starts from the loading panel and
			// stamina has dropped by one.
			Run(() =>
			{
				Input.Press(KeyCode.Space);
				return GameMaster.Instance.Stamina == stamina - 1;
			});
			Assert.True(GameManager.IsPlaying());

			// With no stamina, the row's play button shows the stamina dialog instead.
			GameMaster.Instance.Stamina = 0;
			LoadSelect(1);
			PlayRow(0);
			DefaultDialog dialog = null;
			Run(() => (dialog = Object.FindObjectOfType<DefaultDialog>()) != null);
			Assert.Equal("not_enought_stamina", dialog.body1.text);
			// Thirty frames later the scene is still Select, so no stage was loaded.
			Engine.Frames(30);
			Assert.Equal("Select", Application.loadedLevelName);
		}

		[Fact]
		public void ResultsComeThirtyAPageAndTheLastPageTakesTheRestWhenTheScrollBarReachesTheEnd()
		{
			// This uploads W0 to W64, 65 worlds. The first page of 30 runs from W64 down to W35.
			for (int i = 0; i < 65; i++) Upload(other, "W" + i);
			LoadSelect(30);
			Assert.Equal("W64", Rows[0]);
			Engine.Frames(3); // the page's loading ends two frames after its rows
			var bar = Select.scrollView.scrollBar;
			// Moving the bar from 0 to 1 counts as reaching the end and asks for the next page.
			bar.value = 0f;
			bar.value = 1f;
			Engine.Frame();
			bar.value = 0.99f; // the end is reached again while the page loads
			bar.value = 1f;
			// Sixty rows running from W64 to W5 (64 − 5 + 1 = 60) show that the repeated end
			// fetched only one page.
			Run(() => Rows.Length == 60);
			Engine.Frames(3);
			Assert.Equal(new[] { "W64", "W5" }, new[] { Rows.First(), Rows.Last() });
			bar.value = 0f;
			bar.value = 1f;
			// The last page brings the remaining 5 rows, W4 to W0, for 65 in all.
			Run(() => Rows.Length == 65);
			Assert.Equal(new[] { "W64", "W0" }, new[] { Rows.First(), Rows.Last() });
		}
	}
}
