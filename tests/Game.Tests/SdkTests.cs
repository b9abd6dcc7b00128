/*
 * Drives the game's SDK end to end against a game server running in process over real HTTP. Each
 * test boots a fresh run and calls the SDK with SdkClient as its listener. It then runs engine
 * frames until a callback or popup arrives, and compares the SDK's state with what the server
 * answered. The server's Log hook records each handled action and its raw answer, and Actions and
 * Answered read those under one lock because replies are logged from other threads. Call signs
 * requests as another player would, so tests can set up rivals, invites and names directly on the
 * server. Dispose puts back the statics the tests change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game's side of the SDK in the tests: the callbacks it gets, its popups (answered by
	/// the test) and the events ZendeNexTemplate hands to its behavior.</summary>
	public class SdkClient : MonoBehaviour, ZendeNexGamble.IBehavior, ZendeNexTemplate.IZendeNexBehavior
	{
		/// <summary>
		/// Every callback appends here in arrival order, and Reply takes them from the front.
		/// Values keep their callback's type: a bool from OnResult, "ok" from OnOk, an int from
		/// OnCode, arrays from the rest.
		/// </summary>
		public readonly List<object> results = new List<object>();
		/// <summary>
		/// Template behavior events as text, compared in order, e.g. "control False" then "data
		/// {}".
		/// </summary>
		public readonly List<string> events = new List<string>();
		/// <summary>
		/// Set by PopupMessage and cleared by Answer; Popup waits for it to become non-null.
		/// </summary>
		public string popup;
		public string[] buttons;
		/// <summary>
		/// Listener and method name handed over with the popup; Answer sends the chosen button
		/// index there through SendMessage.
		/// </summary>
		GameObject popupListener;
		string popupCallback;

		/// <summary>
		/// These private handlers are reached only by name through SendMessage, since the SDK is
		/// given client.gameObject and a method name string.
		/// </summary>
		void OnResult(bool ok) { results.Add(ok); }
		void OnOk() { results.Add("ok"); }
		void OnCode(int code) { results.Add(code); }
		void OnItems(string[] items) { results.Add(items); }
		void OnTable(string[][] items) { results.Add(items); }
		void OnFriends(ZendeNex.User[] users) { results.Add(users); }

		/// <summary>
		/// Needs a popup shown first, since popupListener is only set by PopupMessage. popup is
		/// cleared before the callback runs, so a popup raised again by that callback (as the
		/// offline retry does) is seen as a new one.
		/// </summary>
		public void Answer(int button)
		{
			popup = null;
			popupListener.SendMessage(popupCallback, button);
		}

		/// <summary>
		/// No connecting animation is drawn in the tests, so both interfaces' animation members do
		/// nothing.
		/// </summary>
		public void SetConnectingAnimation(bool isActive) { }
		public void PopupMessage(string message, string[] buttons, GameObject listener, string callback)
		{
			popup = message; this.buttons = buttons; popupListener = listener; popupCallback = callback;
		}

		/// <summary>
		/// The lower-case members serve the template's behavior interface; popupMessage forwards to
		/// PopupMessage so both interfaces share one popup slot.
		/// </summary>
		public void setGameHasControl(bool hasControl) { events.Add("control " + hasControl); }
		public void setConnectingAnimation(bool isActive) { }
		public void popupMessage(string message, string[] buttons, GameObject listener, string callback) { PopupMessage(message, buttons, listener, callback); }
		/// <summary>
		/// The server data is kept after a "data " prefix, so an empty object reads "data {}".
		/// </summary>
		public void onSynchroDataWithServer(string serverData) { events.Add("data " + serverData); }
		public void onCheckVersionEnd() { events.Add("end"); }
		public void onAssetBundleDownloading(float progress) { }
		public void onAssetBundleDownloadEnd() { }
		public void customizeMissionWall(ZendeNexMissionWall missionWall) { }
		public void gainMissionReward(int prize) { }
		public void buyDiamond(GameObject listener, string onBuySuccess, string onBuyFailed) { }
		public void onMissionWallEnd() { }
	}

	/// <summary>The online SDK against the game server stand-in, started in process on a free port.</summary>
	public class SdkTests : Scene
	{
		/// <summary>
		/// Used both by the server and by the SDK's InitializeWithUrl and Call; requests only pass
		/// when both sides hash with the same key.
		/// </summary>
		const string HashKey = "test-hash-key";
		/// <summary>
		/// The message table, read once for the class from GambleMessage.json under Resources.root;
		/// Msg picks a key's English text from it.
		/// </summary>
		static readonly Hashtable messages = (Hashtable)((Hashtable)JSON.JsonDecode(File.ReadAllText(Path.Combine(Resources.root, "GambleMessage.json"))))["Message"];
		readonly GameServerStandIn server = new GameServerStandIn(0, 0, HashKey);
		/// <summary>
		/// Actions the server handled, in order, appended from the server's threads.
		/// </summary>
		readonly List<string> actions = new List<string>();
		/// <summary>
		/// The latest raw answer for each action; a repeated action overwrites the earlier one, so
		/// Answered always gives the most recent.
		/// </summary>
		readonly Dictionary<string, string> answers = new Dictionary<string, string>();
		SdkClient client;

		public SdkTests()
		{
			server.Log = line => {
				// At most five fields: the third is the action, and the fifth (when present) is
				// the answer text, which may itself contain spaces and so must not be split
				// further.
				string[] parts = line.Split(' ', 5);
				lock (actions)
				{
					actions.Add(parts[2]);
					if (parts.Length == 5) answers[parts[2]] = parts[4];
				}
			};
			server.Start();
			// The network is on by default; the offline test turns it off, and Dispose turns it
			// back on.
			ZendeNex.DEV_HAS_NETWORK = true;
			// Boot(false) keeps the per-test save folder that Scene set.
			Boot(false);
		}

		public override void Dispose()
		{
			// Restores every static these tests change, so the next test, which runs alone after
			// this one, starts from the defaults.
			server.Stop();
			ZendeNex.DEV_HAS_NETWORK = true;
			DevicePlugin.BillingPaid = false;
			Application.systemLanguage = SystemLanguage.English;
			GameManager.language_Type = null;
			base.Dispose();
		}

		// A new run of the game (on a new device: with an empty save folder). The SDK's objects are
		// gone with the old scene; ZendeNex and ZendeNexGamble create themselves again.
		void Boot(bool newDevice)
		{
			// Reset drops every object of the previous run, so the SDK singletons recreate
			// themselves on next use and read their state back from the save folder.
			EngineLoop.Reset();
			// A fresh folder means no saved token, binding or game data, as on a new device.
			if (newDevice) Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			ZendeNex.InitializeWithUrl(server.Url + "texas/v1/", HashKey);
			ZendeNex.LanguageSetting = ZendeNex.Language.EN_US;
			client = Make<SdkClient>("Client");
		}

		// Runs frames while the SDK waits on the server's real HTTP replies, 10 s at most.
		void Wait(Func<bool> done)
		{
			// Checks done before each frame. Each loop runs one 0.02 s frame, then sleeps 5 ms so
			// the server threads can answer. On timeout the message names the popup the SDK may be
			// waiting on.
			Stopwatch watch = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(watch.Elapsed.TotalSeconds < 10, "no reply within 10 s; popup: " + client.popup);
				EngineLoop.Tick(0.02f);
				Thread.Sleep(5);
			}
		}

		object Reply()
		{
			// First in, first out: a test that expects two callbacks reads them in the order they
			// came.
			Wait(() => client.results.Count > 0);
			object first = client.results[0];
			client.results.RemoveAt(0);
			return first;
		}

		string Popup()
		{
			Wait(() => client.popup != null);
			return client.popup;
		}

		string[] Actions()
		{
			// Drains the list, so each call returns only the actions since the previous one; tests
			// call it once to discard login traffic.
			lock (actions)
			{
				string[] done = actions.ToArray();
				actions.Clear();
				return done;
			}
		}

		// The server's last answer to the action, as it sent it.
		Hashtable Answered(string action)
		{
			// Throws if the action was never answered; the answer text is decoded afresh on each
			// call.
			lock (actions) return (Hashtable)JSON.JsonDecode(answers[action]);
		}

		// A user of a list in an answer as the SDK hands it on: its name, title level and picture
		// (only a web address).
		static (string, int, string) Listed(object user)
		{
			Hashtable u = (Hashtable)user;
			string avatar = (string)u["avatar"];
			return ((string)u["name"], Convert.ToInt32(u["title_level"]), avatar.StartsWith("http") ? avatar : null);
		}

		/// <summary>
		/// The table holds a literal backslash-n; it is turned into a newline to match the text the
		/// SDK shows.
		/// </summary>
		static string Msg(string key) { return ((string)((Hashtable)messages[key])["EN_US"]).Replace("\\n", "\n"); }

		void Login()
		{
			ZendeNexGamble.Login(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
		}

		// Another player's request, signed as the SDK signs its own.
		Hashtable Call(string token, params string[] fields)
		{
			// Fields come as name/value pairs. The hash is the values joined by "|" in ascending
			// key order, with the key appended, then MD5 as lower-case hex. For example, token "t"
			// and action "a" sort as action, token and hash "a|t" plus the key.
			Dictionary<string, string> f = new Dictionary<string, string> { { "token", token } };
			for (int i = 0; i < fields.Length; i += 2) f[fields[i]] = fields[i + 1];
			List<string> keys = f.Keys.ToList();
			keys.Sort();
			f["hash"] = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(string.Join("|", keys.Select(k => f[k])) + HashKey)));
			// Handle is called directly, not over HTTP, so its answer is back before this returns.
			return (Hashtable)JSON.JsonDecode(server.Handle(f));
		}

		// Another player who registered and uploaded a name and stats.
		string Other(string name, params string[] stats)
		{
			// Registering with an empty token hands back a new token.
			string token = (string)Call("", "action", "user_register")["token"];
			// The stats follow the name as further name/value pairs.
			Call(token, new[] { "action", "user_update", "name", name }.Concat(stats).ToArray());
			return token;
		}

		[Fact]
		public void AFirstLoginRegistersAndBindsAndALaterOneGoesOnWithTheSavedToken()
		{
			Login();
			// A first login checks the version, registers, sees whether the user exists and binds,
			// in that order.
			Assert.Equal(new[] { "system_check_version", "user_register", "user_is_exists", "user_bind" }, Actions());
			// Each test has its own server, so the first registered user has uid 1.
			Assert.Equal(1, ZendeNex.GetUID());
			Assert.True(ZendeNex.IsBindingLoginID());
			ZendeNex.SaveGameData("{\"Currency\":30000}");	// as the game saves after logging in (the binding is saved with it)

			Boot(false);
			Login();
			// The second run only checks the version: the token comes from the save, so nothing is
			// registered.
			Assert.Equal(new[] { "system_check_version" }, Actions());
			Assert.Equal(1, ZendeNex.GetUID());
			Assert.Equal("{\"Currency\":30000}", ZendeNex.GetGameData());
			Assert.Empty(errors);
		}

		[Fact]
		public void ASavedAndUploadedGameIsReadBackByANewClientThroughUserLoad()
		{
			Login();
			// The currency is beyond the int range, which checks that a long survives the save and
			// the upload.
			ZendeNex.SaveGameData("{\"Currency\":99000000000000000,\"PlayerName\":\"Alice\"}");
			ZendeNex.UploadGameData(client.gameObject, "OnOk", "OnCode", "Alice");
			Assert.Equal("ok", Reply());

			// A new device has nothing saved, so the login has to fetch the game through
			// user_load.
			Boot(true);
			Login();
			Assert.Contains("user_load", Actions());
			Assert.Equal(1, ZendeNex.GetUID());
			Assert.Equal("Alice", ZendeNex.GetUserName());
			Hashtable game = (Hashtable)JSON.JsonDecode(ZendeNex.GetGameData());
			Assert.Equal(99000000000000000L, game["Currency"]);
			Assert.Equal("Alice", game["PlayerName"]);
			Assert.Empty(errors);
		}

		[Fact]
		public void SignInAnswersAreKeptAsTheServerGaveThemAndSaved()
		{
			// A fixed server clock keeps the sign-in answers the same whatever the time of day the
			// test runs.
			server.Clock = () => new DateTime(2024, 5, 1, 12, 0, 0);
			Login();
			ZendeNexGamble.QueryGambleSignIn(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Hashtable info = Answered("sign_info");
			Assert.Equal(Convert.ToInt32(info["today_day"]), ZendeNexGamble.SignInContinuous);
			// today_has_sign comes as the string "true", not as a JSON bool.
			Assert.Equal((string)info["today_has_sign"] == "true", ZendeNexGamble.IsSignInToday);
			Assert.Equal(Convert.ToInt32(info["sign_up_to"]), ZendeNexGamble.SignInElapsed);

			// Signing counts the elapsed days on from the info and starts the answer's cooldown.
			ZendeNexGamble.GambleSignIn(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Hashtable signed = Answered("sign_sign");
			float next = Convert.ToSingle(signed["next_sign"]);
			Assert.Equal(Convert.ToInt32(signed["today_day"]), ZendeNexGamble.SignInContinuous);
			Assert.True(ZendeNexGamble.IsSignInToday);
			Assert.Equal(Convert.ToInt32(info["sign_up_to"]) + 1, ZendeNexGamble.SignInElapsed);
			// The cooldown may have run down since the answer arrived; up to 60 s below next_sign
			// is allowed.
			Assert.InRange(ZendeNexGamble.SignInCooldown, next - 60, next);

			// The next run reads them from the save.
			Boot(false);
			// No login here: after the reboot these values come from the save before any request.
			Assert.Equal(Convert.ToInt32(signed["today_day"]), ZendeNexGamble.SignInContinuous);
			Assert.True(ZendeNexGamble.IsSignInToday);
			Assert.InRange(ZendeNexGamble.SignInCooldown, next - 60, next);
			Assert.Empty(errors);
		}

		[Fact]
		public void TreasureAnswersSetTheRewardsAndCooldownAndAChestWithNoBonusPopsUp()
		{
			Login();
			ZendeNexGamble.QueryGambleTreasure(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Hashtable info = Answered("treasure_check");
			Assert.Equal(Convert.ToInt32(info["normal_bonus"]), ZendeNexGamble.TreasureReward);
			// The VIP bonus is read as a long and the normal one as an int.
			Assert.Equal(Convert.ToInt64(info["vip_bonus"]), ZendeNexGamble.TreasureRewardVIP);

			ZendeNexGamble.GambleTreasureOpen(client, client.gameObject, "OnResult", "normal");
			Assert.Equal(true, Reply());
			Hashtable opened = Answered("treasure_open");
			float next = Convert.ToSingle(opened["next_open_time"]);
			Assert.Equal(Convert.ToInt32(opened["bonus"]), ZendeNexGamble.TreasureReward);
			Assert.InRange(ZendeNexGamble.TreasureCooldown, next - 60, next);

			// No bonus in the answer (the chest still cooling down): its time is kept, a popup tells
			// of it and the listener hears false.
			ZendeNexGamble.GambleTreasureOpen(client, client.gameObject, "OnResult", "normal");
			Assert.Equal(Msg("TEXT_DATA_NOT_SYNC"), Popup());
			next = Convert.ToSingle(Answered("treasure_open")["next_open_time"]);
			Assert.InRange(ZendeNexGamble.TreasureCooldown, next - 60, next);
			// Button 0 closes the popup, and only then does the listener hear false.
			client.Answer(0);
			Assert.Equal(false, Reply());
			Assert.Empty(errors);
		}

		[Fact]
		public void TheRankingBoardsAndRandomUsersAreReadFromTheAnswers()
		{
			// One avatar starts with "http" and one does not, so Listed keeps the first picture
			// and gives null for the second. The second coin value is past the int range.
			Other("Ann", "coin", "5000", "title_level", "4", "avatar", "http://127.0.0.1/ann.png");
			Other("Ben", "coin", "900000000000", "avatar", "ben.png");
			Login();
			// Each stat goes up under its own name and comes back on its own board.
			ZendeNexGamble.UploadGambleData(client, client.gameObject, "OnResult", null, 3, 70000, 5, 2, 10, 4);
			Assert.Equal(true, Reply());
			ZendeNexGamble.QueryGambleRanking(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			ZendeNexGamble.Ranking[] boards = { ZendeNexGamble.RankingTitle, ZendeNexGamble.RankingWin, ZendeNexGamble.RankingPlay, ZendeNexGamble.RankingCoin, ZendeNexGamble.RankingDiamond };
			Assert.Equal(new[] { 2L, 4L, 10L, 70000L, 5L }, boards.Select(b => b.myValue));
			// The game_rank answer's data field is itself a JSON string, decoded a second time to
			// reach the coin board.
			Hashtable coin = (Hashtable)((Hashtable)JSON.JsonDecode((string)Answered("game_rank")["data"]))["coin"];
			ArrayList list = (ArrayList)coin["list"];
			Assert.Equal(Convert.ToInt32(coin["rank"]), ZendeNexGamble.RankingCoin.myRanking);
			Assert.Equal(list.Cast<object>().Select(Listed), ZendeNexGamble.RankingCoin.rankingDatas.Select(d => (d.name, d.titleLevel, d.imageURL)));
			Assert.Equal(list.Cast<Hashtable>().Select(u => Convert.ToInt64(u["value"])), ZendeNexGamble.RankingCoin.rankingDatas.Select(d => d.value));

			ZendeNexGamble.QueryRandomUser(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			// rand_users is likewise a JSON string inside the answer.
			ArrayList randos = (ArrayList)JSON.JsonDecode((string)Answered("game_random_user")["rand_users"]);
			Assert.NotEmpty(randos);
			Assert.Equal(randos.Cast<object>().Select(Listed), ZendeNexGamble.GetRandomUsers.Select(u => (u.name, u.titleLevel, u.imageURL)));
			Assert.Empty(errors);
		}

		[Fact]
		public void AnInviteCodeIsSentAndRedeemedAndAWrongOneIsRefused()
		{
			string ann = Other("Ann");
			Login();
			// The code redeemed is the other player's own, fetched through invite_info.
			ZendeNexGamble.GambleInvite(client, client.gameObject, "OnResult", (string)Call(ann, "action", "invite_info")["invite_code"]);
			Assert.Equal(true, Reply());
			ZendeNexGamble.QueryGambleInvite(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.True(ZendeNexGamble.IsAlreadyInvited);
			// The inviter sees one unclaimed reward from our redemption.
			Assert.Equal(1, Call(ann, "action", "invite_info")["unclaimed_count"]);

			// A third player sends our code; the next query lists them as our friend with one
			// reward to claim.
			Call(Other("Ben"), "action", "invite_code_send", "invite_code", ZendeNexGamble.GetInviteCode);
			ZendeNexGamble.QueryGambleInvite(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.Equal(1, ZendeNexGamble.GetInviteRewardCount);
			Assert.Equal("Ben", ZendeNexGamble.GetInviteFriends.Single().name);
			// Claiming moves the reward from the unclaimed count to the received count.
			ZendeNexGamble.ReceiveGambleInvite(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.Equal(1, ZendeNexGamble.GetReceivedInviteRewardCount);
			Assert.Equal(0, ZendeNexGamble.GetInviteRewardCount);

			// An unknown code is refused with the data-not-sync popup, and false follows once the
			// popup is answered.
			ZendeNexGamble.GambleInvite(client, client.gameObject, "OnResult", "NOCODE");
			Assert.Equal(Msg("TEXT_DATA_NOT_SYNC"), Popup());
			client.Answer(0);
			Assert.Equal(false, Reply());
			Assert.Empty(errors);
		}

		[Fact]
		public void ARenameRefusedAsTakenIsHandedBackAsADuplicateAndAnAcceptedOneIsSaved()
		{
			Other("Bob");
			Login();
			string name = ZendeNex.GetUserName();
			// A taken name reaches OnCode as the duplicate error code and leaves the saved name
			// unchanged.
			ZendeNex.UploadUserName("Bob", client.gameObject, "OnOk", "OnCode");
			Assert.Equal(ZendeNex.ERROR_CODE_USER_NAME_DUPLICATE, Reply());
			Assert.Equal(name, ZendeNex.GetUserName());
			ZendeNex.UploadUserName("Carol", client.gameObject, "OnOk", "OnCode");
			Assert.Equal("ok", Reply());
			Assert.Equal("Carol", ZendeNex.GetUserName());
			// The accepted name survives a new run.
			Boot(false);
			Assert.Equal("Carol", ZendeNex.GetUserName());
			Assert.Empty(errors);
		}

		[Fact]
		public void ANewerVersionIsSuggestedAndAnOldOneIsSentToTheStoreAndQuits()
		{
			// Android is set so that the store link opened at the end is the Android one.
			Application.platform = RuntimePlatform.Android;
			// A newer latest version only suggests an update: button 0 ("Later") lets the login
			// finish with true.
			server.LatestVersion = DevicePlugin.VersionCode + 1;
			ZendeNexGamble.Login(client, client.gameObject, "OnResult");
			Assert.Equal(Msg("TEXT_SUGGEST_UPDATE"), Popup());
			Assert.Equal(new[] { "Later", "Update" }, client.buttons);
			client.Answer(0);
			Assert.Equal(true, Reply());

			// A newer required version fails the next request. Answering the popup quits and opens
			// the store, and the listener gets nothing.
			server.RequiredVersion = DevicePlugin.VersionCode + 1;
			ZendeNexGamble.QueryGambleTreasure(client, client.gameObject, "OnResult");
			Assert.Equal(Msg("TEXT_ERROR_OLD_VERSION"), Popup());
			client.Answer(0);
			Assert.True(Application.quitRequested);
			Assert.Equal("market://details?id=com.zendenexgame.texaspokerbeta", Application.openedUrls.Last());
			Assert.Empty(client.results);
			Assert.Empty(errors);
		}

		[Fact]
		public void ASubscriptionQueryHandsBackARowOfFieldsPerProduct()
		{
			Application.platform = RuntimePlatform.Android;
			// One row per product id, in the order asked, each of three fields with the id first.
			ZendeNex.QuerySubscription(client.gameObject, "OnTable", new[] { "vip", "vip.year" });
			string[][] rows = (string[][])Reply();
			Assert.Equal(new[] { "vip", "vip.year" }, rows.Select(r => r[0]));
			Assert.All(rows, r => Assert.Equal(3, r.Length));
		}

		[Fact]
		public void TheTemplateChecksTheVersionLogsInAndHandsBackToItsBehaviorAndShowsMaintenance()
		{
			// A minimal string table; the maintenance popup's text comes from its ERROR_CONNECTING
			// row.
			const string table = "<table><row index=\"ERROR_CONNECTING\" zh_tw=\"Server busy\"/><row index=\"BUTTON_CONFIRM\" zh_tw=\"OK\"/></table>";
			// Make sets the loader's and the template's fields before their Awake, as a scene
			// would.
			Make<ZendeNexXMLLoader>("Tables", l => l.xmlDatas = new[] { new ZendeNexXMLLoader.XMLData { tableKey = ZendeNexTemplate.TABLE_KEY, indexKey = ZendeNexTemplate.KEY_INDEX, xmlData = new TextAsset(table) } });
			ZendeNexTemplate template = Make<ZendeNexTemplate>("ZendeNexTemplate", t => { t.serverUrlOrAppKey = server.Url + "texas/v1/"; t.useFullUrl = true; t.projectHashKey = HashKey; });

			ZendeNexTemplate.ActivateCheckVersion(client);
			Wait(() => client.events.Contains("end"));
			// The behavior hears control taken away, the server data (here an empty object),
			// control handed back, then the end.
			Assert.Equal(new[] { "control False", "data {}", "control True", "end" }, client.events);
			// The template starts with system_ping rather than the login's system_check_version.
			Assert.Equal(new[] { "system_ping", "user_register", "user_is_exists", "user_bind" }, Actions());

			// The server under maintenance (common_5) fails the check with -501.
			template.SendMessage("onCheckVersionFailed", ZendeNex.ERROR_CODE_MAINTAINING);
			Assert.Equal("Server busy", client.popup);
			client.Answer(0);
			// Answering the maintenance popup quits the game.
			Assert.True(Application.quitRequested);
			Assert.Empty(errors);
		}

		[Fact]
		public void OfflineTheLoginGoesOnWithASavedTokenAndWithoutOneOffersARetry()
		{
			Login();
			// Discards the first login's actions, so the offline run can be checked for none.
			Actions();
			Boot(false);
			ZendeNex.DEV_HAS_NETWORK = false;
			Login();
			// Offline with a saved token, the login succeeds without a single request.
			Assert.Empty(Actions());

			// A new device offline has no token, so the login offers Retry and Close. Retry while
			// still offline shows the same popup again, and once the network is back it succeeds.
			Boot(true);
			ZendeNexGamble.Login(client, client.gameObject, "OnResult");
			Assert.Equal(Msg("TEXT_ERROR_NO_NETWORK"), Popup());
			Assert.Equal(new[] { "Retry", "Close" }, client.buttons);
			client.Answer(0);
			Assert.Equal(Msg("TEXT_ERROR_NO_NETWORK"), Popup());
			ZendeNex.DEV_HAS_NETWORK = true;
			client.Answer(0);
			Assert.Equal(true, Reply());
			Assert.Empty(errors);
		}

		[Fact]
		public void AnUnverifiedPurchaseQuitsTheGameWithoutACallbackAndAVerifiedOneReportsTrue()
		{
			Login();
			// The server refuses the purchase by default. The game quits with the server's error
			// code kept, shows no popup, and sends no callback even after one more frame.
			ZendeNexGamble.VerifyPurchase("{\"orderId\":\"made-up\"}", "not-a-signature", client, client.gameObject, "OnResult");
			Wait(() => Application.quitRequested);
			Assert.Equal("purchase_complete_1", ZendeNex.GetServerErrorCode());
			Assert.Null(client.popup);
			EngineLoop.Tick(0.02f);
			Assert.Empty(client.results);

			// With verification turned on, the same call reports true.
			server.PurchasesVerified = true;
			ZendeNexGamble.VerifyPurchase("{\"orderId\":\"GPA.1\"}", "signature", client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.Empty(errors);
		}

		[Fact]
		public void AFirstLaunchOnASimplifiedChineseSystemChoosesAndSavesTraditionalChinese()
		{
			Application.systemLanguage = SystemLanguage.ChineseSimplified;	// English was chosen and saved
			// ZendeNexInit is built with its fields set before Awake. It maps the Simplified
			// Chinese system language to ZH_TW and stores that under "Language" in ObscuredPrefs.
			Make<ZendeNexInit>("ZendeNexInit", i => { i.useFullUrl = true; i.serverUrl = server.Url + "texas/v1/"; i.projectHashKey = HashKey; i.devHasNetwork = true; });
			Assert.Equal(ZendeNex.Language.ZH_TW, ZendeNex.LanguageSetting);
			Assert.Equal("ZH_TW", ObscuredPrefs.GetString("Language", "EN_US"));
			Assert.Empty(errors);
		}

		[Fact]
		public void FixedFaultsOfTheOnlineFlows()
		{
			Login();
			// A Gamble failure code it has no popup for reports failure (it threw a null reference).
			GameObject.Find("_ZendeNexGamble").SendMessage("onHttpRequestFailed", ZendeNex.ERROR_CODE_UPLOAD_FAILED);
			Assert.Equal(false, Reply());
			Assert.Null(client.popup);

			// A server error code is not read again by a later failure (sign_sign_1 made a timeout or
			// a lost connection pop up "data not in sync").
			ZendeNexGamble.GambleSignIn(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			// A second sign-in the same day is refused with the data-not-sync popup.
			ZendeNexGamble.GambleSignIn(client, client.gameObject, "OnResult");
			Assert.Equal(Msg("TEXT_DATA_NOT_SYNC"), Popup());
			client.Answer(0);
			Assert.Equal(false, Reply());
			// With the server stopped, the lost connection has to show the connecting error rather
			// than the code of the earlier refusal.
			server.Stop();
			ZendeNexGamble.QueryGambleTreasure(client, client.gameObject, "OnResult");
			Assert.Equal(Msg("TEXT_ERROR_CONNECTING"), Popup());
			Assert.Empty(errors);
		}

		[Fact]
		public void FixedFaultsOfTheDeviceFlows()
		{
			// Offline, friends and guests call back once (the second call threw a null reference).
			ZendeNex.DEV_HAS_NETWORK = false;
			// Offline, both queries call back within one frame: the friends as an empty array, the
			// guests with "ok".
			ZendeNex.QueryPlatformFriends(client.gameObject, "OnFriends");
			ZendeNex.QueryPlatformGuests(new string[0], false, client.gameObject, "OnOk");
			EngineLoop.Tick(0.02f);
			Assert.Equal(2, client.results.Count);
			Assert.Empty((ZendeNex.User[])client.results[0]);
			Assert.Equal("ok", client.results[1]);
			client.results.Clear();

			// Clearing some guests by id removes those alone and destroys their pictures (all were
			// removed, the others' pictures never destroyed). No plug-in answers on iOS: the guests
			// come as the native side sends them.
			Application.platform = RuntimePlatform.IPhonePlayer;
			ZendeNex.QueryPlatformGuests(new[] { "a", "b" }, false, client.gameObject, "OnOk");
			// The runtime object gets the guests as a comma list for the ids asked, here two
			// guests with ids a and b.
			GameObject.Find("ZendeNexRunTime").SendMessage("onQueryGuestsSuccess", "a,Ann,,b,Ben,");
			Assert.Equal("ok", Reply());
			List<ZendeNex.User> guests = ZendeNex.GetPlatformGuests();
			// Textures are attached so the test can see which ones clearing destroys.
			Texture2D ann = guests[0].image = new Texture2D(1, 1), ben = guests[1].image = new Texture2D(1, 1);
			ZendeNex.ClearPlatformGuests(new[] { "b" });
			EngineLoop.Tick(0.02f);
			Assert.Equal(new[] { "Ann" }, ZendeNex.GetPlatformGuests().Select(g => g.name));
			// These comparisons use the engine's equality, under which a destroyed texture equals
			// null.
			Assert.True(ann != null);
			Assert.True(ben == null);

			// An offer-wall reward reaches its listener after a lobby message was asked for (the two
			// shared one listener, so the reward went to the lobby message callback).
			Application.platform = RuntimePlatform.Android;
			ZendeNex.ShowOfferWall(client.gameObject, "OnCode");
			ZendeNex.GetLobbyPopupMessage(client.gameObject, "OnItems", false);
			// The lobby message answers first with an empty list; the reward of "300" then reaches
			// OnCode as the int 300.
			Assert.Empty((string[])Reply());
			GameObject.Find("ZendeNexRunTime").SendMessage("onOfferWallReceive", "300");
			Assert.Equal(300, Reply());
			Assert.Empty(errors);
		}
	}
}
