/*
 * Boots the game shell as a player would and checks its screens, save, currency rules and history.
 * Main rebuilds a run through the scene loader, and Boot waits on from there through login to the
 * menu. Open and Back drive GameManager.SceneTransition and wait on the static currentScene and
 * sceneState pair. Tap presses and releases the mouse over a button through the main camera, one
 * frame each. The server here takes requests without a hash, so Call can set up other players
 * directly. Culture, platform and resolution changes are put back by the constructor, by Dispose
 * or, in the culture test, by its own finally block.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game shell (GameManager, its save and screens) in the main scene as the host builds
	/// it, with the SDK pointed at a game server stand-in in process.</summary>
	public class ShellTests : Scene
	{
		/// <summary>
		/// Built without a hash key; Call sends its requests unsigned.
		/// </summary>
		readonly GameServerStandIn server = new GameServerStandIn(0);
		GameManager gm;
		/// <summary>
		/// Reads the static each time, so after Main it gives the new run's GameSave.
		/// </summary>
		GameSave save { get { return GameManager.gameSave; } }

		public ShellTests()
		{
			// The invariant culture keeps number formats such as "30,000" the same on every
			// machine.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			server.Start();
			Scenes.ServerUrl = server.Url + "app/v1/";
		}

		public override void Dispose()
		{
			server.Stop();
			// Restores the platform and the resolution that some tests change.
			Application.platform = RuntimePlatform.WindowsEditor;
			Screen.SetResolution(1280, 720, true);
			base.Dispose();
		}

		// A new run of the game: the statics a process start sets, ZendeNexInit, the main scene
		// (its Awake and Start run; nothing is asked of the server yet).
		GameManager Main()
		{
			// These statics outlive a run within the process, so they are set back to what a
			// process start gives them.
			GameManager.currentScene = CurrentScene.Init;
			GameManager.sceneState = State.Initialization;
			GameManager.hasPlayed = GameManager.isSettingActive = GameManager.isQuering = false;
			GameManager.signInDay = -1;
			// Scene loads by name go through Scenes.Load.
			EngineLoop.SceneLoader = Scenes.Load;
			Scenes.Init();
			gm = Scenes.Main();
			// One frame lets the main scene's Awake and Start run.
			EngineLoop.Tick(1f / 30f);
			return gm;
		}

		// Boots to the menu (login, save, profile, sign-in query answered).
		GameManager Boot()
		{
			Main();
			Menu();
			return gm;
		}

		// Runs frames in real time (the server answers over HTTP) until done, 15 s at most.
		void Until(Func<bool> done)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(watch.Elapsed.TotalSeconds < 15, "stuck at " + GameManager.currentScene + " / " + GameManager.sceneState + "; " + string.Join("\n", errors));
				EngineLoop.Tick(1f / 30f);
				Thread.Sleep(2);
			}
		}

		static bool At(CurrentScene scene, State state) { return GameManager.currentScene == scene && GameManager.sceneState == state; }

		// The menu shown and its sign-in query answered (one request at a time, as a player taps).
		void Menu()
		{
			// signInDay becomes 0 or more once the sign-in answer is in. Setting it back to -1
			// makes the next Menu wait for a fresh answer instead of passing at once.
			Until(() => At(CurrentScene.Menu, State.WaitingForCallBack) && GameManager.signInDay >= 0);
			GameManager.signInDay = -1;
		}

		// Opens a screen from the menu, as a menu button does, and waits until it listens.
		void Open(CurrentScene screen, Page page = 0)
		{
			// All four page statics are set, so whichever one the opened screen reads holds the
			// page; the default 0 suits screens without pages.
			GameManager.currentPage = GameManager.currentDailyPage = GameManager.currentPurchasePage = GameManager.currentUpgradePage = page;
			GameManager.SceneTransition(CurrentScene.Menu, screen);
			// Listening is the state in which a screen takes input.
			Until(() => At(screen, State.Listening));
		}

		void Back(CurrentScene screen)
		{
			GameManager.SceneTransition(screen, CurrentScene.Menu);
			Menu();
		}

		[Fact]
		public void BootLogsInLoadsTheSaveAndShowsTheMenu()
		{
			Boot();
			// The starting currency, grouped by the invariant culture.
			Assert.Equal("30,000", gm.menuManager.currencyText.text);
			Assert.Equal(save.PlayerName, gm.menuManager.nameText.text);
			Assert.False(save.IsFirstTime);
			// The first run's save went to the SDK's store (ObscuredPrefs "ZendeNex") and the server.
			Assert.True(ObscuredPrefs.HasKey("ZendeNex"));
			Assert.Contains("\"IsFirstTime\":false", ZendeNex.GetGameData());
			Assert.Empty(errors);
		}

		[Fact]
		public void EveryScreenAndPageOpensAndReturnsToTheMenu()
		{
			Boot();
			var screens = new (CurrentScene, Page)[] { (CurrentScene.Quest, Page.MainQuest), (CurrentScene.Quest, Page.Daily), (CurrentScene.Quest, Page.Achievement),
				(CurrentScene.Daily, Page.MainDaily), (CurrentScene.Daily, Page.All), (CurrentScene.Daily, Page.Coin), (CurrentScene.Daily, Page.Diamond),
				(CurrentScene.Purchase, Page.MainPurchase), (CurrentScene.Purchase, Page.Diamond), (CurrentScene.Purchase, Page.Coin), (CurrentScene.Purchase, Page.Other),
				(CurrentScene.Purchase, Page.AvatarFrame), (CurrentScene.Titles, Page.MainUpgrade), (CurrentScene.Titles, Page.Titles), (CurrentScene.Titles, Page.CoinUpgrade),
				(CurrentScene.Level, 0), (CurrentScene.Friend, 0), (CurrentScene.Leaderboard, 0), (CurrentScene.Chest, 0), (CurrentScene.SignIn, 0),
				(CurrentScene.History, 0), (CurrentScene.Setting, 0), (CurrentScene.Rename, 0), (CurrentScene.Personal, 0) };
			foreach ((CurrentScene screen, Page page) in screens)
			{
				// Each shows its screen at the page asked for (the main pages of the quests, the daily
				// rewards and the shop are objects of their own, shown by their In clips) and closes it
				// on the way back.
				GameObject shown = screen switch {
					CurrentScene.Quest => gm.questAchievementManager.questAchievement_Obj, CurrentScene.Daily => gm.dailyManager.daily_Obj,
					CurrentScene.Purchase => gm.purchaseManager.purchase_Obj, CurrentScene.Titles => gm.titlesManager.title_Obj,
					CurrentScene.Level => gm.levelManager.level_Obj, CurrentScene.Friend => gm.friendManager.friend_Obj,
					CurrentScene.Leaderboard => gm.leaderboardsManager.leaderboards_Obj, CurrentScene.Chest => gm.chestManager.chest_Obj,
					CurrentScene.SignIn => gm.signInManager.signIn_Obj, CurrentScene.History => gm.historyManager.history_Obj,
					CurrentScene.Setting => gm.settingManager.setting_Obj, CurrentScene.Rename => gm.renameManager.rename_Obj,
					_ => gm.personalInfoManager.personalInfo_Obj };
				Open(screen, page);
				Page? at = screen switch {
					CurrentScene.Quest => gm.questAchievementManager.page, CurrentScene.Daily => gm.dailyManager.page,
					CurrentScene.Purchase => gm.purchaseManager.page, CurrentScene.Titles => gm.titlesManager.upgradePage, _ => null };
				if (at != null) Assert.Equal(page, at);
				if (page != Page.MainQuest && page != Page.MainDaily && page != Page.MainPurchase) Assert.True(shown.activeSelf, screen + " " + page);
				Back(screen);
				Assert.False(shown.activeSelf, screen + " " + page);
				// On failure the message names the screen and page along with the logged errors.
				Assert.True(errors.Count == 0, screen + " " + page + ": " + string.Join("\n", errors));
			}
		}

		[Fact]
		public void ALevelStartsTheTableAndReturningToTheLobbyClosesIt()
		{
			Boot();
			Open(CurrentScene.Level);
			GameManager.SceneTransition(CurrentScene.Level, CurrentScene.Gameplay);
			// root_Obj is set once the table has been built.
			Until(() => GameManager.currentScene == CurrentScene.Gameplay && GameManager.root_Obj != null);
			// The menu camera is off while the table plays.
			Assert.False(gm.mainCamera.activeSelf);
			// Three seconds of play before leaving the table.
			EngineLoop.Run(3f);
			GameManager.ReturnToLobby();
			Menu();
			// Returning to the lobby leaves no Root object behind.
			Assert.Null(GameObject.Find("Root"));
			Assert.True(errors.Count == 0, string.Join("\n", errors));
		}

		[Fact]
		public void SigningInGivesTheDaysCoinsSavesAndReturnsToTheMenu()
		{
			Boot();
			Open(CurrentScene.SignIn);
			gm.signInManager.SignIn();
			Until(() => GameManager.sceneState == State.AutoReturning);
			// The 30000 the game starts with plus the day's 10000.
			Assert.Equal(40000, (long)save.Currency);
			Assert.Contains("\"Currency\":40000", ZendeNex.GetGameData());
			Menu();
			// Reopened the same day: today's tile shows the signed word in the player's language.
			Open(CurrentScene.SignIn);
			Assert.Equal("signed_word_EN_US", gm.signInManager.signIn_Transforms[0].Find("btn_Off/signed_word_").GetComponent<tk2dSprite>().spriteName);
			Back(CurrentScene.SignIn);

			// The next day by the server while the client's cooldown still runs: the screen still opens.
			server.Advance(TimeSpan.FromDays(1));
			Open(CurrentScene.SignIn);
			Assert.True(ZendeNexGamble.SignInCooldown > 0 && !ZendeNexGamble.IsSignInToday);
			Assert.Empty(errors);
		}

		[Fact]
		public void AnOpenedChestPaysAndTheScreenReturnsToTheMenu()
		{
			Boot();
			Open(CurrentScene.Chest);
			// The reward is known once the chest screen's query has been answered.
			long reward = ZendeNexGamble.TreasureReward;
			Assert.True(reward > 0);
			gm.chestManager.OpenChest("normal");
			Until(() => GameManager.sceneState == State.Transition || GameManager.currentScene == CurrentScene.Menu);
			Menu();
			// The starting 30000 plus the chest's reward.
			Assert.Equal(30000 + reward, (long)save.Currency);
			Assert.True(ZendeNexGamble.TreasureCooldown > 0);
			Assert.Empty(errors);
		}

		[Fact]
		public void EnteringTheTableFromTheDailyScreenClosesIt()
		{
			Boot();
			Open(CurrentScene.Daily, Page.Coin);
			Assert.True(gm.dailyManager.daily_Obj.activeSelf);
			GameManager.SceneTransition(CurrentScene.Daily, CurrentScene.Gameplay);
			Until(() => GameManager.currentScene == CurrentScene.Gameplay);
			Assert.False(gm.dailyManager.daily_Obj.activeSelf);
		}

		[Fact]
		public void SendingAFriendsCodeCountsTheInvitationAndALongFriendListStaysWhereItIsScrolled()
		{
			Boot();
			Open(CurrentScene.Friend);
			string mine = ZendeNexGamble.GetInviteCode;
			// Six players each take a name and send our code, so our friend list holds six.
			for (int i = 0; i < 6; i++)
			{
				string token = (string)Call("", "action", "user_register")["token"];
				Call(token, "action", "user_set_name", "name", "Friend" + i);
				Call(token, "action", "invite_code_send", "invite_code", mine);
			}
			string theirs = (string)Call((string)Call("", "action", "user_register")["token"], "action", "invite_info")["invite_code"];
			// gm stands as the behavior; the result goes to the friend screen's
			// OnSendInviteSuccess.
			ZendeNexGamble.GambleInvite(gm, gm.friendManager.gameObject, "OnSendInviteSuccess", theirs);
			Until(() => (int)save.Daily_RequestInvite == 1);
			GameManager.ClosePopUpMessage();
			Assert.Equal(1, (int)save.Achievement_RequestInvite);
			// Sending the invite raises the request counters and gives 10 diamonds, while the
			// successful-invite counter stays at 0.
			Assert.Equal(10, (int)save.Diamond);
			Assert.Equal(0, (int)save.Daily_SuccessfulInvite);

			Back(CurrentScene.Friend);
			Open(CurrentScene.Friend);
			Assert.Equal(6, gm.friendManager.friendCounts);
			// A scroll goal set by hand; after a second of frames the list rests there and the
			// goal is not reset.
			gm.friendManager.goal = 1.5f;
			EngineLoop.Run(1f);
			Assert.Equal(1.5f, gm.friendManager.goal);
			Assert.Equal(1.5f, gm.friendManager.friendList_Transform.position.y, 1);
			Assert.Empty(errors);
		}

		[Fact]
		public void AnOpponentsPanelClosesByItsButtonAndByTheBackKey()
		{
			Boot();
			Open(CurrentScene.Leaderboard);
			Transform panel = gm.leaderboardsManager.opponentInfo;
			// The first row's coin text, which the opponent's panel has to show too.
			string coins = gm.leaderboardsManager.rankList_Transforms[0].Find("Texts/Value").GetComponent<TextMesh>().text;
			foreach (bool backKey in new[] { false, true })
			{
				Tap(gm.leaderboardsManager.rankList_Transforms[0].Find("btn_Leaderboard_Opponent"));
				Until(() => panel.gameObject.activeSelf && !gm.leaderboardsManager.IsPlaying());
				Assert.Contains(panel.GetComponentsInChildren<TextMesh>(), t => t.text == coins);
				if (backKey) Input.PressKey(KeyCode.Escape);
				else Tap(panel.Find("btn_Close"));
				EngineLoop.Run(0.5f);
				Assert.False(panel.gameObject.activeSelf);
			}
			Assert.Equal(CurrentScene.Leaderboard, GameManager.currentScene);
			Assert.Empty(errors);
		}

		[Fact]
		public void EveryLeaderboardRowInViewGetsItsPictureThoughOnlyFourDownloadAtATime()
		{
			// Six players with pictures (the stand-in's answer is no image: each ends as the default).
			for (int i = 0; i < 6; i++)
				Call((string)Call("", "action", "user_register")["token"], "action", "user_update", "coin", (100000 * (i + 1)).ToString(), "avatar", server.Url + "pic" + i + ".png");
			Boot();
			Open(CurrentScene.Leaderboard);
			LeaderboardsManager board = gm.leaderboardsManager;
			var shown = board.rankList_Transforms.FindAll(r => r.Find("Profile").GetComponent<SpriteRenderer>().isVisible);
			// More than four rows must be visible for the four-download limit to matter.
			Assert.True(shown.Count > 4);
			// Rows are named by 1-based rank, so row "1" matches rankingDatas[0]. Every visible
			// row's uid has to appear among profilePics.
			Until(() => shown.TrueForAll(r => board.profilePics.Exists(p => p.id == ZendeNexGamble.RankingCoin.rankingDatas[int.Parse(r.name) - 1].uid)));
			Assert.Empty(errors);
		}

		[Fact]
		public void ANameTakenOnTheServerLeavesTheRenameConfirmOn()
		{
			Boot();
			// The name is taken on the server directly, before the rename screen opens.
			Call((string)Call("", "action", "user_register")["token"], "action", "user_set_name", "name", "Bob");
			Open(CurrentScene.Rename);
			Transform confirm = gm.renameManager.rename_Obj.transform.Find("btn_RenameConfirm");
			Tap(gm.renameManager.rename_Obj.transform.Find("btn_RenameInput"));
			TouchScreenKeyboard.Type("Bob");
			// One frame lets the typed text reach the input.
			EngineLoop.Tick(1f / 30f);
			Tap(confirm);
			// Yes confirms the rename; the test then waits for the following popup, of type 3.
			Until(() => gm.popUpMessageManager.popUpMessage_Obj.activeSelf && !gm.popUpMessageManager.IsPlaying());
			Tap(gm.popUpMessageManager.btn_Yes_Obj.transform);
			Until(() => gm.popUpMessageManager.popUpMessage_Obj.activeSelf && gm.popUpMessageManager.popUpMessage_Type == 3);
			// The confirm button's collider is on again, so the player can try another name.
			Assert.True(confirm.GetComponent<BoxCollider>().enabled);
			Assert.NotEqual("Bob", save.PlayerName);
			Assert.Empty(errors);
		}

		[Fact]
		public void TheQuestPagesSignInButtonOpensTheSignInAfterTheMenuWentOnToTheQuests()
		{
			Boot();
			Open(CurrentScene.SignIn);
			gm.signInManager.SignIn();
			Until(() => GameManager.sceneState == State.AutoReturning);
			Application.platform = RuntimePlatform.Android;	// the device plug-in's lobby message lets the menu listen
			Menu();
			// Waiting further for Listening means the menu now takes taps.
			Until(() => At(CurrentScene.Menu, State.Listening));
			// Signed in today: the menu's quests go on past the sign-in to the quests.
			Tap(gm.menuManager.buttons_Transform.Find("btn_Quest"));
			Until(() => At(CurrentScene.Quest, State.Listening));
			Tap(gm.questAchievementManager.questAchievement_Anim.transform.Find("Main/btn_SignIn"));
			Until(() => At(CurrentScene.SignIn, State.Listening));
			Assert.True(gm.signInManager.signIn_Obj.activeSelf);
			Assert.Empty(errors);
		}

		// A press and a release of the mouse on the button.
		void Tap(Transform button)
		{
			// The button's world position is projected to screen coordinates; the press and the
			// release each get a frame of their own.
			Vector3 p = gm.mainCamera.GetComponent<Camera>().WorldToScreenPoint(button.position);
			Input.SetMouse(p, true);
			EngineLoop.Tick(1f / 30f);
			Input.SetMouse(p, false);
			EngineLoop.Tick(1f / 30f);
		}

		Hashtable Call(string token, params string[] fields)
		{
			var f = new System.Collections.Generic.Dictionary<string, string> { { "token", token } };
			// Fields come as name/value pairs as in the SDK tests, but no hash is added.
			for (int i = 0; i < fields.Length; i += 2) f[fields[i]] = fields[i + 1];
			return (Hashtable)JSON.JsonDecode(server.Handle(f));
		}

		[Fact]
		public void TheTitlesListKeepsItsScreenScaledScrollGoalWhenItCloses()
		{
			Screen.SetResolution(1024, 768, true);
			Boot();
			save.CurrentTitle = 3;
			Open(CurrentScene.Titles, Page.Titles);
			// 5 × scale − 3 × 5 × scale with scale 0.75 (a 4:3 screen), kept when the screen closes.
			Assert.Equal(-7.5f, gm.titlesManager.goal, 3);
			Back(CurrentScene.Titles);
			Assert.Equal(-7.5f, gm.titlesManager.goal, 3);
			Assert.Empty(errors);
		}

		[Fact]
		public void TitleBonusesAndCommissionsReadTheirDecimalPointUnderACommaCulture()
		{
			Boot();
			// Title 2 gives a 1% win bonus; under de-DE the decimal point must still read as a
			// point, giving 0.01, not 1 or 0.
			save.CurrentTitle = 2;
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Open(CurrentScene.Titles, Page.Titles);
				Assert.Equal("Win Bonus 1%", gm.titlesManager.title_Transforms[1].Find("Texts/Contents").GetComponent<TextMesh>().text);
				Assert.Equal(0.01f, GameManager.GetCurrentTitleBonus());
				Assert.Equal(0.02f, GameManager.GetLevelInfo()[0].commision);
			}
			finally
			{
				// The finally block restores the culture even when an assertion fails, so later
				// tests do not inherit it.
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Empty(errors);
		}

		[Fact]
		public void QuestAtItsThirdLevelWithNothingToClaimShowsAnEmptyCrown()
		{
			Boot();
			// 50 hands at the third level, redrawn by Reset: the crown frame shows with no crown
			// inside, and the third star is lit.
			save.Daily_Played = 50;
			save.Daily_Played_Level = 3;
			gm.questAchievementManager.Reset();
			Transform crown = gm.questAchievementManager.dailyQuest_Transforms[0].Find("Crown");
			Assert.True(crown.gameObject.activeSelf);
			Assert.False(crown.Find("Crown").gameObject.activeSelf);
			Assert.True(crown.parent.Find("Star_3/Star_3").gameObject.activeSelf);
		}

		[Fact]
		public void CurrencyIsShownInMillionsBillionsAndTrillionsRoundedDown()
		{
			Main();
			Assert.Equal("999,999", GameManager.CurrencyType(999999));
			Assert.Equal("1.00M", GameManager.CurrencyType(1000000));
			// Rounded down: 1150000 gives 1.15M, and 999999999 gives 999.99M rather than 1000.00M.
			Assert.Equal("1.15M", GameManager.CurrencyType(1150000));
			Assert.Equal("999.99M", GameManager.CurrencyType(999999999));
			Assert.Equal("1.00B", GameManager.CurrencyType(GameManager.currency_Bil));
			Assert.Equal("999.99B", GameManager.CurrencyType(GameManager.currency_T - 1));
			Assert.Equal("1.00T", GameManager.CurrencyType(GameManager.currency_T));
			Assert.Equal("1,000T", GameManager.CurrencyType(GameManager.currency_Tri));
			// The result matches 1000 × 2500 = 2,500,000 with the given sign in front.
			Assert.Equal("+2.50M", GameManager.CurrencyType(1000, 2500, "+"));
		}

		[Fact]
		public void CoinsAndDiamondsStayWithinTheirLimitsAndFeedTheCounters()
		{
			Main();
			GameManager.CoinUpdate(500, false);
			Assert.Equal(30500, (long)save.Currency);
			Assert.Equal("30,500", gm.menuManager.currencyText.text);
			// The balance stops at 0, yet the daily and achievement counters take the full change:
			// 500 − 100000 = −99500.
			GameManager.CoinUpdate(-100000, false);
			Assert.Equal(0, (long)save.Currency);
			Assert.Equal(-99500, (long)save.Daily_Coin);
			Assert.Equal(-99500, (long)save.Achievement_Coin);
			// Values are clamped to limit above and to 0 below: limit − 1 + 5 gives limit, and 3 −
			// 5 gives 0.
			GameManager.SetCurrency(GameManager.limit + 5);
			Assert.Equal(GameManager.limit, GameManager.GetCurrency());
			Assert.Equal(GameManager.limit, GameManager.AddCurrency(GameManager.limit - 1, 5));
			Assert.Equal(0, GameManager.AddCurrency(3, -5));

			GameManager.DiamondUpdate(5, false);
			Assert.Equal(5, (int)save.Diamond);
			Assert.Equal(5, (int)save.Daily_Diamond);
			Assert.Equal(5, (int)save.Achievement_Diamond);
			// Saving also refreshes the menu's badges (a new day clears the daily counters first).
			GameManager.DiamondUpdate(1, true);
			// Passing true also writes the save to the SDK's store.
			Assert.Contains("\"Diamond\":6", ZendeNex.GetGameData());
		}

		[Fact]
		public void PlayedHandsAndWinsGiveTitleExpUpToTheNextTitleLevel()
		{
			Main();
			// 8 + 1 for the hand played gives 9, still title level 1.
			save.CurrentTitleLevelExp = 8;
			GameManager.ReportProgress(Achievement.Played, 1);
			Assert.Equal(1, (int)save.Daily_Played);
			Assert.Equal(9, (int)save.CurrentTitleLevelExp);
			Assert.Equal(1, (int)save.CurrentTitleLevel);
			// A win counts and gives EXP too: 10 reaches TitleLevel_2.
			GameManager.ReportProgress(Achievement.Wins, 1);
			Assert.Equal(1, (int)save.Achievement_Win);
			Assert.Equal(10, (int)save.CurrentTitleLevelExp);
			Assert.Equal(2, (int)save.CurrentTitleLevel);
			// Double EXP doubles it.
			save.expDoubleTime = 1;
			// With double EXP a hand gives 2, so 10 becomes 12.
			GameManager.ReportProgress(Achievement.Played, 1);
			Assert.Equal(12, (int)save.CurrentTitleLevelExp);
			// Three billion is past int.MaxValue; the daily coin counter keeps it as a long.
			GameManager.ReportProgress(Achievement.Coins, 3000000000L);
			Assert.Equal(3000000000L, (long)save.Daily_Coin);
		}

		[Fact]
		public void HistoryKeepsTheLastFiftyGamesInARing()
		{
			Main();
			// A fresh history list, so only these games are in it.
			GameManager.historyData = new System.Collections.Generic.List<Hashtable>();
			// Even games are wins worth +i and odd ones losses worth −i. With 50 slots, games 51
			// and 52 overwrite slots 0 and 1, leaving the index at 2.
			for (int i = 1; i <= 52; i++) GameManager.ReportHistory(i % 2 == 0, i);
			Assert.Equal(50, (int)save.historyCounts);
			Assert.Equal(2, (int)save.historyIndex);
			GameHistory[] ten = GameManager.GetHistoryInfo();
			Assert.Equal(10, ten.Length);
			// The latest ten, newest first: games 52 (won), 51 (lost) … 43, not the ring's slots
			// 0 to 9 (games 51, 52, 3 … 10).
			Assert.Equal(52L, ten[0].Result);
			Assert.True(ten[0].DidWin);
			Assert.Equal(-51L, ten[1].Result);
			Assert.Equal(50L, ten[2].Result);
			Assert.Equal(-43L, ten[9].Result);
		}

		[Fact]
		public void TheHistoryListsThePlayedGamesAndPassesOverASavedEntryWithoutADate()
		{
			Main();
			GameManager.ReportHistory(true, 5000);
			// A save whose second entry has no date; the boot reads it into the history.
			gm.LoadSave(JSON.JsonDecode("{\"gameHistory\":[null,\"{\\\"DidWin\\\":\\\"False\\\",\\\"Result\\\":-700}\"]}"));
			Menu();
			Open(CurrentScene.History);
			Assert.Equal(1, gm.historyManager.historyList_Anchor.childCount);
			Assert.Equal("+5,000", gm.historyManager.historyList_Anchor.Find("1/Texts/Score").GetComponent<TextMesh>().text);
			Assert.Empty(errors);
		}

		[Fact]
		public void LevelInfoUnlocksByFlagAndDropsCommissionWhileCommissionFree()
		{
			Main();
			save.Level_5_Unlocked = true;
			LevelInfo[] levels = GameManager.GetLevelInfo();
			// The flag unlocks the table at index 4; the one at index 3 is open regardless, and
			// index 5 stays locked.
			Assert.True(levels[3].isUnlocked);
			Assert.True(levels[4].isUnlocked);
			Assert.False(levels[5].isUnlocked);
			Assert.Equal(new[] { 1, 1, 1, 1, 2, 3, 4, 5, 7, 9 }, Array.ConvertAll(levels, l => l.coinLevel));
			Assert.Equal(50000000L, levels[4].condition);
			Assert.Equal(100000L, levels[4].price);
			Assert.Equal(0.05f, levels[4].commision);
			// While removeCommision is 1, even the last table's commission is 0.
			save.removeCommision = 1;
			Assert.Equal(0f, GameManager.GetLevelInfo()[9].commision);
		}

		[Fact]
		public void ASavedGameLoadsBackIntoANewSave()
		{
			Main();
			save.PlayerName = "Alice";
			save.Currency = 123456789012L;
			save.Diamond = 77;
			save.CurrentTitle = 4;
			save.GameSpeed = 2;
			save.Level_7_Unlocked = true;
			save.Achievement_Folded = 9;
			save.avatarList.Add("3_2");
			save.CurrentAvatarFrame = "3_2";
			GameManager.ReportHistory(true, 5000);
			// Saving writes to the SDK's store; the new run starts with the default 30000 until
			// LoadSave reads that store back.
			GameManager.SaveGame();

			// The next run reads the SDK's store (ObscuredPrefs) into a fresh GameSave.
			EngineLoop.Reset();
			Main();
			Assert.Equal(30000, (long)save.Currency);
			gm.LoadSave(JSON.JsonDecode(ZendeNex.GetGameData()));
			Assert.Equal("Alice", save.PlayerName);
			Assert.Equal(123456789012L, (long)save.Currency);
			Assert.Equal(77, (int)save.Diamond);
			Assert.Equal(4, (int)save.CurrentTitle);
			Assert.Equal(2, save.GameSpeed);
			Assert.True(save.Level_7_Unlocked);
			Assert.Equal(9, (int)save.Achievement_Folded);
			Assert.Equal("3_2", save.CurrentAvatarFrame);
			// The frame in avatarList is unlocked in the loaded frame table.
			Assert.True(Array.Find(save.avatarFrames, f => f.id == "3_2").unlocked);
			Assert.Equal(1, (int)save.historyCounts);
			Assert.Contains("5000", save.gameHistory[0]);
		}

		[Fact]
		public void AFrameOfTierTenTakesItsColourFromItsLastDigit()
		{
			Main();
			SpriteRenderer profile = gm.profileSprite;
			// A tier 10 frame ending in 3 takes the blue pair; a "2_5" frame takes red.
			GameManager.ChangeAvatarFrame(profile, "10_3");
			Assert.Equal(PurchaseManager.blueColor[0], profile.transform.Find("front_Frame").GetComponent<SpriteRenderer>().color);
			Assert.Equal(PurchaseManager.blueColor[1], profile.transform.Find("back_Frame").GetComponent<SpriteRenderer>().color);
			GameManager.ChangeAvatarFrame(profile, "2_5");
			Assert.Equal(PurchaseManager.redColor[0], profile.transform.Find("front_Frame").GetComponent<SpriteRenderer>().color);
		}
	}
}
