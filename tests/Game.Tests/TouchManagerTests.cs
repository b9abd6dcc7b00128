/*
 * Runs the main scene through simulated mouse and touch input, from boot to the menu and on into
 * the title, quest, purchase, table and settings screens, and checks the popups and save values
 * that each tap produces. The constructor resets GameManager's static fields, forces an offline
 * Android device and waits until the menu is waiting for its lobby message. Helpers build on each
 * other: Until ticks the loop until a condition holds, Tap projects a button to screen space and
 * clicks it, Press waits for a listening state around a Tap, and Answer waits for the popup's
 * animation before tapping one of its buttons. The expected totals imply a starting save of 30,000
 * coins: 20,000 after a 10,000 title, 30,500 after a 500 reward and 50,000 after a 20,000
 * exchange.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A server popup's listener (as ZendeNexGamble's onPopupBack).</summary>
	public class PopupListener : MonoBehaviour
	{
		/// <summary>
		/// Each index passed back by a popup is recorded in call order, so a test can check which
		/// button answered each popup.
		/// </summary>
		public readonly List<int> answers = new List<int>();
		/// <summary>
		/// The name matches the "onPopupBack" string the test passes to PopupMessage, which is how
		/// the popup finds this callback.
		/// </summary>
		void onPopupBack(int index) { answers.Add(index); }
	}

	/// <summary>Taps and drags through the stand-in's input on the main scene's buttons, booted past
	/// the login (offline) to the menu.</summary>
	public class TouchManagerTests : Scene
	{
		readonly GameManager gm;
		readonly Camera cam;
		PopUpMessage PopUp { get { return gm.popUpMessageManager; } }
		// The popup's text, its wrapping undone.
		string Shown { get { return PopUp.popUpMessage_Text.text.Replace("\n", " "); } }

		public TouchManagerTests()
		{
			// Invariant culture keeps formatted amounts such as "10,000" the same as the expected
			// strings on any machine.
			System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			Scenes.Init();
			// A phone without network: the device plug-in answers the menu's lobby message.
			Application.platform = RuntimePlatform.Android;
			Application.internetReachability = NetworkReachability.NotReachable;
			GameManager.language_Type = "EN_US";
			// These are static and live across tests, so each test clears them before the scene is
			// built.
			GameManager.isSettingActive = GameManager.isQuering = false;
			GameManager.gambleBehavior = null;
			gm = Scenes.Main();
			cam = gm.mainCamera.GetComponent<Camera>();
			// The save is loaded; the boot goes on from the player's name to the menu, which then
			// waits for the lobby's message.
			GameManager.currentScene = CurrentScene.Init;
			// Starting from GettingName skips the earlier boot steps, and Until fails the test if
			// the menu never reaches WaitingForCallBack.
			GameManager.sceneState = State.GettingName;
			Until(() => GameManager.currentScene == CurrentScene.Menu && GameManager.sceneState == State.WaitingForCallBack);
		}

		public override void Dispose()
		{
			// Reachability and the lobby message are global, so they are put back before the next
			// test builds its scene.
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			DevicePlugin.LobbyMessage = "";
			base.Dispose();
		}

		// The device plug-in has no lobby message: the menu goes on to take taps.
		void MenuReady()
		{
			Until(() => GameManager.sceneState == State.Listening);
		}

		void Until(Func<bool> done)
		{
			// At most 300 ticks of 0.05 seconds, which is 15 simulated seconds; the assertion
			// message names the scene and state where it stopped.
			for (int i = 0; i < 300 && !done(); i++) EngineLoop.Tick(0.05f);
			Assert.True(done(), "stuck at " + GameManager.currentScene + " / " + GameManager.sceneState);
		}

		// A tap on a button of the screen shown once it listens; then the screen or popup it opens.
		void Press(Transform button)
		{
			Until(() => GameManager.sceneState == State.Listening);
			Tap(button);
			// A tap either brings its screen back to listening or opens a popup, and either one
			// ends the wait.
			Until(() => GameManager.sceneState == State.Listening || PopUp.popUpMessage_Obj.activeSelf);
		}

		Transform MenuButton(string name) { return gm.menuManager.buttons_Transform.Find(name); }

		// The quests' daily page: through the sign-in check, which has no network to ask.
		void DailyQuests()
		{
			Press(MenuButton("btn_Quest"));
			// The quest button first goes through the sign-in scene, and with no network the test
			// answers its popup with No.
			Assert.Equal(CurrentScene.SignIn, GameManager.currentScene);
			Answer(PopUp.btn_No_Obj);
			Press(gm.questAchievementManager.questAchievement_Anim.transform.Find("Main/btn_Daily"));
			Assert.Equal(Page.Daily, gm.questAchievementManager.page);
		}

		// A press and a release of the mouse on the button.
		void Tap(Transform button)
		{
			// The button's world position is projected through the main camera, so the click lands
			// where the screen shows it.
			Vector3 p = cam.WorldToScreenPoint(button.position);
			Input.SetMouse(p, true);
			EngineLoop.Tick(0.05f);
			Input.SetMouse(p, false);
			EngineLoop.Tick(0.05f);
		}

		// A tap on the popup's button once its window has come in.
		void Answer(GameObject button)
		{
			Assert.True(PopUp.popUpMessage_Obj.activeSelf);
			// Tapping while the popup's window is still animating in could miss, so the wait comes
			// first.
			Until(() => !PopUp.IsPlaying());
			Tap(button.transform);
		}

		[Fact]
		public void AMenuButtonOpensItsScreen()
		{
			MenuReady();
			Tap(gm.menuManager.buttons_Transform.Find("btn_Titles"));
			Until(() => GameManager.currentScene == CurrentScene.Titles && GameManager.sceneState == State.Listening);
			Assert.Equal(Page.MainUpgrade, gm.titlesManager.upgradePage);
			Assert.True(gm.titlesManager.title_Obj.activeSelf);

			Tap(gm.titlesManager.title_Obj.transform.Find("btn_Titles"));
			Until(() => gm.titlesManager.upgradePage == Page.Titles && GameManager.sceneState == State.Listening);
			Tap(gm.menuManager.button_Sprite.transform);
			Until(() => GameManager.currentScene == CurrentScene.Menu && GameManager.sceneState == State.WaitingForCallBack);
			Assert.Empty(errors);
		}

		[Fact]
		public void APopupsYesAndNoAnswerItsListenerByTheButtonsIndex()
		{
			PopupListener listener = Make<PopupListener>("Listener");
			gm.PopupMessage("Try again?", new[] { "Close", "Retry" }, listener.gameObject, "onPopupBack");
			EngineLoop.Tick(0.05f);
			Answer(PopUp.btn_Yes_Obj);
			gm.PopupMessage("Try again?", new[] { "Close", "Retry" }, listener.gameObject, "onPopupBack");
			EngineLoop.Tick(0.05f);
			Answer(PopUp.btn_No_Obj);
			Assert.False(PopUp.popUpMessage_Obj.activeSelf);
			// Yes answered index 1 and No answered index 0, matching the order of the two button
			// labels.
			Assert.Equal(new[] { 1, 0 }, listener.answers);
			Assert.Empty(errors);
		}

		[Fact]
		public void BuyingATitleTakesItsPriceAndIsRefusedWithoutTheCoins()
		{
			GameSave save = GameManager.gameSave;
			// The daily and achievement coin counters are saved before buying so the test can show
			// that spending leaves them unchanged.
			long[] counters = { save.Daily_Coin, save.Achievement_Coin };
			Press(MenuButton("btn_Titles"));
			Press(gm.titlesManager.title_Obj.transform.Find("btn_Titles"));
			Tap(gm.titlesManager.title_Transforms[1].Find("btn_TitleUpgrade").Find("btn_Purchase"));
			Assert.Equal("Buy this title for 10,000 coins?", Shown);
			Answer(PopUp.btn_Yes_Obj);
			// 30,000 minus the 10,000 price leaves 20,000, and the menu's label shows the same
			// amount formatted.
			Assert.Equal(20000L, (long)GameManager.gameSave.Currency);
			Assert.Equal(2, (int)GameManager.gameSave.CurrentTitle);
			Assert.Equal("20,000", gm.menuManager.currencyText.text);
			// The "Coin Winner" quest and achievement count what is won, not spent.
			Assert.Equal(counters, new long[] { save.Daily_Coin, save.Achievement_Coin });

			// 5,000 coins is too little for the next title, so the purchase below must be refused
			// without charging anything.
			GameManager.gameSave.Currency = 5000;
			Until(() => Mathf.Abs(gm.titlesManager.title_Anchor.position.x - gm.titlesManager.goal) < 0.01f);	// scrolled to the next title
			Tap(gm.titlesManager.title_Transforms[2].Find("btn_TitleUpgrade").Find("btn_Purchase"));
			Answer(PopUp.btn_Yes_Obj);
			Assert.Equal("You don't have enough coins.", Shown);
			Assert.Equal(5000L, (long)GameManager.gameSave.Currency);
			Assert.Equal(2, (int)GameManager.gameSave.CurrentTitle);
			Assert.Empty(errors);
		}

		[Fact]
		public void AQuestClaimGrantsItsRewardOnce()
		{
			GameManager.gameSave.Daily_Played = 10;	// quest 1's first level
			DailyQuests();
			Transform claim = gm.questAchievementManager.dailyQuest_Transforms[0].Find("btn_GetReward");
			// Ten games played is enough to reach the first level of quest 1, so one reward waits
			// to be claimed.
			Assert.Equal(1, GameManager.rewardCounts);

			Tap(claim);
			Assert.Equal("You received 500 coins!", Shown);
			Answer(PopUp.btn_No_Obj);
			Assert.False(PopUp.popUpMessage_Obj.activeSelf);
			// The second tap on the same claim opens no popup and adds nothing.
			Tap(claim);
			Assert.False(PopUp.popUpMessage_Obj.activeSelf);
			// 30,000 plus the 500 reward, counted once.
			Assert.Equal(30500L, (long)GameManager.gameSave.Currency);
			Assert.Equal(1, (int)GameManager.gameSave.Daily_Played_Level);
			Assert.Equal(0, GameManager.rewardCounts);
			Assert.Empty(errors);
		}

		[Fact]
		public void ADiamondPackAnsweredUnpaidGrantsNothing()
		{
			Press(MenuButton("btn_Purchase"));
			Press(gm.purchaseManager.main_Anchor.Find("btn_Diamond"));
			Tap(gm.purchaseManager.diamond_Transforms[0].Find("btn_Buy"));
			Until(() => PopUp.popUpMessage_Obj.activeSelf);
			Assert.Equal("The purchase was cancelled.", Shown);
			Assert.Equal(0, (int)GameManager.gameSave.Diamond);
			// A purchase answered unpaid gives no diamonds, though the save still records this
			// buyTime value.
			Assert.Equal(99L, GameManager.gameSave.buyTime);
			Assert.Empty(errors);
		}

		[Fact]
		public void ACoinPackIsExchangedForTheDiamondsItsCardShows()
		{
			// Exactly the 10 diamonds that the first coin pack costs, so the exchange leaves 0.
			GameManager.gameSave.Diamond = 10;
			Press(MenuButton("btn_Purchase"));
			Press(gm.purchaseManager.main_Anchor.Find("btn_Coin"));
			Tap(gm.purchaseManager.coin_Transforms[0].Find("btn_Buy"));
			Assert.Equal("Exchange 10 diamonds for 20,000 coins?", Shown);
			Answer(PopUp.btn_Yes_Obj);
			Assert.Equal("You received 20,000 coins!", Shown);
			Assert.Equal(0, (int)GameManager.gameSave.Diamond);
			Assert.Equal(50000L, (long)GameManager.gameSave.Currency);
			Assert.Empty(errors);
		}

		[Fact]
		public void ADragMovesTheScreensScrollTarget()
		{
			DailyQuests();
			// The drag starts at world point (1, -2) and moves 150 pixels left; moved is that
			// distance in world x.
			Vector3 from = cam.WorldToScreenPoint(new Vector3(1f, -2f, 0f)), to = from - new Vector3(150f, 0f, 0f);
			float moved = cam.ScreenToWorldPoint(to).x - cam.ScreenToWorldPoint(from).x;

			Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
			EngineLoop.Tick(0.05f);
			Input.SetTouches(new Touch { position = to, phase = TouchPhase.Moved });
			EngineLoop.Tick(0.05f);
			Assert.Equal(moved, gm.questAchievementManager.goal, 3);
			// The anchor's x is expected to equal moved, so it follows the drag from x 0 at once
			// while the touch is still held.
			Assert.Equal(moved, gm.questAchievementManager.dailyQuest_Anchor.position.x, 3);
			Input.SetTouches(new Touch { position = to, phase = TouchPhase.Ended });
			EngineLoop.Tick(0.05f);
			Assert.Empty(errors);
		}
		[Fact]
		public void ATableIsUnlockedForItsDiamondsAndPlayedAtItsCoinLevel()
		{
			GameManager.gameSave.Currency = 60000000;
			Press(MenuButton("btn_Play"));
			Until(() => Mathf.Abs(gm.levelManager.level_Anchor.position.x - gm.levelManager.goal) < 0.01f);	// table 4 in the middle
			// Index 4 is the fifth table, which is still locked in a new save.
			Transform table5 = gm.levelManager.level_Transforms[4].Find("btn_Level");

			Tap(table5);
			Assert.Equal("Unlock this table for 100 diamonds?", Shown);
			Answer(PopUp.btn_Yes_Obj);
			Assert.Equal("You don't have enough diamonds.", Shown);
			Assert.False(GameManager.gameSave.Level_5_Unlocked);
			Answer(PopUp.btn_No_Obj);

			// 150 diamonds covers the 100 unlock price and leaves 50, and the diamond counters are
			// saved to show that spending does not count toward them.
			GameManager.gameSave.Diamond = 150;
			long[] counters = { GameManager.gameSave.Daily_Diamond, GameManager.gameSave.Achievement_Diamond };
			Tap(table5);
			Answer(PopUp.btn_Yes_Obj);
			Assert.True(GameManager.gameSave.Level_5_Unlocked);
			Assert.Equal(50, (int)GameManager.gameSave.Diamond);
			Assert.Equal("50", gm.menuManager.diamondText.text);
			Assert.Equal(counters, new long[] { GameManager.gameSave.Daily_Diamond, GameManager.gameSave.Achievement_Diamond });

			Tap(table5);	// coin level 1: table 5 asks for 2
			Assert.Equal("You don't have enough coins for this table.", Shown);
			Answer(PopUp.btn_No_Obj);
			GameManager.gameSave.CurrencyLevel = 2;
			Tap(table5);
			// With coin level 2 the tap selects level 5 and heads for the gameplay scene.
			Assert.Equal(5, GameManager.currentLevel);
			Assert.Equal(CurrentScene.Gameplay, GameManager.destinationScene);
			Assert.Empty(errors);
		}

		[Fact]
		public void CoinsAreExchangedForTheNextLevelOnlyFromABillion()
		{
			Press(MenuButton("btn_Titles"));
			Press(gm.titlesManager.title_Obj.transform.Find("btn_CoinUpgrade"));
			Tap(gm.titlesManager.arrow_Transform);
			// Below 1,000,000,000 coins the exchange is refused and the coin level stays at 1.
			Assert.Equal("You need at least 1,000,000,000 coins to exchange.", Shown);
			Answer(PopUp.btn_No_Obj);
			Assert.Equal(1, (int)GameManager.gameSave.CurrencyLevel);

			GameManager.gameSave.Currency = 1234567890;
			Tap(gm.titlesManager.arrow_Transform);
			Answer(PopUp.btn_Yes_Obj);
			Assert.Equal(2, (int)GameManager.gameSave.CurrencyLevel);
			// 1,234,567,890 coins become 12,345 at level 2, which is the amount divided by 100,000
			// with the remainder dropped.
			Assert.Equal(12345L, (long)GameManager.gameSave.Currency);
			// The confirmation popup opens after the exchange, so the test waits for it.
			Until(() => PopUp.popUpMessage_Obj.activeSelf);
			Assert.Equal("Exchange complete! Your coins are now level 2.", Shown);
			Assert.Empty(errors);
		}

		[Fact]
		public void AnAvatarFrameIsBoughtForItsDiamondsThenWorn()
		{
			Press(MenuButton("btn_Purchase"));
			Press(gm.purchaseManager.main_Anchor.Find("btn_AvatarFrame"));
			Transform frame = gm.purchaseManager.avatarFrame_Anchor.Find("S2"), buy = frame.Find("btn_purchase_buyframe");
			Tap(buy);
			Assert.Equal("Buy this avatar frame for 100 diamonds?", Shown);
			Answer(PopUp.btn_Yes_Obj);
			Assert.Equal("You don't have enough diamonds.", Shown);
			Answer(PopUp.btn_No_Obj);

			GameManager.gameSave.Diamond = 100;
			Tap(buy);
			Answer(PopUp.btn_Yes_Obj);
			Assert.Equal(0, (int)GameManager.gameSave.Diamond);
			Assert.Contains("S2", GameManager.gameSave.avatarList);
			// Once S2 is owned, tapping the same button wears the frame instead of buying it
			// again, and its collider is turned off.
			Tap(buy);
			Assert.Equal("S2", GameManager.gameSave.CurrentAvatarFrame);
			Assert.False(buy.GetComponent<BoxCollider>().enabled);	// worn: "current"
			Assert.Empty(errors);
		}

		[Fact]
		public void TheLobbysMessageAndTheQuitPopupAreAnswered()
		{
			// The device plug-in's lobby notice, asked for as the menu opens again.
			DevicePlugin.LobbyMessage = "Welcome back!<sp>Go<sp>Later<sp>notice";
			Press(MenuButton("btn_Titles"));
			// From a screen, this button goes back to the menu, which asks the device plug-in for
			// its lobby message again.
			Tap(gm.menuManager.button_Sprite.transform);
			Until(() => PopUp.popUpMessage_Obj.activeSelf);
			Assert.Equal("Welcome back!", Shown);
			Answer(PopUp.btn_No_Obj);
			Until(() => GameManager.sceneState == State.Listening);	// the menu goes on

			// From the menu, the same button opens the settings screen.
			Tap(gm.menuManager.button_Sprite.transform);
			Until(() => GameManager.currentScene == CurrentScene.Setting && GameManager.sceneState == State.Listening);
			Tap(gm.settingManager.buttons_Transform.Find("btn_Home"));
			Assert.Equal("Do you really want to leave the game?", Shown);
			// The Leave button ends with a request to quit the application.
			Answer(PopUp.btn_Leave_Obj);
			Assert.True(Application.quitRequested);
			Assert.Empty(errors);
		}
	}
}
