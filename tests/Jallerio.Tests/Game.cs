// What every test starts from: an empty engine with its own data folder, as a fresh install, and the game's hosts
// pointed at a stand-in server of its own (home fetches the item master as it opens).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Jallerio.Host;
using GameServer = Jallerio.Server.GameServer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jallerio.Tests
{
	public abstract class Game : IDisposable
	{
		protected GameServer Server = GameServer.Start(0, TextWriter.Null);

		protected Game()
		{
			Engine.Reset();
			Engine.DataFolder = Path.Combine(Path.GetTempPath(), "jallerio-tests", Guid.NewGuid().ToString("N"));
			Program.PointAt("127.0.0.1:" + Server.Port);
		}

		/// <summary>Runs frames until the condition holds (at most the given number), then asserts it.</summary>
		protected static void Run(Func<bool> until, int frames = 600)
		{
			for (int i = 0; i < frames && !until(); i++) Engine.Frame();
			Assert.True(until());
		}

		/// <summary>A form POST to the stand-in server, as another device sends it; the answer's JSON.</summary>
		protected static IDictionary Post(GameServer server, string path, params string[] fields)
		{
			using (var client = new WebClient())
			{
				client.Headers["Authorization"] = "Basic " + Utilities.Jallerio.Common.GetAuthKey();
				var form = new System.Collections.Specialized.NameValueCollection();
				for (int i = 0; i < fields.Length; i += 2) form.Add(fields[i], fields[i + 1]);
				return (IDictionary)Json.Deserialize(System.Text.Encoding.UTF8.GetString(client.UploadValues("http://127.0.0.1:" + server.Port + path, form)));
			}
		}

		/// <summary>A form POST to this test's server.</summary>
		protected IDictionary Post(string path, params string[] fields) => Post(Server, path, fields);

		/// <summary>This device's login, up to the server's answer.</summary>
		protected static void LogIn()
		{
			bool loggedIn = false;
			GameMaster.Login(GameMaster.Instance, () => loggedIn = true);
			Run(() => loggedIn);
		}

		/// <summary>The default dialogs open now, oldest first.</summary>
		protected static List<DefaultDialog> Dialogs => DialogManager.Instance.dialogContainer.Select(d => d.GetComponent<DefaultDialog>()).Where(d => d != null).ToList();

		/// <summary>The first button of that title on the open dialogs, clicked.</summary>
		protected static void Click(string title)
			=> Dialogs.SelectMany(d => d.gridButtonsContainer.GetComponentsInChildren<DefaultDialogButton>()).First(b => b.lblButtonTitle.text == title).SendMessage("OnClick");

		/// <summary>A click, as NGUI sends it.</summary>
		protected static void Click(Component button) => button.SendMessage("OnClick");

		public virtual void Dispose()
		{
			Engine.Reset();
			Server.Dispose();
			try { Directory.Delete(Engine.DataFolder, true); } catch (IOException) { }
		}
	}
}
