using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Takes every tap and drag of the shell's screens and popups. GameManager calls TouchDetection
/// each frame while no popup is open and PopUpDetection while one is. A tap is a press and a
/// release on the same collider under the main camera; a press that moves is a drag, which moves
/// the scroll target (goal) of the screen shown.
/// </summary>
public class TouchManager : MonoBehaviour {

	/// <summary>
	/// The music and effect volumes the setting buttons cycle through.
	/// </summary>
	static readonly float[] volumes = {0f, 0.25f, 0.5f, 1f};

	/// <summary>
	/// The diamond packs of the shop, by the names of their cards ("1" to "5").
	/// </summary>
	static readonly string[] packs = {GameManager.IAB_ITEM_PILE, GameManager.IAB_ITEM_POUCH, GameManager.IAB_ITEM_BAG, GameManager.IAB_ITEM_BOX, GameManager.IAB_ITEM_CRATE};

	bool pressed, moved;
	Vector3 pressPosition, lastWorld;
	Transform pressTransform;

	/// <summary>
	/// What a confirmation popup (type 1) buys: the item's name, its price and what it gives.
	/// </summary>
	string pending;
	long price, amount;

	public void TouchDetection(){
		Transform tapped = Track(true);
		if (tapped == null) {
			return;
		}
		if (GameManager.currentScene == CurrentScene.Gameplay) {
			Setting(tapped);
		}
		else if (GameManager.sceneState == State.Listening || GameManager.sceneState == State.AutoReturning) {
			Tap(tapped);
		}
	}

	public void PopUpDetection(){
		Transform tapped = Track(false);
		PopUpMessage popUp = GameManager.popUp_Manager;
		if (tapped == null || (tapped.gameObject != popUp.btn_Yes_Obj && tapped.gameObject != popUp.btn_No_Obj && tapped.gameObject != popUp.btn_Leave_Obj)) {
			return;
		}

		// The answer is the index of the button in the popup's list: No shows the first, Leave the
		// second of three, Yes the last.
		bool threeButtons = popUp.btn_Leave_Obj.activeSelf;
		int index = tapped.gameObject == popUp.btn_No_Obj ? 0 : (tapped.gameObject == popUp.btn_Leave_Obj || !threeButtons ? 1 : 2);
		bool yes = tapped.gameObject == popUp.btn_Yes_Obj;
		int type = popUp.popUpMessage_Type;
		popUp.Transition();

		switch (type) {
		case -1:
			if (GameManager.game_Manager.popUpMessageListner != null) {
				GameManager.game_Manager.popUpMessageListner.SendMessage(GameManager.game_Manager.popUpMessageCallBack, index, SendMessageOptions.DontRequireReceiver);
			}
			break;
		case 0:
			if (GameManager.currentScene == CurrentScene.Gameplay) {
				if (GameManager.gambleBehavior != null) {
					GameManager.gambleBehavior.PopUpButtonPressed(index);
				}
			}
			else if (threeButtons) {
				// The quit popup: Return, Leave Game, Go Look (the offer wall).
				if (index == 1) {
					Application.Quit();
				}
				else if (yes) {
					ZendeNex.ShowOfferWall(GameManager.gameManager_Obj, "OnMissionWallBack");
				}
			}
			else if (GameManager.sceneState == State.QuerySignIn && GameManager.signIn_Manager.isFromMenu) {
				// No network for the sign-in asked from the menu's quests: on to the quests, as
				// when the sign-in query fails.
				GameManager.currentScene = CurrentScene.Quest;
				GameManager.currentPage = Page.MainQuest;
				GameManager.sceneState = State.Initialization;
			}
			else if (GameManager.sceneState == State.QuerySignIn || GameManager.sceneState == State.QueryInvite || GameManager.sceneState == State.QueryLeaderboards || GameManager.sceneState == State.QueryTreasure) {
				// No network for this screen: back to the menu.
				GameManager.SceneTransition(GameManager.currentScene, CurrentScene.Menu);
			}
			break;
		case 1:
			if (yes) {
				Confirm();
			}
			break;
		case 5:
			GameManager.SceneTransition(GameManager.currentScene, CurrentScene.Menu);
			break;
		case 6:
		case 7:
			// Another game at this table, or back to the lobby.
			GameManager.CloseSetting();
			if (GameManager.gambleBehavior != null) {
				if (yes) {
					GameManager.gambleBehavior.RequestReturnToGameplay();
				}
				else {
					GameManager.gambleBehavior.RequestReturnToLobby();
				}
			}
			break;
		case 10:
			if (yes) {
				if (GameManager.currentScene == CurrentScene.Titles) {
					GameManager.titles_Manager.UpgradeCoin();
				}
				else if (GameManager.currentScene == CurrentScene.Gameplay) {
					// A higher table is open: leave for the lobby to choose it.
					GameManager.CloseSetting();
					if (GameManager.gambleBehavior != null) {
						GameManager.gambleBehavior.RequestReturnToLobby();
					}
				}
			}
			break;
		case 20:
		case 30:
		case 31:
		case 32:
			// The lobby's message: the menu waits for its answer before it goes on.
			if (yes) {
				if (type == 20) {
					ZendeNex.ConfirmLobbyPopupMessage(GameManager.gameManager_Obj, "OnMissionWallBack");
				}
				else {
					GameManager.game_Manager.PurchaseCheck();
				}
			}
			GameManager.sceneState = State.WaitingForAnimation;
			break;
		}
	}

