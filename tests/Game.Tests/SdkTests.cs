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
		public readonly List<object> results = new List<object>();
		public readonly List<string> events = new List<string>();
		public string popup;
		public string[] buttons;
		GameObject popupListener;
		string popupCallback;

		void OnResult(bool ok) { results.Add(ok); }
		void OnOk() { results.Add("ok"); }
		void OnCode(int code) { results.Add(code); }
		void OnItems(string[] items) { results.Add(items); }
		void OnTable(string[][] items) { results.Add(items); }
		void OnFriends(ZendeNex.User[] users) { results.Add(users); }

		public void Answer(int button)
		{
			popup = null;
			popupListener.SendMessage(popupCallback, button);
		}

		public void SetConnectingAnimation(bool isActive) { }
		public void PopupMessage(string message, string[] buttons, GameObject listener, string callback)
		{
			popup = message; this.buttons = buttons; popupListener = listener; popupCallback = callback;
		}

		public void setGameHasControl(bool hasControl) { events.Add("control " + hasControl); }
		public void setConnectingAnimation(bool isActive) { }
		public void popupMessage(string message, string[] buttons, GameObject listener, string callback) { PopupMessage(message, buttons, listener, callback); }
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
		const string HashKey = "test-hash-key";
		static readonly Hashtable messages = (Hashtable)((Hashtable)JSON.JsonDecode(File.ReadAllText(Path.Combine(Resources.root, "GambleMessage.json"))))["Message"];
		readonly GameServerStandIn server = new GameServerStandIn(0, 0, HashKey);
		readonly List<string> actions = new List<string>();
		SdkClient client;

		public SdkTests()
		{
			server.Log = line => { lock (actions) actions.Add(line.Split(' ')[2]); };
			server.Start();
			ZendeNex.DEV_HAS_NETWORK = true;
			Boot(false);
		}

		public override void Dispose()
		{
			server.Stop();
			ZendeNex.DEV_HAS_NETWORK = true;
			DevicePlugin.BillingPaid = false;
			base.Dispose();
		}

		// A new run of the game (on a new device: with an empty save folder). The SDK's objects are
		// gone with the old scene; ZendeNex and ZendeNexGamble create themselves again.
		void Boot(bool newDevice)
		{
			EngineLoop.Reset();
			if (newDevice) Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			ZendeNex.InitializeWithUrl(server.Url + "texas/v1/", HashKey);
			ZendeNex.LanguageSetting = ZendeNex.Language.EN_US;
			client = Make<SdkClient>("Client");
		}

		// Runs frames while the SDK waits on the server's real HTTP replies, 10 s at most.
		void Wait(Func<bool> done)
		{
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
			lock (actions)
			{
				string[] done = actions.ToArray();
				actions.Clear();
				return done;
			}
		}

		static string Msg(string key) { return ((string)((Hashtable)messages[key])["EN_US"]).Replace("\\n", "\n"); }

		void Login()
		{
			ZendeNexGamble.Login(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
		}

		// Another player's request, signed as the SDK signs its own.
		Hashtable Call(string token, params string[] fields)
		{
			Dictionary<string, string> f = new Dictionary<string, string> { { "token", token } };
			for (int i = 0; i < fields.Length; i += 2) f[fields[i]] = fields[i + 1];
			List<string> keys = f.Keys.ToList();
			keys.Sort();
			f["hash"] = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(string.Join("|", keys.Select(k => f[k])) + HashKey)));
			return (Hashtable)JSON.JsonDecode(server.Handle(f));
		}

		// Another player who registered and uploaded a name and stats.
		string Other(string name, params string[] stats)
		{
			string token = (string)Call("", "action", "user_register")["token"];
			Call(token, new[] { "action", "user_update", "name", name }.Concat(stats).ToArray());
			return token;
		}

		[Fact]
		public void AFirstLoginRegistersAndBindsAndALaterOneGoesOnWithTheSavedToken()
		{
			Login();
			Assert.Equal(new[] { "system_check_version", "user_register", "user_is_exists", "user_bind" }, Actions());
			Assert.Equal(1, ZendeNex.GetUID());
			Assert.True(ZendeNex.IsBindingLoginID());
			ZendeNex.SaveGameData("{\"Currency\":30000}");	// as the game saves after logging in (the binding is saved with it)

			Boot(false);
			Login();
			Assert.Equal(new[] { "system_check_version" }, Actions());
			Assert.Equal(1, ZendeNex.GetUID());
			Assert.Equal("{\"Currency\":30000}", ZendeNex.GetGameData());
			Assert.Empty(errors);
		}

		[Fact]
		public void ASavedAndUploadedGameIsReadBackByANewClientThroughUserLoad()
		{
			Login();
			ZendeNex.SaveGameData("{\"Currency\":99000000000000000,\"PlayerName\":\"Alice\"}");
			ZendeNex.UploadGameData(client.gameObject, "OnOk", "OnCode", "Alice");
			Assert.Equal("ok", Reply());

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
		public void SignInInfoAndSigningCountTheDaysAndASecondSignTheSameDayFails()
		{
			server.Clock = () => new DateTime(2024, 5, 1, 12, 0, 0);
			Login();
			ZendeNexGamble.QueryGambleSignIn(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.Equal(1, ZendeNexGamble.SignInContinuous);
			Assert.False(ZendeNexGamble.IsSignInToday);

			ZendeNexGamble.GambleSignIn(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.True(ZendeNexGamble.IsSignInToday);
			Assert.InRange(ZendeNexGamble.SignInCooldown, 12 * 3600 - 60, 12 * 3600);

			ZendeNexGamble.GambleSignIn(client, client.gameObject, "OnResult");
			Assert.Equal(Msg("TEXT_DATA_NOT_SYNC"), Popup());
			Assert.Equal("sign_sign_1", ZendeNex.GetServerErrorCode());
			client.Answer(0);
			Assert.Equal(false, Reply());

			server.Advance(TimeSpan.FromDays(1));
			ZendeNexGamble.GambleSignIn(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.Equal(2, ZendeNexGamble.SignInContinuous);
			Assert.Empty(errors);
		}

		[Fact]
		public void ATreasureChestGivesItsBonusThenCoolsDown()
		{
			Login();
			ZendeNexGamble.QueryGambleTreasure(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.Equal(2000, ZendeNexGamble.TreasureReward);
			Assert.Equal(20000L, ZendeNexGamble.TreasureRewardVIP);
			Assert.Equal(0f, ZendeNexGamble.TreasureCooldown);

			ZendeNexGamble.GambleTreasureOpen(client, client.gameObject, "OnResult", "normal");
			Assert.Equal(true, Reply());
			Assert.InRange(ZendeNexGamble.TreasureCooldown, 4 * 3600 - 60, 4 * 3600);

			ZendeNexGamble.GambleTreasureOpen(client, client.gameObject, "OnResult", "normal");
			Assert.Equal(Msg("TEXT_DATA_NOT_SYNC"), Popup());
			client.Answer(0);
			Assert.Equal(false, Reply());

			server.Advance(TimeSpan.FromHours(4));
			ZendeNexGamble.GambleTreasureOpen(client, client.gameObject, "OnResult", "normal");
			Assert.Equal(true, Reply());
			Assert.Empty(errors);
		}

		[Fact]
		public void TheGambleRankingOrdersTheUploadedUsersAndRandomUsersAreOthers()
		{
			Other("Ann", "coin", "5000", "win_count", "9");
			Other("Ben", "coin", "900000000000", "win_count", "1");
			Login();
			ZendeNexGamble.UploadGambleData(client, client.gameObject, "OnResult", null, 3, 70000, 5, 2, 10, 4);
			Assert.Equal(true, Reply());

			ZendeNexGamble.QueryGambleRanking(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			ZendeNexGamble.Ranking coins = ZendeNexGamble.RankingCoin;
			Assert.Equal(new[] { 900000000000L, 70000L, 5000L }, coins.rankingDatas.Select(d => d.value));
			Assert.Equal("Ben", coins.rankingDatas[0].name);
			Assert.Equal(2, coins.myRanking);
			Assert.Equal(70000L, coins.myValue);
			Assert.Equal(new[] { "Ann", "", "Ben" }, ZendeNexGamble.RankingWin.rankingDatas.Select(d => d.name));
			Assert.Equal(3, ZendeNexGamble.RankingTitle.rankingDatas[0].titleLevel);

			ZendeNexGamble.QueryRandomUser(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.Equal(new[] { "Ann", "Ben" }, ZendeNexGamble.GetRandomUsers.Select(u => u.name).OrderBy(n => n));
			Assert.Empty(errors);
		}

		[Fact]
		public void AnInviteCodeIsSentAndRedeemedAndAWrongOneIsRefused()
		{
			string ann = Other("Ann");
			Login();
			ZendeNexGamble.GambleInvite(client, client.gameObject, "OnResult", (string)Call(ann, "action", "invite_info")["invite_code"]);
			Assert.Equal(true, Reply());
			ZendeNexGamble.QueryGambleInvite(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.True(ZendeNexGamble.IsAlreadyInvited);
			Assert.Equal(1, Call(ann, "action", "invite_info")["unclaimed_count"]);

			Call(Other("Ben"), "action", "invite_code_send", "invite_code", ZendeNexGamble.GetInviteCode);
			ZendeNexGamble.QueryGambleInvite(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.Equal(1, ZendeNexGamble.GetInviteRewardCount);
			Assert.Equal("Ben", ZendeNexGamble.GetInviteFriends.Single().name);
			ZendeNexGamble.ReceiveGambleInvite(client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
			Assert.Equal(1, ZendeNexGamble.GetReceivedInviteRewardCount);
			Assert.Equal(0, ZendeNexGamble.GetInviteRewardCount);

			ZendeNexGamble.GambleInvite(client, client.gameObject, "OnResult", "NOCODE");
			Assert.Equal(Msg("TEXT_DATA_NOT_SYNC"), Popup());
			client.Answer(0);
			Assert.Equal(false, Reply());
			Assert.Empty(errors);
		}

		[Fact]
		public void ARenameToATakenNameIsRefusedAsADuplicate()
		{
			Other("Bob");
			Login();
			ZendeNex.UploadUserName("Bob", client.gameObject, "OnOk", "OnCode");
			Assert.Equal(ZendeNex.ERROR_CODE_USER_NAME_DUPLICATE, Reply());
			ZendeNex.UploadUserName("A name far too long", client.gameObject, "OnOk", "OnCode");
			Assert.Equal(ZendeNex.ERROR_CODE_USER_NAME_FORMAT, Reply());
			ZendeNex.UploadUserName("Carol", client.gameObject, "OnOk", "OnCode");
			Assert.Equal("ok", Reply());
			Assert.Equal("Carol", ZendeNex.GetUserName());
			Assert.Empty(errors);
		}

		[Fact]
		public void ANewerVersionIsSuggestedAndAnOldOneIsSentToTheStoreAndQuits()
		{
			Application.platform = RuntimePlatform.Android;
			server.LatestVersion = DevicePlugin.VersionCode + 1;
			ZendeNexGamble.Login(client, client.gameObject, "OnResult");
			Assert.Equal(Msg("TEXT_SUGGEST_UPDATE"), Popup());
			Assert.Equal(new[] { "Later", "Update" }, client.buttons);
			client.Answer(0);
			Assert.Equal(true, Reply());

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
		public void AnItemPurchaseAndASubscriptionAreAnsweredUnpaid()
		{
			Application.platform = RuntimePlatform.Android;
			ZendeNex.PurchaseItem(client.gameObject, "OnItems", "gem.pile");
			Assert.Equal(new[] { "false", "cancelled", "gem.pile" }, Reply());
			ZendeNex.QuerySubscription(client.gameObject, "OnTable", new[] { "vip" });
			Assert.Equal(new[] { "vip", "false", "0" }, ((string[][])Reply()).Single());
		}

		[Fact]
		public void TheTemplateChecksTheVersionLogsInAndHandsBackToItsBehaviorAndShowsMaintenance()
		{
			const string table = "<table><row index=\"ERROR_CONNECTING\" zh_tw=\"Server busy\"/><row index=\"BUTTON_CONFIRM\" zh_tw=\"OK\"/></table>";
			Make<ZendeNexXMLLoader>("Tables", l => l.xmlDatas = new[] { new ZendeNexXMLLoader.XMLData { tableKey = ZendeNexTemplate.TABLE_KEY, indexKey = ZendeNexTemplate.KEY_INDEX, xmlData = new TextAsset(table) } });
			ZendeNexTemplate template = Make<ZendeNexTemplate>("ZendeNexTemplate", t => { t.serverUrlOrAppKey = server.Url + "texas/v1/"; t.useFullUrl = true; t.projectHashKey = HashKey; });

			ZendeNexTemplate.ActivateCheckVersion(client);
			Wait(() => client.events.Contains("end"));
			Assert.Equal(new[] { "control False", "data {}", "control True", "end" }, client.events);
			Assert.Equal(new[] { "system_ping", "user_register", "user_is_exists", "user_bind" }, Actions());

			// The server under maintenance (common_5) fails the check with -501.
			template.SendMessage("onCheckVersionFailed", ZendeNex.ERROR_CODE_MAINTAINING);
			Assert.Equal("Server busy", client.popup);
			client.Answer(0);
			Assert.True(Application.quitRequested);
			Assert.Empty(errors);
		}

		[Fact]
		public void OfflineTheLoginGoesOnWithASavedTokenAndWithoutOneOffersARetry()
		{
			Login();
			Actions();
			Boot(false);
			ZendeNex.DEV_HAS_NETWORK = false;
			Login();
			Assert.Empty(Actions());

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
			ZendeNexGamble.VerifyPurchase("{\"orderId\":\"made-up\"}", "not-a-signature", client, client.gameObject, "OnResult");
			Wait(() => Application.quitRequested);
			Assert.Equal("purchase_complete_1", ZendeNex.GetServerErrorCode());
			Assert.Null(client.popup);
			EngineLoop.Tick(0.02f);
			Assert.Empty(client.results);

			server.PurchasesVerified = true;
			ZendeNexGamble.VerifyPurchase("{\"orderId\":\"GPA.1\"}", "signature", client, client.gameObject, "OnResult");
			Assert.Equal(true, Reply());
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
			ZendeNexGamble.GambleSignIn(client, client.gameObject, "OnResult");
			Assert.Equal(Msg("TEXT_DATA_NOT_SYNC"), Popup());
			client.Answer(0);
			Assert.Equal(false, Reply());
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
			ZendeNex.QueryPlatformFriends(client.gameObject, "OnFriends");
			ZendeNex.QueryPlatformGuests(new string[0], false, client.gameObject, "OnOk");
			EngineLoop.Tick(0.02f);
			Assert.Equal(2, client.results.Count);
			Assert.Empty((ZendeNex.User[])client.results[0]);
			Assert.Equal("ok", client.results[1]);
			client.results.Clear();

			// An offer-wall reward reaches its listener after a lobby message was asked for (the two
			// shared one listener, so the reward went to the lobby message callback).
			Application.platform = RuntimePlatform.Android;
			ZendeNex.ShowOfferWall(client.gameObject, "OnCode");
			ZendeNex.GetLobbyPopupMessage(client.gameObject, "OnItems", false);
			Assert.Empty((string[])Reply());
			GameObject.Find("ZendeNexRunTime").SendMessage("onOfferWallReceive", "300");
			Assert.Equal(300, Reply());
			Assert.Empty(errors);
		}
	}
}
