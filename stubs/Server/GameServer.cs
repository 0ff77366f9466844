// The stand-in game server: answers the game's API paths (and the S3 files it reads) on 127.0.0.1 from
// in-memory state that the requests build up. Fields sent RSA-encrypted in "datas" are never decoded:
// such a request is taken as the last user the server answered, and its answer comes from what the
// server already knows (README.md, "The stand-in game server").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace Jallerio.Server
{
	public sealed class GameServer : IDisposable
	{
		const int MaxStamina = 6;
		const string CoinItem = "1", RewardCoinItem = "42";

		// /services/check の答え(status 100:稼働 101:メンテナンス 102:終了、update 1:最新 2:任意 3:強制)
		public int Status = 100, Update = 1;
		public string Version = "1.0", Message = "";
		public int Port { get; private set; }

		static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
		static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		// アイテムマスタ(/files/product.json): コインと7日分のログインボーナス、ミッション報酬のコイン(ゲームの 42、カテゴリ 8)
		static readonly object[][] Items = new[] { CoinItem, RewardCoinItem }.Concat(Enumerable.Range(147, 7).Select(n => n.ToString())).Select(id => new object[] {
			"id", id, "item_id", id, "category_id", id == RewardCoinItem ? "8" : "9", "parts_key", "", "cost_coin", "0", "buy_coin", id == CoinItem || id == RewardCoinItem ? "1" : "100", "buy_dia", "0",
			"sort", id, "max_size", "0", "is_show", "0" }).ToArray();
		// パーツ(item_id, parts_key, category_id 1:ブロック 2:敵 3:ギミック 4:装飾 5:その他 7:キャラクター 10:女の子): ステージのパーツは
		// エディットのパレットに、9人のキャラクター(パーツKEY 649-657)はステージの着せ替えに、女の子(パーツKEY 1001-1009)と敵・ギミック・装飾は
		// 図鑑に並ぶ(装飾 4001 は仮のKEY)
		static readonly object[][] Parts = new[] { new[] { "201", "1", "1" }, new[] { "202", "2", "3" }, new[] { "203", "8", "5" }, new[] { "204", "9", "5" }, new[] { "205", "13", "2" }, new[] { "206", "4001", "4" } }
			.Concat(Enumerable.Range(1001, 9).Select(n => new[] { n.ToString(), (n - 352).ToString(), "7" }))
			.Concat(Enumerable.Range(1001, 9).Select(n => new[] { (n + 100).ToString(), n.ToString(), "10" }))
			.Select(p => new object[] { "id", p[0], "item_id", p[0], "category_id", p[2], "parts_key", p[1], "cost_coin", "0", "buy_coin", "0", "buy_dia", "0",
				"sort", p[0], "max_size", "0", "is_show", "1" }).ToArray();
		static readonly object[][] Banners = { new object[] { "event_id", "1", "type", "1" }, new object[] { "event_id", "2", "type", "4" } };
		static readonly object[][] News =
		{
			new object[] { "news_id", "1", "date", "2017.04.01", "title", "Welcome", "url", "", "message", "Build a stage and share it." },
			new object[] { "news_id", "2", "date", "2017.04.08", "title", "Ranking", "url", "", "message", "The weekly like ranking has started." },
		};
		// 実績(id, type, name, num, reward_num, order): type 1 クリアしたワールド数 2 イイネした数 3 公開したワールド数 4 見た動画の数
		// (暗号化された報告しかないので数えない) 5 受け取ったプレゼント数 99 チュートリアル。name はゲームの文言キー、order 100 未満はデイリー(答えの type 2)
		static readonly object[][] Achievements =
		{
			new object[] { 1, 1, "achievement_play", 1, 100, 1 }, new object[] { 2, 2, "achievement_like", 1, 100, 2 },
			new object[] { 3, 4, "achievement_movie", 1, 100, 3 }, new object[] { 4, 99, "achievement_tutorial", 1, 300, 100 },
			new object[] { 5, 1, "achievement_play", 10, 500, 101 }, new object[] { 6, 3, "achievement_publish", 1, 300, 102 },
			new object[] { 7, 5, "achievement_coin", 1, 100, 103 },
		};

		sealed class Refusal : Exception
		{
			public readonly int Code;
			public Refusal(int code, string message) : base(message) { Code = code; }
		}

		sealed class User
		{
			public long Id;
			public string DeviceId, Nickname, Passcode, Password, Pickup = "";
			public int Paid, Free, Stamina = MaxStamina, StageBox, LoginDays;
			public DateTime LastLogin;
			public readonly Dictionary<long, DateTime> Follows = new Dictionary<long, DateTime>();
			public readonly HashSet<int> Claimed = new HashSet<int>();
			public readonly Dictionary<string, int> Items = new Dictionary<string, int>();
		}

		sealed class World
		{
			public string Id, Name, Games, Status = "1";
			public long UserId;
			public DateTime Created = DateTime.Now, Updated = DateTime.Now;
			public int Plays;
			public readonly Dictionary<long, DateTime> Likes = new Dictionary<long, DateTime>(), Bads = new Dictionary<long, DateTime>();
			public readonly HashSet<long> Players = new HashSet<long>();
			public readonly List<Clear> Clears = new List<Clear>();
		}

		sealed class Clear { public long UserId; public string Time; public DateTime When = DateTime.Now; }

		sealed class Present
		{
			public string Id, ItemId, Message, Name;
			public long UserId;
			public int Num;
			public DateTime Created = DateTime.Now;
			public bool Received;
		}

		readonly HttpListener listener = new HttpListener();
		readonly TextWriter output;
		readonly Random random = new Random();
		readonly object gate = new object();
		readonly List<string> requests = new List<string>();
		readonly List<User> users = new List<User>();
		readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
		readonly List<World> worlds = new List<World>();
		readonly List<Present> presents = new List<Present>();
		readonly Dictionary<string, string> playLogs = new Dictionary<string, string>();
		User current;

		/// <summary>Starts serving on 127.0.0.1; port 0 takes a free one (see Port).</summary>
		public static GameServer Start(int port, TextWriter output = null)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			return new GameServer(port, output ?? Console.Out);
		}

		GameServer(int port, TextWriter output)
		{
			Port = port;
			this.output = output;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
		}

		/// <summary>Each request so far: method, path and the names of its fields.</summary>
		public List<string> Requests { get { lock (gate) return requests.ToList(); } }

		/// <summary>The takeover code and password the server holds for a user (also printed at registration).</summary>
		public string[] TakeoverCode(long userId)
		{
			lock (gate)
			{
				var u = users.First(x => x.Id == userId);
				return new[] { u.Passcode, u.Password };
			}
		}

		/// <summary>Moves all the times the server has recorded that many days back, as if the days had gone by.</summary>
		public void Age(int days)
		{
			var by = TimeSpan.FromDays(days);
			lock (gate)
			{
				foreach (var u in users)
				{
					if (u.LastLogin != default(DateTime)) u.LastLogin -= by;
					foreach (var id in u.Follows.Keys.ToList()) u.Follows[id] -= by;
				}
				foreach (var w in worlds)
				{
					w.Created -= by;
					w.Updated -= by;
					foreach (var votes in new[] { w.Likes, w.Bads })
						foreach (var id in votes.Keys.ToList()) votes[id] -= by;
					foreach (var c in w.Clears) c.When -= by;
				}
				foreach (var p in presents) p.Created -= by;
			}
		}

		public void Dispose()
		{
			try { listener.Close(); } catch (ObjectDisposedException) { }
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				try { Answer(context); }
				catch (Exception e) { output.WriteLine("answer failed: " + e.Message); }
			}
		}

		void Answer(HttpListenerContext context)
		{
			var request = context.Request;
			string body;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			var form = new Dictionary<string, string>();
			foreach (var pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Unescape(eq < 0 ? pair : pair.Substring(0, eq)), value = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
				form[key] = value;
			}
			string path = request.Url.AbsolutePath, type = "application/json";
			int code = 200;
			byte[] bytes;
			lock (gate)
			{
				string line = request.HttpMethod + " " + path + (form.Count > 0 ? " [" + string.Join(", ", form.Keys) + "]" : "");
				try
				{
					object answer = Route(path, form, request.Headers["Authorization"], ref type);
					bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(answer as string ?? Json.Serialize(answer));
				}
				catch (Exception e)
				{
					code = e is Refusal r ? r.Code : 400;
					bytes = Encoding.UTF8.GetBytes(Json.Serialize(Obj("error", e.Message)));
					line += " -> " + code + " " + e.Message;
				}
				requests.Add(line);
				output.WriteLine(line);
				output.Flush();
			}
			context.Response.StatusCode = code;
			context.Response.ContentType = type;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

		object Route(string path, Dictionary<string, string> f, string authorization, ref string type)
		{
			// S3 の置き場(バナー、アイコン、お知らせ)とデバッグメニューの表示設定
			if (path.EndsWith(".png"))
			{
				type = "image/png";
				return Png;
			}
			if (path.Contains("/webview/news") && path.EndsWith(".json")) return string.Join(",", News.Select(n => Json.Serialize(Obj(n))));
			if (path.EndsWith("/webview/show.json")) return Obj("show", "0");

			if (authorization == null || !authorization.StartsWith("Basic ")) throw new Refusal(401, "no Basic authorization");
			switch (path)
			{
				case "/services/check": return Obj("status", Status, "update", Update, "version", Version, "message", Message);
				case "/asset_bundles/check": return Obj();
				case "/files/product.json": return Obj("products", Items.Concat(Parts).ToDictionary(i => (string)i[1], Obj));
				case "/banners/all": return Obj("banners", Banners.Select(Obj).ToList());
				case "/users/register": return Answer(NewUser());
				case "/users/login": return Login(f);
				case "/users/change": return Change(f);
			}

			var u = Caller(f);
			switch (path)
			{
				case "/users/search": return Answer(u, Obj("user_data", UserRow(u, Target(f, u), DateTime.Now)));
				case "/users/follow_list":
					var who = Target(f, u);
					return Answer(u, Obj("follows", who.Follows.Select(kv => UserRow(u, users.First(x => x.Id == kv.Key), kv.Value)).ToList()));
				case "/users/follower_list":
					var whom = Target(f, u);
					return Answer(u, Obj("followers", users.Where(x => x.Follows.ContainsKey(whom.Id)).Select(x => UserRow(u, x, x.Follows[whom.Id])).ToList()));
				case "/users/follow": return Follow(u, f);
				case "/users/weekly_likes_ranking": return WeeklyLikes(u);
				case "/users/get_coin": return Answer(u, Coins(u));
				case "/rankings/follow": return Ranking(u, x => Followers(x));
				case "/rankings/play": return Ranking(u, x => TotalPlays(x));
				case "/games/upload": return Upload(u, f);
				case "/games/search": return Answer(u, Obj("games", Search(u, f).Select(WorldRow).ToList()));
				case "/games/history":
					var player = Target(f, u);
					return Answer(u, Obj("games", worlds.Where(w => w.Players.Contains(player.Id)).Select(WorldRow).ToList()));
				case "/games/detail": return Detail(u, FindWorld(f));
				case "/games/play": return PlayGame(u, f);
				case "/games/clear": return ClearGame(u, f);
				case "/games/like": return Evaluate(u, FindWorld(f).Likes);
				case "/games/bad": return Evaluate(u, FindWorld(f).Bads);
				case "/games/ranking":
					return Answer(u, Obj("ranking", Obj(
						"new", worlds.OrderByDescending(w => w.Created).Take(20).Select(WorldRow).ToList(),
						"like", worlds.OrderByDescending(w => w.Likes.Count).Take(20).Select(WorldRow).ToList())));
				case "/games/set_pickup":
					u.Pickup = Field(f, "stage_id");
					return Answer(u, Obj());
				case "/logs/trial": return Answer(u, Obj("trials", Trials(u)));
				case "/boxes/all": return Answer(u, Obj("presents", presents.Where(p => p.UserId == u.Id && !p.Received).Select(PresentRow).ToList()));
				case "/boxes/history": return Answer(u, Obj("presents", presents.Where(p => p.UserId == u.Id && p.Received).Select(PresentRow).ToList()));
				case "/boxes/get": return ReceivePresents(u, f);
				case "/achievements/get": return Answer(u, Obj("achievements", Achievements.Select(a => AchievementRow(u, a)).ToList()));
				case "/achievements/get_item": return CompleteAchievement(u, f);
				case "/achievements/progress": return Answer(u, Obj());
				case "/items/use_dia":
					int use = int.Parse(Field(f, "use_count"));
					int fromFree = Math.Min(use, u.Free);
					u.Free -= fromFree;
					u.Paid = Math.Max(0, u.Paid - (use - fromFree));
					return Answer(u, Coins(u));
				case "/items/stamina":
					u.Stamina = MaxStamina;
					return Answer(u, Coins(u));
				case "/items/stagebox":
					u.StageBox++;
					return Answer(u, Coins(u));
				case "/items/buy": return Answer(u, Obj("add_item", new List<object>(), "coins", Coins(u)));
				case "/items/itembox": return Answer(u, Obj("items", u.Items.Select(kv => Obj("item_id", kv.Key, "volume", kv.Value)).ToList()));
				case "/items/dia":
				case "/items/coin":
				case "/items/_decrement_dia":
				case "/gachas/lottery":
					return Answer(u, Coins(u));
			}
			throw new Refusal(404, "unknown path");
		}

		// ---- users ----

		/// <summary>The caller: the user of a readable access_token; an encrypted request belongs to the last user answered.</summary>
		User Caller(Dictionary<string, string> f)
		{
			string token;
			if (f.TryGetValue("access_token", out token) && token != "")
			{
				User u;
				if (tokens.TryGetValue(token, out u)) return u;
				throw new Refusal(401, "unknown access_token");
			}
			if (f.ContainsKey("datas") && current != null) return current;
			throw new Refusal(401, f.ContainsKey("datas") ? "no user known for an encrypted request" : "no access_token");
		}

		/// <summary>Hands the user a new access token with the answer (the old ones stay valid for requests already sent).</summary>
		Dictionary<string, object> Answer(User u, Dictionary<string, object> answer = null)
		{
			current = u;
			string token = Guid.NewGuid().ToString("N");
			tokens[token] = u;
			answer = answer ?? Obj("device_id", u.DeviceId, "user_id", u.Id);
			answer["access_token"] = token;
			return answer;
		}

		User NewUser()
		{
			var u = new User { Id = users.Count + 1, DeviceId = Guid.NewGuid().ToString(), Passcode = Code(), Password = Code() };
			u.Nickname = "Player" + u.Id;
			users.Add(u);
			Give(u, CoinItem, 300, "NewRegisterBonus", "");
			output.WriteLine("user " + u.Id + " registered: device_id " + u.DeviceId + ", takeover code " + u.Passcode + " password " + u.Password);
			return u;
		}

		string Code() => new string(Enumerable.Range(0, 10).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[random.Next(32)]).ToArray());

		object Login(Dictionary<string, string> f)
		{
			var u = f.ContainsKey("access_token") || current != null ? Caller(f) : NewUser();
			if (u.LastLogin.Date != DateTime.Today)
			{
				u.LoginDays = u.LastLogin.Date == DateTime.Today.AddDays(-1) ? u.LoginDays + 1 : 1;
				Give(u, CoinItem, 100, "LoginBonus" + ((u.LoginDays - 1) % 7 + 1), "");
			}
			u.LastLogin = DateTime.Now;
			var data = UserRow(u, u, DateTime.Now);
			foreach (var kv in Coins(u)) data[kv.Key] = kv.Value;
			data["login_serial_days"] = u.LoginDays.ToString();
			data["stamina"] = u.Stamina.ToString();
			data["stage_box"] = u.StageBox.ToString();
			return Answer(u, Obj("user_data", data));
		}

		object Change(Dictionary<string, string> f)
		{
			string passcode = Field(f, "passcode"), password = Field(f, "password");
			var u = users.FirstOrDefault(x => x.Passcode == passcode && x.Password == password);
			if (u == null) throw new Refusal(400, "wrong takeover code or password");
			// 引き継ぎコードは一度だけ使える
			u.Passcode = Code();
			u.Password = Code();
			output.WriteLine("user " + u.Id + " moved to a new device: next takeover code " + u.Passcode + " password " + u.Password);
			return Answer(u, Obj("old_device_id", u.DeviceId, "user_id", u.Id));
		}

		User Target(Dictionary<string, string> f, User caller)
		{
			string id;
			if (!f.TryGetValue("user_id", out id) || id == "") return caller;
			return users.FirstOrDefault(x => x.Id.ToString() == id) ?? throw new Refusal(404, "no user " + id);
		}

		Dictionary<string, object> UserRow(User viewer, User u, DateTime when) => Obj(
			"user_id", u.Id, "username", u.Nickname, "nickname", u.Nickname, "game_count", worlds.Count(w => w.UserId == u.Id),
			"follow_count", Followers(u), "superplayer_id", "", "follow", viewer.Follows.ContainsKey(u.Id) ? "1" : "0", "created", Date(when));

		int Followers(User u) => users.Count(x => x.Follows.ContainsKey(u.Id));

		int TotalPlays(User u) => worlds.Where(w => w.UserId == u.Id).Sum(w => w.Plays);

		object Follow(User u, Dictionary<string, string> f)
		{
			var other = Target(f, u);
			if (other == u) throw new Refusal(400, "cannot follow oneself");
			if (Field(f, "follow") == "1") u.Follows[other.Id] = DateTime.Now;
			else u.Follows.Remove(other.Id);
			return Answer(u, Obj());
		}

		object WeeklyLikes(User u)
		{
			var begin = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
			Func<User, int> likes = x => worlds.Where(w => w.UserId == x.Id).Sum(w => w.Likes.Values.Count(t => t >= begin));
			int mine = likes(u);
			return Answer(u, Obj("my_ranking", new List<object> { Obj("weekly_likes", mine, "rank", 1 + users.Count(x => likes(x) > mine)) }, "begin", begin.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
		}

		object Ranking(User u, Func<User, int> score)
		{
			// 点のない人は圏外(0)
			Func<User, long> rank = x => score(x) == 0 ? 0 : 1 + users.Count(y => score(y) > score(x));
			Func<User, Dictionary<string, object>> row = x => Obj("rank", rank(x), "username", x.Nickname,
				"follow_count", Followers(x), "total_play_count", TotalPlays(x), "user_id", x.Id);
			var rows = users.Where(x => rank(x) > 0).OrderBy(rank).ThenBy(x => x.Id).Take(100).Select(row);
			return Answer(u, Obj("my_ranking", row(u), "rankings", rows.ToList()));
		}

		static Dictionary<string, object> Coins(User u) => Obj("paid_coin", u.Paid, "free_coin", u.Free);

		// ---- worlds ----

		World FindWorld(Dictionary<string, string> f)
		{
			string id = Field(f, "game_id");
			return worlds.FirstOrDefault(w => w.Id == id) ?? throw new Refusal(404, "no game " + id);
		}

		string Owner(World w) => users.First(x => x.Id == w.UserId).Nickname;

		Dictionary<string, object> WorldRow(World w) => Obj(
			"id", w.Id, "game_id", w.Id, "user_id", w.UserId, "username", Owner(w), "name", w.Name, "games", w.Games, "status", w.Status,
			"like_count", w.Likes.Count, "bad_count", w.Bads.Count, "play_count", w.Plays, "clear_count", w.Clears.Count,
			"created", Date(w.Created), "updated", Date(w.Updated));

		/// <summary>
		/// /games/search: a creator's worlds (user_id), one world (game_id), or the worlds in the order search_type names:
		/// like, recommended (likes less bads, then plays), random, creator (its creator's followers), favorite (liked
		/// by the caller), follow and follower (by those the caller follows, by the caller's followers); else the newest first.
		/// </summary>
		IEnumerable<World> Search(User u, Dictionary<string, string> f)
		{
			string owner, id, type;
			var found = worlds.OrderByDescending(w => w.Created).AsEnumerable();
			if (f.TryGetValue("user_id", out owner)) found = found.Where(w => w.UserId.ToString() == owner);
			if (f.TryGetValue("game_id", out id)) found = found.Where(w => w.Id == id);
			switch (f.TryGetValue("search_type", out type) ? type : "")
			{
				case "like": return found.OrderByDescending(w => w.Likes.Count);
				case "recommended": return found.OrderByDescending(w => w.Likes.Count - w.Bads.Count).ThenByDescending(w => w.Plays);
				case "random": return found.OrderBy(w => random.Next());
				case "creator": return found.OrderByDescending(w => Followers(users.First(x => x.Id == w.UserId)));
				case "favorite": return found.Where(w => w.Likes.ContainsKey(u.Id));
				case "follow": return found.Where(w => u.Follows.ContainsKey(w.UserId));
				case "follower": return found.Where(w => users.Any(x => x.Id == w.UserId && x.Follows.ContainsKey(u.Id)));
			}
			return found;
		}

		/// <summary>Sets a world's status, as the service does: 0 withdrawn by its creator, 99 stopped for breaking the terms, 1 public.</summary>
		public bool SetWorldStatus(string gameId, string status)
		{
			lock (gate)
			{
				var w = worlds.FirstOrDefault(x => x.Id == gameId);
				if (w != null) w.Status = status;
				return w != null;
			}
		}

		object Upload(User u, Dictionary<string, string> f)
		{
			string id;
			var w = f.TryGetValue("game_id", out id) && id != "" ? worlds.FirstOrDefault(x => x.Id == id && x.UserId == u.Id) : null;
			if (w == null) worlds.Add(w = new World { Id = (worlds.Count + 1).ToString(), UserId = u.Id });
			w.Name = Field(f, "name");
			w.Games = Field(f, "games");
			w.Updated = DateTime.Now;
			return Answer(u, Obj("game_id", w.Id));
		}

		object Detail(User u, World w)
		{
			var row = WorldRow(w);
			var best = w.Clears.OrderBy(c => c.Time, StringComparer.Ordinal).FirstOrDefault();
			var mine = w.Clears.Where(c => c.UserId == u.Id).OrderBy(c => c.Time, StringComparer.Ordinal).FirstOrDefault();
			row["favorite"] = w.Likes.ContainsKey(u.Id) ? "1" : "0";
			row["bad"] = w.Bads.ContainsKey(u.Id) ? "1" : "0";
			row["follow"] = u.Follows.ContainsKey(w.UserId) ? "1" : "0";
			row["besttime"] = best?.Time;
			row["besttime_user_id"] = best?.UserId.ToString();
			row["besttime_username"] = best == null ? null : users.First(x => x.Id == best.UserId).Nickname;
			row["user_besttime"] = mine == null ? "" : mine.Time;
			row["superplayer_id"] = "";
			return Answer(u, row);
		}

		object PlayGame(User u, Dictionary<string, string> f)
		{
			var w = FindWorld(f);
			// 最初のステージから始めたときだけ、あそんだ回数とスタミナに数える
			if (Field(f, "stage_no") == "1" && f.ContainsKey("retry") && f["retry"] != "1")
			{
				w.Plays++;
				w.Players.Add(u.Id);
				u.Stamina = Math.Max(0, u.Stamina - 1);
			}
			string id = (playLogs.Count + 1).ToString();
			playLogs[id] = w.Id;
			return Answer(u, Obj("playlog_id", id));
		}

		object ClearGame(User u, Dictionary<string, string> f)
		{
			var w = FindWorld(f);
			bool first = w.Clears.Count == 0;
			string time = Field(f, "cleartime");
			w.Clears.Add(new Clear { UserId = u.Id, Time = time });
			string stage, killed;
			f.TryGetValue("stage_no", out stage);
			output.WriteLine("user " + u.Id + " cleared game " + w.Id + " at stage " + stage + " in " + time
				+ ", enemies killed: " + (f.TryGetValue("killer_enemy", out killed) ? killed : "none"));
			var answer = Obj();
			if (first) answer["first_clear_coin"] = (Math.Max(1, w.Plays) * 100).ToString();
			return Answer(u, answer);
		}

		object Evaluate(User u, Dictionary<long, DateTime> votes)
		{
			if (!votes.Remove(u.Id)) votes[u.Id] = DateTime.Now;
			return Answer(u, Obj());
		}

		/// <summary>First clears of the caller's worlds by other players.</summary>
		List<object> Trials(User u)
		{
			return worlds.Where(w => w.UserId == u.Id)
				.SelectMany(w => w.Clears.Where(c => c.UserId != u.Id).GroupBy(c => c.UserId).Select(g => new { w, c = g.First() }))
				.OrderByDescending(x => x.c.When)
				.Select(x => (object)Obj("username", users.First(y => y.Id == x.c.UserId).Nickname, "name", x.w.Name, "created", Date(x.c.When))).ToList();
		}

		// ---- presents and achievements ----

		void Give(User u, string itemId, int num, string message, string name)
		{
			presents.Add(new Present { Id = (presents.Count + 1).ToString(), UserId = u.Id, ItemId = itemId, Num = num, Message = message, Name = name });
		}

		static Dictionary<string, object> PresentRow(Present p) => Obj(
			"present_id", p.Id, "item_id", p.ItemId, "num", p.Num, "created", Date(p.Created), "message", p.Message, "message2", "",
			"from_user_name", "", "name", p.Name);

		object ReceivePresents(User u, Dictionary<string, string> f)
		{
			foreach (string id in Field(f, "present_ids").Split(','))
			{
				var p = presents.FirstOrDefault(x => x.Id == id.Trim() && x.UserId == u.Id && !x.Received) ?? throw new Refusal(404, "no present " + id);
				p.Received = true;
				if (p.ItemId == CoinItem || p.ItemId == RewardCoinItem) u.Free += p.Num;
				else u.Items[p.ItemId] = (u.Items.TryGetValue(p.ItemId, out int n) ? n : 0) + p.Num;
			}
			return Answer(u, Coins(u));
		}

		int Progress(User u, int type)
		{
			switch (type)
			{
				case 1: return worlds.Count(w => w.Clears.Any(c => c.UserId == u.Id));
				case 2: return worlds.Count(w => w.Likes.ContainsKey(u.Id));
				case 3: return worlds.Count(w => w.UserId == u.Id);
				case 5: return presents.Count(p => p.UserId == u.Id && p.Received);
				case 99: return 1;
			}
			return 0;
		}

		Dictionary<string, object> AchievementRow(User u, object[] a)
		{
			int id = (int)a[0], progress = Math.Min(Progress(u, (int)a[1]), (int)a[3]);
			string status = u.Claimed.Contains(id) ? "2" : progress >= (int)a[3] ? "1" : "0";
			return Obj("id", id, "type", (int)a[5] < 100 ? 2 : 1, "name", a[2], "progress", progress, "num", a[3], "status", status, "reward", RewardCoinItem, "reward_num", a[4], "order", a[5]);
		}

		object CompleteAchievement(User u, Dictionary<string, string> f)
		{
			var a = Achievements.FirstOrDefault(x => x[0].ToString() == Field(f, "achievement_id")) ?? throw new Refusal(404, "no achievement");
			if ((string)AchievementRow(u, a)["status"] != "1") throw new Refusal(400, "achievement not completed or already received");
			u.Claimed.Add((int)a[0]);
			Give(u, RewardCoinItem, (int)a[4], "Mission", (string)a[2]);
			return Answer(u, Obj());
		}

		// ---- helpers ----

		static string Field(Dictionary<string, string> f, string name)
		{
			string value;
			if (!f.TryGetValue(name, out value)) throw new Refusal(400, "missing field " + name);
			return value;
		}

		static string Date(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

		/// <summary>A JSON object from name/value pairs; numbers go out as strings, as the game reads them.</summary>
		static Dictionary<string, object> Obj(params object[] pairs)
		{
			var o = new Dictionary<string, object>();
			for (int i = 0; i + 1 < pairs.Length; i += 2)
			{
				object v = pairs[i + 1];
				o[(string)pairs[i]] = v is int || v is long ? Convert.ToString(v, CultureInfo.InvariantCulture) : v;
			}
			return o;
		}
	}
}
