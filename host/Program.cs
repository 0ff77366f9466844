// The start: sets up the engine stand-in, loads the first scene and runs frames on typed commands that
// stand in for the player's touches (frames N, send <path> <method> [arg], dump [path], quit).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using Utilities.Jallerio;

namespace Jallerio.Host
{
	public static class Program
	{
		/// <summary>
		/// Reads the data folder and server options, builds the first scene, then runs one command
		/// per input line until a command returns false, input ends or the engine asks to quit; the
		/// quit handlers and the PlayerPrefs save in Stop run on each of these exits, and the exit
		/// code is always 0.
		/// </summary>
		public static int Main(string[] args)
		{
			// UTF8Encoding(false) emits no byte order mark, so the printed output starts with the
			// first status line.
			Console.OutputEncoding = new UTF8Encoding(false);
			Console.InputEncoding = new UTF8Encoding(false);
			string data = Option(args, "--data", "JALLERIO_DATA");
			if (data != null) Engine.DataFolder = Path.GetFullPath(data);
			string server = Option(args, "--server", "JALLERIO_SERVER");
			if (server != null) PointAt(server);
			Start();
			string line;
			// The quit flag is tested before reading, so a quit raised during a frame ends the
			// loop without waiting for another line.
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			{
				if (!Command(line, Console.Out)) break;
			}
			Stop();
			return 0;
		}

		/// <summary>
		/// A command-line flag wins over the environment variable. A flag given as the last
		/// argument has no value, so it falls back to the variable, as in args ["--data"], where i
		/// is 0 and 1 is not less than 1. A variable that is unset or empty gives null.
		/// </summary>
		static string Option(string[] args, string name, string environment)
		{
			int i = Array.IndexOf(args, name);
			if (i >= 0 && i + 1 < args.Length) return args[i + 1];
			string value = Environment.GetEnvironmentVariable(environment);
			return string.IsNullOrEmpty(value) ? null : value;
		}

		/// <summary>Points the game's hosts (production, staging, development; JA and EN) and its S3 buckets at a server, e.g. 127.0.0.1:8080.</summary>
		public static void PointAt(string server)
		{
			Config.HostaddressJA = Config.HostaddressEN = server;
			Config.HostaddressStagingJA = Config.HostaddressStagingEN = server;
			Config.HostaddressDevelopmentJA = Config.HostaddressDevelopmentEN = Config.HostaddressDevelopment = server;
			S3Urls.PROD_BUCKET = S3Urls.DEV_BUCKET = "http://" + server + "/";
		}

		/// <summary>Registers the scenes and loads the first one.</summary>
		public static void Start()
		{
			// Registration has to come first, or the name "initGame" has no builder to load.
			Scenes.Register();
			Engine.LoadScene("initGame");
		}

