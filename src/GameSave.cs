/*
 * Holds one player's saved state: balances, title progress, daily and achievement counters each
 * paired with a level, level unlock flags, sale timers, a game history buffer and the avatar frame
 * table. The constructor gives a new player's starting values, and the properties are plain read
 * and write slots with no logic of their own. Most numeric values use the anti-cheat obscured
 * types, which keep them disguised in memory. The sale timers, GameSpeed and the bool flags are
 * plain types.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameSave {
	public GameSave() {
		// PlayerName and CurrentAvatarFrame start as empty strings rather than null.
		PlayerName = string.Empty;
		// A new player starts with 30000 currency and no diamonds, at title 1, title level 1, with
		// 0 experience.
		Currency = 30000;
		Diamond = 0;
		CurrentTitle = 1;
		CurrentTitleLevel = 1;
		CurrentTitleLevelExp = 0;
		CurrentAvatarFrame = string.Empty;
		lastPurchase = 0;

		// CurrencyLevel starts at 1, not 0 like the counters.
		CurrencyLevel = 1;

		// A new save is marked first-time and not yet renamed.
		IsFirstTime = true;
		NameChanged = false;

		//dailyChallenge
		Daily_Played = 0;
		Daily_Win = 0;
		Daily_Lost = 0;
		Daily_Add = 0;
		Daily_Coin = 0;
		Daily_Diamond = 0;
		Daily_SuccessfulInvite = 0;
		Daily_RequestInvite = 0;
		Daily_Share = 0;

		// Each _Level field tracks the counter of the same name above it, and all of them start at
		// 0.
		Daily_Played_Level = 0;
		Daily_Win_Level = 0;
		Daily_Lost_Level = 0;
		Daily_Add_Level = 0;
		Daily_Coin_Level = 0;
		Daily_Diamond_Level = 0;
		Daily_SuccessfulInvite_Level = 0;
		Daily_RequestInvite_Level = 0;
		Daily_Share_Level = 0;

		//Achievement
		Achievement_Played = 0;
		Achievement_Win = 0;
		Achievement_Lost = 0;
		Achievement_Add = 0;
		Achievement_Coin = 0;
		Achievement_Diamond = 0;
		Achievement_SuccessfulInvite = 0;
		Achievement_RequestInvite = 0;
		Achievement_Share = 0;

		Achievement_Played_Level = 0;
		Achievement_Win_Level = 0;
		Achievement_Lost_Level = 0;
		Achievement_Add_Level = 0;
		Achievement_Coin_Level = 0;
		Achievement_Diamond_Level = 0;
		Achievement_SuccessfulInvite_Level = 0;
		Achievement_RequestInvite_Level = 0;
		Achievement_Share_Level = 0;

		// These twelve hand and play counters each have a matching _Level field below, and all
		// start at 0.
		Achievement_Pair = 0;
		Achievement_TwoPair = 0;
		Achievement_ThreeOfAKind = 0;
		Achievement_Straight = 0;
		Achievement_FullHouse = 0;
		Achievement_Flush = 0;
		Achievement_FourOfAKind = 0;
		Achievement_StraightFlush = 0;
		Achievement_RoyalStraightFlush = 0;
		Achievement_KnockOuts = 0;
		Achievement_AllIn = 0;
		Achievement_Folded = 0;

		Achievement_Pair_Level = 0;
		Achievement_TwoPair_Level = 0;
		Achievement_ThreeOfAKind_Level = 0;
		Achievement_Straight_Level = 0;
		Achievement_FullHouse_Level = 0;
		Achievement_Flush_Level = 0;
		Achievement_FourOfAKind_Level = 0;
		Achievement_StraightFlush_Level = 0;
		Achievement_RoyalStraightFlush_Level = 0;
		Achievement_KnockOuts_Level = 0;
		Achievement_AllIn_Level = 0;
		Achievement_Folded_Level = 0;

		// GameSpeed starts at 1.
		GameSpeed = 1;

		//LevelUnlock
		Level_5_Unlocked = false;
		// Only levels 5 to 10 have unlock flags here, and all of them start locked.
		Level_6_Unlocked = false;
		Level_7_Unlocked = false;
		Level_8_Unlocked = false;
		Level_9_Unlocked = false;
		Level_10_Unlocked = false;
		//specialSale
		dailyTime =  0;
		expDoubleTime = 0;
		removeCommision = 0;
		removeAds = 0;
		forceBet = 0;
		// buyTime is the only sale value that starts nonzero; every other timer and flag in this
		// group starts at 0.
		buyTime = 99;
		vipExpirationDate = 0;
		//Mission Walled
		hasMissionWalled = false;
		//History
		gameHistory = new string[50];
		historyCounts = 0;
		historyIndex = 0;

		// avatarList starts as an empty list, so callers can add to it without a null check.
		avatarList = new List<string>();

		// Sixty slots are created: ten plain frames plus ten groups of five, so the two loops
		// below fill every index from 0 to 59.
		avatarFrames = new AvatarFrame[60];
		// Indices 0 to 9 get ids "S1" to "S10", each locked at level 0 and price 0.
		for (int i = 0; i < 10; i++) {
			avatarFrames[i] = new AvatarFrame();
			avatarFrames[i].id = "S"+(i+1);
			avatarFrames[i].unlocked = false;
			avatarFrames[i].level = 0;
			avatarFrames[i].price = 0;
		}
		// tempI carries on at 10, right after the plain frames, and reaches 59 on the last pass.
		int tempI = 10;
		for (int i = 0; i < 10; i++) {
			for (int j = 0; j < 5; j++) {
				avatarFrames[tempI] = new AvatarFrame();
				// The id is the group number and the slot number joined by an underscore, so the
				// ids run from "1_1" through "10_5".
				avatarFrames[tempI].id = (i+1)+"_"+(j+1);
				avatarFrames[tempI].unlocked = false;
				// This equals i*10, so group 1 needs level 0, group 4 needs level 30 and group 10
				// needs level 90; all five frames in a group share it.
				avatarFrames[tempI].level = (i*10)-10+10;
				avatarFrames[tempI].price = 0;
				tempI++;
			}
		}
	}

	//PlayerName
	public string PlayerName { get; set; }
	//<player>_currency
	public ObscuredLong Currency { get; set; }
	//<player>_goldCoin
	public ObscuredInt Diamond { get; set; }
	//<player>_currenttitle
	public ObscuredInt CurrentTitle { get; set; }
	//<player>_currentTitleLevel
	public ObscuredInt CurrentTitleLevel { get; set; }
	//<player>_currentTitleLevelExp
	public ObscuredInt CurrentTitleLevelExp { get; set; }
	//<player>_currentAvatarFrame
	public string CurrentAvatarFrame { get; set; }
	//<player>_currencyLevel
	public ObscuredInt CurrencyLevel { get; set; }
	//<player>_lastPurchase
	public ObscuredInt lastPurchase { get; set; }
	//<player>_IsFirstTime
	public bool IsFirstTime { get; set; }
	//<player>_NameChanged
	public bool NameChanged { get; set; }

	//DailyCal
	public ObscuredInt Daily_Played { get; set; }
	public ObscuredInt Daily_Win { get; set; }
	public ObscuredInt Daily_Lost { get; set; }
	public ObscuredInt Daily_Add { get; set; }
	/// <summary>
	/// Daily_Coin is a long, unlike the int counters around it. Achievement_Coin and Currency are
	/// also long.
	/// </summary>
	public ObscuredLong Daily_Coin { get; set; }
	public ObscuredInt Daily_Diamond { get; set; }
	public ObscuredInt Daily_SuccessfulInvite { get; set; }
	public ObscuredInt Daily_RequestInvite { get; set; }
	public ObscuredInt Daily_Share { get; set; }

	/// <summary>
	/// These levels are ints even where the counter they follow is a long.
	/// </summary>
	public ObscuredInt Daily_Played_Level { get; set; }
	public ObscuredInt Daily_Win_Level { get; set; }
	public ObscuredInt Daily_Lost_Level { get; set; }
	public ObscuredInt Daily_Add_Level { get; set; }
	public ObscuredInt Daily_Coin_Level { get; set; }
	public ObscuredInt Daily_Diamond_Level { get; set; }
	public ObscuredInt Daily_SuccessfulInvite_Level { get; set; }
	public ObscuredInt Daily_RequestInvite_Level { get; set; }
	public ObscuredInt Daily_Share_Level { get; set; }

	//AchievementCal
	public ObscuredInt Achievement_Played { get; set; }
	public ObscuredInt Achievement_Win { get; set; }
	public ObscuredInt Achievement_Lost { get; set; }
	public ObscuredInt Achievement_Add { get; set; }
	public ObscuredLong Achievement_Coin { get; set; }
	public ObscuredInt Achievement_Diamond { get; set; }
	public ObscuredInt Achievement_SuccessfulInvite { get; set; }
	public ObscuredInt Achievement_RequestInvite { get; set; }
	public ObscuredInt Achievement_Share { get; set; }

	public ObscuredInt Achievement_Played_Level { get; set; }
	public ObscuredInt Achievement_Win_Level { get; set; }
	public ObscuredInt Achievement_Lost_Level { get; set; }
	public ObscuredInt Achievement_Add_Level { get; set; }
	public ObscuredInt Achievement_Coin_Level { get; set; }
	public ObscuredInt Achievement_Diamond_Level { get; set; }
	public ObscuredInt Achievement_SuccessfulInvite_Level { get; set; }
	public ObscuredInt Achievement_RequestInvite_Level { get; set; }
	public ObscuredInt Achievement_Share_Level { get; set; }

	public ObscuredInt Achievement_Pair { get; set; }
	public ObscuredInt Achievement_TwoPair { get; set; }
	public ObscuredInt Achievement_ThreeOfAKind { get; set; }
	public ObscuredInt Achievement_Straight { get; set; }
	public ObscuredInt Achievement_FullHouse { get; set; }
	public ObscuredInt Achievement_Flush { get; set; }
	public ObscuredInt Achievement_FourOfAKind { get; set; }
	public ObscuredInt Achievement_StraightFlush { get; set; }
	public ObscuredInt Achievement_RoyalStraightFlush { get; set; }
	public ObscuredInt Achievement_KnockOuts { get; set; }
	public ObscuredInt Achievement_AllIn { get; set; }
	public ObscuredInt Achievement_Folded { get; set; }

	public ObscuredInt Achievement_Pair_Level { get; set; }
	public ObscuredInt Achievement_TwoPair_Level { get; set; }
	public ObscuredInt Achievement_ThreeOfAKind_Level { get; set; }
	public ObscuredInt Achievement_Straight_Level { get; set; }
	public ObscuredInt Achievement_FullHouse_Level { get; set; }
	public ObscuredInt Achievement_Flush_Level { get; set; }
	public ObscuredInt Achievement_FourOfAKind_Level { get; set; }
	public ObscuredInt Achievement_StraightFlush_Level { get; set; }
	public ObscuredInt Achievement_RoyalStraightFlush_Level { get; set; }
	public ObscuredInt Achievement_KnockOuts_Level { get; set; }
	public ObscuredInt Achievement_AllIn_Level { get; set; }
	public ObscuredInt Achievement_Folded_Level { get; set; }

	// Game setting
	public int GameSpeed { get; set; }
	//LevelUnlock
	public bool Level_5_Unlocked { get; set; }
	public bool Level_6_Unlocked { get; set; }
	public bool Level_7_Unlocked { get; set; }
	public bool Level_8_Unlocked { get; set; }
	public bool Level_9_Unlocked { get; set; }
	public bool Level_10_Unlocked { get; set; }
	//specialSale
	public long dailyTime { get; set; }
	public long expDoubleTime { get; set; }
	public long removeCommision { get; set; }
	public long removeAds { get; set; }
	/// <summary>
	/// forceBet is the only obscured value in the sale group; the others are plain longs.
	/// </summary>
	public ObscuredInt forceBet { get; set; }
	public long buyTime { get; set; }
	public long vipExpirationDate { get; set; }
	//Mission Walled
	public bool hasMissionWalled { get; set; }
	//History
	public string[] gameHistory { get; set; }
	/// <summary>
	/// historyCounts and historyIndex sit beside gameHistory, and nothing in this class links them
	/// to the array's 50 slots.
	/// </summary>
	public ObscuredInt historyCounts { get; set; }
	public ObscuredInt historyIndex { get; set; }

	/// <summary>
	/// The constructor fills all 60 entries, so no slot is null on a fresh save.
	/// </summary>
	public AvatarFrame[] avatarFrames { get; set; }

	public List<string> avatarList { get; set; }
}
