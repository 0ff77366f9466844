using System;
using System.IO;
using System.Linq;
using Jallerio.Host;
using GameServer = Jallerio.Server.GameServer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Jallerio.Tests
{
	public class BookMissionTests : Game
	{
		readonly GameServer server = GameServer.Start(0, TextWriter.Null);

		/// <summary>The start up to MyPage, a login and the item master.</summary>
		public BookMissionTests()
		{
			Program.PointAt("127.0.0.1:" + server.Port);
			GameMaster.IsLogin = false;
			Program.Start();
			Run(() => Application.loadedLevelName == "MyPage" && !FadeManager.IsFading);
			bool loggedIn = false, items = false;
			GameMaster.Login(GameMaster.Instance, () => loggedIn = true);
			Run(() => loggedIn);
			GameMaster.Header.GetItemMaster(() => items = true);
			Run(() => items);
		}

		public override void Dispose()
		{
			server.Dispose();
			base.Dispose();
		}

		static void Run(Func<bool> until)
		{
			for (int i = 0; i < 300 && !until(); i++) Engine.Frame();
			Assert.True(until());
		}

		static void Load(string scene, Func<bool> until)
		{
			SceneHelper.LoadScene(scene, 0f);
			Engine.Frame();
			Run(() => Application.loadedLevelName == scene && !FadeManager.IsFading && until());
		}

		static void Click(Component button) => button.SendMessage("OnClick");

		static T[] Rows<T>(GameObject page) => page.GetComponentInChildren<UIGrid>(true).GetChildList().Select(t => t.GetComponent<T>()).ToArray();

		static BookUI Book => Object.FindObjectOfType<BookUI>();

		static void Own(params string[] keys)
		{
			foreach (var key in keys) PartsManager.AddMyParts(key, 1);
		}

		[Fact]
		public void TheBookListsOnlyTheOwnedItemsOfEachTab()
		{
			Own("1003", "4001", "1001", "13", "1", "14");
			Load("Book", () => Book != null && Rows<BookItemUI>(Book.girlPage).Length > 0);

			Assert.Equal(new[] { "1001", "1003" }, Rows<BookItemUI>(Book.girlPage).Select(c => c.thumbnail.sprite2D.name));
			foreach (var (tab, page, keys) in new[] { (Book.enemyButton, Book.enemyPage, new[] { "13" }), (Book.gimmickButton, Book.gimmickPage, new string[0]),
				(Book.decorationButton, Book.decorationPage, new[] { "4001" }) })
			{
				Click(tab);
				Assert.True(page.activeSelf && !Book.girlPage.activeSelf);
				Assert.Equal(keys, Rows<BookItemUI>(page).Select(c => c.thumbnail.sprite2D.name));
			}
		}

		[Fact]
		public void OpeningANewItemClearsItsMarkAndSavesIt()
		{
			Own("13");
			Load("Book", () => Book != null && !Book.girlButton.isEnabled);
			Click(Book.enemyButton);
			var cell = Rows<BookItemUI>(Book.enemyPage).Single();
			Assert.True(cell.newObj.activeSelf);

			Click(cell.button);
			var panel = Book.commonItemPanel;
			Assert.True(panel.root.activeSelf && panel.newSprite.activeSelf);
			Assert.Equal(new[] { "-book_category_enemy-", "Item_Name_13", "Item_Desc_13" }, new[] { panel.categoryLabel.text, panel.nameLabel.text, panel.descriptionLabel.text });
			Assert.False(cell.newObj.activeSelf);
			GameMaster.LoadingSaveData();
			Assert.False(PartsManager.GetMyParts("13").isNew);

			Click(panel.closeButton);
			Assert.False(panel.root.activeSelf);
		}

		[Fact]
		public void ChoosingAFavouriteGirlSetsTheCharacterAndSurvivesARestart()
		{
			Own("1003");
			Load("Book", () => Book != null && Rows<BookItemUI>(Book.girlPage).Length == 1);
			Engine.Frame();
			Click(Rows<BookItemUI>(Book.girlPage)[0].button);
			var panel = Book.girlItemPanel;
			Assert.False(panel.favoriteSprite.activeSelf);

			Click(panel.favoriteButton);
			Assert.Equal(2, GameMaster.CharacterId);
			Assert.True(panel.favoriteSprite.activeSelf && panel.unfavoriteButton.gameObject.activeSelf && !panel.favoriteButton.gameObject.activeSelf);

			Program.Stop();
			GameMaster.CharacterId = 0;
			Engine.Reset();
			Program.Start();
			Engine.Frames(70);
			Assert.Equal(2, GameMaster.CharacterId);
		}
	}
}
