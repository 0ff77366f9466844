/*
 * Runs the app against an in-process GameServer and checks which requests reach it and which
 * dialogs open. xUnit builds a fresh instance for each test and disposes it afterwards, so each
 * test gets its own server, a started program pointed at that server's port, and the takeover
 * panel already shown. Tests act through the panel's inputs and OnClickDone or through MyPageLogic
 * and the API classes, wait with Run or Engine.Frames, then compare server.Requests, whose entries
 * read as method, path and bracketed field names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Jallerio.Host;
using GameServer = Jallerio.Server.GameServer;
using UniRx;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Jallerio.Tests
{
	public class ApiTests : Game
	{
		/// <summary>
		/// Not readonly, because the stopped-server tests dispose it and start a new server on the
		/// same port, so a retry reaches the new one at the address the program already uses.
		/// </summary>
		GameServer server = GameServer.Start(0, TextWriter.Null);
		readonly TakeoverPanel panel;

		public ApiTests()
		{
			GameMaster.IsLogin = false; // as at a fresh start of the app
			Program.Start();
			// Seventy frames run before the program is pointed at the server, so the MyPageLogic
			// looked up below exists by then.
			Engine.Frames(70);
			Program.PointAt("127.0.0.1:" + server.Port);
			panel = UnityEngine.Object.FindObjectOfType<MyPageLogic>().panelTakeover;
			panel.ShowPanel();
		}

		public override void Dispose()
		{
			server.Dispose();
			base.Dispose();
		}

		/// <summary>Another device's registration: the server's takeover code and password for it.</summary>
		string[] RegisterElsewhere()
		{
			// A registration from another device makes user 1 on the server, and TakeoverCode(1)
			// gives its pair as code then password.
			Post(server, "/users/register", "datas", "x");
			return server.TakeoverCode(1);
		}

		void Takeover(string code, string password)
		{
			// Fills both inputs as typing would and presses done, so the panel's own checks and
			// requests follow.
			panel.inputCode.value = code;
			panel.inputPassword.value = password;
			panel.OnClickDone();
		}

		[Fact]
		public void MaintenanceShowsItsDialogAndItsOkChecksAgainBeforeTheRequestGoes()
		{
			var code = RegisterElsewhere();
			// With status 101 the maintenance dialog opens, and ten more frames show that
			// /users/change was still not sent.
			server.Status = 101;
			Takeover(code[0], code[1]);
			Run(() => GameObject.Find("DefaultUI/MaintenanceDialog(Clone)") != null);
			Engine.Frames(10);
			Assert.DoesNotContain(server.Requests, r => r.Contains("/users/change"));

			server.Status = 100;
			GameObject.Find("DefaultUI/MaintenanceDialog(Clone)/okButton").SendMessage("OnClick");
			Run(() => !panel.gameObject.activeSelf);
			// The two checks before /users/change are the takeover's and then the one made by OK
			// once the status is back to 100.
			Assert.Equal(new[] { "/users/register", "/services/check", "/services/check", "/users/change" }, server.Requests.Take(4).Select(r => r.Split(' ')[1]));
		}

		[Fact]
		public void ForcedUpdateShowsTheUpdateDialogAndTheRequestIsNeverSent()
		{
			var code = RegisterElsewhere();
			// With a forced update only the registration and one check ever reach the server, and
			// Quit on the dialog asks the engine to quit.
			server.Update = 3;
			Takeover(code[0], code[1]);
			Run(() => Dialogs.Any(d => d.subject.text == "force_update_1"));
			Engine.Frames(30);
			Assert.Equal(new[] { "/users/register", "/services/check" }, server.Requests.Select(r => r.Split(' ')[1]));
			Click("Quit");
			Assert.True(Engine.QuitRequested);
		}

		[Fact]
		public void RegisterThenLoginSendOnlyDatasAndEveryAnswerBringsANewToken()
		{
			var gm = GameMaster.Instance;
			gm.new_secret_key = Guid.NewGuid().ToString();
			gm.new_udid = Guid.NewGuid().ToString();
			var param = new Dictionary<string, string> { { "character_id", "33" }, { "nickname", "Alice" }, { "secret_key", gm.new_secret_key }, { "udid", gm.new_udid } };
			new ObservableApiRequest("/users/register", param).Subscribe(www =>
				GameMaster.RegistedUserData(0L, "", "", (string)((IDictionary)Json.Deserialize(www.text))["device_id"]));
			Run(() => GameMaster.IsRegistedUser());
			bool loggedIn = false;
			panel.DoLogin(() => loggedIn = true);
			Run(() => loggedIn);
			Assert.True(GameMaster.IsLogin);
			// Every answer brings a new token, so the achievements call must replace the token
			// kept after login.
			string first = gm.access_token;
			ObservableApis.FetchAchievements(gm).Subscribe();
			Run(() => gm.access_token != first);

			Assert.Equal(1L, gm.id);
			Assert.Equal("1", (string)gm.UserData["login_serial_days"]);
			Assert.Equal(new[] { "POST /users/register [datas]", "POST /users/login [datas]", "POST /achievements/get [access_token]" },
				server.Requests.Where(r => !r.Contains("/services/check")));
			// Reads back what registration stored: the udid set before registering and a
			// device_id.
			GameMaster.LoadingSaveData();
			Assert.Equal(gm.new_udid, gm.udid);
			Assert.False(string.IsNullOrEmpty(gm.device_id));
		}

		[Fact]
		public void TakeoverRefusesABadCodeWithoutARequestAndAGoodPairMovesTheAccount()
		{
			var code = RegisterElsewhere();
			Takeover(code[0], "short");
			Takeover("code-with-dash", code[1]);
			// A short password and a code with a dash each open the data_transfar_13 dialog, and
			// the request list below shows neither sent anything.
			Assert.Equal(2, Dialogs.Count(d => d.body2.text == "data_transfar_13"));

			Takeover(code[0], code[1]);
			Run(() => !panel.gameObject.activeSelf);
			// After the good pair come change, login and itembox, each preceded by a check.
			Assert.Equal(new[] { "/users/register", "/services/check", "/users/change", "/services/check", "/users/login", "/services/check", "/items/itembox" },
				server.Requests.Select(r => r.Split(' ')[1]));
			Assert.True(GameMaster.IsLogin && !GameMaster.IsProvisional && GameMaster.IsRegistedUser());
			Assert.Equal(1L, GameMaster.Instance.id);
			Assert.Equal(0, Utilities.Jallerio.Common.GetMigrate());
		}

		[Fact]
		public void AStoppedServerShowsTheConnectionErrorDialogAndItsRetrySendsAgain()
		{
			var code = RegisterElsewhere();
			// The port is kept so the new server can take the same address.
			int port = server.Port;
			server.Dispose();
			Takeover(code[0], code[1]);
			Run(() => Dialogs.Any(d => d.body2.text == "exception_screen_2"));

			server = GameServer.Start(port, TextWriter.Null);
			Click("edit_screen_test_play_suspend_screen_2");
			Run(() => server.Requests.Count > 0);
			// The retry resent only the check, with its os, version, device_id and access_token
			// fields.
			Assert.Equal("POST /services/check [os, version, device_id, access_token]", server.Requests.Single());
		}

		[Fact]
		public void TheRetryOfAnEncryptedRequestSendsItAgain()
		{
			bool restored = false;
			UnityEngine.Object.FindObjectOfType<MyPageLogic>().RestoreItemBox(() => restored = true);
			Run(() => Dialogs.Any(d => d.body2.text == "exception_screen_2")); // no user known yet
			// Only now is user 1 known, so the retried itembox request can succeed.
			RegisterElsewhere();
			Click("edit_screen_test_play_suspend_screen_2");
			Run(() => restored);
			Assert.Equal("POST /items/itembox [datas]", server.Requests.Last());
		}

		[Fact]
		public void TheRetryOfARequestWithoutFieldsSendsItAgain()
		{
			int port = server.Port;
			server.Dispose();
			bool fetched = false;
			UnityEngine.Object.FindObjectOfType<MyPageLogic>().GetItemMaster(() => fetched = true);
			Run(() => Dialogs.Any(d => d.body2.text == "exception_screen_2"));

			server = GameServer.Start(port, TextWriter.Null);
			Click("edit_screen_test_play_suspend_screen_2");
			Run(() => fetched);
			// A request without fields goes out as GET.
			Assert.Equal("GET /files/product.json", server.Requests.Single());
		}

		[Fact]
		public void TheVersionCheckSendsTheVersionWithAPointInAnyLocale()
		{
			var culture = Thread.CurrentThread.CurrentCulture;
			var console = Console.Out;
			var output = new StringWriter();
			// German formatting writes 1.5 as 1,5; the captured console output must still show a
			// point.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			Console.SetOut(output);
			try { CheckUpdateVersion.CheckVersion("Android", 1.5f, _ => { }); }
			finally
			{
				Console.SetOut(console);
				Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.Contains("\nversion=1.5\n", output.ToString());
		}

		[Fact]
		public void OfflineModeSendsNothing()
		{
			var code = RegisterElsewhere();
			GameMaster.Instance.isOfflineMode = true;
			Takeover(code[0], code[1]);
			Engine.Frames(30);
			// In offline mode the registration stays the only request, even after 30 frames.
			Assert.Single(server.Requests);
		}
	}
}
