using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The table's side of the settings and popups, as GamePlay answers them.</summary>
	public class TableStandIn : MonoBehaviour, GameManager.IGambleBehavior
	{
		public readonly List<string> calls = new List<string>();
		public void SetMusicVolume(float volume) { calls.Add("music " + volume); }
		public void SetSFXVolume(float volume) { calls.Add("sfx " + volume); }
		public void SetSpeed(int speed) { calls.Add("speed " + speed); }
		public void SetLanguage(string language) { calls.Add("language " + language); }
		public void RequestReturnToLobby() { calls.Add("lobby"); }
		public void RequestReturnToGameplay() { calls.Add("gameplay"); }
		public void PopUpButtonPressed(int index) { calls.Add("popup " + index); }
		public void CPUInfo(CPUProfile[] cpuInfo) { }
	}

	/// <summary>A server popup's listener (as ZendeNexGamble's onPopupBack).</summary>
	public class PopupListener : MonoBehaviour
	{
		public readonly List<int> answers = new List<int>();
		void onPopupBack(int index) { answers.Add(index); }
	}

	/// <summary>Taps and drags through the stand-in's input on the main scene's buttons, booted past
	/// the login (offline) to the menu.</summary>
	public class TouchManagerTests : Scene
	{
		readonly GameManager gm;
		readonly Camera cam;
		PopUpMessage PopUp { get { return gm.popUpMessageManager; } }

		public TouchManagerTests()
		{
			Scenes.Init();
			ZendeNex.DEV_HAS_NETWORK = false;
			GameManager.language_Type = "EN_US";
			GameManager.isSettingActive = false;
			GameManager.gambleBehavior = null;
			gm = Scenes.Main();
			cam = gm.mainCamera.GetComponent<Camera>();
			// The save is loaded; the boot goes on from the player's name to the menu, which then
			// waits for the lobby's message (none here).
			GameManager.currentScene = CurrentScene.Init;
			GameManager.sceneState = State.GettingName;
			Until(() => GameManager.currentScene == CurrentScene.Menu && GameManager.sceneState == State.WaitingForCallBack);
			gm.SendMessage("OnMessageCallBack", new string[0]);
			Until(() => GameManager.sceneState == State.Listening);
		}

		void Until(Func<bool> done)
		{
			for (int i = 0; i < 300 && !done(); i++) EngineLoop.Tick(0.05f);
			Assert.True(done(), "stuck at " + GameManager.currentScene + " / " + GameManager.sceneState);
		}

		void Open(CurrentScene screen)
		{
			GameManager.currentScene = screen;
			GameManager.sceneState = State.Initialization;
			Until(() => GameManager.sceneState == State.Listening);
		}

		// A press and a release of the mouse on the button.
		void Tap(Transform button)
		{
			Vector3 p = cam.WorldToScreenPoint(button.position);
			Input.SetMouse(p, true);
			EngineLoop.Tick(0.05f);
			Input.SetMouse(p, false);
			EngineLoop.Tick(0.05f);
		}

		void Answer(GameObject button)
		{
			Assert.True(PopUp.popUpMessage_Obj.activeSelf);
			// The end pose of the window's In clip (Transition leaves it at scale 0; the scene's
			// clips here are blank).
			PopUp.popUpMessage_Obj.transform.localScale = Vector3.one;
			Tap(button.transform);
		}

		[Fact]
		public void AMenuButtonOpensItsScreen()
		{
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
			Assert.Equal(new[] { 1, 0 }, listener.answers);
			Assert.Empty(errors);
		}

		[Fact]
		public void SettingsAtTheTableWriteTheirPrefsAndReachTheTable()
		{
			TableStandIn table = Make<TableStandIn>("Table");
			GameManager.currentScene = CurrentScene.Gameplay;
			GameManager.InitSetting(table);
			EngineLoop.Tick(0.05f);
			Transform buttons = gm.settingManager.buttons_Transform;

			Tap(buttons.Find("btn_Music"));
			Assert.Equal(0f, GameManager.musicVolume);
			Assert.Equal(0f, ObscuredPrefs.GetFloat("MusicVolume", 1f));
			Assert.Equal("Music: Off", gm.settingManager.texts_Transform.Find("Music").GetComponent<TextMesh>().text);
			Tap(buttons.Find("btn_Music"));
			Assert.Equal(0.25f, ObscuredPrefs.GetFloat("MusicVolume", 1f));
			Tap(buttons.Find("btn_Speed"));
			Assert.Equal(2, GameManager.gameSave.GameSpeed);
			Tap(buttons.Find("btn_ZH_TW"));
			Assert.Equal("ZH_TW", ObscuredPrefs.GetString("Language", ""));

			Tap(gm.menuManager.button_Sprite.transform);
			Assert.False(GameManager.isSettingActive);
			Assert.Equal(new[] { "music 0", "music 0.25", "speed 2", "language ZH_TW", "gameplay" }, table.calls);
			Assert.Empty(errors);
		}

		[Fact]
		public void BuyingATitleTakesItsPriceAndIsRefusedWithoutTheCoins()
		{
			GameManager.currentUpgradePage = Page.Titles;
			Open(CurrentScene.Titles);
			Tap(gm.titlesManager.title_Transforms[1].Find("btn_TitleUpgrade").Find("btn_Purchase"));
			Assert.Equal("Buy this title for 10,000 coins?", PopUp.popUpMessage_Text.text);
			Answer(PopUp.btn_Yes_Obj);
			Assert.Equal(20000L, (long)GameManager.gameSave.Currency);
			Assert.Equal(2, (int)GameManager.gameSave.CurrentTitle);

			GameManager.gameSave.Currency = 5000;
			Until(() => Mathf.Abs(gm.titlesManager.title_Anchor.position.x - gm.titlesManager.goal) < 0.01f);	// scrolled to the next title
			Tap(gm.titlesManager.title_Transforms[2].Find("btn_TitleUpgrade").Find("btn_Purchase"));
			Answer(PopUp.btn_Yes_Obj);
			Assert.Equal("You don't have enough coins.", PopUp.popUpMessage_Text.text);
			Assert.Equal(5000L, (long)GameManager.gameSave.Currency);
			Assert.Equal(2, (int)GameManager.gameSave.CurrentTitle);
			Assert.Empty(errors);
		}

		[Fact]
		public void AQuestClaimGrantsItsRewardOnce()
		{
			GameManager.gameSave.Daily_Played = 10;	// quest 1's first level
			GameManager.currentPage = Page.Daily;
			Open(CurrentScene.Quest);
			Transform claim = gm.questAchievementManager.dailyQuest_Transforms[0].Find("btn_GetReward");
			Assert.Equal(1, GameManager.rewardCounts);

			Tap(claim);
			Assert.Equal("You received 500 coins!", PopUp.popUpMessage_Text.text);
			Answer(PopUp.btn_No_Obj);
			Assert.False(PopUp.popUpMessage_Obj.activeSelf);
			Tap(claim);
			Assert.False(PopUp.popUpMessage_Obj.activeSelf);
			Assert.Equal(30500L, (long)GameManager.gameSave.Currency);
			Assert.Equal(1, (int)GameManager.gameSave.Daily_Played_Level);
			Assert.Equal(0, GameManager.rewardCounts);
			Assert.Empty(errors);
		}

		[Fact]
		public void ADiamondPackAnsweredUnpaidGrantsNothing()
		{
			GameManager.currentPurchasePage = Page.Diamond;
			Open(CurrentScene.Purchase);
			Application.platform = RuntimePlatform.Android;
			Tap(gm.purchaseManager.diamond_Transforms[0].Find("btn_Buy"));
			Until(() => PopUp.popUpMessage_Obj.activeSelf);
			Assert.Equal("The purchase was cancelled.", PopUp.popUpMessage_Text.text);
			Assert.Equal(0, (int)GameManager.gameSave.Diamond);
			Assert.Equal(99L, GameManager.gameSave.buyTime);
			Assert.Empty(errors);
		}

		[Fact]
		public void ADragMovesTheScreensScrollTarget()
		{
			GameManager.currentPage = Page.Daily;
			Open(CurrentScene.Quest);
			Vector3 from = cam.WorldToScreenPoint(new Vector3(1f, -2f, 0f)), to = from - new Vector3(150f, 0f, 0f);
			float moved = cam.ScreenToWorldPoint(to).x - cam.ScreenToWorldPoint(from).x;

			Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
			EngineLoop.Tick(0.05f);
			Input.SetTouches(new Touch { position = to, phase = TouchPhase.Moved });
			EngineLoop.Tick(0.05f);
			Assert.Equal(moved, gm.questAchievementManager.goal, 3);
			Assert.Equal(moved, gm.questAchievementManager.dailyQuest_Anchor.position.x, 3);
			Input.SetTouches(new Touch { position = to, phase = TouchPhase.Ended });
			EngineLoop.Tick(0.05f);
			Assert.Empty(errors);
		}
	}
}
