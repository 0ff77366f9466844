/*
 * Drives the stage editor from Main: creating worlds, placing, moving and erasing parts, part
 * limits, the time picker, test play, saving and upload. OpenMain starts the program, waits for
 * MyPage, loads Main and waits for MainLogic's item master callback. NewWorld then presses Main's
 * add button, which opens StageEdit. Pick clicks a palette cell by parts key, with 0 meaning the
 * eraser, and Tap presses and releases EditItem at a cell. Placed lists StageContainer's children
 * as name@x,y in ordinal order, so assertions do not depend on the order of placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jallerio.Host;
using UniRx;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Jallerio.Tests
{
	public class EditorTests : Game
	{
		/// <summary>The start up to MyPage, then Main (where MyPage's edit button leads) with the item master as the server gives it.</summary>
		static void OpenMain()
		{
			Program.Start();
			Run(() => Application.loadedLevelName == "MyPage" && !FadeManager.IsFading);
			SceneHelper.LoadScene(SceneName.Main, 0f);
			Engine.Frame();
			bool items = false;
			Object.FindObjectOfType<MainLogic>().GetItemMaster(() => items = true);
			Run(() => items);
		}

		/// <summary>Main's add or edit button, up to the editor it opens.</summary>
		static void Click(string path, string method)
		{
			// The named method is sent with SendMessage, then Run waits until StageEdit is loaded
			// and no fade is running.
			Commands.Find(path).SendMessage(method);
			Run(() => Application.loadedLevelName == "StageEdit" && !FadeManager.IsFading);
		}

		static StageEditLogic Logic => Object.FindObjectOfType<StageEditLogic>();
		/// <summary>
		/// Palette cells are named by parts key under Grid, and the eraser has its own path.
		/// </summary>
		static void Pick(string key) => GameObject.Find(key == "0" ? "Logic/Palette/Eraser" : "Logic/Palette/Grid/" + key).SendMessage("OnClick");
		static void Tap(float x, float y)
		{
			// A press with an immediate release is a tap; tests that hold frames between the two
			// make a long press that picks a part up.
			Object.FindObjectOfType<EditItem>().Press(x, y);
			Object.FindObjectOfType<EditItem>().Release();
		}
		/// <summary>
		/// Ordinal order puts 13@2,4 before 1@0,2, since '3' sorts before '@'.
		/// </summary>
		static string[] Placed => GameObject.Find("StageContainer").transform.Cast<Transform>().Select(t => t.name + "@" + t.localPosition.x + "," + t.localPosition.y).OrderBy(p => p, StringComparer.Ordinal).ToArray();

		/// <summary>Main's add button: a new world of one stage, which the editor opens.</summary>
		static void NewWorld()
		{
			OpenMain();
			Click("MainLogic/Grid/WorldEditAddItem(Clone)", "OnClickAdd");
		}

		[Fact]
		public void MainListsTheWorldsAndAddsNewOnesUpToTheStageLevelsLimit()
		{
			NewWorld();
			// The new world is the only saved world and the same object WorldManager is editing.
			Assert.Same(GameMaster.GetSaveData().WorldDatas.Single(), WorldManager.GetWorldData());
			// Selecting stage index 1 gives the world a second stage, so the count becomes 2.
			Logic.SelectStage(1);
			Run(() => Logic != null && !FadeManager.IsFading);
			Assert.Equal(2, WorldManager.GetWorldData().StageDatas.Count);
			Logic.OnClickBack();
			Run(() => Application.loadedLevelName == "Main" && !FadeManager.IsFading);
			var row = Object.FindObjectOfType<WorldEditItem>();
			// The title and stage count labels join localization keys with their numbers: the
			// first new world, with 2 stages.
			Assert.Equal(new[] { "MainNewWorldName1", "2MainStageSuffix" }, new[] { row.lblTitle.text, row.lblStageCount.text });

			// stage level 0 has two world slots: after the second world there is no add button, and edit opens a world's first stage
			Click("MainLogic/Grid/WorldEditAddItem(Clone)", "OnClickAdd");
			Logic.OnClickBack();
			Run(() => Application.loadedLevelName == "Main" && !FadeManager.IsFading);
			// With two worlds the add row is gone.
			Assert.Null(Object.FindObjectOfType<WorldEditAddItem>());
			Click("MainLogic/Grid/WorldEditItem(Clone)[0]", "OnClickEdit");
			Assert.Same(GameMaster.GetSaveData().WorldDatas[0], WorldManager.GetWorldData());
			Assert.Equal(0, WorldManager.GetStageIndex());
		}

		[Fact]
		public void PartsFromThePaletteArePlacedErasedAndSavedInTheMapsFormat()
		{
			NewWorld();
			Pick("1");
			Tap(0, 2);
			Tap(1, 2);
			Pick("8");
			Tap(1, 3);
			Pick("13");
			// 2.2, 3.9 lands on cell 2,4, so taps snap to whole cells.
			Tap(2.2f, 3.9f);
			Assert.Equal(new[] { "13@2,4", "1@0,2", "1@1,2", "8@1,3" }, Placed);

			// The eraser is picked and one tap removes part 8 at 1,3.
			Pick("0");
			Engine.Frames(5);
			Tap(1, 3);
			// a long press picks a part up; let go on the trash, it is thrown away
			Pick("1");
			var edit = Object.FindObjectOfType<EditItem>();
			edit.Press(0, 2);
			// Holding for 20 frames turns the press into a pick-up before the drop on the trash.
			Engine.Frames(20);
			GameObject.Find("Logic/Trash").SendMessage("OnDrop");
			edit.Release();
			Engine.Frame();
			Assert.Equal(new[] { "13@2,4", "1@1,2" }, Placed);

			// The map is saved as 14 rows of 100 keys, with row index 13 minus y. Part 13 at y 4
			// is in row 9, column 2, and part 1 at y 2 is in row 11, column 1.
			Logic.OnClickSave();
			var rows = WorldManager.GetStageData().data.Split('\n');
			Assert.Equal(new[] { 14, 100 }, new[] { rows.Length, rows[0].Split(',').Length });
			Assert.Equal(new[] { "0,0,13,0", "0,1,0,0" }, new[] { rows[9], rows[11] }.Select(r => string.Join(",", r.Split(',').Take(4))));
			// Only the two rows holding a part have any non-zero key.
			Assert.Equal(2, rows.Count(r => r.Split(',').Any(k => k != "0")));
		}

		[Fact]
		public void AHeldPartDroppedOnAnEmptyCellMovesThereAndOnATakenOneGoesBack()
		{
			NewWorld();
			Pick("1");
			Tap(0, 2);
			Tap(1, 2);
			var edit = Object.FindObjectOfType<EditItem>();
			// Both drags start at 0,2 and move cells divided by SENSITIVE. One cell over is the
			// taken 1,2, so the part returns; three cells over is the empty 3,2, so it moves
			// there.
			foreach (var cells in new[] { 1, 3 })
			{
				edit.Press(0, 2);
				Engine.Frames(20);
				edit.SendMessage("OnDrag", new Vector2(cells / EditItem.SENSITIVE, 0));
				edit.Release();
			}
			Assert.Equal(new[] { "1@1,2", "1@3,2" }, Placed);
			Logic.OnClickSave();
			// Row 11 is y 2, and its keys at columns 1 and 3 are the two parts.
			Assert.StartsWith("0,1,0,1,0,", WorldManager.GetStageData().data.Split('\n')[11]);
		}

		[Fact]
		public void EachStageTakesAtMost50Coins3CoinBoxesAnd100Enemies()
		{
			NewWorld();
			Pick("8");
			// Each loop taps one more than the limit: 51, 4 and 101. The 101st enemy wraps to 0,8
			// through i % 100 and i / 100.
			for (int i = 0; i <= 50; i++) Tap(i, 5);
			Pick("2");
			for (int i = 0; i <= 3; i++) Tap(i, 6);
			Pick("13");
			for (int i = 0; i <= 100; i++) Tap(i % 100, 7 + i / 100);
			Assert.Equal(new[] { 50, 3, 100 }, new[] { "8", "2", "13" }.Select(key => Placed.Count(p => p.StartsWith(key + "@"))));
			// Each refused tap shows one limit dialog whose message is that part's limit.
			Assert.Equal(new[] { "50", "3", "100" }, Dialogs.Where(d => d.subject.text == "edit_screen_parts_limit").Select(d => d.body2.text));

			// one erased makes room for one more
			Pick("0");
			Engine.Frames(5);
			// Erasing 0,5 leaves 49 of part 8, so a tap at 50,5 is accepted again.
			Tap(0, 5);
			Pick("8");
			Tap(50, 5);
			Assert.Contains("8@50,5", Placed);
		}

		[Fact]
		public void TheTimePickerSetsTheStageTime()
		{
			NewWorld();
			Logic.OnClickTime();
			var panel = Logic.timePanel;
			// 2 minutes and 15 seconds show as 02:15.00 and are saved as 135 seconds.
			panel.minuts.Create(2);
			panel.seconds.Create(15);
			panel.OnClose();
			Assert.False(panel.isActive);
			Assert.Equal("02:15.00", Logic.stageTimeLabel.text);
			Logic.OnClickSave();
			Assert.Equal(135, WorldManager.GetStageData().time);
		}

		[Fact]
		public void TestPlayHasNoLivesAndGameOverReturnsToTheEditor()
		{
			NewWorld();
			Pick("1");
			Tap(1, 2);
			Pick("8");
			Tap(3, 3);
			Logic.OnClickTestPlay();
			Run(() => Object.FindObjectOfType<StageLogic>() != null && !FadeManager.IsFading);
			Engine.Frame();
			Assert.Equal(new[] { "1@1,2", "8@3,3" }, Placed);
			// Test play starts with 0 lives, so one death ends the run.
			Assert.Equal(0, GameManager.InstanceReference.Lives);

			StageTests.Player.Death();
			Run(() => Dialogs.Any());
			// The button with this key returns to the editor, and the placed parts must be
			// unchanged.
			StageTests.Click(Dialogs.Single(), "edit_screen_test_play_stage_clear_3");
			Run(() => Logic != null && !FadeManager.IsFading);
			Engine.Frame();
			Assert.Equal(new[] { "1@1,2", "8@3,3" }, Placed);
		}

		[Fact]
		public void ASavedStageIsFoundAfterARestart()
		{
			NewWorld();
			Pick("1");
			Tap(4, 2);
			Logic.OnClickSave();
			Program.Stop();
			Engine.Reset();
			// Clearing the world in memory makes the editor read it back from the save.
			WorldManager.SetWorldData(null);

			OpenMain();
			Click("MainLogic/Grid/WorldEditItem(Clone)", "OnClickEdit");
			Engine.Frame();
			Assert.Equal(new[] { "1@4,2" }, Placed);
		}

		[Fact]
		public void AnUploadedWorldComesFirstInTheServersWorldList()
		{
			NewWorld();
			LogIn();
			Pick("1");
			Tap(1, 2);
			Logic.OnClickUpload();
			Engine.Frame();
			// Confirming the upload returns to Main, and the world then has server id 1 with an
			// upload count of 1.
			GameObject.Find("UploadConfirmDialog(Clone)/okButton").SendMessage("OnClick");
			Run(() => Application.loadedLevelName == "Main" && !FadeManager.IsFading);
			var world = GameMaster.GetSaveData().WorldDatas.Single();
			Assert.Equal(new[] { "1", "1" }, new[] { world.id, GameMaster.GetSaveData().uploadCount.ToString() });

			Dictionary<string, object> found = null;
			// The search is read straight from the server: its first game must carry the world's
			// name and unchanged stage data.
			ObservableApis.RequestWithAccessToken("/games/search", new Dictionary<string, string>(), GameMaster.Instance).Subscribe(root => found = root);
			Run(() => found != null);
			var row = (Dictionary<string, object>)found.GetList("games")[0];
			Assert.Equal(world.name, row["name"]);
			Assert.Equal(world.StageDatas[0].data, JsonMapper.ToObject<WorldData>((string)row["games"]).StageDatas[0].data);
		}
	}
}
