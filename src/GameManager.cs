/*
 * Runs the lobby of a card game from one Unity component. Awake copies the inspector references
 * into static fields and loads the art and the text table. Each frame, Update runs touch handling,
 * the back key and timed-purchase expiry checks, then steps a scene state machine held in the
 * static pair currentScene and sceneState. Other managers and the additively loaded gameplay scene
 * call static methods that read and change the shared gameSave record; LoadSave fills that record
 * from decoded JSON and SaveGame writes it back and uploads it. Network work is asynchronous: a
 * state sends a request, parks in WaitingForCallBack, and a callback method named by string moves
 * sceneState on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// GameManager
/// This is the main game code.
/// </summary>
public class GameManager : MonoBehaviour, ZendeNexGamble.IBehavior {

    #region Game Operation Methods
    /// <summary>
    /// Initializes the Setting.
    /// </summary>
    /// <param name='gambleBehavior'>
    /// Game Behavior.
    /// </param>
    public static void InitSetting(IGambleBehavior gambleBehavior){

		// A null argument keeps the behavior stored by an earlier call, so a caller may pass null
		// just to reopen the settings.
		if (gambleBehavior != null) {
			GameManager.gambleBehavior = gambleBehavior;
		}

		// setting_Manager is the static copy made in GameInitialization, so this must not run
		// before Awake has finished on the GameManager.
		setting_Manager.Initialization();
    }

	/// <summary>
	/// Closes the Setting.
	/// </summary>
	public static void CloseSetting(){
		// Clearing the flag makes Touch stop handling lobby touches while currentScene is
		// Gameplay; InitPopUpMessage sets it again when the gameplay side opens a pop-up.
		isSettingActive = false;
		setting_Manager.Close();
	}	

	/// <summary>
	/// Gets the User's Profile Name.
	/// </summary>
	public static string GetUserName(){
		return gameSave.PlayerName;
	}

	/// <summary>
	/// Gets the coin level.
	/// </summary>
	/// <returns>The coin level.</returns>
	public static int GetCoinLevel(){
		// The coin level is cast to int here; CheckCurrencyLevel builds the coin sprite name from
		// the same save field.
		return (int)gameSave.CurrencyLevel;
	}

	/// <summary>
	/// Gets CP Users' Information.
	/// </summary>
	/// <param name='gambleBehavior'>
	/// Gamble behavior.
	/// </param>
	/// <param name='counts'>
	/// Counts.
	/// </param>
	public static void GetCPUInfo(IGambleBehavior gambleBehavior, int counts){

		// Same rule as InitSetting: null keeps the previously stored behavior, which is where
		// RandomUser later delivers the profiles.
		if (gambleBehavior != null) {
			GameManager.gambleBehavior = gambleBehavior;
		}

		// The count sizes the profile array RandomUser builds, so it must be stored before either
		// path below runs.
		cpu_Counts = counts;
		
		if(ZendeNex.HasNetwork())
		{
			// While this flag is set, PopupMessage does not show pop-ups and calls its listener
			// back with 0 instead; RandomUser clears the flag once the profiles are delivered.
			isQuering = true;
			// The reply arrives later through the string-named method onRandomUserQuery on this
			// object, which passes the success flag to RandomUser; the three error codes listed
			// are sent along with the request.
			ZendeNexGamble.QueryRandomUser(gameManager_Obj.GetComponent<GameManager>(), gameManager_Obj, "onRandomUserQuery", new int[]{ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING});
		}
		else
		{
			// Without a network the fallback names from the text table are used at once, so
			// CPUInfo is called before this method returns.
			RandomUser(false);
		}
	}

	/// <summary>
	/// Gets the player profile.
	/// </summary>
	/// <returns>The player profile.</returns>
	public static CPUProfile GetPlayerProfile(){
		// Builds a snapshot from playerProfileTransform, which is only set in the
		// LoadingAvatarFrames boot step, so calling this before boot reaches that step fails on a
		// null transform.
		CPUProfile player_Profile = new CPUProfile ();
		player_Profile.profile = playerProfileTransform.gameObject;
		player_Profile.name = gameSave.PlayerName;
		player_Profile.profileSprite = playerProfileTransform.GetComponent<SpriteRenderer> ().sprite.texture;
		player_Profile.frameTextures = new Texture[]{
			playerProfileTransform.FindChild("front_Frame").GetComponent<SpriteRenderer>().sprite.texture,
			playerProfileTransform.FindChild("front_Frame").GetComponent<SpriteRenderer>().sprite.texture
		};
		
		// Colours and materials are ordered back frame first, then front frame, the same order
		// RandomUser uses for CPU profiles.
		player_Profile.frameColors = new Color[]{
			playerProfileTransform.FindChild("back_Frame").GetComponent<SpriteRenderer>().color,
			playerProfileTransform.FindChild("front_Frame").GetComponent<SpriteRenderer>().color
		};
		player_Profile.frameMaterials = new Material[]{
			playerProfileTransform.FindChild("back_Frame").GetComponent<SpriteRenderer>().sharedMaterial,
			playerProfileTransform.FindChild("front_Frame").GetComponent<SpriteRenderer>().sharedMaterial
		};
		// The profile level is the player's title level, the same value RandomUser centres CPU
		// levels around.
		player_Profile.level = (int)gameSave.CurrentTitleLevel;
		return player_Profile;
	}

	/// <summary>
	/// Gets the level info.
	/// </summary>
	/// <returns>The level info.</returns>
	public static LevelInfo[] GetLevelInfo(){
		// Fills the shared static levelInfo array in place and returns that same array, so every
		// caller holds the latest values; blocks Level_1 to Level_10 are read from the Level table
		// by position.
		for(int i=0; i<levelInfo.Length; i++){
			// Levels 1 to 4 keep the defaults here: always playable and grade 1. Only levels 5 to
			// 10 depend on an unlock flag in the save.
			bool canPlay = true;
			int gradeIndex = 1;


			// Grade mapping by level number: 5 gives 2, 6 gives 3, 7 gives 4, 8 gives 5, 9 gives 7
			// and 10 gives 9.
			switch(i+1){
			case 5: canPlay = gameSave.Level_5_Unlocked; gradeIndex = 2; break;
			case 6: canPlay = gameSave.Level_6_Unlocked; gradeIndex = 3; break;
			case 7: canPlay = gameSave.Level_7_Unlocked; gradeIndex = 4; break;
			case 8: canPlay = gameSave.Level_8_Unlocked; gradeIndex = 5; break;
			case 9: canPlay = gameSave.Level_9_Unlocked; gradeIndex = 7; break;
			case 10: canPlay = gameSave.Level_10_Unlocked; gradeIndex = 9; break;
			}

			// Parsed with the invariant culture so a '.' decimal point in the text data reads the
			// same on every device locale.
			float commision = float.Parse(TextString(LEVEL, "Level_"+(i+1),"Commision"), System.Globalization.CultureInfo.InvariantCulture);

			// Any nonzero removeCommision value in the save zeroes the commission;
			// OtherPuchaseCheck sets that field back to 0 once its stored time has passed.
			if(gameSave.removeCommision != 0){
				commision = 0;
			}

			// The second argument is Condition divided by 500 with long division, e.g. a Condition
			// of 1,000,000 gives 2,000 and 1,250 gives 2; the third is the raw Condition. These
			// integer parses use the current culture, unlike the commission.
			levelInfo[i] = new LevelInfo(
				i+1,
				long.Parse(TextString(LEVEL, "Level_"+(i+1),"Condition"))/ 500,
				long.Parse(TextString(LEVEL, "Level_"+(i+1),"Condition")),
				commision,
				int.Parse(TextString(LEVEL, "Level_"+(i+1),"IsLimited")),
				canPlay,
				gradeIndex
				);
		}
		return levelInfo;
	}

	/// <summary>
	/// Gets the current level.
	/// </summary>
	/// <returns>The current level.</returns>
	public static int GetCurrentLevel(){
		return currentLevel;
	}

	/// <summary>
	/// Gets the currency.
	/// </summary>
	/// <returns>The currency.</returns>
	public static long GetCurrency(){
		return (long)gameSave.Currency;
	}

	/// <summary>
	/// Sets the currency.
	/// </summary>
	/// <param name='currency'>
	/// Currency.
	/// </param>
	public static void SetCurrency(long currency){

        // Only the upper bound is enforced here; AddCurrency, used by CoinUpdate, also floors the
        // total at zero.
        if (currency > limit)
        {
            currency = limit;
        }

		gameSave.Currency = currency;

		// The score goes to the leaderboard only while signed in to the platform; CurrencyUpdate
		// then pushes the new total as text to the service either way.
		if (ZendeNex.IsLoginPlatform ()) {
			ZendeNex.ReportScore ((long)gameSave.Currency, leaderboard);
		}
		CurrencyUpdate();
	}

	/// <summary>
	/// Gets the current title bonus.
	/// </summary>
	/// <returns>The current title bonus.</returns>
	public static float GetCurrentTitleBonus(){
		// Reads the Effect entry of the current title's block, e.g. Title_3 when CurrentTitle is
		// 3, parsed with the invariant culture.
		return float.Parse(TextString(TITLE, "Title_"+gameSave.CurrentTitle, "Effect"), System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Reports the history.
	/// </summary>
	/// <param name='didWin'>
	/// If set to <c>true</c> did win.
	/// </param>
	/// <param name='result'>
	/// If set to <c>true</c> result.
	/// </param>
	public static void ReportHistory(bool didWin, long result){

		// Losses are stored as negative results, so a lost 5,000 is written as -5,000 and
		// GetHistoryInfo reads it back with its sign.
		if (!didWin) {
			result *= -1;
		}

		// GetTimestamp turns the local time into whole seconds since the Unix epoch, the same
		// format the save uses for its timed boosts.
		DateTime temp_DateTime = System.DateTime.Now;
		long temp_Value = GetTimestamp (temp_DateTime);
		GameHistory temp_GameHistory = new GameHistory (temp_Value, didWin, result);

		// Each game is stored as one JSON string with the keys Date, DidWin (as text) and Result;
		// GetHistoryInfo and the LoadingHistory boot step decode these same keys.
		Hashtable temp_Entry = new Hashtable ();
		temp_Entry.Add ("Date", temp_GameHistory.Date);
		temp_Entry.Add ("DidWin", temp_GameHistory.DidWin.ToString());
		temp_Entry.Add ("Result", temp_GameHistory.Result);
		string tempString = JSON.JsonEncode (temp_Entry);

		// historyCounts is the number of filled slots, capped at 50; historyIndex is a 1-based
		// write position that wraps from 50 back to 1, so the 51st game overwrites the oldest
		// entry in slot 0.
		gameSave.historyCounts ++;
		gameSave.historyIndex ++;

		if (gameSave.historyCounts > 50) {
			gameSave.historyCounts = 50;
		}
		if (gameSave.historyIndex > 50) {
			gameSave.historyIndex = 1;
		}

		// The slot index is historyIndex - 1, e.g. right after the wrap historyIndex 1 writes
		// gameHistory[0].
		gameSave.gameHistory [gameSave.historyIndex - 1] = tempString;

		// historyData is rebuilt from every stored slot in array order, not newest first; null
		// slots and entries that decode to null are skipped.
		historyData = new List<Hashtable>();

		for (int i = 0; i < gameSave.gameHistory.Length; i++) {
			
			if(gameSave.gameHistory[i] != null){
				
				Hashtable table = (Hashtable)JSON.JsonDecode(gameSave.gameHistory[i]);
				
				if(table != null){
					historyData.Add(table);
				}
			}
		}

		// The win rate is pushed after each game; it reads the Achievement counters that
		// ReportProgress changes, not this history.
		WinRateUpdate ();
	}

	/// <summary>
	/// Reports the progress.
	/// </summary>
	/// <param name='achievement'>
	/// Achievement.
	/// </param>
	/// <param name='value'>
	/// Value.
	/// </param>
	public static void ReportProgress(Achievement achievement, long value){
		// Counters take the value through ConvertInt, which gives 0 for anything outside the int
		// range, so such a report changes nothing in those cases; only Coins adds the raw long.
		int exp = 0;
		int temp_Value = ConvertInt(value);
		switch (achievement) {
		case Achievement.Played:
			gameSave.Daily_Played += temp_Value;
			gameSave.Achievement_Played += temp_Value;
			// Title experience only grows below level 99: 1 point per game, or 2 while the save's
			// expDoubleTime field is nonzero.
			if(gameSave.CurrentTitleLevel < 99){
				if(gameSave.expDoubleTime == 0){
					exp = 1;
				}
				else{
					exp = 2;
				}
				gameSave.CurrentTitleLevelExp += exp;
				// The threshold is the EXP entry of the next level and the accumulated exp is
				// never reduced, so thresholds act as running totals and at most one level is
				// gained per call; e.g. exp 9 plus 1 against a TitleLevel_4 EXP of 10 moves level
				// 3 to 4.
				if(gameSave.CurrentTitleLevelExp >= int.Parse(TextString( TITLELEVEL,"TitleLevel_"+(gameSave.CurrentTitleLevel+1),"EXP"))){
					gameSave.CurrentTitleLevel ++;
				}
			}
			// Every milestone already reached is reported again on each game, e.g. with 120 games
			// played the first four achievement IDs are sent every time.
			if(ZendeNex.IsLoginPlatform ()){
				if(gameSave.Achievement_Played >= 1){ ZendeNex.ReportProgress(Achievement_1); }
				if(gameSave.Achievement_Played >= 10){ ZendeNex.ReportProgress(Achievement_2); }
				if(gameSave.Achievement_Played >= 50){ ZendeNex.ReportProgress(Achievement_3); }
				if(gameSave.Achievement_Played >= 100){ ZendeNex.ReportProgress(Achievement_4); }
				if(gameSave.Achievement_Played >= 500){ ZendeNex.ReportProgress(Achievement_5); }
				if(gameSave.Achievement_Played >= 1000){ ZendeNex.ReportProgress(Achievement_6); }
				if(gameSave.Achievement_Played >= 5000){ ZendeNex.ReportProgress(Achievement_7); }
				if(gameSave.Achievement_Played >= 10000){ ZendeNex.ReportProgress(Achievement_8); }
			}
			break;
			
		case Achievement.Wins:
			gameSave.Daily_Win += temp_Value;
			gameSave.Achievement_Win += temp_Value;
			
			// Wins also give exp; a game reported under both Played and Wins adds exp in each of
			// the two calls.
			exp = gameSave.expDoubleTime == 0 ? 1 : 2;
			
			if(gameSave.CurrentTitleLevel < 99){
				gameSave.CurrentTitleLevelExp += exp;
				if(gameSave.CurrentTitleLevelExp >= int.Parse(TextString( TITLELEVEL,"TitleLevel_"+(gameSave.CurrentTitleLevel+1),"EXP"))){
					gameSave.CurrentTitleLevel ++;
				}
			}
			break;
			
		// Losses and raises only update their daily and total counters and give no exp.
		case Achievement.Loses:
			gameSave.Daily_Lost += temp_Value;
			gameSave.Achievement_Lost += temp_Value;
			break;
			
		case Achievement.Raised:
			gameSave.Daily_Add += temp_Value;
			gameSave.Achievement_Add += temp_Value;
			break;
			
		// The raw long is used here so large coin amounts are not turned into 0 by ConvertInt; a
		// negative value lowers both totals.
		case Achievement.Coins:
			gameSave.Daily_Coin += value;
			gameSave.Achievement_Coin += value;
			break;
		case Achievement.Shares:
			
			gameSave.Daily_Share += temp_Value;
			gameSave.Achievement_Share += temp_Value;
			break;
		// Hand-type and play-style counters only keep a lifetime total; they have no daily
		// counterpart.
		case Achievement.Pair:
			gameSave.Achievement_Pair += temp_Value;
			break;
		case Achievement.TwoPair:
			gameSave.Achievement_TwoPair += temp_Value;
			break;
		case Achievement.ThreeOfAKind:
			gameSave.Achievement_ThreeOfAKind += temp_Value;
			break;
		case Achievement.Straight:
			gameSave.Achievement_Straight += temp_Value;
			break;
		case Achievement.FullHouse:
			gameSave.Achievement_FullHouse += temp_Value;
			break;
		case Achievement.Flush:
			gameSave.Achievement_Flush += temp_Value;
			break;
		case Achievement.FourOfAKind:
			gameSave.Achievement_FourOfAKind += temp_Value;
			break;
		case Achievement.StraightFlush:
			gameSave.Achievement_StraightFlush += temp_Value;
			break;
		case Achievement.RoyalStraightFlush:
			gameSave.Achievement_RoyalStraightFlush += temp_Value;
			break;
		case Achievement.KnockOuts:
			gameSave.Achievement_KnockOuts += temp_Value;
			break;
		case Achievement.AllIn:
			gameSave.Achievement_AllIn += temp_Value;
			break;
		case Achievement.Folded:
			gameSave.Achievement_Folded += temp_Value;
			break;
		}
	}

	#region Achievement
	/// <summary>
	/// Achievement IDs sent by ReportProgress for the played-count milestones 1, 10, 50, 100, 500,
	/// 1000, 5000 and 10000, in that order.
	/// </summary>
	private const string Achievement_1 = "ACHIEVEMENT_ID_1";
	private const string Achievement_2 = "ACHIEVEMENT_ID_2";
	private const string Achievement_3 = "ACHIEVEMENT_ID_3";
	private const string Achievement_4 = "ACHIEVEMENT_ID_4";
	private const string Achievement_5 = "ACHIEVEMENT_ID_5";
	private const string Achievement_6 = "ACHIEVEMENT_ID_6";
	private const string Achievement_7 = "ACHIEVEMENT_ID_7";
	private const string Achievement_8 = "ACHIEVEMENT_ID_8";
	/// <summary>
	/// Leaderboard ID that SetCurrency reports the coin total under.
	/// </summary>
	private const string leaderboard = "LEADERBOARD_ID";
	#endregion
    #endregion

    #region IAP

	/// <summary>
	/// Store product IDs for the five diamond packs; PurchaseCheck picks one by
	/// gameSave.lastPurchase, and onQueryItems and onPurchaseItem match replies against these
	/// strings.
	/// </summary>
	public const string IAB_ITEM_PILE = "com.zendenexgame.texaspokerbeta.product.gem.pile";
	public const string IAB_ITEM_POUCH = "com.zendenexgame.texaspokerbeta.product.gem.pouch";
	public const string IAB_ITEM_BAG = "com.zendenexgame.texaspokerbeta.product.gem.bag";
	public const string IAB_ITEM_BOX = "com.zendenexgame.texaspokerbeta.product.gem.box";
	public const string IAB_ITEM_CRATE = "com.zendenexgame.texaspokerbeta.product.gem.crate";
	
	/// <summary>
	/// Subscription product ID matched in onQuerySubscription and onSubscribeItem, and queried
	/// again when the stored VIP time runs out.
	/// </summary>
	public const string IAB_SUBSCRIPTION = "com.zendenexgame.texaspokerbeta.product.vip";
	
	/// <summary>
	/// The pile.
	/// </summary>
	public const int pile = 200;
	/// <summary>
	/// The pouch.
	/// </summary>
	public const int pouch = 650;
	/// <summary>
	/// The bag.
	/// </summary>
	public const int bag = 3125;
	/// <summary>
	/// The box.
	/// </summary>
	public const int box = 8140;
	/// <summary>
	/// The crate.
	/// </summary>
	public const int crate = 20375;
	
	#endregion
	
    #region CONSTANT DECLARATION

    /// <summary>
    /// Current Texts.
    /// </summary>
    public const string BTN_TEXT_SUBMIT = "Submit";
    /// <summary>
    /// Button label keys passed as string arrays to the pop-up manager.
    /// </summary>
    public const string BTN_TEXT_YES = "Yes";
    public const string BTN_TEXT_NO = "No";
    public const string BTN_TEXT_RETRY = "Retry";
    public const string BTN_TEXT_CLOSE = "Close";
    public const string BTN_TEXT_UPDATE = "Update";
    public const string BTN_TEXT_NEXTTIME = "NextTime";
    public const string BTN_TEXT_GOLOOK = "GoLook";
    public const string BTN_TEXT_RETURN = "Return";
    public const string BTN_TEXT_LEAVEGAME = "LeaveGame";
    /// <summary>
    /// Top-level table names in the decoded InGameText data; TextString and TextStringParentCount
    /// take one of these as their first argument.
    /// </summary>
    public const string QUEST = "Quest";
    public const string MESSAGE = "Message";
    public const string CPU = "CPU";
    public const string TITLELEVEL = "TitleLevel";
    public const string DIAMOND = "Diamond";
	public const string COIN = "Coin";
	public const string LEVEL = "Level";
	public const string ACHIEVEMENT = "Achievement";
	public const string TITLE = "Title";
	public const string NOTIFICATION = "Notification";
	public const string SETTING = "Setting";
	public const string OTHERS = "Others";
	public const string DAILY = "Daily";
	public const string SHOP = "Shop";
	public const string BUTTONS = "Buttons";
	public const string COINUPGRADE = "CoinUpgrade";

	/// <summary>
	/// Message keys read under the Message table with the language code as the last key, e.g.
	/// TextString(MESSAGE, TEXT_NOTICE_QUIT, language_Type).
	/// </summary>
	public const string TEXT_NOTICE_QUIT = "TEXT_NOTICE_QUIT";
	public const string TEXT_NOTICE_REWARD_DIAMOND = "TEXT_NOTICE_REWARD_DIAMOND";
	public const string TEXT_NOTICE_PURCHASESUCCESS = "TEXT_NOTICE_PURCHASESUCCESS";
	public const string TEXT_NOTICE_GEM = "TEXT_NOTICE_GEM";
	public const string TEXT_NOTICE_NAMECHANGESUCCESS = "TEXT_NOTICE_NAMECHANGESUCCESS";
	public const string TEXT_NOTICE_NOVICE = "TEXT_NOTICE_NOVICE";
	public const string TEXT_NOTICE_FIRSTNOVICE = "TEXT_NOTICE_FIRSTNOVICE";
	public const string TEXT_NOTICE_UNLOCK = "TEXT_NOTICE_UNLOCK";
	public const string TEXT_NOTICE_COIN_UPGRADE = "TEXT_NOTICE_COIN_UPGRADE";
	public const string TEXT_NOTICE_DIAMOND_UPGRADE = "TEXT_NOTICE_DIAMOND_UPGRADE";
	public const string TEXT_NOTICE_REWARD_COIN = "TEXT_NOTICE_REWARD_COIN";
	public const string TEXT_NOTICE_EXCHANGE = "TEXT_NOTICE_EXCHANGE";
	public const string TEXT_NOTICE_ITEMS = "TEXT_NOTICE_ITEMS";
	public const string TEXT_NOTICE_DIAMOND_AVATARFRAME = "TEXT_NOTICE_DIAMOND_AVATARFRAME";
	public const string TEXT_NOTICE_COIN_AVATARFRAME = "TEXT_NOTICE_COIN_AVATARFRAME";
	public const string TEXT_NOTICE_NAMECHANGE = "TEXT_NOTICE_NAMECHANGE";
	public const string TEXT_NOTICE_FREENAMECHANGE = "TEXT_NOTICE_FREENAMECHANGE";
	public const string TEXT_NOTICE_PURCHASEFAILED = "TEXT_NOTICE_PURCHASEFAILED";
	public const string TEXT_NOTICE_COINUPGRADE = "TEXT_NOTICE_COINUPGRADE";
	public const string TEXT_NOTICE_COINUPGRADE_SUCCESS = "TEXT_NOTICE_COINUPGRADE_SUCCESS";
	public const string TEXT_NOTICE_TUTORIAL = "TEXT_NOTICE_TUTORIAL";

	/// <summary>
	/// Error keys shown when a screen's network query can't be sent or its callback reports
	/// failure.
	/// </summary>
	public const string TEXT_ERROR_FRIEND = "TEXT_ERROR_FRIEND";
	public const string TEXT_ERROR_LEADERBOARD = "TEXT_ERROR_LEADERBOARD";
	public const string TEXT_ERROR_SIGNIN = "TEXT_ERROR_SIGNIN";
	public const string TEXT_ERROR_CHEST = "TEXT_ERROR_CHEST";
	public const string TEXT_ERROR_NAMECHANGE = "TEXT_ERROR_NAMECHANGE";
	public const string TEXT_ERROR_SAMENAME = "TEXT_ERROR_SAMENAME";
	public const string TEXT_ERROR_NAMECHANGEFAILED = "TEXT_ERROR_NAMECHANGEFAILED";
	public const string TEXT_ERROR_COIN_DIAMOND = "TEXT_ERROR_COIN_DIAMOND";
	public const string TEXT_ERROR_DIAMOND = "TEXT_ERROR_DIAMOND";
	public const string TEXT_ERROR_COIN = "TEXT_ERROR_COIN";
	public const string TEXT_ERROR_NAMECHANGESAME = "TEXT_ERROR_NAMECHANGESAME";
	public const string TEXT_ERROR_COINUPGRADE = "TEXT_ERROR_COINUPGRADE";
	public const string TEXT_ERROR_LEVELCOIN = "TEXT_ERROR_LEVELCOIN";
	public const string TEXT_ERROR_ERROR = "TEXT_ERROR_ERROR";

	/// <summary>
	/// Gameplay prompts; GameOverCheck picks between TOOMUCH, AGAINADD and AGAIN.
	/// </summary>
	public const string TEXT_GAMEPLAY_NOTENOUGHMONEY = "TEXT_GAMEPLAY_NOTENOUGHMONEY";
	public const string TEXT_GAMEPLAY_NOVICETOOMUCH = "TEXT_GAMEPLAY_NOVICETOOMUCH";
	public const string TEXT_GAMEPLAY_CPUBANKCRUPT = "TEXT_GAMEPLAY_CPUBANKCRUPT";
	public const string TEXT_GAMEPLAY_TOOMUCH = "TEXT_GAMEPLAY_TOOMUCH";
	public const string TEXT_GAMEPLAY_ADD = "TEXT_GAMEPLAY_ADD";
	public const string TEXT_GAMEPLAY_AGAIN = "TEXT_GAMEPLAY_AGAIN";
	public const string TEXT_GAMEPLAY_AGAINBANKCRUPT = "TEXT_GAMEPLAY_AGAINBANKCRUPT";
	public const string TEXT_GAMEPLAY_NOVICENOTENOUGH = "TEXT_GAMEPLAY_NOVICENOTENOUGH";
	public const string TEXT_GAMEPLAY_CPUBANKCRUPTS = "TEXT_GAMEPLAY_CPUBANKCRUPTS";
	public const string TEXT_GAMEPLAY_AGAINNOW = "TEXT_GAMEPLAY_AGAINNOW";
	public const string TEXT_GAMEPLAY_AGAINADDNOW = "TEXT_GAMEPLAY_AGAINADDNOW";
	public const string TEXT_GAMEPLAY_LEAVE = "TEXT_GAMEPLAY_LEAVE";
	public const string TEXT_GAMEPLAY_AGAINADD = "TEXT_GAMEPLAY_AGAINADD";
	#endregion

	#region PUBLIC VARIABLE DECLARATION
	/// <summary>
	/// Static game object of the root
	/// </summary>
	public static GameObject root_Obj;

	/// <summary>
	/// Static game object of the game manager
	/// </summary>
	public static GameObject gameManager_Obj;

	/// <summary>
	/// Static menu manager
	/// </summary>
	public static MenuManager menu_Manager;

	/// <summary>
	/// Static sign in manager
	/// </summary>
	public static SignInManager signIn_Manager;

	/// <summary>
	/// Static quest, achievement manager
	/// </summary>
	public static QuestAchievementManager questAchievement_Manager;

	/// <summary>
	/// Static daily manager
	/// </summary>
	public static DailyManager daily_Manager;

	/// <summary>
	/// Static leaderboards manager
	/// </summary>
	public static LeaderboardsManager leaderboards_Manager;

	/// <summary>
	/// Static titles manager
	/// </summary>
	public static TitlesManager titles_Manager;

	/// <summary>
	/// Static level manager
	/// </summary>
	public static LevelManager level_Manager;

	/// <summary>
	/// Static history manager
	/// </summary>
	public static HistoryManager history_Manager;

	/// <summary>
	/// Static chest manager
	/// </summary>
	public static ChestManager chest_Manager;

	/// <summary>
	/// Static friend manager
	/// </summary>
	public static FriendManager friend_Manager;

	/// <summary>
	/// Static rename manager
	/// </summary>
	public static RenameManager rename_Manager;

	/// <summary>
	/// Static setting manager
	/// </summary>
	public static SettingManager setting_Manager;

	/// <summary>
	/// Static pop up
	/// </summary>
	public static PopUpMessage popUp_Manager;

	/// <summary>
	/// Static purchase manager
	/// </summary>
	public static PurchaseManager purchase_Manager;

	/// <summary>
	/// Static personal info manager
	/// </summary>
	public static PersonalInfoManager personalInfo_Manager;

	/// <summary>
	/// Static touch manager
	/// </summary>
	public static TouchManager touch_Manager;

	/// <summary>
	/// Static Game Manager
	/// </summary>
	public static GameManager game_Manager;

	/// <summary>
	/// Dealer sprite of the game scene
	/// </summary>
	public SpriteRenderer dealer_Sprite;

	#region DEBUG VARIABLES
	/// <summary>
	/// Indicates the current debugging scene.
	/// </summary>
	CurrentScene debugScene;

	/// <summary>
	/// Indicates the current debugging state.
	/// </summary>
	State debugState;
	#endregion

	/// <summary>
	/// The CPU counts.
	/// </summary>
	public static int cpu_Counts = 6;

	/// <summary>
	/// Whether a random user query is in progress.
	/// </summary>
	public static bool isQuering = false;

	/// <summary>
	/// The level info.
	/// </summary>
	public static LevelInfo[] levelInfo = new LevelInfo[10];

	/// <summary>
	/// The current page.
	/// </summary>
	public static Page currentDailyPage;

	/// <summary>
	/// The current page.
	/// </summary>
	public static Page currentPage;

	/// <summary>
	/// The current purchase page.
	/// </summary>
	public static Page currentPurchasePage;

	/// <summary>
	/// The current upgrade page.
	/// </summary>
	public static Page currentUpgradePage;

	/// <summary>
	/// The currency_ multiplier of million.
	/// </summary>
	public const long currency_Mil = 1000000;

	/// <summary>
	/// The currency_ multiplier of bil.
	/// </summary>
	public const long currency_Bil = 1000000000;

	/// <summary>
	/// The currency_ multiplier of trillion.
	/// </summary>
	public const long currency_T = 1000000000000; 

	/// <summary>
	/// The currency_ multiplier of tril.
	/// </summary>
	public const long currency_Tri = 1000000000000000; 

	/// <summary>
	/// The limit.
	/// </summary>
	public const long limit = 99999999999999999;
	
	/// <summary>
	/// The current scene of the game.
	/// </summary>
	public static CurrentScene currentScene = CurrentScene.Init;

	/// <summary>
	/// The destination scene of the game.
	/// </summary>
	public static CurrentScene destinationScene;

	/// <summary>
	/// The source scene of the game.
	/// </summary>
	public static CurrentScene fromScene;

	/// <summary>
	/// The scene state of the game.
	/// </summary>
	public static State sceneState = State.Initialization;

	#region SOURCE CODE INITIALIZATION VARIABLES
	/// <summary>
	/// The menu_ manager of source Code.
	/// </summary>
	public MenuManager menuManager;

	/// <summary>
	/// The sign in_ manager of source Code.
	/// </summary>
	public SignInManager signInManager;

	/// <summary>
	/// The quest achievement_ manager of source Code.
	/// </summary>
	public QuestAchievementManager questAchievementManager;

	/// <summary>
	/// The daily manager of source Code.
	/// </summary>
	public DailyManager dailyManager;

	/// <summary>
	/// The leaderboards_ manager of source Code.
	/// </summary>
	public LeaderboardsManager leaderboardsManager;

	/// <summary>
	/// The titles_ manager of source Code.
	/// </summary>
	public TitlesManager titlesManager;

	/// <summary>
	/// The level_ manager of source Code.
	/// </summary>
	public LevelManager levelManager;

	/// <summary>
	/// The purchase_ manager of source Code.
	/// </summary>
	public PurchaseManager purchaseManager;

	/// <summary>
	/// The history_ manager of source Code.
	/// </summary>
	public HistoryManager historyManager;

	/// <summary>
	/// The chest_ manager of source Code.
	/// </summary>
	public ChestManager chestManager;

	/// <summary>
	/// The setting_ manager of source Code.
	/// </summary>
	public SettingManager settingManager;

	/// <summary>
	/// The friend_ manager of source Code.
	/// </summary>
	public FriendManager friendManager;

	/// <summary>
	/// The rename_ manager of source Code.
	/// </summary>
	public RenameManager renameManager;

	/// <summary>
	/// The pop_up_ manager of source Code.
	/// </summary>
	public PopUpMessage popUpMessageManager;

	/// <summary>
	/// The personal info_ manager of source Code.
	/// </summary>
	public PersonalInfoManager personalInfoManager;

	/// <summary>
	/// The touch_ manager of source Code.
	/// </summary>
	public TouchManager touchManager;
	#endregion

	/// <summary>
	/// The is first time bool
	/// </summary>
	public static bool firstBootUp = false;

	/// <summary>
	/// The has played.
	/// </summary>
	public static bool hasPlayed = false;

	/// <summary>
	/// The hasbootuped, bootuped bool
	/// </summary>
	private bool bootupComplete = false;

	#region Variables Reading from SaveTable

    /// <summary>
    /// The name of the default .
    /// </summary>
    private const string defaultName = "Player";

    /// <summary>
    /// The game save.
    /// </summary>
    public static GameSave gameSave;

	/// <summary>
	/// The save table.
	/// </summary>
	public static Hashtable saveTable;

	/// <summary>
	/// The path of the in-game text resource.
	/// </summary>
	private string TEXT_MESSAGE_PATH = "Data/InGameText";

	/// <summary>
	/// Gets or sets the language_ type.
	/// </summary>
	/// <value>The language_ type.</value>
	public static string language_Type;

	/// <summary>
	/// The current level.
	/// </summary>
	public static int currentLevel;

	/// <summary>
	/// The is signed in today.
	/// </summary>
	public static bool isSignedInToday = false;

	/// <summary>
	/// The sign in day.
	/// </summary>
	public static long signInDay;

	/// <summary>
	/// The  currency_ type.
	/// </summary>
	public static long currency_Type = 0;

	/// <summary>
	/// The is V.
	/// </summary>
	public static bool isVIP = false;

    #endregion

	#region MISSION WALL

	/// <summary>
	/// The rewards.
	/// </summary>
	public static int rewardCounts;

	/// <summary>
	/// The has mission walled.
	/// </summary>
	public static bool wentToMissionWall = false;

	#endregion

	#region History
	/// <summary>
	/// The history data.
	/// </summary>
	public static List<Hashtable>historyData;
	#endregion

    /// <summary>
    /// The timer.
    /// </summary>
    public float timer;

	/// <summary>
	/// The material_1 of the icon frame.
	/// </summary>
	public static Material basicFrame_Material_1;

	/// <summary>
	/// The material_2 of the icon frame.
	/// </summary>
	public static Material basicFrame_Material_2;

	/// <summary>
	/// The material of the special icon frame.
	/// </summary>
	public static Material specialFrame_Materials;

	#region Audio Variables
	/// <summary>
	/// The is setting active.
	/// </summary>
	public static bool isSettingActive = false;

	/// <summary>
	/// The music_ volume.
	/// </summary>
	public static float musicVolume;

	/// <summary>
	/// The effect_ volume.
	/// </summary>
	public static float effectVolume;

	/// <summary>
	/// The effect_ clips.
	/// </summary>
	public AudioClip[] effectClips;

	/// <summary>
	/// The menu_ audio player.
	/// </summary>
	public AudioSource menu_AudioPlayer;

	/// <summary>
	/// The music_ audio player.
	/// </summary>
	public AudioSource[] music_AudioPlayers;

	/// <summary>
	/// The effect_ audio players.
	/// </summary>
	public AudioSource[] effect_AudioPlayers;
	#endregion

	/// <summary>
	/// The  exp double time.
	/// </summary>
	public static DateTime expDoubleTime;

	/// <summary>
	/// The  remove commision.
	/// </summary>
	public static DateTime removeCommision;

	/// <summary>
	/// The  remove ads.
	/// </summary>
	public static DateTime removeAds;

	/// <summary>
	/// The buy time.
	/// </summary>
	public static DateTime buyTime;

	/// <summary>
	/// The is VIP time.
	/// </summary>
	public static DateTime vipDateTime;

	/// <summary>
	/// The exp double time span.
	/// </summary>
	public static TimeSpan expDoubleTimeSpan;

	/// <summary>
	/// The remove commision span.
	/// </summary>
	public static TimeSpan removeCommisionSpan;

	/// <summary>
	/// The remove ads span.
	/// </summary>
	public static TimeSpan removeAdsSpan;

	/// <summary>
	/// The VIP span.
	/// </summary>
	public static TimeSpan vipSpan;

	#region Profile Variables
	/// <summary>
	/// The profile sprite.
	/// </summary>
	public SpriteRenderer profileSprite;

	/// <summary>
	/// The self player texture.
	/// </summary>
	public static Texture2D selfTexture;

	/// <summary>
	/// The original texture.
	/// </summary>
	public static Texture2D originalTexture;

	/// <summary>
	/// The player profile_ transform.
	/// </summary>
	public static Transform playerProfileTransform;

	/// <summary>
	/// The type of the texture.
	/// </summary>
	private string textureType;
	#endregion

	/// <summary>
	/// HideInInspector only hides these fields in the editor; they stay public and serialized, so
	/// the references set in the scene still load.
	/// </summary>
	[HideInInspector]
	/// <summary>
	/// The menu_ materials.
	/// </summary>
	public Material menu_Material;

	/// <summary>
	/// The scene materials start without a main texture; each scene's Initialization state fills
	/// one through LoadTextures and DestroyTextures clears them before gameplay.
	/// </summary>
	[HideInInspector]
	/// <summary>
	/// The chest_ materials.
	/// </summary>
	public Material chest_Material;

	[HideInInspector]
	/// <summary>
	/// The friend_ materials.
	/// </summary>
	public Material friend_Material;

	[HideInInspector]
	/// <summary>
	/// The leaderboards_ materials.
	/// </summary>
	public Material leaderboards_Material;

	[HideInInspector]
	/// <summary>
	/// The level_ materials.
	/// </summary>
	public Material level_Material;

	[HideInInspector]
	/// <summary>
	/// The purchase_ materials.
	/// </summary>
	public Material purchase_Material;

	/// <summary>
	/// Shared by the Quest, Titles and Daily scenes, which all load the Q&amp;A&amp;Daily image set
	/// into it.
	/// </summary>
	[HideInInspector]
	/// <summary>
	/// The q adaily_ materials.
	/// </summary>
	public Material qadaily_Material;

	[HideInInspector]
	/// <summary>
	/// The sign in_ materials.
	/// </summary>
	public Material signIn_Material;

	/// <summary>
	/// Its sprite is built in GameInitialization from the bg_Hall image that matches textureType.
	/// </summary>
	[HideInInspector]
	/// <summary>
	/// The background_ renderer.
	/// </summary>
	public SpriteRenderer background;

	[HideInInspector]
	/// <summary>
	/// The background_ material.
	/// </summary>
	public Material backgroundMaterial;

	/// <summary>
	/// The coin sprites.
	/// </summary>
	public tk2dSprite[] coinSprites;
	
	/// <summary>
	/// The loading_ animation.
	/// </summary>
	public Animation loading_Anim;
	
	/// <summary>
	/// The resolution_ transforms.
	/// </summary>
	public Transform[] resolution_Transforms;

	/// <summary>
	/// The state of the loading.
	/// </summary>
	public static State loadingState;
		
	/// <summary>
	/// The main camera of the game.
	/// </summary>
	public GameObject mainCamera;

	/// <summary>
	/// The effect camera of the game.
	/// </summary>
	public GameObject effectCamera;

	[HideInInspector]
	/// <summary>
	/// The background_ object.
	/// </summary>
	public GameObject background_Obj;

    /// <summary>
    /// The pop Up message.
    /// </summary>
    public static String popUpMessage = null;

    /// <summary>
    /// The pop up message button counts.
    /// </summary>
    public static string[] popUpMessageButtonsCount;
	
	/// <summary>
	/// The pop up message listner.
	/// </summary>
	public GameObject popUpMessageListner;

	/// <summary>
	/// The pop up message call back.
	/// </summary>
	public string popUpMessageCallBack;

	/// <summary>
	/// The purchase I.
	/// </summary>
	public string purchaseID = null;

	#region PURCHASE VARIABLES
	/// <summary>
	/// The currency sign.
	/// </summary>
	public TextMesh[] currencySign;

	/// <summary>
	/// The pile price.
	/// </summary>
	public TextMesh pilePrice;

	/// <summary>
	/// The pouch price.
	/// </summary>
	public TextMesh pouchPrice;

	/// <summary>
	/// The bag price.
	/// </summary>
	public TextMesh bagPrice;

	/// <summary>
	/// The box price.
	/// </summary>
	public TextMesh boxPrice;

	/// <summary>
	/// The crate price.
	/// </summary>
	public TextMesh cratePrice;
	#endregion

	/// <summary>
	/// The scale.
	/// </summary>
	public static float scale;
	
	/// <summary>
	/// Set when a subscription attempt fails, so the next onQuerySubscription reply shows a result
	/// pop-up and clears the flag.
	/// </summary>
	private bool isFromSubscribe = false;
	/// <summary>
	/// Gameplay-side receiver for settings, pop-ups and CPU info; replaced only when a non-null
	/// value is passed to InitSetting, GetCPUInfo or InitPopUpMessage, and kept otherwise.
	/// </summary>
	public static IGambleBehavior gambleBehavior;
	
	#region Method For Gamble Behavior
	/// <summary>
	/// Contract the gameplay side implements; in the code here this class calls only CPUInfo, from
	/// RandomUser.
	/// </summary>
	public interface IGambleBehavior {
		void SetMusicVolume(float volume);
		void SetSFXVolume(float volume);
		void SetSpeed(int speed);
		void SetLanguage(string language);
		void RequestReturnToLobby();
		void RequestReturnToGameplay();
		void PopUpButtonPressed(int index);
		/// <summary>
		/// Receives the cpu_Counts profiles built by RandomUser, after their pooled objects have
		/// been deactivated.
		/// </summary>
		void CPUInfo(CPUProfile[] cpuInfo);
	}
	#endregion

	#region Method for Achievement Manager
	
	/// <summary>
	/// Changes the avatar frame.
	/// </summary>
	/// <param name='profileSprite'>
	/// Profile sprite.
	/// </param>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public static void ChangeAvatarFrame(SpriteRenderer profileSprite, string id){

		// Three id forms are handled: an empty id, a special id starting with 'S' such as 'S7',
		// and a grade id such as '3_2' or '10_4'. The first two branches store a freshly decoded
		// sprite in PurchaseManager.avatarFrameSprite so later calls reuse it.
		if (string.IsNullOrEmpty (id)) {

			// Only the child named front_Frame stays, tinted white with the special material;
			// every other child is hidden.
			foreach(Transform child in profileSprite.transform){
				if(child.name == "front_Frame"){
					for(int i=0; i<PurchaseManager.avatarFrameSprite.Length; i++){
						if(id == PurchaseManager.avatarFrameSprite[i].id){
							if(PurchaseManager.avatarFrameSprite[i].sprite != null){
								child.GetComponent<SpriteRenderer>().sprite = PurchaseManager.avatarFrameSprite[i].sprite;
							}
							else{
								// Frame images are stored as TextAsset bytes; LoadImage decodes
								// them and resizes the 0x0 placeholder texture to the image's
								// size.
								TextAsset temp_Texture = Resources.Load("AvatarFrames/Frame_0") as TextAsset;
								Texture2D yourTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
								yourTexture.LoadImage(temp_Texture.bytes);
								// Apply with makeNoLongerReadable true uploads the pixels and
								// frees the CPU-side copy, so the texture can't be read back
								// afterwards.
								yourTexture.Apply(false, true);
								// Pivot at the centre and 100 pixels per unit.
								Sprite TempSprite = Sprite.Create(yourTexture, new Rect(0f,0f,yourTexture.width, yourTexture.height), new Vector2(0.5f, 0.5f), 100);
								child.GetComponent<SpriteRenderer>().sprite = TempSprite;
								PurchaseManager.avatarFrameSprite[i].sprite = TempSprite;
							}
						}
					}
					child.GetComponent<SpriteRenderer>().color = Color.white;
					child.GetComponent<SpriteRenderer>().material = specialFrame_Materials;
				}
				else{
					child.gameObject.SetActive(false);
				}
			}
		}
		else if(id[0] == 'S'){
			// Special frames use the same front-only layout as the empty-id case.
			foreach(Transform child in profileSprite.transform){
				if(child.name == "front_Frame"){
					for(int i=0; i<PurchaseManager.avatarFrameSprite.Length; i++){
						if(id == PurchaseManager.avatarFrameSprite[i].id){
							if(PurchaseManager.avatarFrameSprite[i].sprite != null){
								child.GetComponent<SpriteRenderer>().sprite = PurchaseManager.avatarFrameSprite[i].sprite;
							}
							else{
								TextAsset temp_Texture = null;
								// The one or two characters after 'S' name the resource, e.g. 'S7'
								// loads SpecialFrame_7 and 'S10' loads SpecialFrame_10.
								if(id.Length >= 3){
									temp_Texture = Resources.Load("AvatarFrames/SpecialFrame_"+id[1]+id[2]) as TextAsset;
								}
								else{
									temp_Texture = Resources.Load("AvatarFrames/SpecialFrame_"+id[1]) as TextAsset;
								}
								Texture2D yourTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
								yourTexture.LoadImage(temp_Texture.bytes);
								yourTexture.Apply(false,true);
								Sprite TempSprite = Sprite.Create(yourTexture, new Rect(0f,0f,yourTexture.width, yourTexture.height), new Vector2(0.5f, 0.5f), 100);
								child.GetComponent<SpriteRenderer>().sprite = TempSprite;
								PurchaseManager.avatarFrameSprite[i].sprite = TempSprite;
							}
						}
					}
					child.GetComponent<SpriteRenderer>().color = Color.white;
					child.GetComponent<SpriteRenderer>().material = specialFrame_Materials;
				}
				else{
					child.gameObject.SetActive(false);
				}
			}
		}
		else{
			Sprite newProfile_Sprite = new Sprite();
			string tempString = id;
			// The lookup key is the grade prefix: ids shorter than four characters keep one
			// character, e.g. '3_2' gives '3', and longer ids keep two, e.g. '10_4' gives '10'.
			if(tempString.Length < 4){
				tempString = tempString.Remove(1);
			}
			else{
				tempString = tempString.Remove(2);
			}

			for(int i=0; i< PurchaseManager.avatarFrameSprite.Length; i++){
				if(tempString == PurchaseManager.avatarFrameSprite[i].id){
					if(PurchaseManager.avatarFrameSprite[i].sprite != null){
						newProfile_Sprite = PurchaseManager.avatarFrameSprite[i].sprite;
					}
					else{
						TextAsset temp_Texture = null;
						// An id of four or more characters whose second character is '0' loads
						// Frame_ plus two characters, e.g. Frame_10; any other id loads Frame_
						// plus its first character, e.g. Frame_3 for '3_2'.
						if(id.Length >= 4 && id[1] == '0'){
							temp_Texture = Resources.Load("AvatarFrames/Frame_"+id[0]+id[1]) as TextAsset;
						}
						else{
							temp_Texture = Resources.Load("AvatarFrames/Frame_"+id[0]) as TextAsset;
						}

						Texture2D yourTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
						yourTexture.LoadImage(temp_Texture.bytes);
						yourTexture.Apply(false,true);
						newProfile_Sprite = Sprite.Create(yourTexture, new Rect(0f,0f,yourTexture.width, yourTexture.height), new Vector2(0.5f, 0.5f), 100);
					}
				}
			}

			// Grade frames reactivate every child, undoing the hiding done by the special
			// branches, and front and back get the same sprite.
			foreach(Transform child in profileSprite.transform){
				child.gameObject.SetActive(true);

				if(child.name == "front_Frame"){
					child.GetComponent<SpriteRenderer>().sprite = newProfile_Sprite;
					child.GetComponent<SpriteRenderer>().material = basicFrame_Material_1;
					//Set Color For Front
					switch(id[id.Length-1]){
					// The id's last character picks a colour pair: 1 silver, 2 gold, 3 blue, 4
					// pink, 5 red. Index 0 of each pair is the front colour and index 1 the back;
					// any other last character leaves the colour unchanged.
					case '1':
						child.GetComponent<SpriteRenderer>().color = PurchaseManager.silverColor[0];
						break;
					case '2':
						child.GetComponent<SpriteRenderer>().color = PurchaseManager.goldColor[0];
						break;
					case '3':
						child.GetComponent<SpriteRenderer>().color = PurchaseManager.blueColor[0];
						break;
					case '4':
						child.GetComponent<SpriteRenderer>().color = PurchaseManager.pinkColor[0];
						break;
					case '5':
						child.GetComponent<SpriteRenderer>().color = PurchaseManager.redColor[0];
						break;
					}
				}
				else{
					// Children other than the front use the second basic material and the back
					// colour of the same pair.
					child.GetComponent<SpriteRenderer>().sprite = newProfile_Sprite;
					child.GetComponent<SpriteRenderer>().material = basicFrame_Material_2;
					//Set Color For Back
					switch(id[id.Length-1]){
					case '1':
						child.GetComponent<SpriteRenderer>().color = PurchaseManager.silverColor[1];
						break;
					case '2':
						child.GetComponent<SpriteRenderer>().color = PurchaseManager.goldColor[1];
						break;
					case '3':
						child.GetComponent<SpriteRenderer>().color = PurchaseManager.blueColor[1];
						break;
					case '4':
						child.GetComponent<SpriteRenderer>().color = PurchaseManager.pinkColor[1];
						break;
					case '5':
						child.GetComponent<SpriteRenderer>().color = PurchaseManager.redColor[1];
						break;
					}
				}
			}
		}
	}
	#endregion

    #endregion

    #region GamblerBehavior

    /// <summary>
	/// Random the user.
	/// </summary>
	/// <param name='isSuccess'>
	/// If set to <c>true</c> is success.
	/// </param>
	public static void RandomUser(bool isSuccess) {
		// Starts empty so that a failed query and a short reply both fall back to the names in the
		// text table.
		ZendeNexGamble.Friend[] friends = new ZendeNexGamble.Friend[0];

		if (isSuccess) {
			friends = ZendeNexGamble.GetRandomUsers;
		}
		
		int randomUserCount = 0;
		int nameID = 0;
		int cpuLevel = 1;
		// One profile per seat; cpu_Counts is 6 unless GetCPUInfo stored another count.
		CPUProfile[] tempCPUProfiles = new CPUProfile[cpu_Counts];
		List<string> chinese_CPU = new List<string>();
		List<string> english_CPU = new List<string>();
		List<string> thai_CPU = new List<string>();
		List<string> malaysia_CPU = new List<string>();
		List<string> real_CPU = new List<string>();
		
		// Real user names are used only when the service returned at least ten; the player's own
		// name is left out.
		if (friends != null && friends.Length >= 10) {
			for (int i = 0; i < friends.Length; i++) {
				if (friends [i].name != gameSave.PlayerName) {
					real_CPU.Add (friends [i].name);
				}
			}
		}
		else {
			// Otherwise four fallback name lists are filled from the CPU_1 to CPU_4 columns in the
			// current language, one name per entry of the CPU table.
			for (int i = 0; i < TextStringParentCount(CPU); i++) {
				chinese_CPU.Add (TextString (CPU, "Name_" + (i + 1), "CPU_1_" + language_Type));
			}
			for (int i = 0; i < TextStringParentCount(CPU); i++) {
				english_CPU.Add (TextString (CPU, "Name_" + (i + 1), "CPU_2_" + language_Type));
			}
			for (int i = 0; i < TextStringParentCount(CPU); i++) {
				thai_CPU.Add (TextString (CPU, "Name_" + (i + 1), "CPU_3_" + language_Type));
			}
			for (int i = 0; i < TextStringParentCount(CPU); i++) {
				malaysia_CPU.Add (TextString (CPU, "Name_" + (i + 1), "CPU_4_" + language_Type));
			}
		}
		
		for (int i = 0; i < tempCPUProfiles.Length; i++) {

			tempCPUProfiles[i] = new CPUProfile();
			// Each seat's profile object is taken from the CardSpawner pool; it is deactivated at
			// the end of this loop body.
			Transform cpuProfile = PathologicalGames.PoolManager.Pools["CardSpawner"].Spawn("CPU_Profile");

			tempCPUProfiles[i].profile = cpuProfile.gameObject;

			// More than three remaining real names picks source 5; otherwise Random.Range(1, 5)
			// picks a fallback list from 1 to 4, since the int overload excludes its upper bound.
			if (real_CPU != null && real_CPU.Count > 3) {
				randomUserCount = 5;
			}
			else {
				randomUserCount = UnityEngine.Random.Range (1, 5);
			}
			
			switch (randomUserCount) {
			case 1:
				// Drawing a name and then removing it keeps two seats from sharing a name within
				// one call.
				nameID = UnityEngine.Random.Range (0, chinese_CPU.Count);
				tempCPUProfiles [i].name = chinese_CPU [nameID];
				chinese_CPU.Remove (tempCPUProfiles [i].name);
				// Fallback CPUs get a new sprite over originalTexture, the default profile picture
				// captured in GameInitialization.
				Sprite cpuProfileSprite = Sprite.Create(originalTexture, new Rect(0f, 0f, originalTexture.width, originalTexture.height), new Vector2(0.5f, 0.5f), 100);
				cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer> ().sprite = cpuProfileSprite;

				//Change Level & Avatar Frames
				int randomMinLevel = 0;
				// Levels are drawn near the player's title level with an exclusive upper bound:
				// title level 12 gives 7 to 16, and title level 3 gives 0 to 7.
				int randomMaxLevel = 0;
				if ((int)gameSave.CurrentTitleLevel > 5) {
					randomMinLevel = (int)gameSave.CurrentTitleLevel - 5;
					randomMaxLevel = (int)gameSave.CurrentTitleLevel + 5;
				}
				else {
					randomMinLevel = 0;
					randomMaxLevel = (int)gameSave.CurrentTitleLevel + 5;
				}
				
				int levelID = UnityEngine.Random.Range (randomMinLevel, randomMaxLevel);
				cpuLevel = levelID;
				cpuProfile.FindChild(LEVEL).GetComponent<TextMesh>().text = levelID.ToString ();
				
				// One draw in three picks a special frame from S1 to S10.
				int randomColor = UnityEngine.Random.Range (0, 3);
				string frameID = string.Empty;

				if (randomColor == 0) {
					frameID = "S" + UnityEngine.Random.Range (1, 11).ToString ();
				}
				else {
					// Otherwise the frame grade is level / 10 + 1 with a variant from 1 to 5, e.g.
					// level 23 can give '3_4'.
					string gradeNum = ((levelID / 10) + 1).ToString (); 
					frameID = gradeNum+"_" + UnityEngine.Random.Range (1, 6).ToString ();
				}
				
				// ChangeAvatarFrame sets the frame sprite, material and colours that are copied
				// into the profile after the switch.
				ChangeAvatarFrame (cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer> (), frameID);
				break;
				
			case 2:
				// Cases 2 to 4 repeat case 1, each drawing from a different fallback name list.
				nameID = UnityEngine.Random.Range (0, english_CPU.Count);
				tempCPUProfiles [i].name = english_CPU [nameID];
				english_CPU.Remove (tempCPUProfiles [i].name);
				
				cpuProfileSprite = Sprite.Create(originalTexture, new Rect(0f, 0f, originalTexture.width, originalTexture.height), new Vector2(0.5f, 0.5f), 100);
				cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer> ().sprite = cpuProfileSprite;

				//Change Level & Avatar Frames
				randomMinLevel = 0;
				randomMaxLevel = 0;
				if ((int)gameSave.CurrentTitleLevel > 5) {
					randomMinLevel = (int)gameSave.CurrentTitleLevel - 5;
					randomMaxLevel = (int)gameSave.CurrentTitleLevel + 5;
				}
				else {
					randomMinLevel = 0;
					randomMaxLevel = (int)gameSave.CurrentTitleLevel + 5;
				}
				
				levelID = UnityEngine.Random.Range (randomMinLevel, randomMaxLevel);
				cpuLevel = levelID;
				cpuProfile.FindChild(LEVEL).GetComponent<TextMesh>().text = levelID.ToString ();
				
				randomColor = UnityEngine.Random.Range (0, 3);
				frameID = string.Empty;
				if (randomColor == 0) {
					frameID = "S" + UnityEngine.Random.Range (1, 11).ToString ();
				}
				else {
					string gradeNum = ((levelID / 10) + 1).ToString (); 
					frameID = gradeNum+"_" + UnityEngine.Random.Range (1, 6).ToString ();
				}
				
				ChangeAvatarFrame (cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer> (), frameID);
				break;
				
			case 3:
				nameID = UnityEngine.Random.Range (0, thai_CPU.Count);
				tempCPUProfiles [i].name = thai_CPU [nameID];
				thai_CPU.Remove (tempCPUProfiles [i].name);
				
				cpuProfileSprite = Sprite.Create(originalTexture, new Rect(0f, 0f, originalTexture.width, originalTexture.height), new Vector2(0.5f, 0.5f), 100);
				cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer> ().sprite = cpuProfileSprite;

				//Change Level & Avatar Frames
				randomMinLevel = 0;
				randomMaxLevel = 0;
				if ((int)gameSave.CurrentTitleLevel > 5) {
					randomMinLevel = (int)gameSave.CurrentTitleLevel - 5;
					randomMaxLevel = (int)gameSave.CurrentTitleLevel + 5;
				}
				else {
					randomMinLevel = 0;
					randomMaxLevel = (int)gameSave.CurrentTitleLevel + 5;
				}
				
				levelID = UnityEngine.Random.Range (randomMinLevel, randomMaxLevel);
				cpuLevel = levelID;
				cpuProfile.FindChild(LEVEL).GetComponent<TextMesh>().text = levelID.ToString ();
				
				randomColor = UnityEngine.Random.Range (0, 3);
				frameID = string.Empty;
				if (randomColor == 0) {
					frameID = "S" + UnityEngine.Random.Range (1, 11).ToString ();
				}
				else {
					string gradeNum = ((levelID / 10) + 1).ToString (); 
					frameID = gradeNum+"_" + UnityEngine.Random.Range (1, 6).ToString ();
				}
				
				ChangeAvatarFrame (cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer> (), frameID);
				break;
				
			case 4:
				nameID = UnityEngine.Random.Range (0, malaysia_CPU.Count);
				tempCPUProfiles [i].name = malaysia_CPU [nameID];
				malaysia_CPU.Remove (tempCPUProfiles [i].name);
				
				cpuProfileSprite = Sprite.Create(originalTexture, new Rect(0f, 0f, originalTexture.width, originalTexture.height), new Vector2(0.5f, 0.5f), 100);
				cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer> ().sprite = cpuProfileSprite;

				//Change Level & Avatar Frames
				randomMinLevel = 0;
				randomMaxLevel = 0;
				if ((int)gameSave.CurrentTitleLevel > 5) {
					randomMinLevel = (int)gameSave.CurrentTitleLevel - 5;
					randomMaxLevel = (int)gameSave.CurrentTitleLevel + 5;
				}
				else {
					randomMinLevel = 0;
					randomMaxLevel = (int)gameSave.CurrentTitleLevel + 5;
				}
				
				levelID = UnityEngine.Random.Range (randomMinLevel, randomMaxLevel);
				cpuLevel = levelID;
				cpuProfile.FindChild(LEVEL).GetComponent<TextMesh>().text = levelID.ToString ();
				
				randomColor = UnityEngine.Random.Range (0, 3);
				frameID = string.Empty;
				if (randomColor == 0) {
					frameID = "S" + UnityEngine.Random.Range (1, 11).ToString ();
				}
				else {
					string gradeNum = ((levelID / 10) + 1).ToString (); 
					frameID = gradeNum+"_" + UnityEngine.Random.Range (1, 6).ToString ();
				}
				
				ChangeAvatarFrame (cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer> (), frameID);
				break;
			case 5:
				// Real users: the drawn name is matched back to its friend entry for picture,
				// frame and level.
				nameID = UnityEngine.Random.Range (0, real_CPU.Count);
				tempCPUProfiles [i].name = real_CPU [nameID];

				// Any main texture already on the Profile renderer's material is destroyed before
				// the new picture is requested.
				if (cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer>().material.mainTexture != null) {
					Destroy (cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer> ().material.mainTexture);
				}

				for (int j = 0; j < friends.Length; j++) {
					if(tempCPUProfiles[i].name == friends[j].name){
						// The friend's image URL and the Profile renderer are handed to
						// StaticCoroutine.DoCoroutine, and the friend's own head frame and title
						// level are applied.
						StaticCoroutine.DoCoroutine(friends[j].imageURL, cpuProfile.FindChild ("Profile").GetComponent<SpriteRenderer> ());
						ChangeAvatarFrame(cpuProfile.FindChild("Profile").GetComponent<SpriteRenderer>(), friends[j].headFrame);
						cpuProfile.FindChild(LEVEL).GetComponent<TextMesh>().text = friends[j].titleLevel.ToString();
						cpuLevel = friends[j].titleLevel;
					}
				}
				
				// Removing the used name stops repeats, and once three or fewer real names remain,
				// later seats switch to sources 1 to 4.
				real_CPU.Remove (tempCPUProfiles [i].name);
				break;
			}
			cpuProfile.gameObject.SetActive (false);
			
			// The snapshot reads the renderers as they are now: the profile texture, the frame
			// colours back then front, and the materials back then front.
			Transform tempProfile = cpuProfile.FindChild ("Profile");
			tempCPUProfiles[i].profileSprite = tempProfile.GetComponent<SpriteRenderer>().sprite.texture;
			tempCPUProfiles[i].frameTextures = new Texture[]{
				tempProfile.FindChild("front_Frame").GetComponent<SpriteRenderer>().sprite.texture,
				tempProfile.FindChild("front_Frame").GetComponent<SpriteRenderer>().sprite.texture
			};
			
			tempCPUProfiles[i].frameColors = new Color[]{
				tempProfile.FindChild("back_Frame").GetComponent<SpriteRenderer>().color,
				tempProfile.FindChild("front_Frame").GetComponent<SpriteRenderer>().color
			};
			tempCPUProfiles[i].frameMaterials = new Material[]{
				tempProfile.FindChild("back_Frame").GetComponent<SpriteRenderer>().sharedMaterial,
				tempProfile.FindChild("front_Frame").GetComponent<SpriteRenderer>().sharedMaterial
			};
			tempCPUProfiles[i].level = cpuLevel;
		}
		
		// Profiles are handed over only when a behavior has been registered; the query flag is
		// cleared either way.
		if(gambleBehavior != null){
			gambleBehavior.CPUInfo(tempCPUProfiles);
		}

		isQuering = false;
	}

    /// <summary>
    /// Loads the save.
    /// </summary>
    /// <param name='table'>
    /// Table.
    /// </param>
    public void LoadSave(object table){
		// Each field is read with the value already in gameSave as its fallback, so a missing key
		// or a failed conversion leaves that field unchanged; only PlayerName falls back to the
		// fixed default name instead.
		int counts = 0;
		// The cast throws if the decoded JSON is not an object; SceneControl only calls this after
		// ruling out null, empty or '{}' game data.
		Hashtable _table = (Hashtable)table;
		
		// An empty table leaves gameSave untouched.
		if(_table.Count > 0){
			gameSave.PlayerName = LoadString(_table["PlayerName"], defaultName);
			gameSave.Currency = LoadLong(_table["Currency"], gameSave.Currency);
			gameSave.Diamond = LoadInt(_table[DIAMOND], gameSave.Diamond);
			gameSave.CurrentTitle = LoadInt(_table["CurrentTitle"], gameSave.CurrentTitle);
			gameSave.CurrentTitleLevel = LoadInt(_table["CurrentTitleLevel"], gameSave.CurrentTitleLevel);
			gameSave.CurrentTitleLevelExp = LoadInt(_table["CurrentTitleLevelExp"], gameSave.CurrentTitleLevelExp);
			gameSave.CurrentAvatarFrame = LoadString(_table["CurrentAvatarFrame"], gameSave.CurrentAvatarFrame);
			gameSave.CurrencyLevel = LoadInt(_table["CurrencyLevel"], gameSave.CurrencyLevel);
            gameSave.lastPurchase = LoadInt(_table["lastPurchase"],gameSave.lastPurchase);
			gameSave.IsFirstTime = LoadBool(_table["IsFirstTime"], gameSave.IsFirstTime);
            gameSave.NameChanged = LoadBool(_table["NameChanged"], gameSave.NameChanged);

			/// Daily Data
			gameSave.Daily_Played = LoadInt(_table["Daily_Played"], gameSave.Daily_Played);
			gameSave.Daily_Win = LoadInt(_table["Daily_Win"], gameSave.Daily_Win);
			gameSave.Daily_Lost = LoadInt(_table["Daily_Lost"], gameSave.Daily_Lost);
			gameSave.Daily_Add = LoadInt(_table["Daily_Add"], gameSave.Daily_Add);
			gameSave.Daily_Coin = LoadLong(_table["Daily_Coin"], gameSave.Daily_Coin);
			gameSave.Daily_Diamond = LoadInt(_table["Daily_Diamond"], gameSave.Daily_Diamond);
			gameSave.Daily_SuccessfulInvite = LoadInt(_table["Daily_SuccessfulInvite"], gameSave.Daily_SuccessfulInvite);
			gameSave.Daily_RequestInvite = LoadInt(_table["Daily_RequestInvite"], gameSave.Daily_RequestInvite);
			gameSave.Daily_Share = LoadInt(_table["Daily_Share"], gameSave.Daily_Share);

			gameSave.Daily_Played_Level = LoadInt(_table["Daily_Played_Level"], gameSave.Daily_Played_Level);
			gameSave.Daily_Win_Level = LoadInt(_table["Daily_Win_Level"], gameSave.Daily_Win_Level);
			gameSave.Daily_Lost_Level = LoadInt(_table["Daily_Lost_Level"], gameSave.Daily_Lost_Level);
			gameSave.Daily_Add_Level = LoadInt(_table["Daily_Add_Level"], gameSave.Daily_Add_Level);
			gameSave.Daily_Coin_Level = LoadInt(_table["Daily_Coin_Level"], gameSave.Daily_Coin_Level);
			gameSave.Daily_Diamond_Level = LoadInt(_table["Daily_Diamond_Level"], gameSave.Daily_Diamond_Level);
			gameSave.Daily_SuccessfulInvite_Level = LoadInt(_table["Daily_SuccessfulInvite_Level"], gameSave.Daily_SuccessfulInvite_Level);
			gameSave.Daily_RequestInvite_Level = LoadInt(_table["Daily_RequestInvite_Level"], gameSave.Daily_RequestInvite_Level);
			gameSave.Daily_Share_Level = LoadInt(_table["Daily_Share_Level"], gameSave.Daily_Share_Level);

			/// 成就數據
			gameSave.Achievement_Played = LoadInt(_table["Achievement_Played"], gameSave.Achievement_Played);
			gameSave.Achievement_Win = LoadInt(_table["Achievement_Win"], gameSave.Achievement_Win);
			gameSave.Achievement_Lost = LoadInt(_table["Achievement_Lost"], gameSave.Achievement_Lost);
			gameSave.Achievement_Add = LoadInt(_table["Achievement_Add"], gameSave.Achievement_Add);
			gameSave.Achievement_Coin = LoadLong(_table["Achievement_Coin"], gameSave.Achievement_Coin);
			gameSave.Achievement_Diamond = LoadInt(_table["Achievement_Diamond"], gameSave.Achievement_Diamond);
			gameSave.Achievement_SuccessfulInvite = LoadInt(_table["Achievement_SuccessfulInvite"], gameSave.Achievement_SuccessfulInvite);
			gameSave.Achievement_RequestInvite = LoadInt(_table["Achievement_RequestInvite"], gameSave.Achievement_RequestInvite);
			gameSave.Achievement_Share = LoadInt(_table["Achievement_Share"], gameSave.Achievement_Share);

			gameSave.Achievement_Played_Level = LoadInt(_table["Achievement_Played_Level"], gameSave.Achievement_Played_Level);
			gameSave.Achievement_Win_Level = LoadInt(_table["Achievement_Win_Level"], gameSave.Achievement_Win_Level);
			gameSave.Achievement_Lost_Level = LoadInt(_table["Achievement_Lost_Level"], gameSave.Achievement_Lost_Level);
			gameSave.Achievement_Add_Level = LoadInt(_table["Achievement_Add_Level"], gameSave.Achievement_Add_Level);
			gameSave.Achievement_Coin_Level = LoadInt(_table["Achievement_Coin_Level"], gameSave.Achievement_Coin_Level);
			gameSave.Achievement_Diamond_Level = LoadInt(_table["Achievement_Diamond_Level"], gameSave.Achievement_Diamond_Level);
			gameSave.Achievement_SuccessfulInvite_Level = LoadInt(_table["Achievement_SuccessfulInvite_Level"], gameSave.Achievement_SuccessfulInvite_Level);
			gameSave.Achievement_RequestInvite_Level = LoadInt(_table["Achievement_RequestInvite_Level"], gameSave.Achievement_RequestInvite_Level);
			gameSave.Achievement_Share_Level = LoadInt(_table["Achievement_Share_Level"], gameSave.Achievement_Share_Level);

			gameSave.Achievement_Pair = LoadInt(_table["Achievement_Pair"], gameSave.Achievement_Pair);
			gameSave.Achievement_TwoPair = LoadInt(_table["Achievement_TwoPair"], gameSave.Achievement_TwoPair);
			gameSave.Achievement_ThreeOfAKind = LoadInt(_table["Achievement_ThreeOfAKind"], gameSave.Achievement_ThreeOfAKind);
			gameSave.Achievement_Straight = LoadInt(_table["Achievement_Straight"], gameSave.Achievement_Straight);
			gameSave.Achievement_FullHouse = LoadInt(_table["Achievement_FullHouse"], gameSave.Achievement_FullHouse);
			gameSave.Achievement_Flush = LoadInt(_table["Achievement_Flush"], gameSave.Achievement_Flush);
			gameSave.Achievement_FourOfAKind = LoadInt(_table["Achievement_FourOfAKind"], gameSave.Achievement_FourOfAKind);
			gameSave.Achievement_StraightFlush = LoadInt(_table["Achievement_StraightFlush"], gameSave.Achievement_StraightFlush);
			gameSave.Achievement_RoyalStraightFlush = LoadInt(_table["Achievement_RoyalStraightFlush"], gameSave.Achievement_RoyalStraightFlush);
			gameSave.Achievement_KnockOuts = LoadInt(_table["Achievement_KnockOuts"], gameSave.Achievement_KnockOuts);
			gameSave.Achievement_AllIn = LoadInt(_table["Achievement_AllIn"], gameSave.Achievement_AllIn);
			gameSave.Achievement_Folded = LoadInt(_table["Achievement_Folded"], gameSave.Achievement_Folded);

			gameSave.Achievement_Pair_Level = LoadInt(_table["Achievement_Pair_Level"], gameSave.Achievement_Pair_Level);
			gameSave.Achievement_TwoPair_Level = LoadInt(_table["Achievement_TwoPair_Level"], gameSave.Achievement_TwoPair_Level);
			gameSave.Achievement_ThreeOfAKind_Level = LoadInt(_table["Achievement_ThreeOfAKind_Level"], gameSave.Achievement_ThreeOfAKind_Level);
			gameSave.Achievement_Straight_Level = LoadInt(_table["Achievement_Straight_Level"], gameSave.Achievement_Straight_Level);
			gameSave.Achievement_FullHouse_Level = LoadInt(_table["Achievement_FullHouse_Level"], gameSave.Achievement_FullHouse_Level);
			gameSave.Achievement_Flush_Level = LoadInt(_table["Achievement_Flush_Level"], gameSave.Achievement_Flush_Level);
			gameSave.Achievement_FourOfAKind_Level = LoadInt(_table["Achievement_FourOfAKind_Level"], gameSave.Achievement_FourOfAKind_Level);
			gameSave.Achievement_StraightFlush_Level = LoadInt(_table["Achievement_StraightFlush_Level"], gameSave.Achievement_StraightFlush_Level);
			gameSave.Achievement_RoyalStraightFlush_Level = LoadInt(_table["Achievement_RoyalStraightFlush_Level"], gameSave.Achievement_RoyalStraightFlush_Level);
			gameSave.Achievement_KnockOuts_Level = LoadInt(_table["Achievement_KnockOuts_Level"], gameSave.Achievement_KnockOuts_Level);
			gameSave.Achievement_AllIn_Level = LoadInt(_table["Achievement_AllIn_Level"], gameSave.Achievement_AllIn_Level);
			gameSave.Achievement_Folded_Level = LoadInt(_table["Achievement_Folded_Level"], gameSave.Achievement_Folded_Level);

			gameSave.GameSpeed = LoadInt(_table["GameSpeed"], gameSave.GameSpeed);

			gameSave.Level_5_Unlocked = LoadBool(_table["Level_5_Unlocked"], gameSave.Level_5_Unlocked);
			gameSave.Level_6_Unlocked = LoadBool(_table["Level_6_Unlocked"], gameSave.Level_6_Unlocked);
			gameSave.Level_7_Unlocked = LoadBool(_table["Level_7_Unlocked"], gameSave.Level_7_Unlocked);
			gameSave.Level_8_Unlocked = LoadBool(_table["Level_8_Unlocked"], gameSave.Level_8_Unlocked);
			gameSave.Level_9_Unlocked = LoadBool(_table["Level_9_Unlocked"], gameSave.Level_9_Unlocked);
			gameSave.Level_10_Unlocked = LoadBool(_table["Level_10_Unlocked"], gameSave.Level_10_Unlocked);

			// Timed-boost fields are stored as seconds-since-epoch timestamps; FinalSetUp turns
			// the positive ones into the static DateTime fields.
			gameSave.dailyTime = LoadLong(_table["dailyTime"], gameSave.dailyTime);
            gameSave.expDoubleTime = LoadLong(_table["expDoubleTime"], gameSave.expDoubleTime);
            gameSave.removeCommision = LoadLong(_table["removeCommision"], gameSave.removeCommision);
            gameSave.removeAds = LoadLong(_table["removeAds"], gameSave.removeAds);
			gameSave.vipExpirationDate = LoadLong(_table["vipExpirationDate"], gameSave.vipExpirationDate);
            gameSave.forceBet = LoadInt(_table["forceBet"], gameSave.forceBet);
            gameSave.buyTime = LoadLong(_table["buyTime"],gameSave.buyTime);

			gameSave.hasMissionWalled = LoadBool(_table["hasMissionWalled"], gameSave.hasMissionWalled);

			// The ring position and count are restored before the slot strings, which
			// ReportHistory and GetHistoryInfo index with them.
			gameSave.historyCounts = LoadInt(_table["historyCounts"], gameSave.historyCounts);
			gameSave.historyIndex = LoadInt(_table["historyIndex"], gameSave.historyIndex);

			// History may decode as an object keyed '0', '1' and so on, or as an array;
			// ToHashtable writes an array. Null slots are skipped and keep what gameSave already
			// held.
			if (_table["gameHistory"] != null) {
				object temp_GameHistory = _table["gameHistory"];

				if(temp_GameHistory.GetType() == typeof(Hashtable)){
					Hashtable temp_Table = (Hashtable)temp_GameHistory;
					for(int i = 0; i < temp_Table.Count; i++) {
						if (temp_Table[i.ToString()] != null) {
							gameSave.gameHistory[i] = temp_Table[i.ToString()].ToString();
						}
					}
				}
				else{
					ArrayList temp_Table = (ArrayList)temp_GameHistory;
					for(int i = 0; i < temp_Table.Count; i++) {
						if (temp_Table[i] != null) {
							gameSave.gameHistory[i] = temp_Table[i].ToString();
						}
					}
				}
			}

			// Frame data under avatarFrames rebuilds a 60-entry table: ten special frames S1 to
			// S10 at level 0, then grades 1 to 10 with five variants each.
			counts = 0;
			if(_table["avatarFrames"] != null) {
				//Implementation for the adding of new Avatar Frame
				object temp_AvatarFrame = _table["avatarFrames"];
				if(temp_AvatarFrame.GetType() == typeof(Hashtable)){
					Hashtable temp_Table = (Hashtable)temp_AvatarFrame;	
					gameSave.avatarFrames = new AvatarFrame[60];
					
					for(int i = 0; i < 10; i ++) {
						gameSave.avatarFrames[i] = new AvatarFrame();
						gameSave.avatarFrames[i].id = "S"+(i+1);
						// Each entry must be an object holding an 'unlocked' value; unlocked
						// frames are added to avatarList.
						Hashtable value = (Hashtable)temp_Table[i.ToString()];
						gameSave.avatarFrames[i].unlocked = bool.Parse (value["unlocked"].ToString());
						if(gameSave.avatarFrames[i].unlocked){
							gameSave.avatarList.Add(gameSave.avatarFrames[i].id);
						}
						gameSave.avatarFrames[i].level = 0;
					}
					//Change Level Data Starting From Here
					counts = 10;
					for (int i = 0; i < 10; i++) {
						for (int j = 0; j < 5; j++) {
							gameSave.avatarFrames[counts] = new AvatarFrame();
							gameSave.avatarFrames[counts].id = (i+1)+"_"+(j+1);
							Hashtable value = (Hashtable)temp_Table[counts.ToString()];
							gameSave.avatarFrames[counts].unlocked = bool.Parse (value["unlocked"].ToString());
							if(gameSave.avatarFrames[counts].unlocked){
								gameSave.avatarList.Add(gameSave.avatarFrames[counts].id);
							}
							// i*10-10+10 equals i*10 for the zero-based i, so '1_n' frames get
							// level 0, '2_n' level 10 and '10_n' level 90.
							gameSave.avatarFrames[counts].level = i*10-10 + 10;
							counts++;
						}
					}
				}
				else{
					// Array form of the same layout, read by position instead of by string key.
					ArrayList temp_Table = (ArrayList)temp_AvatarFrame;
					gameSave.avatarFrames = new AvatarFrame[60];
					
					for(int i = 0; i < 10; i ++) {
						gameSave.avatarFrames[i] = new AvatarFrame();
						gameSave.avatarFrames[i].id = "S"+(i+1);
						Hashtable value = (Hashtable)temp_Table[i];
						gameSave.avatarFrames[i].unlocked = bool.Parse (value["unlocked"].ToString());
						if(gameSave.avatarFrames[i].unlocked){
							gameSave.avatarList.Add(gameSave.avatarFrames[i].id);
						}
						gameSave.avatarFrames[i].level = 0;
					}
					//Change Level Data Starting From Here
					counts = 10;
					for (int i = 0; i < 10; i++) {
						for (int j = 0; j < 5; j++) {
							gameSave.avatarFrames[counts] = new AvatarFrame();
							gameSave.avatarFrames[counts].id = (i+1)+"_"+(j+1);
							Hashtable value = (Hashtable)temp_Table[counts];
							gameSave.avatarFrames[counts].unlocked = bool.Parse (value["unlocked"].ToString());
							if(gameSave.avatarFrames[counts].unlocked){
								gameSave.avatarList.Add(gameSave.avatarFrames[counts].id);
							}
							gameSave.avatarFrames[counts].level = i*10-10 + 10;
							counts++;
						}
					}
				}
			}

			// Saved list entries are added only when not already present, so merging with the
			// frames read above makes no duplicates.
			if (_table["avatarList"] != null) {
				object temp_AvatarList = _table["avatarList"];
				if(temp_AvatarList.GetType() == typeof(Hashtable)){
					Hashtable temp_Table = (Hashtable)temp_AvatarList;
					for (int i = 0; i < temp_Table.Count; i++) {
						if(temp_Table[i.ToString()] != null && !gameSave.avatarList.Contains(temp_Table[i.ToString()].ToString())){
							gameSave.avatarList.Add(temp_Table[i.ToString()].ToString());
						}
					}
				}
				else{
					ArrayList temp_Table = (ArrayList)temp_AvatarList;
					for (int i = 0; i < temp_Table.Count; i++) {
						if(temp_Table[i] != null && !gameSave.avatarList.Contains(temp_Table[i].ToString())){
							gameSave.avatarList.Add(temp_Table[i].ToString());
						}
					}
				}
			}
			// Final pass: every frame whose id appears in avatarList is marked unlocked.
			// ToHashtable saves only avatarList, so this pass is what restores unlock flags from
			// saves written by this class.
			for (int i = 0; i < gameSave.avatarFrames.Length; i++) {
				if(gameSave.avatarList.Contains(gameSave.avatarFrames[i].id)){
					gameSave.avatarFrames[i].unlocked = true;
				}
			}
		}
	}
    #endregion

	#region Event Driving Routines

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake(){
		// GameInitialization must run first: it copies the inspector manager references into the
		// statics, including purchase_Manager, which is read below.
		GameInitialization ();	

		// The frame materials are copied into statics so the static ChangeAvatarFrame can use
		// them.
		basicFrame_Material_1 = purchase_Manager.basicFrame_Material_1;
		basicFrame_Material_2 = purchase_Manager.basicFrame_Material_2;
		specialFrame_Materials = purchase_Manager.specialFrame_Material;
	}

	void OnGUI(){
		GUI.Button (new Rect(Screen.width, Screen.height, 1.0f, 1.0f), string.Empty);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () { 
		// Runs every frame: debug logging first, then input, expiry checks and the scene state
		// machine.
		DebugMode ();
		CoreMethods ();
	}
	#endregion

	#region Main Routines
    /// <summary>
    /// Game Initialization wille be function and be run when Awake()
    /// </summary>
    void GameInitialization() {

		///Calculates the Scale factor for Scene Resolution Referencing
		scale = (float)Screen.width / (float)Screen.height / 1.7777778f;

		///Declaring the game save.
		gameSave = new GameSave ();

		///Setting the Public declared variables to variables at source code.
		gameManager_Obj = this.gameObject;
		game_Manager = this;
		#region Unity Methods References
		// The static copies let static methods and other scripts reach each manager without a
		// reference to this component; they point at whichever GameManager ran Awake last.
		menu_Manager = menuManager;
		signIn_Manager = signInManager;
		questAchievement_Manager = questAchievementManager;
		daily_Manager = dailyManager;
		leaderboards_Manager = leaderboardsManager;
		titles_Manager = titlesManager;
		level_Manager = levelManager;
		purchase_Manager = purchaseManager;
		history_Manager = historyManager;
		chest_Manager = chestManager;
		setting_Manager = settingManager;
		friend_Manager = friendManager;
		rename_Manager = renameManager;
		popUp_Manager = popUpMessageManager;
		personalInfo_Manager = personalInfoManager;
		touch_Manager = touchManager;
		#endregion

		// The spans start at zero; OtherPuchaseCheck recomputes them each frame while the matching
		// save field is positive.
		removeAdsSpan = new TimeSpan(0);
		removeCommisionSpan = new TimeSpan(0);
		expDoubleTimeSpan = new TimeSpan(0);
		vipSpan = new TimeSpan(0);

		// The profile renderer's starting texture is kept as the default picture for players
		// without an image and for fallback CPUs.
		originalTexture = profileSprite.sprite.texture;

		loadingState = State.Idle; ///Reset's the Loading State
		
		// Loads the localized text table that every TextString lookup reads, so no text can be
		// fetched before this line.
		TextAsset data = (TextAsset)Resources.Load(TEXT_MESSAGE_PATH);
		saveTable = (Hashtable)JSON.JsonDecode(data.text);

		int pixelsPerUnit = 0;
		// Screens at least 1500 pixels wide use the UHD image set at 100 pixels per unit, and
		// other screens use HD at 50; textureType also picks the files LoadTextures reads later.
		if (Screen.width >= 1500)
		{
			textureType = "UHD";
			pixelsPerUnit = 100;
		}
		else 
		{
			textureType = "HD";
			pixelsPerUnit = 50;
		}

		//Loading Textures for Background
		TextAsset _texture = Resources.Load("bg_Hall_"+textureType) as TextAsset;
		Texture2D yourTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
		yourTexture.LoadImage(_texture.bytes);
		yourTexture.Apply(false,true);
		Sprite TempSprite = Sprite.Create(yourTexture, new Rect(0f,0f,yourTexture.width, yourTexture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);

		background.sprite = TempSprite;
		
		//Loading Dealer Sprite
		TextAsset _dealer = Resources.Load ("dealer_"+textureType) as TextAsset;
		Texture2D _dealerTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
		_dealerTexture.LoadImage(_dealer.bytes);
		_dealerTexture.Apply(false,true);
		Sprite atempSprite = Sprite.Create(_dealerTexture, new Rect(0f,0f,_dealerTexture.width, _dealerTexture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
		dealer_Sprite.sprite = atempSprite;

		#region Localization ReActivating Push Notification Trigger
		/// This cancels off the push notification for android.
      if (Application.platform == RuntimePlatform.Android)
        {
			// On Android the three notification IDs that OnApplicationFocus registers are
			// cancelled at start-up.
			ZendeNex.CancelNotification("3000");
			ZendeNex.CancelNotification("4000");
			ZendeNex.CancelNotification("4001");
        }
		#endregion

		// Scales the first resolution transform by the screen's aspect over 16:9, e.g. a 4:3
		// screen gives 1.333 / 1.778 = 0.75; its position is left as it is.
		SceneResolution (resolution_Transforms [0], false);
    }

	/// <summary>
	/// Cores the methods.
	/// </summary>
	void CoreMethods(){
		// Input and expiry checks run every frame, even while a pop-up is open.
		Touch ();
		BackButton ();
		OtherPuchaseCheck ();

		// The scene state machine is frozen while the pop-up object is active, so a scene cannot
		// move on until the pop-up closes.
		if (!popUp_Manager.popUpMessage_Obj.activeSelf) {
			SceneControl();
		}
	}

	/// <summary>
	/// Touch Method for all touch related situtations
	/// </summary>
	void Touch(){
		// While a pop-up is open, a Titles upgrade is playing or a scene texture is pending, only
		// pop-up touches are handled.
		if (!popUp_Manager.popUpMessage_Obj.activeSelf && sceneState != State.WaitingForUpgrade && sceneState != State.TextureLoading) {
			switch(currentScene){
			case CurrentScene.Gameplay:
				// During gameplay the lobby handles touches only while isSettingActive is set;
				// otherwise it handles none.
				if(isSettingActive){
					touchManager.TouchDetection();
				}
				break;
			default:
				touchManager.TouchDetection();
				break;
			}
		}
		else{
			touchManager.PopUpDetection();
		}
	}

	/// <summary>
	/// Handling of Return Button on Android
	/// </summary>
	void BackButton(){
		// Escape does nothing until boot has reached the menu.
		if (currentScene != CurrentScene.Init) {
			OtherPuchaseCheck();
			if (Input.GetKeyDown(KeyCode.Escape)) {
				if(currentScene == CurrentScene.Menu){
					if(!popUp_Manager.popUpMessage_Obj.activeSelf){
						// Escape on the menu opens the quit pop-up with Return, LeaveGame and
						// GoLook buttons, or closes a pop-up that is already open.
						popUp_Manager.Initialization(TextString(MESSAGE, TEXT_NOTICE_QUIT, language_Type),
						                             new string[]{BTN_TEXT_RETURN, BTN_TEXT_LEAVEGAME,BTN_TEXT_GOLOOK});
					}
					else{
						popUp_Manager.Transition();
					}
				}
				else if(currentScene != CurrentScene.Gameplay && currentScene != CurrentScene.Menu){
					// Gameplay is excluded here. In other screens Escape closes an open pop-up
					// first, otherwise steps back one page, otherwise returns to the menu.
					if(!popUp_Manager.popUpMessage_Obj.activeSelf){
						switch(currentScene){
						case CurrentScene.Purchase:
							// A sub-page transitions to the same scene and resets its page to the
							// main one, so the scene reopens on its main page; the page is set
							// before the next frame runs the Transition state.
							if(currentPurchasePage != Page.MainPurchase){
								SceneTransition(currentScene, CurrentScene.Purchase);
								currentPurchasePage = Page.MainPurchase;
							}
							else{
								SceneTransition(currentScene, CurrentScene.Menu);
							}
							break;
						case CurrentScene.Quest:
							if(currentPage != Page.MainQuest){
								SceneTransition(currentScene, CurrentScene.Quest);
								currentPage = Page.MainQuest;
							}
							else{
								SceneTransition(currentScene, CurrentScene.Menu);
							}
							break;
						case CurrentScene.Daily:
							if(currentDailyPage != Page.MainDaily){
								SceneTransition(currentScene, CurrentScene.Daily);
								currentDailyPage = Page.MainDaily;
							}
							else{
								SceneTransition(currentScene, CurrentScene.Menu);
							}
							break;
						case CurrentScene.Leaderboard:
							// Leaderboard and Friend track their page as a string; a detail page
							// closes in place through Info_Out, with no scene transition.
							if(leaderboardsManager.currentPage == "Leaderboard"){
								SceneTransition(currentScene, CurrentScene.Menu);
							}
							else{
								leaderboardsManager.currentPage = "Leaderboard";
								leaderboardsManager.Info_Out();
							}
							break;
						case CurrentScene.Titles:
							if(currentUpgradePage != Page.MainUpgrade){
								SceneTransition(currentScene, CurrentScene.Titles);
								currentUpgradePage = Page.MainUpgrade;
							}
							else{
								SceneTransition(currentScene, CurrentScene.Menu);
							}
							break;
						case CurrentScene.Friend:
							if(friendManager.currentPage == "Friend"){
								SceneTransition(currentScene, CurrentScene.Menu);
							}
							else{
								friendManager.currentPage = "Friend";
								friendManager.Info_Out();
							}
							break;
						default:
							SceneTransition(currentScene, CurrentScene.Menu);
							break;
						}
					}
					else{
						popUp_Manager.Transition();
					}
				}
			}
		}
	}

	/// <summary>
	/// Others the puchase check.
	/// </summary>
	void OtherPuchaseCheck(){
		// Timed boosts live in the save as positive timestamps and in matching static DateTime
		// fields; once the time has passed, the save field is set to 0, which ends the boost for
		// code that tests it, such as GetLevelInfo and ShowAd.
		if (currentScene != CurrentScene.Init) {

			#region Time related checks
			//expDoubleTime
			if(gameSave.expDoubleTime > 0){
				// The DateTime was set in FinalSetUp from the stored timestamp, which happens
				// before currentScene leaves Init.
				expDoubleTimeSpan = expDoubleTime.Subtract(System.DateTime.Now);
				if(expDoubleTimeSpan.TotalSeconds <= 0){
					gameSave.expDoubleTime = 0;
				}
			}

			//removeCommision
			if(gameSave.removeCommision > 0){
				removeCommisionSpan = removeCommision.Subtract(System.DateTime.Now);
				if(removeCommisionSpan.TotalSeconds <= 0){
					gameSave.removeCommision = 0;
				}
			}

			//removeAds
			if(gameSave.removeAds > 0){
				// When buyTime is anything but 99, a positive removeAds is replaced by -99 instead
				// of counting down, which keeps it nonzero so ShowAd stays off.
				if(gameSave.buyTime != 99){
					gameSave.removeAds = -99;
				}
				else{
					removeAdsSpan = removeAds.Subtract(System.DateTime.Now);
					if(removeAdsSpan.TotalSeconds <= 0){
						gameSave.removeAds = 0;
					}
				}
			}

			//buyTime
			if(gameSave.buyTime != 99 && gameSave.buyTime > 0){
				// buyTime counts down like the others except at the value 99, which this check
				// never expires; ReturnIAB picks its diamond bonus from 99, 0 or any other value.
				if(buyTime.Subtract(System.DateTime.Now).TotalSeconds <= 0){
					gameSave.buyTime = 0;
				}
			}

			//VIP
			if(gameSave.vipExpirationDate > 0){
				// isVIP is forced true every frame while an expiry date is stored; once it passes,
				// the flag and date are cleared and the store is asked again, with the answer
				// arriving in onQuerySubscription.
				isVIP = true;
				vipSpan = vipDateTime.Subtract(System.DateTime.Now);
				if(vipSpan.TotalSeconds <= 0){
					isVIP = false;
					gameSave.vipExpirationDate = 0;
					ZendeNex.QuerySubscription(this.gameObject, "onQuerySubscription", new string[]{IAB_SUBSCRIPTION});
				}
			}
			#endregion
		}
	}

	/// <summary>
	/// Step1: Call this). Receives the information before transitting to the new screen.
	/// </summary>
	/// <param name='fromScene'>
	/// From scene.
	/// </param>
	/// <param name='toScene'>
	/// To scene.
	/// </param>
	public static void SceneTransition(CurrentScene fromScene,CurrentScene toScene){
		// Only the destination is recorded; the fromScene argument is not stored. The current
		// scene's branch in SceneControl runs its exit from the next frame and sets currentScene
		// when done.
		destinationScene = toScene;
		sceneState = State.Transition;
	}

	/// <summary>
	/// Loadings the animation.
	/// </summary>
	/// <param name='shouldPlay'>
	/// If set to <c>true</c> should play.
	/// </param>
	public void LoadingAnimation(bool shouldPlay) {
		
		// Both calls are guarded so a running loading loop is not restarted and the out animation
		// plays only while something is playing.
		if (shouldPlay) {  ///Should = True
			if(!loading_Anim.isPlaying) {
				// if the loading is not playing, then play.
				loading_Anim.Play("Loading_Fast");
			}
		}
		else {
			if(loading_Anim.isPlaying) {
				//play to close only if the animation is playing.
				loading_Anim.Play("Loading_Out");
			}
		}
	}

    /// <summary>
    /// This is the main portion of the code that controls the flow of the game
    /// </summary>
    void SceneControl() {
        // Each scene is a small state machine stepped once per frame: Initialization loads
        // textures, TextureLoading retries until the texture is set, WaitingForAnimation waits for
        // the intro, Listening polls the manager, Transition starts the exit, and ClosingUp swaps
        // in destinationScene and resets to Initialization.
        switch (currentScene) {
			
			case CurrentScene.Init:
				switch(sceneState){
				case State.Initialization:
					// The state is moved to WaitingForCallBack before the login request so it is
					// sent once; OnLoginSuccess moves on to LoadingSave, or back here to retry.
					sceneState = State.WaitingForCallBack;
					LoadingAnimation(true);
					ZendeNexGamble.Login (this, this.gameObject, "OnLoginSuccess", null);//Logging in for back end Save
					break;

				case State.LoadingSave:
					// Null, empty or '{}' data leaves the defaults from new GameSave in place, so
					// a first run starts fresh.
					if(ZendeNex.GetGameData() != null && ZendeNex.GetGameData() != string.Empty && ZendeNex.GetGameData() != "{}"){
						object table = JSON.JsonDecode(ZendeNex.GetGameData ());
						LoadSave(table);
					}
					sceneState = State.QueryTreasure;
					break;
					
				case State.QueryTreasure:
					// With a network the chest query is sent and the Treasure callback moves boot
					// to GettingName; without one, GettingName follows at once.
					if(ZendeNex.HasNetwork()){
						LoadingAnimation(true);
						sceneState = State.WaitingForCallBack;
						ZendeNexGamble.QueryGambleTreasure(this, this.gameObject, "Treasure", new int[]{ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING});
					}
					else{
						LoadingAnimation(false);
						sceneState = State.GettingName;
					}
					break;
					
				case State.GettingName:
					// Name setup runs only while the save has IsFirstTime set; afterwards the flag
					// is cleared and saved so it is not repeated.
					if(gameSave.IsFirstTime){
						if(ZendeNex.HasNetwork()){
							if(ZendeNex.GetPlatformUser() != null && !string.IsNullOrEmpty(ZendeNex.GetPlatformUser().name)){
								string tempName = ZendeNex.GetPlatformUser().name;
								// The platform name loses one trailing character at a time until
								// its UTF-8 form fits in 15 bytes, e.g. six CJK characters of 3
								// bytes each (18 bytes) are cut to five (15 bytes).
								byte[] tempNameLength = System.Text.Encoding.UTF8.GetBytes(tempName);
								while(tempNameLength.Length > 15){
									tempName = tempName.Remove(tempName.Length-1);
									tempNameLength = System.Text.Encoding.UTF8.GetBytes(tempName);
								}
								gameSave.PlayerName = tempName;
								ZendeNex.UploadUserName(gameSave.PlayerName, null, string.Empty, string.Empty);
							}
							else if(ZendeNex.GetUserName() != null && ZendeNex.GetUserName() != string.Empty){
								gameSave.PlayerName = ZendeNex.GetUserName();
							}
							else{
								gameSave.PlayerName = "Player";
							}
						}
						else if(ZendeNex.GetUserName() != null && ZendeNex.GetUserName() != string.Empty){
							gameSave.PlayerName = ZendeNex.GetUserName();
						}
						else{
							gameSave.PlayerName = "Player";
						}
						
						gameSave.IsFirstTime = false;
						SaveGame();
					}
					sceneState = State.LoadingProfile;
					break;
					
				case State.LoadingProfile:
					if(ZendeNex.HasNetwork()){
						// LoadProfile runs as a coroutine; this state moves on without waiting for
						// it.
						if(ZendeNex.GetPlatformUser() != null && ZendeNex.GetPlatformUser().image != null){
							StartCoroutine(LoadProfile());
						}
						else{
							selfTexture = originalTexture;
						}
					}
					else{
						selfTexture = originalTexture;
					}
					sceneState = State.LoadingHistory;
					break;

				case State.LoadingHistory:

					// Rebuilds historyData from the saved JSON strings in slot order, for screens
					// that read the list.
					historyData = new List<Hashtable>();
					
					for (int i = 0; i < gameSave.gameHistory.Length; i++) {
						
						if(gameSave.gameHistory[i] != null){
							
							Hashtable table = (Hashtable)JSON.JsonDecode(gameSave.gameHistory[i]);
							
							historyData.Add(table);
						}
					}

					sceneState = State.LoadingAvatarFrames;
					break;
				case State.LoadingAvatarFrames:

					// Levels are reassigned with the same rule as LoadSave: S frames get 0 and
					// grade g frames (g-1)*10; this needs at least 60 entries in avatarFrames.
					for (int i = 0; i < 10; i++) {
						gameSave.avatarFrames[i].level = 0;
					}

					//Change Level Data Starting From Here
					int counts = 10;
					for (int i = 0; i < 10; i++) {
						for (int j = 0; j < 5; j++) {
							gameSave.avatarFrames[counts].level = i*10-10 + 10;
							counts++;
						}
					}

					// Applies the saved frame to the player's own profile and keeps its transform
					// for GetPlayerProfile.
					purchase_Manager.ChangeAvatarFrame(profileSprite, gameSave.CurrentAvatarFrame);
					playerProfileTransform = profileSprite.transform;
					
					sceneState = State.FinalSetUp;
					break;
					
				case State.FinalSetUp:
					
					// currentLevel starts at 1 on every boot.
					currentLevel = 1;
					
					// Volumes come from ObscuredPrefs, with full volume as the default.
					musicVolume = ObscuredPrefs.GetFloat("MusicVolume",1.0f);
					effectVolume = ObscuredPrefs.GetFloat("EffectVolume",1.0f);
					
					for(int i = 0; i < music_AudioPlayers.Length; i++) {
						music_AudioPlayers[i].volume = musicVolume;
					}
					
					for(int i = 0; i < effect_AudioPlayers.Length; i ++) {
						effect_AudioPlayers[i].volume = effectVolume;
					}
					
					//1. exp Double
					if(gameSave.expDoubleTime > 0){
						// Positive stored timestamps become the DateTimes OtherPuchaseCheck
						// compares against; buyTime 99 is skipped here, as it is there.
						expDoubleTime = ReturnTimestamp(gameSave.expDoubleTime);
					}
					//2. remove Commision
					if(gameSave.removeCommision > 0){
						removeCommision = ReturnTimestamp(gameSave.removeCommision);
					}
					//3. remove Ads
					if(gameSave.removeAds > 0){
						removeAds = ReturnTimestamp(gameSave.removeAds);
					}
					//4. buy time
					if(gameSave.buyTime != 99 && gameSave.buyTime > 0){
						buyTime = ReturnTimestamp(gameSave.buyTime);
					}
					
					//5. IAB_VIP
					if(gameSave.vipExpirationDate > 0)
					{
						vipDateTime = ReturnTimestamp(gameSave.vipExpirationDate);
					}

					sceneState = State.QueryIAB;
					break;
					
				case State.QueryIAB:
					
					// Prices for the five packs arrive later in onQueryItems; boot moves on
					// without waiting.
					ZendeNex.QueryItems(this.gameObject, "onQueryItems", new string[]{IAB_ITEM_PILE, IAB_ITEM_POUCH, IAB_ITEM_BAG, IAB_ITEM_BOX, IAB_ITEM_CRATE});
					
					sceneState = State.EnteringMenu;
					break;
					
				case State.EnteringMenu:
					CheckCurrencyLevel();
					CurrencyUpdate();
					WinRateUpdate();
					
					// destinationScene is set too, so later checks against it see Menu.
					currentScene = CurrentScene.Menu;
					destinationScene = CurrentScene.Menu;
					sceneState = State.Reset;
					// Until this flag is set, OnApplicationFocus does nothing.
					bootupComplete = true;
					break;
				}
				break;
			case CurrentScene.Menu:
				switch(sceneState){
				// Reset is entered at the end of boot and on return from gameplay: it plays the
				// menu music and starts the menu intro. WaitingForMenuAnimation then calls
				// MenuAnimation every frame and does not change the state itself.
				case State.Reset:
					LoadingAnimation(false);
					menu_AudioPlayer.Play ();
					menu_Manager.Initialization();
					sceneState = State.WaitingForMenuAnimation;
					break;
					
				case State.WaitingForMenuAnimation:
					menu_Manager.MenuAnimation();
					break;
					
				case State.SignInCheck:
					LoadingAnimation(false);
					signIn_Manager.isFromMenu = true;
					SceneTransition(currentScene, CurrentScene.SignIn);
					break;
					
				case State.Initialization:
					
					// Sign-in status is queried in the background; RequestSignInSuccess then
					// updates the quest counter, since currentScene is not SignIn.
					if(ZendeNex.HasNetwork()){
						ZendeNexGamble.QueryGambleSignIn(this, this.gameObject, "RequestSignInSuccess", new int[]{ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING});
					}
					
					// The state parks in WaitingForCallBack; OnMessageCallBack moves it to
					// WaitingForAnimation when the lobby message list comes back empty.
					sceneState = State.WaitingForCallBack;
					LoadingAnimation(false);
					menu_Manager.UpdateCurrency(false,false);
					menu_Manager.UpdateText ();
					menu_Manager.ButtonIn();
					menu_Manager.UpdateIcons();
					// hasPlayed, set by ReturnToLobby, goes along with the message request.
					ZendeNex.GetLobbyPopupMessage(this.gameObject, "OnMessageCallBack", hasPlayed);
					break;
					
				case State.WaitingForAnimation:
					// Eases the menu music toward musicVolume; with deltaTime*3 at 60 fps, each
					// frame closes about 5% of the remaining gap.
					menu_AudioPlayer.volume = Mathf.Lerp(menu_AudioPlayer.volume, musicVolume, Time.deltaTime * 3.0f);
					if (!menu_Manager.IsPlaying(string.Empty)) {
						menu_Manager.Idle();
						sceneState = State.Listening;
					}
					break;
				case State.Transition:
					// SignIn is entered without the button-out animation.
					if(destinationScene != CurrentScene.SignIn) {
						menu_Manager.ButtonOut();
					}
					sceneState = State.ClosingUp;
					break;
					
				case State.ClosingUp:
					// Gameplay is entered behind a mask: MaskIn plays and EnteringGamePlay waits
					// for it before loading.
					if(!menu_Manager.IsPlaying("Menu_Button_Out")) {
						if(destinationScene == CurrentScene.Gameplay) {
							menu_Manager.MaskIn();
							sceneState = State.EnteringGamePlay;
						}
						else {
							menu_Manager.menu_Anim.Stop();
							currentScene = destinationScene;
							sceneState = State.Initialization;
						}
					}
					break;
					
				case State.EnteringGamePlay:
					// Fades the music toward silence while the mask closes, then loads gameplay,
					// opens the mask and stops the music.
					menu_AudioPlayer.volume = Mathf.Lerp(menu_AudioPlayer.volume, 0.0f, Time.deltaTime * 3.0f);
					if(!menu_Manager.IsPlaying("Menu_Mask_In")) {
						menu_Manager.menu_Anim.Stop();
						currentScene = destinationScene;
						ActivateGamePlay();
						menu_Manager.MaskOut();
						menu_AudioPlayer.Stop();
						sceneState = State.Initialization;
					}
					break;
				}
				break;
				case CurrentScene.Personal:
				switch(sceneState){
				case State.Initialization:
					personalInfo_Manager.Initialization();
					sceneState = State.WaitingForAnimation;
					break;
				case State.WaitingForAnimation:
					if(!personalInfoManager.IsPlaying()){
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					// The personal info screen re-checks buffs every frame while listening.
					personalInfo_Manager.BuffCheck();
					break;
				case State.Transition:
					personalInfo_Manager.Transition ();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if(!personalInfo_Manager.IsPlaying()){
						sceneState = State.Initialization;
						currentScene = destinationScene;
						personalInfo_Manager.Close ();
					}
					break;
				}
				break;
			case CurrentScene.Purchase:
				switch(sceneState){
				case State.Initialization:
					LoadTextures(purchase_Material, "Purchase");
					sceneState = State.TextureLoading;
					break;
				case State.TextureLoading:
					// If LoadTextures left the texture empty, the state returns to Initialization
					// and tries again on the next frame.
					if(purchase_Material.mainTexture != null)
					{
						purchase_Manager.Initialization(currentPurchasePage);
						sceneState = State.WaitingForAnimation;
					}
					else{
						sceneState = State.Initialization;
					}
					break;
				case State.WaitingForAnimation:
					if(!purchase_Manager.IsPlaying()){
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					purchase_Manager.UpdateInformation();
					break;
				case State.Transition:
					purchase_Manager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if(!purchase_Manager.IsPlaying()){
						sceneState = State.Initialization;
						currentScene = destinationScene;
						purchase_Manager.Close ();
					}
					break;
				}
				break;
		case CurrentScene.Quest:
				switch(sceneState){
				case State.Initialization:
					LoadTextures(qadaily_Material, "Q&A&Daily");
					sceneState = State.TextureLoading;
					break;
				case State.TextureLoading:
					if(qadaily_Material.mainTexture != null)
					{
						questAchievement_Manager.Initialization(currentPage);
						sceneState = State.WaitingForAnimation;
					}
					else{
						sceneState = State.Initialization;
					}
					break;
				case State.WaitingForAnimation:
					// Quest, Titles and Level refresh their manager's information during the intro
					// as well as while listening.
					questAchievement_Manager.UpdateInformation();
					if(!questAchievement_Manager.IsPlaying()){
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					questAchievement_Manager.UpdateInformation();
					break;
				case State.Transition:
					questAchievement_Manager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if(!questAchievement_Manager.IsPlaying()){
						sceneState = State.Initialization;
						currentScene = destinationScene;
						questAchievement_Manager.Close ();
					}
					break;
				}
				break;
			case CurrentScene.Titles:
				switch(sceneState){
				case State.Initialization:
					// Titles shares the Q&A&Daily material with Quest and Daily.
					LoadTextures(qadaily_Material, "Q&A&Daily");
					sceneState = State.TextureLoading;

					break;
				case State.TextureLoading:
					if(qadaily_Material.mainTexture != null)
					{
						titles_Manager.Initialization(currentUpgradePage);
						sceneState = State.WaitingForAnimation;
					}
					else{
						sceneState = State.Initialization;
					}
					break;
				case State.WaitingForAnimation:
					titles_Manager.UpdateInformation();
					if(!titles_Manager.IsPlaying()){
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					titles_Manager.UpdateInformation();
					break;
				case State.WaitingForUpgrade:
					// After a coin upgrade the success pop-up waits until the upgrade animation
					// ends; Touch handles only pop-up input during this state.
					if(!titles_Manager.upgrade_Anim.isPlaying){
						popUp_Manager.Initialization(TextString(MESSAGE, TEXT_NOTICE_COINUPGRADE_SUCCESS, language_Type),
						                             new string[]{BTN_TEXT_SUBMIT}, 11);
						sceneState = State.Listening;
					}
					break;
				case State.Transition:
					titles_Manager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if(!titles_Manager.IsPlaying()){
						sceneState = State.Initialization;
						currentScene = destinationScene;
						titles_Manager.Close ();
					}
					break;
				}
				break;
			
			case CurrentScene.Friend:
				switch(sceneState){
				case State.Initialization:
					LoadTextures(friend_Material, "Friend");
					sceneState = State.TextureLoading;
					break;
					
				case State.TextureLoading:
					// Friend, Leaderboard and Chest open their manager only after the query
					// returns. Without a network an error pop-up is shown and the state stays put,
					// so the query is tried again once the pop-up closes and SceneControl resumes.
					if(friend_Material.mainTexture != null) {
						sceneState = State.QueryInvite;
					}
					else{
						sceneState = State.Initialization;
					}
					break;
				case State.QueryInvite:
					if(ZendeNex.HasNetwork()) {
						LoadingAnimation(true);
						sceneState = State.WaitingForCallBack;
						ZendeNexGamble.QueryGambleInvite(this, this.gameObject, "RequestFriendSuccess", new int[]{ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING});
					}
					else {
						LoadingAnimation(false);
						popUp_Manager.Initialization(TextString(MESSAGE, TEXT_ERROR_FRIEND, language_Type),
						                             new string[]{BTN_TEXT_SUBMIT});
					}
					break;
				case State.WaitingForAnimation:
					if (!friend_Manager.IsPlaying()) {
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					friend_Manager.UpdateInformation();
					break;
				case State.Transition:
					friend_Manager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if (!friend_Manager.IsPlaying()) {
						sceneState = State.Initialization;
						currentScene = destinationScene;
						friend_Manager.Close ();
					}
					break;
				}
				break;
			case CurrentScene.Leaderboard:
				switch(sceneState){
				case State.Initialization:
					sceneState = State.TextureLoading;
					// Leaderboard shows the loading animation while its texture loads.
					LoadingAnimation(true);
					LoadTextures(leaderboards_Material, "Leaderboards");
					break;
				case State.TextureLoading:
					if(leaderboards_Material.mainTexture != null) {
						sceneState = State.QueryLeaderboards;
					}
					else{
						LoadingAnimation(true);
						sceneState = State.Initialization;
					}
					break;
				case State.QueryLeaderboards:
					if(ZendeNex.HasNetwork()) {
						LoadingAnimation(true);
						sceneState = State.WaitingForCallBack;
						ZendeNexGamble.QueryGambleRanking(this, this.gameObject,"RequestLeaderboardsSuccess", new int[]{ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING});
					}
					else {
						LoadingAnimation(false);
						popUp_Manager.Initialization(TextString(MESSAGE, TEXT_ERROR_LEADERBOARD, language_Type),
						                             new string[]{BTN_TEXT_SUBMIT});
					}
					break;
				case State.WaitingForAnimation:
					if (!leaderboards_Manager.IsPlaying()) {
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					leaderboards_Manager.UpdateInformation();
					break;
				case State.Transition:
					leaderboards_Manager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if (!leaderboards_Manager.IsPlaying()) {
						sceneState = State.Initialization;
						currentScene = destinationScene;
						leaderboards_Manager.Close ();
					}
					break;
				}
				break;
			case CurrentScene.Chest:
				switch(sceneState){
				case State.Initialization:
					LoadTextures(chest_Material, "Chest");
					sceneState = State.TextureLoading;
					break;
					
				case State.TextureLoading:
					if(chest_Material.mainTexture != null) {
						// Chest queries the treasure after its texture; the Treasure callback
						// opens the chest view.
						sceneState = State.QueryTreasure;
					}
					else{
						sceneState = State.Initialization;
					}
					break;
				case State.QueryTreasure:
					if(ZendeNex.HasNetwork()) {
						LoadingAnimation(true);
						sceneState = State.WaitingForCallBack;
						ZendeNexGamble.QueryGambleTreasure(this, this.gameObject, "Treasure", new int[]{ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING});
					}
					else {
						LoadingAnimation(false);
						popUp_Manager.Initialization(TextString(MESSAGE, TEXT_ERROR_CHEST, language_Type),
						                             new string[]{BTN_TEXT_SUBMIT});
					}
					break;
				case State.WaitingForAnimation:
					if (!chestManager.isPlaying()) {
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					chestManager.Listening();
					break;
				case State.Transition:
					chestManager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if (!chestManager.isPlaying()) {
						sceneState = State.Initialization;
						currentScene = destinationScene;
						chestManager.Close ();
					}
					break;
				}
				break;
			
			case CurrentScene.SignIn:
				switch(sceneState){
				case State.Initialization:
					// timer is reset for the AutoReturning countdown.
					timer = 0f;
					LoadTextures(signIn_Material, "SignIn");
					sceneState = State.TextureLoading;
					break;
					
				case State.TextureLoading:
					// After the texture, the sign-in query runs; RequestSignInSuccess decides
					// between opening the sign-in view and jumping to Quest.
					if(signIn_Material.mainTexture != null) {
						LoadingAnimation(true);
						sceneState = State.QuerySignIn;
					}
					else{
						sceneState = State.Initialization;
					}
					break;
				case State.QuerySignIn:
					if(ZendeNex.HasNetwork()) {
						sceneState = State.WaitingForCallBack;
						ZendeNexGamble.QueryGambleSignIn(this, this.gameObject, "RequestSignInSuccess", new int[]{ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING});
					}
					else {
						LoadingAnimation(false);
						popUp_Manager.Initialization(TextString(MESSAGE, TEXT_ERROR_SIGNIN, language_Type),
						                             new string[]{BTN_TEXT_SUBMIT});
					}
					break;
				case State.WaitingForAnimation:
					if (!signInManager.isPlaying()) {
						sceneState = State.Listening;
					}
					break;
				case State.Transition:
					signInManager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if (!signInManager.isPlaying()) {
						sceneState = State.Initialization;
						currentScene = destinationScene;
						signInManager.Close ();
					}
					break;
				case State.AutoReturning:
					// AutoReturning waits 3 seconds and then starts a transition back to the menu.
					timer += Time.deltaTime;
					if(timer >= 3.0f){
						destinationScene = CurrentScene.Menu;
						sceneState = State.Transition;
						timer = 0f;
					}
					break;
				}
				break;
			case CurrentScene.Daily:
				switch(sceneState){
				case State.Initialization:
					LoadTextures(qadaily_Material, "Q&A&Daily");
					sceneState = State.TextureLoading;
					break;
				case State.TextureLoading:
					if(qadaily_Material.mainTexture != null)
					{
						// Daily also runs UpdateInformation once, right after Initialization.
						dailyManager.Initialization(currentDailyPage);
						dailyManager.UpdateInformation();
						sceneState = State.WaitingForAnimation;
					}
					else{
						sceneState = State.Initialization;
					}
					break;
				case State.WaitingForAnimation:
					if(!dailyManager.IsPlaying()){
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					dailyManager.UpdateInformation();
					break;
				case State.Transition:
					dailyManager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if(!dailyManager.IsPlaying()) {
						// Daily and Level can start a game themselves: they use the menu mask,
						// close their own manager and repeat the menu's fade and load, and
						// GamePlayEntered waits for the mask to open before currentScene becomes
						// Gameplay.
						if(destinationScene == CurrentScene.Gameplay) {
							menuManager.MaskIn();
							dailyManager.Close ();
							sceneState = State.EnteringGamePlay;
						}
						else{
							sceneState = State.Initialization;
							currentScene = destinationScene;
							dailyManager.Close();
						}
					}
					break;
				case State.EnteringGamePlay:
					menu_AudioPlayer.volume = Mathf.Lerp(menu_AudioPlayer.volume, 0.0f, Time.deltaTime * 3.0f);
					if(!menuManager.IsPlaying("Menu_Mask_In")) {
						menu_AudioPlayer.Stop();
						menuManager.MaskOut();
						ActivateGamePlay();
						sceneState = State.GamePlayEntered;
					}
					break;
				case State.GamePlayEntered:
					if(!menuManager.IsPlaying("Menu_Mask_Out")) {
						sceneState = State.Initialization;
						currentScene = destinationScene;
					}
					break;
				}
				break;
			case CurrentScene.Setting:
				switch(sceneState){
				case State.Initialization:
					// Setting, Rename and History load no scene texture and go straight to their
					// manager.
					settingManager.Initialization();
					sceneState = State.WaitingForAnimation;
					break;
				case State.WaitingForAnimation:
					if(!settingManager.isPlaying()){
						sceneState = State.Listening;
					}
					break;
				case State.Transition:
					settingManager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if(!settingManager.isPlaying()){
						sceneState = State.Initialization;
						currentScene = destinationScene;
						settingManager.Close ();
					}
					break;
				}
				break;
			case CurrentScene.Rename:
				switch(sceneState){
				case State.Initialization:
					renameManager.Initialization();
					sceneState = State.WaitingForAnimation;
					break;
				case State.WaitingForAnimation:
					if(!renameManager.IsPlaying()){
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					renameManager.UpdateInformation();
					break;
				case State.Transition:
					renameManager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if(!renameManager.IsPlaying()){
						sceneState = State.Initialization;
						currentScene = destinationScene;
						renameManager.Close ();
					}
					break;
				}
				break;

			case CurrentScene.Level:
				switch(sceneState){
				case State.Initialization:
					LoadTextures(level_Material, LEVEL);
					sceneState = State.TextureLoading;
					break;
					
				case State.TextureLoading:
					if(level_Material.mainTexture != null) {
						levelManager.Initialization();
						sceneState = State.WaitingForAnimation;
					}
					else{
						sceneState = State.Initialization;
					}
					break;
				case State.WaitingForAnimation:
					levelManager.UpdateInformation();
					if (!levelManager.IsPlaying()) {
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					levelManager.UpdateInformation();
					break;
				case State.Transition:
					levelManager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if (!levelManager.IsPlaying()) {
						if(destinationScene == CurrentScene.Gameplay){
							menuManager.MaskIn();
							levelManager.Close ();
							sceneState = State.EnteringGamePlay;
						}
						else{
							sceneState = State.Initialization;
							currentScene = destinationScene;
							levelManager.Close ();
						}
					}
					break;
				case State.EnteringGamePlay:
					menu_AudioPlayer.volume = Mathf.Lerp(menu_AudioPlayer.volume, 0.0f, Time.deltaTime * 3.0f);
					if(!menuManager.IsPlaying("Menu_Mask_In")) {
						menu_AudioPlayer.Stop();
						menuManager.MaskOut();
						ActivateGamePlay();
						sceneState = State.GamePlayEntered;
					}
					break;
				case State.GamePlayEntered:
					if(!menuManager.IsPlaying("Menu_Mask_Out")) {
						sceneState = State.Initialization;
						currentScene = destinationScene;
					}
					break;
				}
				break;
			case CurrentScene.Gameplay:
				switch(sceneState){
				case State.Initialization:
					// In gameplay the lobby only looks up the gameplay scene's Root object, once.
					if (root_Obj == null) {
						root_Obj = GameObject.Find ("Root");
					}
					break;
					
				case State.Transition:
					// Entered through ReturnToLobby: closes the settings, turns the lobby cameras
					// back on, opens the mask and destroys Root with its children; ClosingUp then
					// returns to Menu in Reset so the menu intro plays again.
					setting_Manager.Close ();
					effectCamera.SetActive(true);
					mainCamera.SetActive(true);
					menu_Manager.MaskOut();
					Destroy(root_Obj);
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if(!menu_Manager.IsPlaying("Menu_Mask_Out")) {
						sceneState = State.Reset;
						currentScene = CurrentScene.Menu;
					}
					break;
				}
				break;
			case CurrentScene.History:

				switch(sceneState){
				case State.Initialization:
					history_Manager.Initialization();					
					sceneState = State.WaitingForAnimation;
					break;
				case State.WaitingForAnimation:
					if(!history_Manager.IsPlaying()){
						sceneState = State.Listening;
					}
					break;
				case State.Listening:
					history_Manager.UpdateInformation();
					break;
				case State.Transition:
					history_Manager.Transition();
					sceneState = State.ClosingUp;
					break;
				case State.ClosingUp:
					if(!history_Manager.IsPlaying()){
						sceneState = State.Initialization;
						currentScene = destinationScene;
						history_Manager.Close ();
					}
					break;
				}
				break;
        }
    }

	/// <summary>
	/// Raises the application focus event.
	/// </summary>
	/// <param name='focusStatus'>
	/// Focus status.
	/// </param>
	void OnApplicationFocus(bool focusStatus)
	{
		// Does nothing until boot has reached the menu.
		if(bootupComplete) {
			if(focusStatus) { //Focus OnResume = true
				if(Application.platform == RuntimePlatform.Android) {
					// Regaining focus on Android cancels the three scheduled reminders.
					ZendeNex.CancelNotification("3000");
					ZendeNex.CancelNotification("4000");
					ZendeNex.CancelNotification("4001");
				}
			}
			else if(Application.platform == RuntimePlatform.Android) {
			// On losing focus on Android, a chest reminder is set for the remaining treasure
			// cooldown in seconds.
			if(ZendeNexGamble.TreasureCooldown > 0) {
                ZendeNex.RegisterNotification("3000", "icon", TextString(OTHERS, "Game", language_Type), TextString(NOTIFICATION, "Chest", language_Type),  (int)ZendeNexGamble.TreasureCooldown, 0 );
			}
			// If today's sign-in is still open, a reminder is set for 18:00 today and skipped once
			// that hour has passed; at 15:00 it fires in 10,800 seconds.
			if(!isSignedInToday) {
				DateTime SignInDate = DateTime.Today.AddHours(18);
				TimeSpan SignInResult = SignInDate.Subtract(System.DateTime.Now);
				if (SignInResult.TotalSeconds > 0) {
					ZendeNex.RegisterNotification("4000", "icon", TextString(OTHERS, "Game", language_Type), TextString(NOTIFICATION, "SignIn", language_Type),  (int)SignInResult.TotalSeconds , 0 );
				}
			}
			// A second reminder targets 18:00 tomorrow (today plus 42 hours) and repeats every
			// 86,400 seconds; at 15:00 it fires in 97,200 seconds.
			DateTime SignInDate2 = DateTime.Today.AddHours(42);
			TimeSpan SignInResult2 = SignInDate2.Subtract(DateTime.Now);
			ZendeNex.RegisterNotification("4001", "icon", TextString(OTHERS, "Game", language_Type), TextString(NOTIFICATION, "SignIn", language_Type),  (int)SignInResult2.TotalSeconds, 86400);
		}
		}
	}

	/// <summary>
	/// Scenes the resolution.
	/// </summary>
	/// <param name='tempTransform'>
	/// Temp transform.
	/// </param>
	/// <param name='changePosition'>
	/// If set to <c>true</c> change position.
	/// </param>
	public static void SceneResolution(Transform tempTransform, bool changePosition = false){

		// The factor is width/height divided by 16:9, so a 16:9 screen keeps scale 1 and wider
		// screens scale up.
		float sceneFactor = (float)Screen.width / (float)Screen.height / 1.7777778f;
		
		if (changePosition) {
			// With changePosition, the position becomes a viewport fraction and then world space
			// again; an axis at exactly 0 is pinned to the centre, 0.5.
			Vector3 target = Camera.main.WorldToScreenPoint(tempTransform.position);
			if (tempTransform.position.x != 0f && tempTransform.position.y != 0f) {
				target = new Vector3 (target.x / Screen.width, target.y / Screen.height, 0f);
			}
			else if (tempTransform.position.x == 0f && tempTransform.position.y != 0f) {
				target = new Vector3 (0.5f, target.y / Screen.height, 0f);
			}
			else if (tempTransform.position.x != 0f && tempTransform.position.y == 0f) {
				target = new Vector3 (target.x / Screen.width, 0.5f, 0f);
			}
			else {
				target = new Vector3 (0.5f, 0.5f, 0f);
			}
			// Viewport to world on the main camera; z is kept from the transform, not from the
			// result.
			target = Camera.main.ViewportToWorldPoint (target);
			tempTransform.position = new Vector3 (target.x, target.y, tempTransform.position.z);
		}
		
		// Only x and y are scaled.
		tempTransform.localScale = new Vector3(sceneFactor, sceneFactor, 1.0f);
	}

	/// <summary>
	/// Resolutions the check.
	/// </summary>
	/// <param name='tempTransforms'>
	/// Temp transforms.
	/// </param>
	public static void ResolutionCheck(Transform[] tempTransforms) {
		// Each transform is both repositioned and scaled.
		for (int i = 0; i < tempTransforms.Length; i ++) {
			SceneResolution (tempTransforms[i], true);
		}
	}
	#region Game Logic
	#region Text String Save File
	/// <summary>
	/// Looks up saveTable[parent][child][grandChild] as a string. A missing child or grandchild
	/// gives null, since a Hashtable returns null for an unknown key; a missing parent makes the
	/// foreach throw a NullReferenceException.
	/// </summary>
	public static string TextString(string parent, string child, string grandChild){
		Hashtable table = (Hashtable)saveTable[parent];
		Hashtable textItems = new Hashtable();
		string textItem = string.Empty;
		foreach(string key in table.Keys)
		{
			if(key == child)
			{
				textItems = (Hashtable)table[key];
				
				foreach(string item in textItems.Keys){
					if(item == grandChild){
						textItem = item;
						break;
					}
				}
			}
		}
		return (string)textItems[textItem];
	}
	
	/// <summary>
	/// Number of child entries under a top-level table; RandomUser uses it as the number of CPU
	/// names per list.
	/// </summary>
	public static int TextStringParentCount(string parent){
		Hashtable table = (Hashtable)saveTable[parent];
		
		int counts = table.Count;
		
		return counts;
	}
	
	/// <summary>
	/// Number of entries under one child, or 0 when the child is absent.
	/// </summary>
	public static int TextStringCount(string parent, string child){
		Hashtable table = (Hashtable)saveTable[parent];
		
		Hashtable temp = new Hashtable();
		int counts = 0;
		foreach(string key in table.Keys)
		{
			if(key == child)
			{
				temp = (Hashtable)table[key];
				counts = temp.Count;
				break;	
			}
		}
		return counts;
	}
	#endregion
	
    #region Save File Process
	/// <summary>
	/// Saves the game.
	/// </summary>
	public static void SaveGame(){
		// Serializes the whole save through ToHashtable and stores it with the service as the
		// game-data string that the LoadingSave boot step reads back.
		string table = JSON.JsonEncode (ToHashtable (gameSave));
		
        ZendeNex.SaveGameData (table);

		// Also uploads a summary: title level, coins, diamonds, title, games played and won,
		// avatar frame and coin level.
		ZendeNexGamble.UploadGambleData (null, null, string.Empty, null, (int)gameSave.CurrentTitleLevel, (long)gameSave.Currency, (int)gameSave.Diamond, (int)gameSave.CurrentTitle, (int)gameSave.Achievement_Played, (int)gameSave.Achievement_Win, gameSave.CurrentAvatarFrame, (int)gameSave.CurrencyLevel);
    }

	/// <summary>
	/// Converts the game save into a hashtable.
	/// </summary>
	/// <returns>The hashtable.</returns>
	/// <param name='save'>
	/// Save.
	/// </param>
	public static Hashtable ToHashtable(GameSave save){
		// The keys here must match the ones LoadSave reads; a saved value under any other key is
		// ignored on load and the field keeps its default.
		Hashtable table = new Hashtable ();
		table.Add ("PlayerName", save.PlayerName);
		table.Add ("Currency", (long)save.Currency);
		table.Add (DIAMOND, (int)save.Diamond);
		table.Add ("CurrentTitle", (int)save.CurrentTitle);
		table.Add ("CurrentTitleLevel", (int)save.CurrentTitleLevel);
		table.Add ("CurrentTitleLevelExp", (int)save.CurrentTitleLevelExp);
		table.Add ("CurrentAvatarFrame", save.CurrentAvatarFrame);
		table.Add ("lastPurchase", save.lastPurchase);
		table.Add ("CurrencyLevel", (int)save.CurrencyLevel);
		table.Add ("IsFirstTime", save.IsFirstTime);
		table.Add ("NameChanged", save.NameChanged);

		table.Add ("Daily_Played", (int)save.Daily_Played);
		table.Add ("Daily_Win", (int)save.Daily_Win);
		table.Add ("Daily_Lost", (int)save.Daily_Lost);
		table.Add ("Daily_Add", (int)save.Daily_Add);
		table.Add ("Daily_Coin", (long)save.Daily_Coin);
		table.Add ("Daily_Diamond", (int)save.Daily_Diamond);
		table.Add ("Daily_SuccessfulInvite", (int)save.Daily_SuccessfulInvite);
		table.Add ("Daily_RequestInvite", (int)save.Daily_RequestInvite);
		table.Add ("Daily_Share", (int)save.Daily_Share);

		table.Add ("Daily_Played_Level", (int)save.Daily_Played_Level);
		table.Add ("Daily_Win_Level", (int)save.Daily_Win_Level);
		table.Add ("Daily_Lost_Level", (int)save.Daily_Lost_Level);
		table.Add ("Daily_Add_Level", (int)save.Daily_Add_Level);
		table.Add ("Daily_Coin_Level", (int)save.Daily_Coin_Level);
		table.Add ("Daily_Diamond_Level", (int)save.Daily_Diamond_Level);
		table.Add ("Daily_SuccessfulInvite_Level", (int)save.Daily_SuccessfulInvite_Level);
		table.Add ("Daily_RequestInvite_Level", (int)save.Daily_RequestInvite_Level);
		table.Add ("Daily_Share_Level", (int)save.Daily_Share_Level);

		table.Add ("Achievement_Played", (int)save.Achievement_Played);
		table.Add ("Achievement_Win", (int)save.Achievement_Win);
		table.Add ("Achievement_Lost", (int)save.Achievement_Lost);
		table.Add ("Achievement_Add", (int)save.Achievement_Add);
		table.Add ("Achievement_Coin", (long)save.Achievement_Coin);
		table.Add ("Achievement_Diamond", (int)save.Achievement_Diamond);
		table.Add ("Achievement_SuccessfulInvite", (int)save.Achievement_SuccessfulInvite);
		table.Add ("Achievement_RequestInvite", (int)save.Achievement_RequestInvite);
		table.Add ("Achievement_Share", (int)save.Achievement_Share);

		table.Add ("Achievement_Played_Level", (int)save.Achievement_Played_Level);
		table.Add ("Achievement_Win_Level", (int)save.Achievement_Win_Level);
		table.Add ("Achievement_Lost_Level", (int)save.Achievement_Lost_Level);
		table.Add ("Achievement_Add_Level", (int)save.Achievement_Add_Level);
		table.Add ("Achievement_Coin_Level", (int)save.Achievement_Coin_Level);
		table.Add ("Achievement_Diamond_Level", (int)save.Achievement_Diamond_Level);
		table.Add ("Achievement_SuccessfulInvite_Level", (int)save.Achievement_SuccessfulInvite_Level);
		table.Add ("Achievement_RequestInvite_Level", (int)save.Achievement_RequestInvite_Level);
		table.Add ("Achievement_Share_Level", (int)save.Achievement_Share_Level);

		table.Add ("Achievement_Pair", (int)save.Achievement_Pair);
		table.Add ("Achievement_TwoPair", (int)save.Achievement_TwoPair);
		table.Add ("Achievement_ThreeOfAKind", (int)save.Achievement_ThreeOfAKind);
		table.Add ("Achievement_Straight", (int)save.Achievement_Straight);
		table.Add ("Achievement_FullHouse", (int)save.Achievement_FullHouse);
		table.Add ("Achievement_Flush", (int)save.Achievement_Flush);
		table.Add ("Achievement_FourOfAKind", (int)save.Achievement_FourOfAKind);
		table.Add ("Achievement_StraightFlush", (int)save.Achievement_StraightFlush);
		table.Add ("Achievement_RoyalStraightFlush", (int)save.Achievement_RoyalStraightFlush);
		table.Add ("Achievement_KnockOuts", (int)save.Achievement_KnockOuts);
		table.Add ("Achievement_AllIn", (int)save.Achievement_AllIn);
		table.Add ("Achievement_Folded", (int)save.Achievement_Folded);

		table.Add ("Achievement_Pair_Level", (int)save.Achievement_Pair_Level);
		table.Add ("Achievement_TwoPair_Level", (int)save.Achievement_TwoPair_Level);
		table.Add ("Achievement_ThreeOfAKind_Level", (int)save.Achievement_ThreeOfAKind_Level);
		table.Add ("Achievement_Straight_Level", (int)save.Achievement_Straight_Level);
		table.Add ("Achievement_FullHouse_Level", (int)save.Achievement_FullHouse_Level);
		table.Add ("Achievement_Flush_Level", (int)save.Achievement_Flush_Level);
		table.Add ("Achievement_FourOfAKind_Level", (int)save.Achievement_FourOfAKind_Level);
		table.Add ("Achievement_StraightFlush_Level", (int)save.Achievement_StraightFlush_Level);
		table.Add ("Achievement_RoyalStraightFlush_Level", (int)save.Achievement_RoyalStraightFlush_Level);
		table.Add ("Achievement_KnockOuts_Level", (int)save.Achievement_KnockOuts_Level);
		table.Add ("Achievement_AllIn_Level", (int)save.Achievement_AllIn_Level);
		table.Add ("Achievement_Folded_Level", (int)save.Achievement_Folded_Level);

		table.Add ("GameSpeed", save.GameSpeed);

		table.Add ("Level_5_Unlocked", save.Level_5_Unlocked);
		table.Add ("Level_6_Unlocked", save.Level_6_Unlocked);
		table.Add ("Level_7_Unlocked", save.Level_7_Unlocked);
		table.Add ("Level_8_Unlocked", save.Level_8_Unlocked);
		table.Add ("Level_9_Unlocked", save.Level_9_Unlocked);
		table.Add ("Level_10_Unlocked", save.Level_10_Unlocked);

		table.Add ("dailyTime", save.dailyTime);
		table.Add ("expDoubleTime", save.expDoubleTime);
		table.Add ("removeCommision", save.removeCommision);
		table.Add ("removeAds", save.removeAds);
		table.Add ("vipExpirationDate", save.vipExpirationDate);
		table.Add ("forceBet", (int)save.forceBet);
		table.Add ("buyTime", save.buyTime);

		table.Add ("hasMissionWalled", save.hasMissionWalled);

		table.Add ("historyCounts", (int)save.historyCounts);
		table.Add ("historyIndex", (int)save.historyIndex);

		// History is written as a JSON array that includes null slots, which LoadSave skips.
		ArrayList history = new ArrayList ();
		if (save.gameHistory != null) {
			for (int i = 0; i < save.gameHistory.Length; i++) {
				history.Add (save.gameHistory[i]);
			}
		}
		if (history != null) {
			table.Add ("gameHistory", history);
		}

		// Only the list of unlocked frame ids is saved; LoadSave rebuilds the per-frame unlock
		// flags from it.
		ArrayList avatars = new ArrayList ();
		for (int i = 0; i < save.avatarList.Count; i++) {
			avatars.Add (save.avatarList[i]);
		}
		table.Add ("avatarList", avatars);

		return table;
	}

	/// <summary>
	/// Gets the timestamp.
	/// </summary>
	/// <returns>The timestamp.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	public static long GetTimestamp(DateTime value) {
		// The epoch is created without a kind, so ToLocalTime treats it as UTC and converts it to
		// local time; subtracting that from a local time gives seconds since the Unix epoch, cut
		// toward zero by the cast.
		TimeSpan temp_Span = value - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
		return (long)temp_Span.TotalSeconds;
	}

	/// <summary>
	/// Returns the timestamp.
	/// </summary>
	/// <returns>The timestamp.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	public static DateTime ReturnTimestamp(long value) {	
		// The reverse direction: the seconds are added to the epoch taken as UTC, and the result
		// is converted to local time.
		return new DateTime(1970,1,1,0,0,0,0).AddSeconds(value).ToLocalTime();
	}
	#endregion

	#region Method Calls
	/// <summary>
	/// Currencies the type.
	/// </summary>
	/// <returns>The type.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	public static string CurrencyType(long value) {
		string currencyValue = string.Empty;
		// Tiers compare the absolute value, so negatives get the same suffix. At 10^15 and above
		// the value is divided by 10^12 and shown without decimals with Currency_3, e.g.
		// 2,500,000,000,000,000 shows as 2,500.
		if (Math.Abs(value) >= currency_Tri) {
			double coinValue = value / 1000000000000d;
			currencyValue = coinValue.ToString ("N0") + TextString(OTHERS, "Currency_3", language_Type);
		}
		else if (Math.Abs(value) >= currency_T) {
			// Two decimals come from flooring hundredths: 3,456,000,000,000 / 10^10 = 345.6,
			// floored to 345, shown as 3.45 with Currency_3.
			double coinValue = System.Math.Floor (value / 10000000000d) / 100;
			currencyValue = coinValue.ToString ("N2") + TextString(OTHERS, "Currency_3", language_Type);
		}
		else if (Math.Abs(value) >= currency_Bil) {
			// 7,890,000,000 / 10^7 = 789, shown as 7.89 with Currency_2.
			double coinValue = System.Math.Floor (value / 10000000d) / 100;
			currencyValue = coinValue.ToString ("N2") + TextString(OTHERS, "Currency_2", language_Type);
		} 
		else if (Math.Abs(value) >= currency_Mil) {
			// 1,234,567 / 10,000 = 123.4567, floored to 123, shown as 1.23 with Currency_1; floor
			// rounds negatives down, so -1,234,567 shows as -1.24.
			double coinValue = System.Math.Floor (value / 10000d) / 100;
			currencyValue = coinValue.ToString ("N2") + TextString(OTHERS, "Currency_1", language_Type);
		}
		//This is to handle zero value, will not display 'k' currency name
		else {
			// Below a million the whole number is shown with group separators from the current
			// culture.
			currencyValue = value.ToString("N0");
		}

		return currencyValue;
	}
	
	/// <summary>
	/// Currencies the type.
	/// </summary>
	/// <returns>The type.</returns>
	/// <param name='multiplier'>
	/// Multiplier.
	/// </param>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='sign'>
	/// Sign.
	/// </param>
	public static string CurrencyType(long multiplier, long value, string sign) {
		// The value is scaled before formatting and sign goes in front, e.g. multiplier 1000,
		// value 1,500 and sign '+' give '+1.50' with the Currency_1 suffix.
		value *= multiplier;
		return sign + CurrencyType(value);
	}

	/// <summary>
	/// Texts the break.
	/// </summary>
	/// <returns>The break.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	public static string TextBreak(string value) {
		// Turns the two-character sequence backslash-n from the text data into a real line break.
		return value.Replace ("\\n", "\n");
	}
	#endregion

	/// <summary>
	/// Coins the update.
	/// </summary>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='shouldSave'>
	/// Should save.
	/// </param>
	public static void CoinUpdate(long value, bool shouldSave){
		// AddCurrency clamps the new total between 0 and limit, but the daily and achievement coin
		// counters add the raw value, so a loss lowers them.
		gameSave.Currency = AddCurrency((long)gameSave.Currency, value);
		
		gameSave.Daily_Coin += value;
		gameSave.Achievement_Coin += value;
		menu_Manager.UpdateCurrency (true, false);
		// Without shouldSave the change stays in memory until some later SaveGame.
		if (shouldSave) {
			menu_Manager.UpdateIcons();
			SaveGame ();
		}
	}

	/// <summary>
	/// Diamonds the update.
	/// </summary>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='shouldSave'>
	/// Should save.
	/// </param>
	public static void DiamondUpdate(int value, bool shouldSave){
		// Diamonds are added with no clamp.
		gameSave.Diamond += value;
		
		gameSave.Daily_Diamond += value;
		gameSave.Achievement_Diamond += value;
		menu_Manager.UpdateCurrency (false, true);
		if (shouldSave) {
			menu_Manager.UpdateIcons();
			SaveGame ();
		}
	}

	/// <summary>
	/// Adds the currency.
	/// </summary>
	/// <returns>The currency.</returns>
	/// <param name='number'>
	/// Number.
	/// </param>
	/// <param name='value'>
	/// Value.
	/// </param>
	public static long AddCurrency(long number, long value){
		// e.g. 100 plus -250 gives 0, and any sum above 99,999,999,999,999,999 becomes that limit.
		long temp = number + value;
		if (temp > limit) {
			temp = limit;
		}
		if (temp < 0) {
			temp = 0;
		}
		return temp;
	}

	/// <summary>
	/// Currencies the update.
	/// </summary>
	public static void CurrencyUpdate() {
		// Sends the coin total to the service as a string.
		ZendeNex.CurrencyUpdate (gameSave.Currency.ToString());
	}
	
	/// <summary>
	/// Wins the rate update.
	/// </summary>
	public static void WinRateUpdate() {
        // Percentage of played games won, e.g. 30 wins out of 120 played gives 25; it stays 0
        // while there are no wins.
        float winNumber = (int)gameSave.Achievement_Win;
		float totalNumber = (int)gameSave.Achievement_Played;
		float winRate = 0;
		
		if (winNumber > 0) {
			winRate = winNumber/totalNumber*100;
		}
		
		// Sent in the default float string form.
		ZendeNex.WinRateUpdate(winRate.ToString());
	}

	/// <summary>
	/// Gets the history info.
	/// </summary>
	/// <returns>The latest ten game histories.</returns>
	public static GameHistory[] GetHistoryInfo() {

		// Always returns ten entries; entries past the stored count keep the defaults: date 0, a
		// loss and a result of 0.
		GameHistory[] gameHistory = new GameHistory[10];
		
		for(int i=0; i<gameHistory.Length; i++){
			gameHistory[i] = new GameHistory(0, false, 0);
		}
		
		// At most the ten latest games are read.
		int temporaryCount = gameSave.historyCounts;
		
		if (temporaryCount > 10) {
			temporaryCount = 10;
		}

		// The save's ring holds the latest game at historyIndex - 1 and the earlier ones below it.
		for (int i = 0; i < temporaryCount; i++) {
			// Adding the array length before the modulo keeps the index from going negative: with
			// a 50-slot array and historyIndex 3, i = 0 reads slot 2 and i = 3 reads slot 49.
			Hashtable history = (Hashtable)JSON.JsonDecode(gameSave.gameHistory[((int)gameSave.historyIndex - 1 - i + gameSave.gameHistory.Length) % gameSave.gameHistory.Length]);
			// Entries missing either key keep their defaults.
			if(history != null && history["DidWin"] != null && history["Result"] != null){
				gameHistory[i].DidWin = bool.Parse(history["DidWin"].ToString());
				gameHistory[i].Result = long.Parse(history["Result"].ToString());
			}
		}

		return gameHistory;
	}

	/// <summary>
	/// Activates the game play.
	/// </summary>
	public void ActivateGamePlay() {

		// Loads the gameplay scene on top of the lobby, then hides the lobby cameras and menu and
		// drops the scene textures.
		Application.LoadLevelAdditive ("GamePlay");
		mainCamera.SetActive (false);
		effectCamera.SetActive(false);
		menu_Manager.menu_Obj.SetActive(false);
        DestroyTextures();
	}

	/// <summary>
	/// Deactivates the game play.
	/// </summary>
	public void DeactivateGamePlay() {
        // Only reactivates the menu root; the cameras come back in the Gameplay Transition state.
        menu_Manager.menu_Obj.SetActive(true);
    }
	#endregion
	#endregion

	#region Language Text & String Methods
	/// <summary>
	/// Inits the pop up message.
	/// </summary>
	/// <param name='gambleBehavior'>
	/// Gamble behavior.
	/// </param>
	/// <param name='message'>
	/// Message.
	/// </param>
	/// <param name='buttons'>
	/// Buttons.
	/// </param>
	public static void InitPopUpMessage (IGambleBehavior gambleBehavior, string message, string[] buttons) {
		
		if (gambleBehavior != null) {
			GameManager.gambleBehavior = gambleBehavior;
		}
		
		// Setting isSettingActive lets Touch handle lobby input while the gameplay scene is
		// current.
		isSettingActive = true;
		
		// Pop-ups opened for the gameplay side use code 0.
		popUp_Manager.Initialization(message, buttons, 0);
	}
	
	/// <summary>
	/// Closes the pop up message.
	/// </summary>
	public static void ClosePopUpMessage () {
		popUp_Manager.Transition ();
	}
	
	/// <summary>
	/// Returns to lobby.
	/// </summary>
	public static void ReturnToLobby () {
		// Sets Transition, which the Gameplay branch of SceneControl handles by tearing down the
		// game and returning to the menu.
		isSettingActive = false;
		
		sceneState = State.Transition;
		// From now on, hasPlayed goes along with the lobby message request.
		hasPlayed = true;
	}

	/// <summary>
	/// Gets the music volume.
	/// </summary>
	/// <returns>The music volume.</returns>
	public static float GetMusicVolume () {
		return musicVolume;
	}
	
	/// <summary>
	/// Gets the SF x volume.
	/// </summary>
	/// <returns>The SF x volume.</returns>
	public static float GetSFXVolume () {
		return effectVolume;
	}
	
	/// <summary>
	/// Gets the speed.
	/// </summary>
	/// <returns>The speed.</returns>
	public static int GetGameSpeed () {
		return gameSave.GameSpeed;
	}
	
	/// <summary>
	/// Gets the language.
	/// </summary>
	/// <returns>The language.</returns>
	public static string GetLanguage(){
		return language_Type;
	}

	/// <summary>
	/// Shows the ad.
	/// </summary>
	public static void ShowAd() {
		// Ads are shown only while removeAds is exactly 0; any credited purchase sets it to -99
		// through ReturnIAB.
		if (gameSave.removeAds == 0) {
			ZendeNex.ShowAd();
		}
	}

	/// <summary>
	/// Converts a long value to int, or 0 when it does not fit.
	/// </summary>
	/// <returns>The int.</returns>
	/// <param name='defaultVal'>
	/// Value.
	/// </param>
	public static int ConvertInt(long defaultVal){
		try{
			// Convert.ToInt32 throws OverflowException outside the int range, so e.g.
			// 3,000,000,000 returns 0 instead of a wrapped value.
			return Convert.ToInt32(defaultVal);
		}
		catch(Exception) {
			return 0;
		}
	}

	/// <summary>
	/// Loads the long.
	/// </summary>
	/// <returns>The long.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='defaultVal'>
	/// Default value.
	/// </param>
	public static long LoadLong(object value, long defaultVal){
		try{
			// Null gives the default, and so does any value Convert can't handle, such as a
			// non-numeric string; a double is rounded to the nearest whole number by Convert.
			if (value != null) {
				return Convert.ToInt64(value);
			}
			else{
				return defaultVal;
			}
		}
		catch(Exception) {
			return defaultVal;
		}
	}

	/// <summary>
	/// Loads the int.
	/// </summary>
	/// <returns>The int.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='defaultVal'>
	/// Default value.
	/// </param>
	int LoadInt(object value, int defaultVal){
		try{
			if (value != null) {
				return Convert.ToInt32(value);
			}
			else{
				return defaultVal;
			}
		}
		catch(Exception) {
			return defaultVal;
		}
	}
	
	/// <summary>
	/// Loads the float.
	/// </summary>
	/// <returns>The float.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='defaultVal'>
	/// Default value.
	/// </param>
	float LoadFloat(object value, float defaultVal){
		try{
			if (value != null) {
				return Convert.ToSingle(value);
			}
			else{
				return defaultVal;
			}
		}
		catch(Exception) {
			return defaultVal;
		}
	}

	/// <summary>
	/// Loads the bool.
	/// </summary>
	/// <returns>The bool.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='defaultVal'>
	/// Default value.
	/// </param>
	bool LoadBool(object value, bool defaultVal){
		try{
			if (value != null) {
				// Convert.ToBoolean accepts a bool, a number (nonzero is true) or the strings True
				// and False in any case; anything else gives the default.
				return Convert.ToBoolean(value);
			}
			else{
				return defaultVal;
			}
		}
		catch(Exception) {
			return defaultVal;
		}
	}

	/// <summary>
	/// Loads the string.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='defaultVal'>
	/// Default value.
	/// </param>
	string LoadString(object value, string defaultVal){
		try{
			if (value != null) {
				return Convert.ToString(value);
			}
			else{
				return defaultVal;
			}
		}
		catch(Exception) {
			return defaultVal;
		}
	}

	/// <summary>
	/// Strings to bool.
	/// </summary>
	/// <returns>The to bool.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='defaultVal'>
	/// Default value.
	/// </param>
	bool StringToBool(string value, bool defaultVal){
		try{
			// Null or empty strings give the default without an attempt to parse.
			if (!string.IsNullOrEmpty(value)) {
				return Convert.ToBoolean(value);
			}
			else{
				return defaultVal;
			}
		}
		catch(Exception) {
			return defaultVal;
		}
	}

	/// <summary>
	/// Strings to int.
	/// </summary>
	/// <returns>The to int.</returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='defaultVal'>
	/// Default value.
	/// </param>
	int StringToInt(string value, int defaultVal){
		try{
			if (!string.IsNullOrEmpty(value)) {
				return Convert.ToInt32(value);
			}
			else{
				return defaultVal;
			}
		}
		catch(Exception) {
			return defaultVal;
		}
	}

	/// <summary>
	/// Loads the profile.
	/// </summary>
	/// <returns>The profile.</returns>
	public IEnumerator LoadProfile(){
		// Uses the platform user's image when there is one, passed to TextureScale.Bilinear with
		// 129 by 129 before the sprite is built; otherwise the default picture is used.
		if (ZendeNex.GetPlatformUser () != null && ZendeNex.GetPlatformUser ().image != null) {
			selfTexture = ZendeNex.GetPlatformUser ().image;
			TextureScale.Bilinear (selfTexture,129, 129);
			Sprite TempSprite = Sprite.Create(selfTexture, new Rect(0f,0f,selfTexture.width, selfTexture.height), new Vector2(0.5f, 0.5f), 100);
			profileSprite.sprite = TempSprite;
		}
		else {
			selfTexture = originalTexture;
			Sprite TempSprite = Sprite.Create(selfTexture, new Rect(0f,0f,selfTexture.width, selfTexture.height), new Vector2(0.5f, 0.5f), 100);
			profileSprite.sprite = TempSprite;
		}
		// All the work happens before this first yield, and the coroutine ends on the following
		// frame.
		yield return 0;
	}

	#region LOAD, UNLOAD TEXTURES RELATED TO SCENES
	/// <summary>
	/// Loads '&lt;name&gt;_HD' or '&lt;name&gt;_UHD' from Resources only when the material has no
	/// main texture, so repeated Initialization passes don't reload; the TextureLoading states test
	/// the same property.
	/// </summary>
	public void LoadTextures(Material mat, string textureName) {
		if (mat.mainTexture == null) {
			TextAsset _background = Resources.Load(textureName+"_"+textureType) as TextAsset;
			Texture2D yourTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			yourTexture.LoadImage(_background.bytes);
			
			yourTexture.Apply(false,true);
			mat.mainTexture = yourTexture;
		}
	}

	/// <summary>
	/// Destroys the material's texture, then forces a garbage collection and unloads unreferenced
	/// assets.
	/// </summary>
	public void DestroyTextures(Material mat) {
		if (mat.mainTexture != null) {
			Destroy (mat.mainTexture);
		}
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Checks the currency level to see which coin sprite should be displayed.
	/// </summary>

	public void CheckCurrencyLevel(){
		// Every coin sprite switches to 's_coin_' plus the coin level, e.g. s_coin_3.
		for (int i = 0; i < coinSprites.Length; i++) {
			coinSprites[i].SetSprite("s_coin_"+gameSave.CurrencyLevel);
		}
	}

	/// <summary>
	/// Destroies the textures.
	/// </summary>
	public void DestroyTextures() {

		// References are cleared rather than destroyed; GC.Collect and UnloadUnusedAssets
		// afterwards let Unity free any texture nothing else holds, and the next scene visit
		// reloads it through LoadTextures.
		if (purchase_Material.mainTexture != null) {
			purchase_Material.mainTexture = null;
		}

		if (qadaily_Material.mainTexture != null) {
			qadaily_Material.mainTexture = null;
		}

		if (signIn_Material.mainTexture != null) {
			signIn_Material.mainTexture = null;
		}

		if (chest_Material.mainTexture != null) {
			chest_Material.mainTexture = null;
		}

		if (friend_Material.mainTexture != null) {
			friend_Material.mainTexture = null;
		}

		if (leaderboards_Material.mainTexture != null) {
			leaderboards_Material.mainTexture = null;
		}

		if (level_Material.mainTexture != null) {
			level_Material.mainTexture = null;
		}
		
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	#endregion
	/// <summary>
	/// Logs the scene and state only when they change, and only with the service's dev debug flag
	/// on.
	/// </summary>
	public void DebugMode(){
		if (ZendeNex.DEV_DEBUG) {
			if (debugScene != currentScene) {
				debugScene = currentScene;
				Debug.Log("Current Scene = "+currentScene);
			}
			if (debugState != sceneState) {
				debugState = sceneState;
				Debug.Log("Current State = "+sceneState);
			}
		}
	}
	
	/// <summary>
	/// Games the over check.
	/// </summary>
	/// <param name='isUnlocked'>
	/// If set to <c>true</c> is unlocked.
	/// </param>
	/// <param name='coinLevel'>
	/// Coin level.
	/// </param>
	public void GameOverCheck(bool isUnlocked, int coinLevel){
		// Checked in order: an unlocked level with coin level at least coinLevel gives TOOMUCH
		// (code 10), else a positive forceBet gives AGAINADD (6), else AGAIN (7); all three use No
		// then Yes buttons.
		if (isUnlocked && (int)gameSave.CurrencyLevel >= coinLevel) {
			popUpMessageManager.Initialization(TextString(MESSAGE, TEXT_GAMEPLAY_TOOMUCH, language_Type),
			                                   new string[]{BTN_TEXT_NO, BTN_TEXT_YES}, 10);
		}
		else if((int)gameSave.forceBet > 0) {
			popUpMessageManager.Initialization(TextString(MESSAGE, TEXT_GAMEPLAY_AGAINADD, language_Type),
			                                   new string[]{BTN_TEXT_NO, BTN_TEXT_YES}, 6);
		}
		else{
			popUpMessageManager.Initialization(TextString(MESSAGE, TEXT_GAMEPLAY_AGAIN, language_Type),
			                                   new string[]{BTN_TEXT_NO, BTN_TEXT_YES}, 7);
		}
	}
	
	/// <summary>
	/// Some Methods For Purchasing
	/// </summary>
	public void PurchaseCheck(){
		// lastPurchase 0 to 4 maps to pile, pouch, bag, box and crate, and any other value keeps
		// pile; the result comes back in onPurchaseItem.
		string purchaseID = IAB_ITEM_PILE;
		
		switch((int)gameSave.lastPurchase)
		{
		case 0: purchaseID = IAB_ITEM_PILE; break;
		case 1: purchaseID = IAB_ITEM_POUCH; break;
		case 2: purchaseID = IAB_ITEM_BAG; break;
		case 3: purchaseID = IAB_ITEM_BOX; break;
		case 4: purchaseID = IAB_ITEM_CRATE; break;
		}
		
		ZendeNex.PurchaseItem(game_Manager.gameObject, "onPurchaseItem", purchaseID);
	}
	
	/// <summary>
	/// Updates the last purchase.
	/// </summary>
	/// <param name='value'>
	/// Value.
	/// </param>
	void UpdateLastPurchase(int value){
		// Advances the suggested pack only when the bought pack is the suggested one. value is
		// 1-based, so buying the pouch (2) at lastPurchase 1 moves it to 2 (bag), and buying the
		// crate at 4 wraps to 0.
		if((int)gameSave.lastPurchase == value-1)
		{
			gameSave.lastPurchase ++;
			if(gameSave.lastPurchase > 4)
			{
				gameSave.lastPurchase = 0;
			}
			SaveGame();
		}
	}
	
	/// <summary>
	/// Sets the connecting animation.
	/// </summary>
	/// <param name='isActive'>
	/// Is active.
	/// </param>
	public void SetConnectingAnimation(bool isActive){
	}
	
	/// <summary>
	/// Popups the message.
	/// </summary>
	/// <param name='message'>
	/// Message.
	/// </param>
	/// <param name='buttons'>
	/// Buttons.
	/// </param>
	/// <param name='listener'>
	/// Listener.
	/// </param>
	/// <param name='callback'>
	/// Callback.
	/// </param>
	public void PopupMessage (string message, string[] buttons,GameObject listener,string callback){
		
		// Keeps the message, buttons, listener and callback in fields, and records the scene the
		// pop-up was raised from.
		popUpMessage = message;
		popUpMessageListner = listener;
		popUpMessageCallBack = callback;
		popUpMessageButtonsCount = buttons;
		
		fromScene = currentScene;
		// While GetCPUInfo's query runs, no pop-up is shown; the listener is called at once with 0
		// instead, through SendMessage, which ignores a missing method.
		if(!isQuering)
		{
			popUp_Manager.Initialization (message, buttons, -1);
		}
		else if(popUpMessageListner != null)
		{
			popUpMessageListner.SendMessage(popUpMessageCallBack, 0, SendMessageOptions.DontRequireReceiver);
		}
		// The loading animation is stopped in both cases.
		LoadingAnimation (false);
	}
	#region IAP
	
	/// <summary>
	/// Raises the login success event.
	/// </summary>
	/// <param name='isSuccess'>
	/// If set to <c>true</c> is success.
	/// </param>
	void OnLoginSuccess(bool isSuccess) {
		LoadingAnimation (false);
		// Success continues boot with LoadingSave and clears the first-boot flag in ObscuredPrefs;
		// failure returns to Initialization, which sends the login again on the next frame.
		if (isSuccess) {
			sceneState = State.LoadingSave;
			if(firstBootUp)
			{
				firstBootUp = false;
				ObscuredPrefs.SetBool("FirstBootUp", false);
			}
		}
		else {
			sceneState = State.Initialization;
		}
	}
	
	/// <summary>
	/// Raises the request sign in success event.
	/// </summary>
	/// <param name='isSuccess'>
	/// If set to <c>true</c> is success.
	/// </param>
	void RequestSignInSuccess(bool isSuccess) {
		// Sign-in status is cached for the OnApplicationFocus reminders before any branch runs.
		signInDay = ZendeNexGamble.SignInContinuous;
		isSignedInToday = ZendeNexGamble.IsSignInToday;
		LoadingAnimation(false);
		if (currentScene == CurrentScene.SignIn) {
			if (isSuccess) {
				
				// In the SignIn scene the view opens when a sign-in is due; otherwise it still
				// opens unless the visit came from the menu, which jumps straight to the Quest
				// main page.
				if(!ZendeNexGamble.IsSignInToday && ZendeNexGamble.SignInCooldown <= 0){
						signInDay = ZendeNexGamble.SignInContinuous;
						signIn_Manager.Initialization();
						sceneState = State.WaitingForAnimation;
				}
				else{
					if(!signIn_Manager.isFromMenu){
						signIn_Manager.Initialization();
						sceneState = State.WaitingForAnimation;
					}
					else{
						
						currentScene = CurrentScene.Quest;
						currentPage = Page.MainQuest;
						sceneState = State.Initialization;
					}
				}
			}
			else {
				// On failure an error pop-up is shown and the scene switches straight to Quest,
				// without a transition.
				popUp_Manager.Initialization(TextString(MESSAGE, TEXT_ERROR_ERROR, language_Type),
				                             new string[]{BTN_TEXT_SUBMIT});
				currentScene = CurrentScene.Quest;
				currentPage = Page.MainQuest;
				sceneState = State.Initialization;
			}
		}
		else {
			// Outside the SignIn scene this is the menu's background check: tempSignInCounts
			// becomes 1 only if today's sign-in is not done and its cooldown is over, then quests
			// and menu icons refresh.
			if(!ZendeNexGamble.IsSignInToday){
				if(ZendeNexGamble.SignInCooldown <= 0) {
					questAchievement_Manager.tempSignInCounts = 1;
				}
				else {
					questAchievement_Manager.tempSignInCounts = 0;
				}
			}
			else {
				questAchievement_Manager.tempSignInCounts = 0;
			}
			questAchievement_Manager.Reset ();
			menu_Manager.UpdateIcons();
		}
	}
	
	/// <summary>
	/// Raises the request leaderboards success event.
	/// </summary>
	/// <param name='isSuccess'>
	/// If set to <c>true</c> is success.
	/// </param>
	void RequestLeaderboardsSuccess(bool isSuccess) {
		LoadingAnimation(false);
		// Replies that arrive after the player has left the Leaderboard scene are ignored; failure
		// shows an error and drops back to Menu Initialization.
		if (currentScene == CurrentScene.Leaderboard) {
			if (isSuccess) {
				leaderboards_Manager.Initialization ();
				sceneState = State.WaitingForAnimation;
			}
			else {
				popUp_Manager.Initialization(TextString(MESSAGE, TEXT_ERROR_ERROR, language_Type),
				                             new string[]{BTN_TEXT_SUBMIT});
				
				currentScene = CurrentScene.Menu;
				sceneState = State.Initialization;
			}
		}
	}
	
	/// <summary>
	/// Raises the request friend success event.
	/// </summary>
	/// <param name='isSuccess'>
	/// If set to <c>true</c> is success.
	/// </param>
	void RequestFriendSuccess(bool isSuccess) {
		LoadingAnimation (false);
		// Same handling as the leaderboard reply, for the Friend scene.
		if (currentScene == CurrentScene.Friend) {
			if (isSuccess) {
				friend_Manager.Initialization ();
				sceneState = State.WaitingForAnimation;
			}
			else {
				popUp_Manager.Initialization(TextString(MESSAGE, TEXT_ERROR_ERROR, language_Type),
				                             new string[]{BTN_TEXT_SUBMIT});
				
				currentScene = CurrentScene.Menu;
				sceneState = State.Initialization;
			}
		}
	}
	
	/// <summary>
	/// Raises the treasure event.
	/// </summary>
	/// <param name='isSuccess'>
	/// If set to <c>true</c> is success.
	/// </param>
	void Treasure(bool isSuccess) {
		// Shared by boot and the Chest scene: in Chest it opens the chest view, anywhere else it
		// moves boot on to GettingName; the success flag is not checked.
		switch (currentScene) {
		case CurrentScene.Chest:
			LoadingAnimation (false);
			chestManager.Initialization ();
			sceneState = State.WaitingForAnimation;
			
			break;
		default:
			LoadingAnimation (false);
			sceneState = State.GettingName;
			break;
		}
	}
	
	/// <summary>
	/// Raises the mission wall back event.
	/// </summary>
	/// <param name='diamond'>
	/// Diamond.
	/// </param>
	void OnMissionWallBack (int diamond) {
		// A positive reward sets the pop-up reward value, shows the notice, then adds and saves
		// the diamonds.
		if (diamond > 0) {
			popUp_Manager.rewards = diamond;
			popUp_Manager.Initialization(TextString(MESSAGE, TEXT_NOTICE_REWARD_DIAMOND, language_Type),
			                             new string[]{BTN_TEXT_SUBMIT});
			DiamondUpdate (diamond, true);
		}
	}
	
	/// <summary>
	/// Raises the message call back event.
	/// </summary>
	/// <param name='message'>
	/// Message.
	/// </param>
	void OnMessageCallBack (string[] message) {
		
		// Handled only on the menu. A non-empty reply is read as text at 0, button labels at 2 and
		// 1, and a type at 3, so it needs at least four entries.
		switch(currentScene){
		case CurrentScene.Menu:
			if (message.Length > 0) {
				// A purchase_discount message picks its text and code by buyTime, in the same
				// three cases ReturnIAB uses: 99 gives IAB_Message_1 (30), 0 gives IAB_Message_2
				// (31), and anything else IAB_Message_3 (32).
				if(message[3] == "purchase_discount") {
					if(gameSave.buyTime == 99) {
						popUp_Manager.Initialization(TextString(OTHERS, "IAB_Message_1", language_Type),
						                             new string[]{ message[2], message[1]},30);
					}
					else if(gameSave.buyTime == 0) {
						popUp_Manager.Initialization(TextString(OTHERS, "IAB_Message_2", language_Type),
						                             new string[]{ message[2], message[1]},31);
					}
					else {
						
						popUp_Manager.Initialization(TextString(OTHERS, "IAB_Message_3", language_Type),
						                             new string[]{ message[2], message[1]},32);
					}
				}
				else {
					
					popUp_Manager.Initialization(message[0],
					                             new string[]{ message[2], message[1]},20);
				}
			}
			else {
				// An empty reply lets the menu go on to WaitingForAnimation; when a pop-up is
				// shown, the state stays parked.
				sceneState = State.WaitingForAnimation;
			}
			break;
		}
	}
	
	/// <summary>
	/// Raises the query items success event.
	/// </summary>
	/// <param name='items'>
	/// Items.
	/// </param>
	void onQueryItems(string[][] items) {
		
		// Each reply row holds the product ID at 0 and the formatted price at 2. The price label
		// gets the price's digits over 100 and the sign label every other character except ',' and
		// '.', e.g. '$4.99' gives 4.99 and '$'. currencySign is indexed by reply row, not by
		// product.
		if (items.Length > 0) {
			for(int i=0;i < items.Length;i++) {
				switch(items[i][0]) {
				case IAB_ITEM_PILE:
					string currencyText = items[i][2];
					string tempPrice = string.Empty;
					string tempCurrencySign = string.Empty;
					
					foreach(char word in currencyText) {
						if(char.IsDigit(word)) {
							tempPrice += word.ToString();
						}
						else if(word != ',' && word != '.'){
							tempCurrencySign += word.ToString();
						}
					}
					currencySign[i].text = tempCurrencySign;
					// Every child TextMesh repeats the parent label's text.
					foreach(Transform child in currencySign[i].transform) {
						child.GetComponent<TextMesh>().text = currencySign[i].text;
					}
					// float.Parse uses the current culture; the result is formatted back with N2.
					pilePrice.text = (float.Parse(tempPrice)/100f).ToString("N2");
					foreach(Transform child in pilePrice.transform) {
						child.GetComponent<TextMesh>().text = pilePrice.text;
					}
					break;
				case IAB_ITEM_POUCH:
					string currencyText1 = items[i][2];
					string tempPrice1 = string.Empty;
					string tempCurrencySign1 = string.Empty;
					
					foreach(char word in currencyText1) {
						if(char.IsDigit(word)) {
							tempPrice1 += word.ToString();
						}
						else if(word != ',' && word != '.'){
							tempCurrencySign1 += word.ToString();
						}
					}
					currencySign[i].text = tempCurrencySign1;
					foreach(Transform child in currencySign[i].transform) {
						child.GetComponent<TextMesh>().text = currencySign[i].text;
					}
					pouchPrice.text = (float.Parse(tempPrice1)/100f).ToString("N2");
					
					foreach(Transform child in pouchPrice.transform) {
						child.GetComponent<TextMesh>().text = pouchPrice.text;
					}
					break;
				case IAB_ITEM_BAG:
					string currencyText2 = items[i][2];
					string tempPrice2 = string.Empty;
					string tempCurrencySign2 = string.Empty;
					
					foreach(char word in currencyText2) {
						if(char.IsDigit(word)) {
							tempPrice2 += word.ToString();
						}
						else if(word != ',' && word != '.'){
							tempCurrencySign2 += word.ToString();
						}
					}
					currencySign[i].text = tempCurrencySign2;
					foreach(Transform child in currencySign[i].transform) {
						child.GetComponent<TextMesh>().text = currencySign[i].text;
					}
					bagPrice.text = (float.Parse(tempPrice2)/100f).ToString("N2");
					
					foreach(Transform child in bagPrice.transform) {
						child.GetComponent<TextMesh>().text = bagPrice.text;
					}
					break;
				case IAB_ITEM_BOX:
					string currencyText3 = items[i][2];
					string tempPrice3 = string.Empty;
					string tempCurrencySign3 = string.Empty;
					
					foreach(char word in currencyText3) {
						if(char.IsDigit(word)) {
							tempPrice3 += word.ToString();
						}
						else if(word != ',' && word != '.'){
							tempCurrencySign3 += word.ToString();
						}
					}
					currencySign[i].text = tempCurrencySign3;
					foreach(Transform child in currencySign[i].transform) {
						child.GetComponent<TextMesh>().text = currencySign[i].text;
					}
					boxPrice.text = (float.Parse(tempPrice3)/100f).ToString("N2");
					
					foreach(Transform child in boxPrice.transform) {
						child.GetComponent<TextMesh>().text = boxPrice.text;
					}
					break;
				case IAB_ITEM_CRATE:
					string currencyText4 = items[i][2];
					string tempPrice4 = string.Empty;
					string tempCurrencySign4 = string.Empty;
					
					foreach(char word in currencyText4) {
						if(char.IsDigit(word)) {
							tempPrice4 += word.ToString();
						}
						else if(word != ',' && word != '.'){
							tempCurrencySign4 += word.ToString();
						}
					}
					currencySign[i].text = tempCurrencySign4;
					foreach(Transform child in currencySign[i].transform) {
						child.GetComponent<TextMesh>().text = currencySign[i].text;
					}
					cratePrice.text = (float.Parse(tempPrice4)/100f).ToString("N2");
					
					foreach(Transform child in cratePrice.transform) {
						child.GetComponent<TextMesh>().text = cratePrice.text;
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Raises the purchase item event.
	/// </summary>
	/// <param name='items'>
	/// Items.
	/// </param>
	void onPurchaseItem(string[] items) {
		// items[0] is the success flag as text and items[2] the product ID; each pack credits its
		// diamond amount through ReturnIAB and then updates the suggested pack.
		if(bool.Parse(items[0]) == true){
			switch(items[2]) {
			case IAB_ITEM_PILE:
				ReturnIAB(pile, true);
				UpdateLastPurchase(1);
				break;
			case IAB_ITEM_POUCH:
				ReturnIAB(pouch, true);
				UpdateLastPurchase(2);
				break;
			case IAB_ITEM_BAG:
				ReturnIAB(bag, true);
				UpdateLastPurchase(3); //Change Last Purchase
				break;
			case IAB_ITEM_BOX:
				ReturnIAB(box, true);
				UpdateLastPurchase(4);
				break;
			case IAB_ITEM_CRATE:
				ReturnIAB(crate, true);
				UpdateLastPurchase(5);
				break;
			}
		}
		else {
			// A failed or cancelled purchase only shows the cancelled notice.
			popUp_Manager.Initialization(TextString(MESSAGE, "TEXT_NOTICE_PURCHASECANCELLED",language_Type),
			                             new string[]{BTN_TEXT_SUBMIT});
		}
	}
	
	/// <summary>
	/// Raises the query subscription event.
	/// </summary>
	/// <param name='items'>
	/// Items.
	/// </param>
	void onQuerySubscription(string[][] items) {
		if (items.Length > 0) {
			for(int i=0; i<items.Length; i++) {
				switch (items[i][0]) {
				case IAB_SUBSCRIPTION:
					// For the VIP row, items[1] is the active flag and items[2] a number of
					// seconds added to the start of today to give the expiry, which is saved as a
					// timestamp.
					isVIP = StringToBool(items[i][1], false);
					if (isVIP) {
						vipDateTime = System.DateTime.Today.AddSeconds(StringToInt(items[i][2], 0));
						gameSave.vipExpirationDate = GetTimestamp(vipDateTime);
						// isFromSubscribe makes this reply show one success or cancelled pop-up;
						// replies to the expiry re-check stay silent.
						if(isFromSubscribe)
						{
							isFromSubscribe = false;
							popUp_Manager.Initialization(TextString(MESSAGE, "TEXT_NOTICE_VIP_SUCCESS", language_Type),
							                             new string[]{BTN_TEXT_SUBMIT});
						}
					}
					else {
						gameSave.vipExpirationDate = 0;
						if(isFromSubscribe)
						{
							isFromSubscribe = false;
							popUp_Manager.Initialization(TextString(MESSAGE, "TEXT_NOTICE_PURCHASECANCELLED", language_Type),
							                             new string[]{BTN_TEXT_SUBMIT});
						}
					}
					// Refreshes the purchase screen's VIP state and saves in both cases.
					purchase_Manager.VIPCheck();
					SaveGame();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Raises the subscribe item event.
	/// </summary>
	/// <param name='items'>
	/// Items.
	/// </param>
	void onSubscribeItem(string[] items) {
		if (items.Length > 0) {
			// On success items[3] is the product and items[1] the seconds from the start of today;
			// the subscriber also gets a pile's worth of diamonds, shown with the VIP pop-up.
			if(bool.Parse (items[0])) {
				switch (items[3]) {
				case IAB_SUBSCRIPTION:
					isVIP = true;
					vipDateTime = System.DateTime.Today.AddSeconds(StringToInt(items[1], 0));
					gameSave.vipExpirationDate = GetTimestamp(vipDateTime);
					ReturnIAB (pile, false);
					purchase_Manager.VIPCheck();
					SaveGame();
					break;
				}
			}
			else {
				// On failure VIP is cleared and the store is asked again, with isFromSubscribe set
				// so the answer shows a pop-up.
				isVIP = false;
				purchase_Manager.VIPCheck();
				gameSave.vipExpirationDate = 0;
				isFromSubscribe = true;
				ZendeNex.QuerySubscription (this.gameObject, "onQuerySubscription", new string[]{IAB_SUBSCRIPTION});
			}
		}
	}
	
	/// <summary>
	/// Returns the IA.
	/// </summary>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='showMessage'>
	/// If set to <c>true</c> show message.
	/// </param>
	void ReturnIAB(int value, bool showMessage) {
		// Any credited purchase sets removeAds to -99, which ShowAd treats as nonzero.
		if (gameSave.removeAds != -99) {
			gameSave.removeAds = -99;
		}
		// The bonus depends on buyTime before the purchase: 99 doubles the amount, 0 gives 1.2
		// times truncated to int (e.g. 200 becomes 240), and any other value gives the plain
		// amount. Every path then sets buyTime to the start of tomorrow, so later buys that day
		// get the plain amount until OtherPuchaseCheck resets buyTime to 0.
		if(gameSave.buyTime == 99) {
			gameSave.buyTime = GetTimestamp(System.DateTime.Today.AddDays(1));
			buyTime = ReturnTimestamp(gameSave.buyTime);
			DiamondUpdate(value*2, true);
			popUp_Manager.rewards = value*2;
		}
		else if(gameSave.buyTime == 0) {
			gameSave.buyTime = GetTimestamp(System.DateTime.Today.AddDays(1));
			buyTime = ReturnTimestamp(gameSave.buyTime);
			DiamondUpdate((int)(value*1.2f), true);
			popUp_Manager.rewards = (int)(value*1.2f);
		}
		else {
			gameSave.buyTime = GetTimestamp(System.DateTime.Today.AddDays(1));
			buyTime = ReturnTimestamp(gameSave.buyTime);
			DiamondUpdate(value, true);
			popUp_Manager.rewards = value;
		}
		// showMessage picks the purchase notice or the VIP notice; popUp_Manager.rewards was set
		// above, before either one opens.
		if(showMessage) {
			popUp_Manager.Initialization(TextString(MESSAGE, TEXT_NOTICE_PURCHASESUCCESS, language_Type),
			                             new string[]{BTN_TEXT_SUBMIT});
		}
		else {
			popUp_Manager.Initialization(TextString(MESSAGE, "TEXT_NOTICE_VIP_SUCCESS", language_Type),
			                             new string[]{BTN_TEXT_SUBMIT});
		}
	}
	
	#endregion
	#endregion

    #region Gambler
    /// <summary>
    /// Callback named in GetCPUInfo's random-user query; passes the result on to RandomUser.
    /// </summary>
    public void onRandomUserQuery(bool isSuccess) {
        RandomUser(isSuccess);
    }
    #endregion

}