		/// <summary>What the engine does when the application quits.</summary>
		public static void Stop()
		{
			// The quit message goes out before the save, so anything the handlers write to
			// PlayerPrefs is saved too.
			Engine.SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>Runs one typed command; false ends the program.</summary>
		public static bool Command(string line, TextWriter output)
		{
			// The split stops at four words, so the fourth keeps its spaces: "send A/B SetText
			// hello world" gives words[3] = "hello world". Removing empty entries makes repeated
			// spaces harmless.
			var words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			switch (words[0])
			{
				case "frames":
					// A missing or unparsable count runs one frame, so "frames x" advances by one.
					Engine.Frames(words.Length > 1 && int.TryParse(words[1], out int n) ? n : 1);
					output.WriteLine("frame " + Time.frameCount + ", time " + Time.time.ToString("0.00") + ", timeScale " + Time.timeScale
						+ ", targetFrameRate " + Application.targetFrameRate + ", scene " + Application.loadedLevelName);
					return !Engine.QuitRequested;
				case "send":
					if (words.Length < 3) { output.WriteLine("usage: send <object path> <method> [arg]"); return true; }
					var target = Commands.Find(words[1]);
					if (target == null) output.WriteLine("no active object " + words[1]);
					else target.SendMessage(words[2], words.Length > 3 ? Commands.Word(target, words[2], words[3]) : null, SendMessageOptions.RequireReceiver);
					return !Engine.QuitRequested;
				case "dump":
					Dump(output, words.Length > 1 ? words[1] : null);
					return true;
				case "key":
					if (words.Length < 2 || !Enum.TryParse(words[1], true, out KeyCode key)) { output.WriteLine("usage: key <KeyCode name> [down|up]"); return true; }
					// With no down or up, the key is pressed and one frame runs through the
					// "frames 1" command, which also prints the status line. Any third word other
					// than "down" releases the key.
					if (words.Length < 3) { Input.Press(key); return Command("frames 1", output); }
					if (words[2] == "down") Input.Hold(key);
					else Input.Release(key);
					return true;
				case "contact":
					var a = words.Length > 2 ? Commands.Find(words[1]) : null;
					var b = words.Length > 2 ? Commands.Find(words[2]) : null;
					// The exit flag is read from the raw line, so a third word of "exit" ends the
					// contact and anything else starts it.
					if (a == null || b == null || a.GetComponent<Collider2D>() == null || b.GetComponent<Collider2D>() == null)
						output.WriteLine("usage: contact <object path> <object path> [exit] (two active objects with 2D colliders)");
					else Physics2D.Contact(a.GetComponent<Collider2D>(), b.GetComponent<Collider2D>(), line.TrimEnd().EndsWith(" exit"));
					return !Engine.QuitRequested;
				case "play":
					if (words.Length < 2 || !File.Exists(words[1])) { output.WriteLine("usage: play <world json file> [GameMode]"); return true; }
					// The optional mode name must match a GameMode member exactly; without one,
					// PlayUser is used.
					Play(File.ReadAllText(words[1]), words.Length > 2 ? (GameMode)Enum.Parse(typeof(GameMode), words[2]) : GameMode.PlayUser);
					return !Engine.QuitRequested;
				case "inspect":
					if (words.Length < 2) { output.WriteLine("usage: inspect <object path>"); return true; }
					Inspect(output, words[1]);
					return true;
				case "quit":
					return false;
				case "call":
					Commands.Call(line, output);
					return !Engine.QuitRequested;
				default:
					output.WriteLine("commands: frames N | send <object path> <method> [arg] | key <KeyCode> [down|up] | contact <path> <path> [exit] | play <world json> [GameMode] | dump [path] | inspect <path> | call <Type>.<Method> [args] | quit");
					return true;
			}
		}

		/// <summary>
		/// With a path, only that object's subtree is listed; without one, the scene name comes
		/// first, followed by the tree under every root.
		/// </summary>
		static void Dump(TextWriter output, string path)
		{
			if (path != null)
			{
				var go = Commands.Find(path);
				if (go == null) output.WriteLine("no active object " + path);
				else Dump(output, go.transform, 0);
				return;
			}
			output.WriteLine("scene " + Application.loadedLevelName);
			foreach (var root in Engine.Roots()) Dump(output, root.transform, 0);
		}

		/// <summary>
		/// What the Select scene does when a world's play button is pressed, without its list and the server: the
		/// world (WorldData as JSON, as /games/detail sends it) is selected and kept as the world's detail, the game
		/// mode set, the world started and the Level scene loaded.
		/// </summary>
		public static void Play(string worldJson, GameMode mode)
		{
			WorldManager.SetWorldData(LitJson.JsonMapper.ToObject<WorldData>(worldJson));
			// The same JSON is parsed twice: once into WorldData for the world manager, and once
			// wrapped in brackets so GameDetail holds a one-element list.
			GameMaster.Instance.GameDetail = (System.Collections.IList)Json.Deserialize("[" + worldJson + "]");
			GameMaster.SetGameMode(mode);
			GameManager.WorldStart();
			GameManager.InstanceReference.Retry = false;
			SceneHelper.LoadScene("Level");
		}

		/// <summary>An object's position and the plain public fields and properties of each of its components.</summary>
		static void Inspect(TextWriter output, string path)
		{
			var go = Commands.Find(path);
			if (go == null) { output.WriteLine("no active object " + path); return; }
			output.WriteLine(go.name + " position " + go.transform.position + " tag " + go.tag);
			foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
			{
				var type = c.GetType();
				// Public fields include inherited ones, but properties are kept only when declared
				// in the component's own assembly. Only primitives, enums, strings and vectors are
				// printed. A getter that throws prints its base exception's type name, so the rest
				// of the line is still written.
				var values = type.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => new { f.Name, Type = f.FieldType, Get = (Func<object>)(() => f.GetValue(c)) })
					.Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.DeclaringType.Assembly == type.Assembly)
						.Select(p => new { p.Name, Type = p.PropertyType, Get = (Func<object>)(() => p.GetValue(c, null)) }))
					.Where(v => v.Type.IsPrimitive || v.Type.IsEnum || v.Type == typeof(string) || v.Type == typeof(Vector2) || v.Type == typeof(Vector3))
					.Select(v => { try { return v.Name + "=" + v.Get(); } catch (Exception e) { return v.Name + "=" + e.GetBaseException().GetType().Name; } });
				output.WriteLine("  " + type.Name + ": " + string.Join(", ", values));
			}
		}

		static void Dump(TextWriter output, Transform t, int depth)
		{
			var go = t.gameObject;
			// Each level of depth adds two spaces of indent.
			var sb = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
			if (!go.activeSelf) sb.Append(" (inactive)");
			// Components are grouped by type name, so two sprites show as "UISprite x2".
			var names = go.GetComponents<Component>().Where(c => !(c is Transform)).GroupBy(c => c.GetType().Name)
				.Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key);
			sb.Append(" [").Append(string.Join(", ", names)).Append(']');
			foreach (var c in go.GetComponents<Component>())
			{
				// GetProperty with typeof(string) only matches a "text" property that returns a
				// string, so text of other types is not printed.
				var text = c.GetType().GetProperty("text", typeof(string));
				if (text != null && text.CanRead) sb.Append(" \"").Append(text.GetValue(c, null)).Append('"');
				if (c is AudioSource audio && audio.isPlaying) sb.Append(" playing ").Append(audio.clip.name);
				if (c is UIProgressBar bar) sb.Append(" value ").Append(bar.value);
			}
			output.WriteLine(sb);
			// Children are walked through the transform whether or not they are active, so
			// inactive subtrees are listed and marked.
			foreach (Transform child in t) Dump(output, child, depth + 1);
		}
	}
}