	/// <summary>
	/// Follows the first touch, or else the mouse. Returns the collider's transform when a press
	/// is released on the collider it began on without moving; a moving press scrolls.
	/// </summary>
	Transform Track(bool scroll){
		Vector3 position;
		bool began, held, released;
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			position = touch.position;
			began = touch.phase == TouchPhase.Began;
			released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			held = !released;
		}
		else {
			position = Input.mousePosition;
			began = Input.GetMouseButtonDown(0);
			held = Input.GetMouseButton(0);
			released = Input.GetMouseButtonUp(0);
		}

		Camera camera = GameManager.game_Manager.mainCamera.GetComponent<Camera>();
		position.z = Mathf.Abs(camera.transform.position.z);
		Vector3 world = camera.ScreenToWorldPoint(position);

		if (began || (held && !pressed)) {
			pressed = true;
			moved = false;
			pressPosition = position;
			pressTransform = Hit(camera, position);
		}
		else if (held) {
			if (scroll) {
				Scroll(world - lastWorld);
			}
			if ((position - pressPosition).magnitude > 10f) {
				moved = true;
			}
		}
		lastWorld = world;

		if (released && pressed) {
			pressed = false;
			if (!moved && pressTransform != null && Hit(camera, position) == pressTransform) {
				return pressTransform;
			}
		}
		return null;
	}

	Transform Hit(Camera camera, Vector3 position){
		RaycastHit hit;
		if (Physics.Raycast(camera.ScreenPointToRay(position), out hit)) {
			return hit.transform;
		}
		return null;
	}

	/// <summary>
	/// Moves the scroll target of the screen shown by the drag (world units): lists of cards scroll
	/// sideways, lists of rows up and down.
	/// </summary>
	void Scroll(Vector3 delta){
		switch (GameManager.currentScene) {
		case CurrentScene.Quest: GameManager.questAchievement_Manager.goal += delta.x; break;
		case CurrentScene.Titles: GameManager.titles_Manager.goal += delta.x; break;
		case CurrentScene.Level: GameManager.level_Manager.goal += delta.x; break;
		case CurrentScene.Purchase: GameManager.purchase_Manager.goal += delta.x; break;
		case CurrentScene.Daily: GameManager.daily_Manager.goal += GameManager.daily_Manager.page == Page.All ? delta.y : delta.x; break;
		case CurrentScene.Friend: GameManager.friend_Manager.goal += delta.y; break;
		case CurrentScene.Leaderboard: GameManager.leaderboards_Manager.goal += delta.y; break;
		case CurrentScene.History: GameManager.history_Manager.goal += delta.y; break;
		}
	}

	/// <summary>
	/// A tap on a screen outside the table.
	/// </summary>
	void Tap(Transform tapped){
		string name = tapped.name;

		// The menu's corner button: the settings in the menu, home anywhere else.
		if (tapped == GameManager.menu_Manager.button_Sprite.transform) {
			Go(GameManager.currentScene == CurrentScene.Menu ? CurrentScene.Setting : CurrentScene.Menu);
			return;
		}

		switch (GameManager.currentScene) {
		case CurrentScene.Menu:
			switch (name) {
			case "btn_Purchase": GameManager.currentPurchasePage = Page.MainPurchase; Go(CurrentScene.Purchase); break;
			// The quests open through the sign-in check: today's sign-in first if it is due.
			case "btn_Quest": GameManager.currentPage = Page.MainQuest; GameManager.sceneState = State.SignInCheck; break;
			case "btn_Friend": Go(CurrentScene.Friend); break;
			case "btn_Leaderboards": Go(CurrentScene.Leaderboard); break;
			case "btn_Chest": Go(CurrentScene.Chest); break;
			case "btn_Daily": GameManager.currentDailyPage = Page.MainDaily; Go(CurrentScene.Daily); break;
			case "btn_Titles": GameManager.currentUpgradePage = Page.MainUpgrade; Go(CurrentScene.Titles); break;
			case "btn_Play": Go(CurrentScene.Level); break;
			case "btn_Personal": Go(CurrentScene.Personal); break;
			}
			break;

		case CurrentScene.Personal:
			if (tapped == GameManager.personalInfo_Manager.avatarButton_Sprite.transform) {
				GameManager.currentPurchasePage = Page.AvatarFrame;
				GameManager.game_Manager.LoadingAnimation(true);
				Go(CurrentScene.Purchase);
			}
			else if (name == "btn_Rename") {
				Go(CurrentScene.Rename);
			}
			break;

		case CurrentScene.Setting:
			Setting(tapped);
			break;

		case CurrentScene.Rename:
			Rename(tapped);
			break;

		case CurrentScene.SignIn:
			if (name == "btn_On") {
				GameManager.signIn_Manager.SignIn();
			}
			else if (tapped.gameObject == GameManager.signIn_Manager.touch_Obj) {
				Go(CurrentScene.Menu);
			}
			break;

		case CurrentScene.Chest:
			ChestManager chest = GameManager.chest_Manager;
			if (tapped == chest.close_Transform && chest.chestState == ChestState.CanOpen) {
				chest.OpenChest("normal");
			}
			else if (tapped == chest.vip_Close_Transform && chest.vipChestState == ChestState.CanOpen && GameManager.isVIP) {
				chest.OpenChest("vip");
			}
			break;

		case CurrentScene.Quest:
			switch (name) {
			case "btn_Daily": GameManager.currentPage = Page.Daily; Go(CurrentScene.Quest); break;
			case "btn_Achievement": GameManager.currentPage = Page.Achievement; Go(CurrentScene.Quest); break;
			// Opened from this page, not through the menu's check, which would go on to the quests.
			case "btn_SignIn": GameManager.signIn_Manager.isFromMenu = false; Go(CurrentScene.SignIn); break;
			case "btn_GetReward": Claim(tapped.parent); break;
			}
			break;

		case CurrentScene.Daily:
			Daily(tapped);
			break;

		case CurrentScene.Titles:
			Titles(tapped);
			break;

		case CurrentScene.Level:
			if (name == "btn_Level") {
				Level(Array.IndexOf(GameManager.level_Manager.level_Transforms, tapped.parent) + 1);
			}
			break;

		case CurrentScene.Friend:
			Friend(tapped);
			break;

		case CurrentScene.Leaderboard:
			Leaderboard(tapped);
			break;

		case CurrentScene.Purchase:
			Purchase(tapped);
			break;
		}
	}

	void Go(CurrentScene toScene){
		GameManager.SceneTransition(GameManager.currentScene, toScene);
	}

	void PopUp(string message, string[] buttons, int type){
		GameManager.popUp_Manager.Initialization(GameManager.TextString(GameManager.MESSAGE, message, GameManager.language_Type), buttons, type);
	}

	void Ask(string message){
		PopUp(message, new string[]{GameManager.BTN_TEXT_NO, GameManager.BTN_TEXT_YES}, 1);
	}

	void Tell(string message){
		PopUp(message, new string[]{GameManager.BTN_TEXT_SUBMIT}, 0);
	}

	/// <summary>
	/// The answer Yes of a confirmation popup: what was asked is bought, if it can still be paid.
	/// </summary>
	void Confirm(){
		switch (GameManager.currentScene) {
		case CurrentScene.Titles: BuyTitle(); break;
		case CurrentScene.Level: UnlockLevel(); break;
		case CurrentScene.Purchase: Buy(); break;
		case CurrentScene.Rename:
			if (GameManager.gameSave.NameChanged && GameManager.gameSave.Diamond < 150) {
				Tell(GameManager.TEXT_ERROR_DIAMOND);
				break;
			}
			GameManager.rename_Manager.rename_Obj.transform.FindChild("btn_RenameConfirm").GetComponent<BoxCollider>().enabled = false;
			ZendeNex.UploadUserName(GameManager.rename_Manager.nameText.text, GameManager.rename_Manager.gameObject, "RenameSuccess", "RenameFailed");
			break;
		}
	}

	#region Setting
	/// <summary>
	/// The settings panel, in the menu's Setting screen or over the table, where the corner button
	/// closes it.
	/// </summary>
	void Setting(Transform tapped){
		bool atTable = GameManager.currentScene == CurrentScene.Gameplay;
		GameManager.IGambleBehavior table = atTable ? GameManager.gambleBehavior : null;
		GameManager game = GameManager.game_Manager;

		if (atTable && tapped == GameManager.menu_Manager.button_Sprite.transform) {
			GameManager.CloseSetting();
			if (table != null) {
				table.RequestReturnToGameplay();
			}
			return;
		}
		string name = tapped.name;
		switch (name) {
		case "btn_Music":
			GameManager.musicVolume = NextVolume(GameManager.musicVolume);
			ObscuredPrefs.SetFloat("MusicVolume", GameManager.musicVolume);
			foreach (AudioSource player in game.music_AudioPlayers) {
				player.volume = GameManager.musicVolume;
			}
			game.menu_AudioPlayer.volume = GameManager.musicVolume;
			if (table != null) {
				table.SetMusicVolume(GameManager.musicVolume);
			}
			break;
		case "btn_Effect":
			GameManager.effectVolume = NextVolume(GameManager.effectVolume);
			ObscuredPrefs.SetFloat("EffectVolume", GameManager.effectVolume);
			foreach (AudioSource player in game.effect_AudioPlayers) {
				player.volume = GameManager.effectVolume;
			}
			if (table != null) {
				table.SetSFXVolume(GameManager.effectVolume);
			}
			break;
		case "btn_Speed":
			GameManager.gameSave.GameSpeed = (GameManager.gameSave.GameSpeed + 1) % 3;
			GameManager.SaveGame();
			if (table != null) {
				table.SetSpeed(GameManager.gameSave.GameSpeed);
			}
			break;
		case "btn_EN_US":
		case "btn_ZH_TW":
			GameManager.language_Type = name.Substring(4);
			ObscuredPrefs.SetString("Language", GameManager.language_Type);
			GameManager.menu_Manager.LanguageSetting();
			GameManager.menu_Manager.UpdateText();
			if (table != null) {
				table.SetLanguage(GameManager.language_Type);
			}
			break;
		case "btn_History":
			if (!atTable) {
				Go(CurrentScene.History);
			}
			break;
		case "btn_Support":
			ZendeNex.Support(GameManager.gameSave.PlayerName, GameManager.gameSave.Currency.ToString(), GameManager.gameSave.Diamond.ToString());
			break;
		case "btn_Home":
			if (atTable) {
				// Leaving the table: a higher table, another buy-in or another game is offered.
				LevelInfo[] info = GameManager.GetLevelInfo();
				int next = GameManager.currentLevel;
				if (next < info.Length) {
					game.GameOverCheck(info[next].isUnlocked && GameManager.gameSave.Currency >= info[next].condition, info[next].coinLevel);
				}
				else {
					game.GameOverCheck(false, 0);
				}
			}
			else {
				PopUp(GameManager.TEXT_NOTICE_QUIT, new string[]{GameManager.BTN_TEXT_RETURN, GameManager.BTN_TEXT_LEAVEGAME, GameManager.BTN_TEXT_GOLOOK}, 0);
			}
			break;
		default:
			return;
		}
		GameManager.setting_Manager.Reset();
	}

	float NextVolume(float volume){
		return volumes[(Array.IndexOf(volumes, volume) + 1) % volumes.Length];
	}
	#endregion

	void Rename(Transform tapped){
		RenameManager rename = GameManager.rename_Manager;
		if (tapped.name == "btn_RenameInput") {
			rename.keyboard = TouchScreenKeyboard.Open(string.Empty);
		}
		else if (tapped.name == "btn_RenameConfirm" && !string.IsNullOrEmpty(rename.nameText.text)) {
			// The first change is free, every later one costs 150 diamonds (RenameSuccess).
			if (rename.nameText.text == GameManager.gameSave.PlayerName) {
				Tell(GameManager.TEXT_ERROR_NAMECHANGESAME);
			}
			else if (GameManager.gameSave.NameChanged && GameManager.gameSave.Diamond < 150) {
				Tell(GameManager.TEXT_ERROR_DIAMOND);
			}
			else {
				Ask(GameManager.gameSave.NameChanged ? GameManager.TEXT_NOTICE_NAMECHANGE : GameManager.TEXT_NOTICE_FREENAMECHANGE);
			}
		}
	}

	/// <summary>
	/// The reward of a quest or achievement card whose next level is reached: the level goes up by
	/// one and the reward of the level claimed is granted.
	/// </summary>
	void Claim(Transform card){
		bool daily = GameManager.questAchievement_Manager.page == Page.Daily;
		GameSave save = GameManager.gameSave;
		long exp = 0;
		int level = 0;
		// The card's quest (1-9) or achievement (101-121).
		int quest = (daily ? 0 : 100) + int.Parse(card.name);

		switch (quest) {
		case 1: exp = save.Daily_Played; level = save.Daily_Played_Level; break;
		case 2: exp = save.Daily_Win; level = save.Daily_Win_Level; break;
		case 3: exp = save.Daily_Lost; level = save.Daily_Lost_Level; break;
		case 4: exp = save.Daily_Add; level = save.Daily_Add_Level; break;
		case 5: exp = save.Daily_Coin; level = save.Daily_Coin_Level; break;
		case 6: exp = save.Daily_Diamond; level = save.Daily_Diamond_Level; break;
		case 7: exp = save.Daily_SuccessfulInvite; level = save.Daily_SuccessfulInvite_Level; break;
		case 8: exp = save.Daily_RequestInvite; level = save.Daily_RequestInvite_Level; break;
		case 9: exp = save.Daily_Share; level = save.Daily_Share_Level; break;
		case 101: exp = save.Achievement_Played; level = save.Achievement_Played_Level; break;
		case 102: exp = save.Achievement_Win; level = save.Achievement_Win_Level; break;
		case 103: exp = save.Achievement_Lost; level = save.Achievement_Lost_Level; break;
		case 104: exp = save.Achievement_Add; level = save.Achievement_Add_Level; break;
		case 105: exp = save.Achievement_Coin; level = save.Achievement_Coin_Level; break;
		case 106: exp = save.Achievement_Diamond; level = save.Achievement_Diamond_Level; break;
		case 107: exp = save.Achievement_SuccessfulInvite; level = save.Achievement_SuccessfulInvite_Level; break;
		case 108: exp = save.Achievement_RequestInvite; level = save.Achievement_RequestInvite_Level; break;
		case 109: exp = save.Achievement_Share; level = save.Achievement_Share_Level; break;
		case 110: exp = save.Achievement_Pair; level = save.Achievement_Pair_Level; break;
		case 111: exp = save.Achievement_TwoPair; level = save.Achievement_TwoPair_Level; break;
		case 112: exp = save.Achievement_ThreeOfAKind; level = save.Achievement_ThreeOfAKind_Level; break;
		case 113: exp = save.Achievement_Straight; level = save.Achievement_Straight_Level; break;
		case 114: exp = save.Achievement_FullHouse; level = save.Achievement_FullHouse_Level; break;
		case 115: exp = save.Achievement_Flush; level = save.Achievement_Flush_Level; break;
		case 116: exp = save.Achievement_FourOfAKind; level = save.Achievement_FourOfAKind_Level; break;
		case 117: exp = save.Achievement_StraightFlush; level = save.Achievement_StraightFlush_Level; break;
		case 118: exp = save.Achievement_RoyalStraightFlush; level = save.Achievement_RoyalStraightFlush_Level; break;
		case 119: exp = save.Achievement_KnockOuts; level = save.Achievement_KnockOuts_Level; break;
		case 120: exp = save.Achievement_AllIn; level = save.Achievement_AllIn_Level; break;
		case 121: exp = save.Achievement_Folded; level = save.Achievement_Folded_Level; break;
		default: return;
		}

		// Quests have 4 levels (500, 1000, 2000 coins, then 2 diamonds), achievements 10 (diamonds).
		string table = daily ? GameManager.QUEST : GameManager.ACHIEVEMENT;
		if (level >= (daily ? 4 : 10) || exp < long.Parse(GameManager.TextString(table, table + "_" + card.name, "Level_" + (level + 1)))) {
			return;
		}
		switch (quest) {
		case 1: save.Daily_Played_Level = level + 1; break;
		case 2: save.Daily_Win_Level = level + 1; break;
		case 3: save.Daily_Lost_Level = level + 1; break;
		case 4: save.Daily_Add_Level = level + 1; break;
		case 5: save.Daily_Coin_Level = level + 1; break;
		case 6: save.Daily_Diamond_Level = level + 1; break;
		case 7: save.Daily_SuccessfulInvite_Level = level + 1; break;
		case 8: save.Daily_RequestInvite_Level = level + 1; break;
		case 9: save.Daily_Share_Level = level + 1; break;
		case 101: save.Achievement_Played_Level = level + 1; break;
		case 102: save.Achievement_Win_Level = level + 1; break;
		case 103: save.Achievement_Lost_Level = level + 1; break;
		case 104: save.Achievement_Add_Level = level + 1; break;
		case 105: save.Achievement_Coin_Level = level + 1; break;
		case 106: save.Achievement_Diamond_Level = level + 1; break;
		case 107: save.Achievement_SuccessfulInvite_Level = level + 1; break;
		case 108: save.Achievement_RequestInvite_Level = level + 1; break;
		case 109: save.Achievement_Share_Level = level + 1; break;
		case 110: save.Achievement_Pair_Level = level + 1; break;
		case 111: save.Achievement_TwoPair_Level = level + 1; break;
		case 112: save.Achievement_ThreeOfAKind_Level = level + 1; break;
		case 113: save.Achievement_Straight_Level = level + 1; break;
		case 114: save.Achievement_FullHouse_Level = level + 1; break;
		case 115: save.Achievement_Flush_Level = level + 1; break;
		case 116: save.Achievement_FourOfAKind_Level = level + 1; break;
		case 117: save.Achievement_StraightFlush_Level = level + 1; break;
		case 118: save.Achievement_RoyalStraightFlush_Level = level + 1; break;
		case 119: save.Achievement_KnockOuts_Level = level + 1; break;
		case 120: save.Achievement_AllIn_Level = level + 1; break;
		case 121: save.Achievement_Folded_Level = level + 1; break;
		}
		long reward = daily ? new long[]{500, 1000, 2000, 2}[level] : new long[]{1, 2, 3, 4, 5, 15, 25, 50, 75, 100}[level];
		GameManager.popUp_Manager.rewards = reward;
		if (daily && level < 3) {
			GameManager.CoinUpdate(reward, false);
			Tell(GameManager.TEXT_NOTICE_REWARD_COIN);
		}
		else {
			GameManager.DiamondUpdate((int)reward, false);
			Tell(GameManager.TEXT_NOTICE_REWARD_DIAMOND);
		}
		GameManager.questAchievement_Manager.Reset();
		GameManager.menu_Manager.UpdateIcons();
		GameManager.SaveGame();
	}

	/// <summary>
	/// The daily pages: the three entries of the main page, and the Go buttons of the cards, which
	/// lead to where the coins or diamonds of the card are earned.
	/// </summary>
	void Daily(Transform tapped){
		switch (tapped.name) {
		case "btn_All": GameManager.currentDailyPage = Page.All; Go(CurrentScene.Daily); return;
		case "btn_Coin": GameManager.currentDailyPage = Page.Coin; Go(CurrentScene.Daily); return;
		case "btn_Diamond": GameManager.currentDailyPage = Page.Diamond; Go(CurrentScene.Daily); return;
		case "btn_Go": break;
		default: return;
		}
		switch (tapped.parent.name) {
		case "Coin_1": case "Diamond_1": Go(CurrentScene.SignIn); break;
		case "Coin_2": Go(CurrentScene.Chest); break;
		case "Coin_3": case "Diamond_4": GameManager.currentPage = Page.Daily; Go(CurrentScene.Quest); break;
		case "Coin_4": Go(CurrentScene.Level); break;
		case "Diamond_2": Go(CurrentScene.Friend); break;
		case "Diamond_3": GameManager.currentPage = Page.Achievement; Go(CurrentScene.Quest); break;
		}
	}

	#region Titles
	void Titles(Transform tapped){
		TitlesManager titles = GameManager.titles_Manager;
		switch (tapped.name) {
		case "btn_Titles": GameManager.currentUpgradePage = Page.Titles; Go(CurrentScene.Titles); return;
		case "btn_CoinUpgrade": GameManager.currentUpgradePage = Page.CoinUpgrade; Go(CurrentScene.Titles); return;
		case "btn_Purchase":
			// The buy button of the card after the current title (btn_TitleUpgrade/btn_Purchase).
			titles.currentTitle = tapped.parent.parent.name;
			Ask(long.Parse(GameManager.TextString(GameManager.TITLE, "Title_" + titles.currentTitle, "Coin")) > 0 ? GameManager.TEXT_NOTICE_COIN_UPGRADE : GameManager.TEXT_NOTICE_DIAMOND_UPGRADE);
			return;
		}
		// The exchange of coins for the next coin level, offered from 1,000,000,000 coins.
		if (tapped == titles.arrow_Transform && GameManager.gameSave.CurrencyLevel < 9) {
			if (GameManager.gameSave.Currency >= GameManager.currency_Bil) {
				PopUp(GameManager.TEXT_NOTICE_COINUPGRADE, new string[]{GameManager.BTN_TEXT_NO, GameManager.BTN_TEXT_YES}, 10);
			}
			else {
				// Type 11, as the exchange's other notices: on this screen the popup of any other
				// type shows a title's price.
				PopUp(GameManager.TEXT_ERROR_COINUPGRADE, new string[]{GameManager.BTN_TEXT_SUBMIT}, 11);
			}
		}
	}

	/// <summary>
	/// Buys the title after the current one for its coins and diamonds.
	/// </summary>
	void BuyTitle(){
		int title = int.Parse(GameManager.titles_Manager.currentTitle);
		long coin = long.Parse(GameManager.TextString(GameManager.TITLE, "Title_" + title, "Coin"));
		int diamond = int.Parse(GameManager.TextString(GameManager.TITLE, "Title_" + title, "Diamond"));
		if (title != GameManager.gameSave.CurrentTitle + 1) {
			return;
		}
		bool coins = GameManager.gameSave.Currency >= coin, diamonds = GameManager.gameSave.Diamond >= diamond;
		if (!coins || !diamonds) {
			Tell(!coins && !diamonds ? GameManager.TEXT_ERROR_COIN_DIAMOND : (!coins ? GameManager.TEXT_ERROR_COIN : GameManager.TEXT_ERROR_DIAMOND));
			return;
		}
		// Spent as RenameManager spends: the quests' coin and diamond counters count only gains.
		GameManager.gameSave.Currency -= coin;
		GameManager.gameSave.Diamond -= diamond;
		GameManager.menu_Manager.UpdateCurrency(true, true);
		GameManager.gameSave.CurrentTitle++;
		GameManager.titles_Manager.Reset();
		GameManager.menu_Manager.UpdateText();
		GameManager.SaveGame();
	}
	#endregion

	#region Level
	/// <summary>
	/// A table chosen: a locked one is offered for its diamonds; an open one is played when the
	/// coins and the coin level reach its condition.
	/// </summary>
	void Level(int level){
		if (level < 1) {
			return;
		}
		GameManager.level_Manager.currentLevel = level;
		LevelInfo info = GameManager.GetLevelInfo()[level - 1];
		if (!info.isUnlocked) {
			Ask(GameManager.TEXT_NOTICE_UNLOCK);
		}
		else if (level == 1 && GameManager.gameSave.Currency >= 100000) {
			Tell(GameManager.TEXT_NOTICE_NOVICE);
		}
		else if (GameManager.gameSave.Currency < info.condition || GameManager.gameSave.CurrencyLevel < info.coinLevel) {
			Tell(GameManager.TEXT_ERROR_LEVELCOIN);
		}
		else {
			GameManager.currentLevel = level;
			Go(CurrentScene.Gameplay);
		}
	}

	/// <summary>
	/// Unlocks the table asked for (5 to 10, each after the one before) for its diamonds.
	/// </summary>
	void UnlockLevel(){
		int level = GameManager.level_Manager.currentLevel;
		LevelInfo[] info = GameManager.GetLevelInfo();
		int diamond = int.Parse(GameManager.TextString(GameManager.LEVEL, "Level_" + level, "Diamond"));
		if (level < 5 || info[level - 1].isUnlocked || (level > 5 && !info[level - 2].isUnlocked)) {
			return;
		}
		if (GameManager.gameSave.Diamond < diamond) {
			Tell(GameManager.TEXT_ERROR_DIAMOND);
			return;
		}
		GameManager.gameSave.Diamond -= diamond;
		GameManager.menu_Manager.UpdateCurrency(false, true);
		switch (level) {
		case 5: GameManager.gameSave.Level_5_Unlocked = true; break;
		case 6: GameManager.gameSave.Level_6_Unlocked = true; break;
		case 7: GameManager.gameSave.Level_7_Unlocked = true; break;
		case 8: GameManager.gameSave.Level_8_Unlocked = true; break;
		case 9: GameManager.gameSave.Level_9_Unlocked = true; break;
		case 10: GameManager.gameSave.Level_10_Unlocked = true; break;
		}
		GameManager.SaveGame();
		for (int i = 0; i < GameManager.level_Manager.level_Transforms.Length; i++) {
			GameManager.level_Manager.ConditionCheck(GameManager.level_Manager.level_Transforms[i], i + 1);
		}
	}
	#endregion

	#region Friend, Leaderboard
	void Friend(Transform tapped){
		FriendManager friend = GameManager.friend_Manager;
		if (tapped == friend.inputCollider.transform) {
			friend.keyboard = TouchScreenKeyboard.Open(string.Empty);
		}
		else if (tapped == friend.btn_Confirm_Sprite.transform) {
			friend.btn_Confirm_Sprite.GetComponent<BoxCollider>().enabled = false;
			ZendeNexGamble.GambleInvite(GameManager.game_Manager, friend.gameObject, "OnSendInviteSuccess", friend.inviteCode.text, new int[]{ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING});
		}
		else if (tapped == friend.btn_Retrieve_Sprite) {
			ZendeNexGamble.ReceiveGambleInvite(GameManager.game_Manager, friend.gameObject, "OnReceiveRewardSuccess", new int[]{ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING});
		}
		else if (tapped == friend.btn_RetrieveExtra_Sprite) {
			ZendeNexGamble.ReceiveGambleExtraInvite(GameManager.game_Manager, friend.gameObject, "OnReceiveExtraRewardSuccess", new int[]{ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING});
		}
		else if (tapped.name == "btn_Opponent") {
			friend.friendIndex = int.Parse(tapped.parent.name) - 1;
			ZendeNexGamble.Friend data = friend.friend[friend.friendIndex];
			friend.friendName = data.name;
			friend.friendCoin = data.coin;
			friend.friendWin = data.wins;
			friend.friendPlayed = data.plays;
			friend.friendLevel = data.titleLevel;
			friend.friendTitle = data.title;
			friend.friendAvatarFrame = data.headFrame;
			friend.FriendInfo();
			friend.opponentInfo.gameObject.SetActive(true);
			friend.currentPage = "FriendInfo";
			friend.Info_In();
		}
		else if (tapped.name == "btn_Close" && friend.currentPage != "Friend") {
			friend.currentPage = "Friend";
			friend.Info_Out();
		}
	}

	void Leaderboard(Transform tapped){
		LeaderboardsManager leaderboards = GameManager.leaderboards_Manager;
		Tab tab = leaderboards.tab;
		switch (tapped.name) {
		case "btn_Coin": tab = Tab.Coin; break;
		case "btn_Diamond": tab = Tab.Diamond; break;
		case "btn_Played": tab = Tab.Played; break;
		case "btn_Won": tab = Tab.Won; break;
		case "btn_Title": tab = Tab.Title; break;
		case "btn_Leaderboard_Opponent":
			ZendeNexGamble.Ranking.Data data = Ranking(tab).rankingDatas[int.Parse(tapped.parent.name) - 1];
			leaderboards.opponentIndex = int.Parse(tapped.parent.name) - 1;
			leaderboards.opponentName = data.name;
			leaderboards.opponentCoin = data.coin;
			leaderboards.opponentWin = data.winCount;
			leaderboards.opponentPlayed = data.playCount;
			leaderboards.opponentLevel = data.titleLevel;
			leaderboards.opponentTitle = data.title;
			leaderboards.opponentAvatarFrame = data.headFrame;
			leaderboards.OpponentInfo();
			leaderboards.opponentInfo.gameObject.SetActive(true);
			leaderboards.currentPage = "Opponent";
			leaderboards.Info_In();
			return;
		case "btn_Close":
			if (leaderboards.currentPage != "Leaderboard") {
				leaderboards.currentPage = "Leaderboard";
				leaderboards.Info_Out();
			}
			return;
		default:
			return;
		}
		if (leaderboards.currentPage == "Leaderboard") {
			leaderboards.ResetList(tab, Ranking(tab).rankingDatas, Ranking(tab));
		}
	}

	ZendeNexGamble.Ranking Ranking(Tab tab){
		switch (tab) {
		case Tab.Diamond: return ZendeNexGamble.RankingDiamond;
		case Tab.Played: return ZendeNexGamble.RankingPlay;
		case Tab.Won: return ZendeNexGamble.RankingWin;
		case Tab.Title: return ZendeNexGamble.RankingTitle;
		default: return ZendeNexGamble.RankingCoin;
		}
	}
	#endregion

	#region Purchase
	/// <summary>
	/// The shop: its page tabs, the diamond packs and the VIP subscription (paid through the
	/// store), and the coins, items and avatar frames bought with diamonds or coins.
	/// </summary>
	void Purchase(Transform tapped){
		PurchaseManager purchase = GameManager.purchase_Manager;
		string name = tapped.name;
		switch (name) {
		case "btn_Diamond": SwitchPage(Page.Diamond); return;
		case "btn_Coin": SwitchPage(Page.Coin); return;
		case "btn_Other": SwitchPage(Page.Other); return;
		case "btn_AvatarFrame":
			// The frame cards are built when the page opens.
			GameManager.currentPurchasePage = Page.AvatarFrame;
			GameManager.game_Manager.LoadingAnimation(true);
			Go(CurrentScene.Purchase);
			return;
		case "btn_VIP":
			if (!GameManager.isVIP) {
				ZendeNex.SubscribeItem(GameManager.gameManager_Obj, "onSubscribeItem", GameManager.IAB_SUBSCRIPTION);
			}
			return;
		}

		if (name != "btn_Buy" && name != "btn_purchase_buyframe") {
			return;
		}
		Transform card = tapped.parent;
		name = card.name;
		switch (purchase.page) {
		case Page.Diamond:
			int pack;
			if (int.TryParse(name, out pack) && pack >= 1 && pack <= packs.Length) {
				ZendeNex.PurchaseItem(GameManager.gameManager_Obj, "onPurchaseItem", packs[pack - 1]);
			}
			break;
		case Page.Coin:
			// The card shows its price in diamonds and the coins it gives.
			pending = name;
			price = Number(card, "Price");
			amount = Number(card, "Coin");
			if (price > 0 && amount > 0) {
				GameManager.popUp_Manager.rewards = price;
				GameManager.popUp_Manager.currency = amount;
				Ask(GameManager.TEXT_NOTICE_EXCHANGE);
			}
			break;
		case Page.Other:
			// Double EXP or no commission for the days in the card's name, at the card's price.
			pending = name;
			price = Number(card, "Price");
			if ((name.StartsWith("ExpDouble_") || name.StartsWith("CommisionFree_")) && price > 0) {
				GameManager.popUp_Manager.rewards = price;
				Ask(GameManager.TEXT_NOTICE_ITEMS);
			}
			break;
		case Page.AvatarFrame:
			pending = name;
			AvatarFrame frame = Frame(pending);
			if (frame == null) {
				break;
			}
			if (frame.unlocked) {
				GameManager.gameSave.CurrentAvatarFrame = pending;
				purchase.ChangeAvatarFrame(GameManager.game_Manager.profileSprite, pending);
				purchase.AvatarFrameReset();
				GameManager.SaveGame();
			}
			else {
				GameManager.popUp_Manager.rewards = frame.price;
				Ask(pending[0] == 'S' ? GameManager.TEXT_NOTICE_DIAMOND_AVATARFRAME : GameManager.TEXT_NOTICE_COIN_AVATARFRAME);
			}
			break;
		}
	}

	void SwitchPage(Page page){
		GameManager.currentPurchasePage = page;
		GameManager.purchase_Manager.SwitchPage(page);
	}

	/// <summary>
	/// The answer Yes to a purchase with diamonds or coins: granted only when it is paid.
	/// </summary>
	void Buy(){
		GameSave save = GameManager.gameSave;
		switch (GameManager.purchase_Manager.page) {
		case Page.Coin:
			if (save.Diamond < price) {
				Tell(GameManager.TEXT_ERROR_DIAMOND);
				break;
			}
			save.Diamond -= (int)price;
			GameManager.menu_Manager.UpdateCurrency(false, true);
			GameManager.CoinUpdate(amount, true);
			GameManager.popUp_Manager.rewards = amount;
			Tell(GameManager.TEXT_NOTICE_REWARD_COIN);
			break;
		case Page.Other:
			if (save.Diamond < price) {
				Tell(GameManager.TEXT_ERROR_DIAMOND);
				break;
			}
			save.Diamond -= (int)price;
			GameManager.menu_Manager.UpdateCurrency(false, true);
			// The days run on from the end of the time still left.
			long end = Math.Max(GameManager.GetTimestamp(DateTime.Now), pending.StartsWith("ExpDouble_") ? save.expDoubleTime : save.removeCommision) + long.Parse(pending.Substring(pending.IndexOf('_') + 1)) * 86400;
			if (pending.StartsWith("ExpDouble_")) {
				save.expDoubleTime = end;
				GameManager.expDoubleTime = GameManager.ReturnTimestamp(end);
			}
			else {
				save.removeCommision = end;
				GameManager.removeCommision = GameManager.ReturnTimestamp(end);
			}
			GameManager.SaveGame();
			break;
		case Page.AvatarFrame:
			// Special frames cost diamonds; the others coins and a title level.
			AvatarFrame frame = Frame(pending);
			if (frame == null || frame.unlocked) {
				break;
			}
			if (pending[0] == 'S') {
				if (save.Diamond < frame.price) {
					Tell(GameManager.TEXT_ERROR_DIAMOND);
					break;
				}
				save.Diamond -= (int)frame.price;
				GameManager.menu_Manager.UpdateCurrency(false, true);
			}
			else {
				if (save.CurrentTitleLevel < frame.level) {
					break;
				}
				if (save.Currency < frame.price) {
					Tell(GameManager.TEXT_ERROR_COIN);
					break;
				}
				save.Currency -= frame.price;
				GameManager.menu_Manager.UpdateCurrency(true, false);
			}
			frame.unlocked = true;
			if (!save.avatarList.Contains(frame.id)) {
				save.avatarList.Add(frame.id);
			}
			GameManager.purchase_Manager.AvatarFrameReset();
			GameManager.SaveGame();
			break;
		}
	}

	AvatarFrame Frame(string id){
		foreach (AvatarFrame frame in GameManager.gameSave.avatarFrames) {
			if (frame != null && frame.id == id) {
				return frame;
			}
		}
		return null;
	}

	/// <summary>
	/// The number a card's text shows (its digits), or 0.
	/// </summary>
	long Number(Transform card, string child){
		Transform text = card.FindChild(child);
		if (text == null || text.GetComponent<TextMesh>() == null) {
			return 0;
		}
		string digits = string.Empty;
		foreach (char c in text.GetComponent<TextMesh>().text) {
			if (char.IsDigit(c)) {
				digits += c;
			}
		}
		long number;
		return long.TryParse(digits, out number) ? number : 0;
	}
	#endregion
}
