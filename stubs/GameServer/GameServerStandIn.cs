// The game server stand-in: a plain replacement for the real game server, which can't be had here.
// It answers the online SDK's actions (ZendeNex.cs, ZendeNexGamble.cs) over HTTP on 127.0.0.1 and
// keeps its users in memory, answering from what they uploaded.
//
// API (usable in process by tests):
//   new GameServerStandIn(int port, int latestVersion = 0, string hashKey = null)
//     port 0 picks a free port. system_check_version says has_new_version "true" when the request's
//     "version" (the client's version code) is lower than latestVersion. With a hashKey, a request
//     whose "hash" is not the client's MD5 (values sorted by key, joined by "|", plus the key) gets
//     common_2; without one the hash is not checked.
//   Start(), Stop(), Port, Url = "http://127.0.0.1:PORT/" (any path is served: the client posts to
//     Url + APPKEY + "/v" + VERSION + "/").
//   RequiredVersion: below it every action answers common_3 (old version). 0 = never.
//   A token the server does not know (saved by a client before the stand-in restarted) becomes a new
//     user.
//   Clock: the local time the server goes by (default DateTime.Now); Advance(TimeSpan) moves it on.
//   purchase_complete answers not verified (purchase_complete_1): the store's receipt can't be checked
//     here. Only a test sets PurchasesVerified, which makes it answer verified (a payload seen before
//     answers duplicate, purchase_complete_2).
//   Chests give 2000 / 20000 coins times (coin_level + 1) and cool down 4 / 8 hours. The offer wall is
//     the device plug-in's: the stand-in holds no offers. Log (one line per request; null = quiet),
//   Handle(fields) answers one request's fields without HTTP and returns the JSON text.
// Replies: a JSON object, "result" the string "true" or "false", "err_code" on failure. The stand-in's
// own codes: common_1 unknown action, common_2 bad hash, common_3 old version, common_4 no such user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class GameServerStandIn
	{
		private class User
		{
			public int Uid;
			public string Token, InviteCode, InvitedBy;
			public string GameId = "", Name = "";
			public JsonObject Data;                                         // user_update "data"
			public Dictionary<string, string> Fields = new Dictionary<string, string>(); // other user_update fields
			public DateTime? LastSign;
			public int SignDay;
			public DateTime NormalNext, VipNext;
			public int Unclaimed, ExtraCount;
			public List<User> Invitees = new List<User>();
		}

		// Fields every request carries (addBaseData) or that name the request; user_update stores the rest.
		private static readonly HashSet<string> BaseFields = new HashSet<string> {
			"action", "device_id", "token", "version", "system", "type", "lang", "dev", "hash", "data" };
		// game_rank boards: ZendeNexGamble's (title, win_count, play_count, coin, gem) and
		// ZendeNex.QueryRanking's (score, diamond, coin, level); each ranks the user_update field of that name.
		private static readonly string[] RankKeys = { "title", "win_count", "play_count", "coin", "gem", "score", "diamond", "level" };
		private static readonly string[] ProfileStats = { "title", "title_level", "play_count", "win_count", "coin", "coin_level", "gem", "score", "diamond", "level" };
		private static readonly HashSet<string> UserActions = new HashSet<string> {
			"user_bind", "user_update", "user_set_name", "sign_info", "sign_sign", "treasure_check", "treasure_open", "game_rank",
			"game_random_user", "invite_info", "invite_code_send", "invite_redeem", "invite_redeem_extra", "purchase_complete", "offerwall_redeem" };
		private const long NormalBonus = 2000, VipBonus = 20000;
		private static readonly TimeSpan NormalCooldown = TimeSpan.FromHours(4), VipCooldown = TimeSpan.FromHours(8);
		private const int RankListSize = 50, RandomUserCount = 20;
		private const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
		public int LatestVersion { get; set; }
		public int RequiredVersion { get; set; }
		public Func<DateTime> Clock { get; set; } = () => DateTime.Now;
		public Action<string> Log { get; set; }
		/// <summary>For tests only: makes purchase_complete answer verified (true) or not verified (false, the default).</summary>
		public bool PurchasesVerified { get; set; }

		private readonly string hashKey;
		private readonly List<User> users = new List<User>();
		private readonly HashSet<string> purchases = new HashSet<string>();
		private readonly Random random = new Random();
		private int nextUid = 1;
		private HttpListener listener;
		private Thread thread;

		public GameServerStandIn(int port, int latestVersion = 0, string hashKey = null)
		{
			if(port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint) probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			LatestVersion = latestVersion;
			this.hashKey = hashKey;
		}

		public void Advance(TimeSpan by)
		{
			Func<DateTime> before = Clock;
			Clock = () => before() + by;
		}

		public void Start()
		{
			listener = new HttpListener();
			listener.Prefixes.Add(Url);
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "GameServerStandIn" };
			thread.Start();
		}

		public void Stop()
		{
			if(listener == null)
			{
				return;
			}
			listener.Close();
			thread.Join(2000);
			listener = null;
		}

		// --- HTTP

		private void Serve()
		{
			HttpListener own = listener;
			while(true)
			{
				HttpListenerContext context;
				try
				{
					context = own.GetContext();
				}
				catch(Exception)
				{
					return;	// stopped
				}
				try
				{
					Respond(context);
				}
				catch(Exception e)
				{
					Log?.Invoke("request failed: " + e.Message);
					try { context.Response.Abort(); } catch(Exception) { }
				}
			}
		}

		private void Respond(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			Dictionary<string, string> fields = new Dictionary<string, string>();
			ParseUrlEncoded(request.Url.Query.TrimStart('?'), fields);
			string body;
			using(StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			ParseUrlEncoded(body, fields);

			string json = Handle(fields);
			Log?.Invoke(request.HttpMethod + " " + request.Url.AbsolutePath + " " + (fields.TryGetValue("action", out string a) ? a : "?") + " -> " + json);
			byte[] bytes = Encoding.UTF8.GetBytes(json);
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private static void ParseUrlEncoded(string text, Dictionary<string, string> fields)
		{
			foreach(string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				fields[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}

		// --- Actions

		/// <summary>Answers one request given its form fields; returns the reply's JSON text.</summary>
		public string Handle(IDictionary<string, string> fields)
		{
			lock(users)
			{
				return Answer(fields).ToJsonString(JsonOptions);
			}
		}

		private JsonObject Answer(IDictionary<string, string> f)
		{
			if(hashKey != null && !HashMatches(f))
			{
				return Fail("common_2");
			}
			bool hasVersion = int.TryParse(Get(f, "version"), out int version);
			if(RequiredVersion > 0 && hasVersion && version < RequiredVersion)
			{
				return Fail("common_3");
			}

			string action = Get(f, "action");
			string value = Get(f, "value");
			switch(action)
			{
			case "system_ping":
				return Ok();
			case "system_check_version":
				return Ok(("has_new_version", Bool(hasVersion && version < LatestVersion)));
			case "user_register":
				User created = NewUser(Guid.NewGuid().ToString("N"));
				return Ok(("token", created.Token), ("uid", created.Uid));
			case "user_is_exists":
				return value == string.Empty ? Fail("user_is_exists_1") : Ok(("has_account", Bool(BoundTo(value) != null)));
			case "user_load":
				User bound = value == string.Empty ? null : BoundTo(value);
				if(bound == null)
				{
					return Fail("user_load_1");
				}
				JsonObject loaded = Ok(("token", bound.Token), ("uid", bound.Uid), ("data", Text(LoadData(bound))));
				if(bound.Name != string.Empty)
				{
					loaded["name"] = bound.Name;
				}
				return loaded;
			case "game_content":
				return Ok(("data", "[]"));
			case "offerwall_list":
				return Ok(("wall", "[]"));
			case "user_get_info":
				HashSet<string> ids = new HashSet<string>(Get(f, "ids").Split(',', StringSplitOptions.RemoveEmptyEntries));
				return Ok(("data", Text(Profiles(users.Where(u => (u.GameId != string.Empty && ids.Contains(u.GameId)) || ids.Contains(u.Uid.ToString()))))));
			}

			if(!UserActions.Contains(action))
			{
				return Fail("common_1");
			}
			User me = FindUser(Get(f, "token"));
			if(me == null)
			{
				return Fail("common_4");
			}
			DateTime now = Clock();
			switch(action)
			{
			case "user_bind":
				if(value == string.Empty)
				{
					return Fail("user_bind_1");
				}
				User owner = BoundTo(value);
				if(owner != null && owner != me)
				{
					return Fail("user_bind_3");
				}
				if(me.GameId != string.Empty && me.GameId != value)
				{
					return Fail("user_bind_2");
				}
				me.GameId = value;
				return Ok();
			case "user_update":
				if(f.TryGetValue("data", out string data))
				{
					try { me.Data = JsonNode.Parse(data) as JsonObject ?? me.Data; } catch(JsonException) { }
				}
				foreach(KeyValuePair<string, string> field in f.Where(kv => !BaseFields.Contains(kv.Key)))
				{
					me.Fields[field.Key] = field.Value;
				}
				if(f.TryGetValue("name", out string newName))
				{
					me.Name = newName;
				}
				return Ok();
			case "user_set_name":
				string name = Get(f, "name");
				if(string.IsNullOrWhiteSpace(name) || Encoding.UTF8.GetByteCount(name) > 15)
				{
					return Fail("user_set_name_1");	// -1100, name format
				}
				if(users.Any(u => u != me && u.Name == name))
				{
					return Fail("user_set_name_2");	// -1000, name taken
				}
				me.Name = name;
				return Ok();
			case "sign_info":
				int day = SignDay(me, now.Date, out bool signed);
				return Ok(("today_day", day), ("today_has_sign", Bool(signed)), ("sign_up_to", signed ? day : day - 1));
			case "sign_sign":
				day = SignDay(me, now.Date, out signed);
				if(signed)
				{
					return Fail("sign_sign_1");
				}
				me.LastSign = now.Date;
				me.SignDay = day;
				return Ok(("today_day", day), ("sign_up_to", day), ("next_sign", Seconds(now.Date.AddDays(1) - now)));
			case "treasure_check":
				return Ok(("normal_bonus", Bonus(me, NormalBonus)), ("vip_bonus", Bonus(me, VipBonus)),
					("normal_next_open_time", Seconds(me.NormalNext - now)), ("vip_next_open_time", Seconds(me.VipNext - now)));
			case "treasure_open":
				string type = Get(f, "type");
				if(type != "normal" && type != "vip")
				{
					return Fail("treasure_open_1");
				}
				bool vip = type == "vip";
				DateTime next = vip ? me.VipNext : me.NormalNext;
				if(next > now)
				{
					return Ok(("bonus", 0), ("next_open_time", Seconds(next - now)));	// still cooling down
				}
				TimeSpan cooldown = vip ? VipCooldown : NormalCooldown;
				if(vip) { me.VipNext = now + cooldown; } else { me.NormalNext = now + cooldown; }
				return Ok(("bonus", Bonus(me, vip ? VipBonus : NormalBonus)), ("next_open_time", Seconds(cooldown)));
			case "game_rank":
				return Ok(("data", Text(Ranking(me))));
			case "game_random_user":
				List<User> others = users.Where(u => u != me && u.Name != string.Empty).OrderBy(u => random.Next()).Take(RandomUserCount).ToList();
				return Ok(("rand_users", Text(Profiles(others))));
			case "invite_info":
				return Ok(("invite_code", me.InviteCode), ("is_invited", Bool(me.InvitedBy != null)), ("unclaimed_count", me.Unclaimed),
					("invite_extra_count", me.ExtraCount), ("friend_list", Text(Profiles(me.Invitees))));
			case "invite_code_send":
				User inviter = users.Find(u => string.Equals(u.InviteCode, Get(f, "invite_code").Trim(), StringComparison.OrdinalIgnoreCase));
				if(inviter == null || inviter == me || me.InvitedBy != null)
				{
					return Fail("invite_code_send_1");
				}
				me.InvitedBy = inviter.InviteCode;
				inviter.Invitees.Add(me);
				inviter.Unclaimed++;
				inviter.ExtraCount++;
				return Ok();
			case "invite_redeem":
				if(me.Unclaimed == 0)
				{
					return Fail("invite_redeem_1");
				}
				int count = me.Unclaimed;
				me.Unclaimed = 0;
				return Ok(("redeem_count", count));
			case "invite_redeem_extra":
				if(me.ExtraCount < 10)
				{
					return Fail("invite_redeem_extra_1");
				}
				me.ExtraCount -= 10;
				return Ok();
			case "purchase_complete":
				string payload = Get(f, "google_payload");
				if(!PurchasesVerified || payload == string.Empty || Get(f, "google_signature") == string.Empty)
				{
					return Fail("purchase_complete_1");	// not verified: the store's receipt can't be checked here
				}
				return purchases.Add(payload) ? Ok() : Fail("purchase_complete_2");	// duplicate
			case "offerwall_redeem":
				return Fail("offerwall_redeem_1");	// no such offer
			default:
				return Fail("common_1");
			}
		}

		// --- Users

		private User NewUser(string token)
		{
			string code;
			do
			{
				code = new string(Enumerable.Range(0, 6).Select(i => CodeLetters[random.Next(CodeLetters.Length)]).ToArray());
			}
			while(users.Any(u => u.InviteCode == code));
			User user = new User { Uid = nextUid++, Token = token, InviteCode = code };
			users.Add(user);
			return user;
		}

		private User FindUser(string token)
		{
			if(token == string.Empty)
			{
				return null;
			}
			User user = users.Find(u => u.Token == token);
			return user ?? NewUser(token);
		}

		private User BoundTo(string gameId)
		{
			return users.Find(u => u.GameId == gameId);
		}

		// user_load's data: what user_update stored, with this account's token and game id and the
		// types the client casts to (game_version int, game_data and time_counter objects, game_rate bool).
		private static JsonObject LoadData(User user)
		{
			JsonObject data = user.Data == null ? new JsonObject() : (JsonObject) user.Data.DeepClone();
			data.Remove("data_report");
			data["game_token"] = user.Token;
			data["game_id"] = user.GameId;
			if(!(data["game_version"] is JsonValue version && version.TryGetValue(out int _)))
			{
				data["game_version"] = 0;
			}
			if(!(data["game_data"] is JsonObject))
			{
				data["game_data"] = new JsonObject();
			}
			if(!(data["time_counter"] is JsonObject))
			{
				data["time_counter"] = new JsonObject();
			}
			if(!(data["game_rate"] is JsonValue rate && rate.TryGetValue(out bool _)))
			{
				data["game_rate"] = false;
			}
			return data;
		}

		private static long Stat(User user, string key)
		{
			return user.Fields.TryGetValue(key, out string text) && long.TryParse(text, out long value) ? value : 0;
		}

		// One user as the lists show it. Numbers are strings: ZendeNex.QueryRanking int.Parses its
		// (string) casts, and ZendeNexGamble's toInt/toLong read strings too.
		private static JsonObject Profile(User user)
		{
			JsonObject item = new JsonObject { ["uid"] = user.Uid, ["name"] = user.Name, ["google_id"] = user.GameId,
				["avatar"] = user.Fields.TryGetValue("avatar", out string avatar) ? avatar : string.Empty,
				["avatar_frame"] = user.Fields.TryGetValue("avatar_frame", out string frame) ? frame : string.Empty };
			foreach(string key in ProfileStats)
			{
				item[key] = Stat(user, key).ToString();
			}
			return item;
		}

		private static JsonArray Profiles(IEnumerable<User> list)
		{
			return new JsonArray(list.Select(u => (JsonNode) Profile(u)).ToArray());
		}

		// Every board: {rank (1-based place of the asking user), value (its own), list (the top users)}.
		// Ranked are the users that uploaded anything, and the asking user.
		private JsonObject Ranking(User me)
		{
			List<User> pool = users.Where(u => u.Fields.Count > 0 || u == me).ToList();
			JsonObject boards = new JsonObject();
			foreach(string key in RankKeys)
			{
				List<User> order = pool.OrderByDescending(u => Stat(u, key))
					.ThenByDescending(u => key == "title" ? Stat(u, "title_level") : 0).ThenBy(u => u.Uid).ToList();
				JsonArray list = new JsonArray();
				foreach(User u in order.Take(RankListSize))
				{
					JsonObject item = Profile(u);
					item["value"] = Stat(u, key);
					list.Add(item);
				}
				boards[key] = new JsonObject { ["rank"] = order.IndexOf(me) + 1, ["value"] = Stat(me, key), ["list"] = list };
			}
			return boards;
		}

		// Day of the 7-day sign-in cycle that today is: the next one after yesterday's sign, else 1.
		private static int SignDay(User user, DateTime today, out bool signedToday)
		{
			signedToday = user.LastSign == today;
			if(signedToday)
			{
				return user.SignDay;
			}
			return user.LastSign == today.AddDays(-1) ? user.SignDay % 7 + 1 : 1;
		}

		private static long Bonus(User user, long perLevel)
		{
			return perLevel * (Stat(user, "coin_level") + 1);
		}

		// --- Helpers

		private bool HashMatches(IDictionary<string, string> f)
		{
			// The client sorts its keys with ArrayList.Sort (the current culture's order), as does Comparer<string>.Default.
			List<string> keys = f.Keys.Where(k => k != "hash").ToList();
			keys.Sort(Comparer<string>.Default);
			string text = string.Join("|", keys.Select(k => f[k])) + hashKey;
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text))) == Get(f, "hash");
		}

		private static string Get(IDictionary<string, string> f, string key)
		{
			return f.TryGetValue(key, out string value) && value != null ? value : string.Empty;
		}

		private static int Seconds(TimeSpan span)
		{
			return span <= TimeSpan.Zero ? 0 : (int) Math.Ceiling(span.TotalSeconds);
		}

		private static string Bool(bool value)
		{
			return value ? "true" : "false";
		}

		private static string Text(JsonNode node)
		{
			return node.ToJsonString(JsonOptions);
		}

		private static JsonObject Ok(params (string, JsonNode)[] fields)
		{
			JsonObject reply = new JsonObject { ["result"] = "true" };
			foreach((string key, JsonNode node) in fields)
			{
				reply[key] = node;
			}
			return reply;
		}

		private static JsonObject Fail(string code)
		{
			return new JsonObject { ["result"] = "false", ["err_code"] = code };
		}
	}
}
