// What every test starts from: an empty engine with its own data folder, as a fresh install, and the game's hosts
// pointed at a stand-in server of its own (home fetches the item master as it opens).
using System;
using System.Collections;
using System.IO;
using System.Net;
using Jallerio.Host;
using GameServer = Jallerio.Server.GameServer;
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

		public virtual void Dispose()
		{
			Engine.Reset();
			Server.Dispose();
			try { Directory.Delete(Engine.DataFolder, true); } catch (IOException) { }
		}
	}
}
