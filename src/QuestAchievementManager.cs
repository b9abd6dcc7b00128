/*
 * Drives a scrolling panel with two rows of cards, one for daily quests and one for achievements,
 * plus the badge counts for unclaimed rewards. Start spawns the cards from a pool under two
 * anchors and scales the fade distances. Initialization picks the page, and Reset reads each
 * counter and claimed level from GameManager.gameSave, pulls stored levels back into range and
 * saves them, then redraws every card and the badges. UpdateInformation moves the active row
 * toward the shared goal x and fades cards by their position. The page, goal and temp counters
 * carry state between these calls, and the card order ties each card to its text-table row and
 * save field.
 */
using UnityEngine;

public class QuestAchievementManager : MonoBehaviour
{
	/// <summary>
	/// Fade width per card: multiplied by GameManager.scale in Start, then used as the step between
	/// card fade points and as the divisor in ChangeAlpha.
	/// </summary>
	private float minBoundary = 5;
	/// <summary>
	/// Overwritten in Start with 1.5 times the scaled minBoundary (7.5 at scale 1); it is the fade
	/// point of the card two places to the right of a given card.
	/// </summary>
	private float alphaBoundary = 7.5f;
	/// <summary>
	/// Overscroll allowed past either end of the row while the goal is clamped in Motion; unlike
	/// the other distances it is not multiplied by GameManager.scale.
	/// </summary>
	private float boundaryMargin = 3;
	/// <summary>
	/// Row x at or below which card 0 starts fading; each later card's threshold is one minBoundary
	/// lower.
	/// </summary>
	private float checkBoundary = 12;

	public GameObject questAchievement_Obj;
	public Animation questAchievement_Anim;
	public Transform dailyQuest_Anchor;
	public Transform achievement_Anchor;
	/// <summary>
	/// Filled in Start with child 0 of each spawned card; that child is named with the 1-based card
	/// index, which Reset and the info methods use as the key into the text table.
	/// </summary>
	public Transform[] dailyQuest_Transforms;
	public Transform[] achievement_Transforms;

	/// <summary>
	/// Target x for the active row; Motion clamps it and moves the anchor toward it, and
	/// Initialization and Close set it back to 0.
	/// </summary>
	public float goal;

	public Page page;

	public int questLevel;
	/// <summary>
	/// Unclaimed levels counted by the info methods during Reset; the sum of all three goes into
	/// GameManager.rewardCounts, and Reset zeroes the quest and achievement counts afterwards but
	/// leaves tempSignInCounts as it is.
	/// </summary>
	public int tempAchievementCounts;
	public int tempQuestCounts;
	public int tempSignInCounts;

	public tk2dSprite iconSprite;

	public tk2dSprite[] localization_Sprites;

	public Transform[] resolution_Transforms;

	public Transform quest_Icon;
	public Transform achievement_Icon;
	public Transform signIn_Icon;
	
	/// <summary>
	/// Runs once: applies resolution scaling, scales the fade distances, then spawns one card per
	/// text-table row for each row of cards.
	/// </summary>
	void Start ()
	{
		for (int i = 0; i < resolution_Transforms.Length; ++i)
		{
			// Transforms named "Icon" get false as the second argument and all others get true.
			if (resolution_Transforms[i].name != "Icon")
			{
				GameManager.SceneResolution(resolution_Transforms[i], true);
			}
			else
			{
				GameManager.SceneResolution(resolution_Transforms[i], false);
			}
		}

		// Order matters: alphaBoundary is derived after minBoundary is scaled, so at scale 2 the
		// values become 10, 15 and 24.
		minBoundary *= GameManager.scale;
		checkBoundary *= GameManager.scale;
		alphaBoundary = minBoundary + (minBoundary / 2f);

		// The achievement row gets one card fewer than the "Achievement" parent count, while the
		// quest row gets the full "Quest" count.
		dailyQuest_Transforms = new Transform[GameManager.TextStringParentCount("Quest")];
		achievement_Transforms = new Transform[(GameManager.TextStringParentCount("Achievement") - 1)];

		// Cards are laid out 5 local units apart starting at -5, so the first four sit at -5, 0, 5
		// and 10.
		int xPosition = -5;
		for (int i = 0; i < dailyQuest_Transforms.Length; ++i)
		{
			Transform questTemp = PathologicalGames.PoolManager.Pools["CardSpawner"].Spawn ("Quest", dailyQuest_Anchor);
			
			questTemp.localPosition = new Vector3 (xPosition, 0, 0);
			questTemp.localScale = new Vector3 (1, 1, 1);
			// Both the card and its first child take the 1-based index as name; later lookups such
			// as "Quest_" + name and "Achievement_" + name depend on it.
			questTemp.name = (i + 1).ToString();
			questTemp.GetChild(0).name = (i + 1).ToString();
			
			dailyQuest_Transforms[i] = questTemp.GetChild(0);
			
			xPosition += 5;
		}
		
		xPosition = -5;
		for (int i = 0; i < achievement_Transforms.Length; ++i)
		{
			// Achievement cards use the same "Quest" pool prefab as daily quests.
			Transform questTemp = PathologicalGames.PoolManager.Pools["CardSpawner"].Spawn ("Quest", achievement_Anchor);
			
			questTemp.localPosition = new Vector3 (xPosition, 0, 0);
			questTemp.localScale = new Vector3 (1, 1, 1);
			questTemp.name = (i + 1).ToString();
			questTemp.GetChild(0).name = (i + 1).ToString();
			
			achievement_Transforms[i] = questTemp.GetChild (0);
			
			xPosition += 5;
		}
	}

	/// <summary>
	/// Opens a page: refreshes the localized sprites, puts both rows back at x 0 with goal 0, then
	/// sets up the chosen page.
	/// </summary>
	public void Initialization(Page inPage)
	{
		LanguageSetting();
		
		dailyQuest_Anchor.localPosition = new Vector3(0, 0, 0);
		achievement_Anchor.localPosition = new Vector3(0, 0, 0);
		goal = 0;
		
		switch (inPage)
		{
		// MainQuest hides the quest/achievement panel and both rows and plays its own
		// in-animation, showing the menu icon instead of iconSprite.
		case Page.MainQuest:
			questAchievement_Obj.SetActive(false);

			this.page = Page.MainQuest;

			dailyQuest_Anchor.gameObject.SetActive(false);
			achievement_Anchor.gameObject.SetActive(false);

			questAchievement_Anim.Play("MainQuest_In");
			
			GameManager.menu_Manager.icon_Obj.SetActive(true);
			iconSprite.gameObject.SetActive(false);
			break;

		case Page.Daily:
			questAchievement_Obj.SetActive(true);

			this.page = Page.Daily;

			dailyQuest_Anchor.gameObject.SetActive(true);
			achievement_Anchor.gameObject.SetActive(false);

			// Cards that were deactivated get turned back on before Reset redraws them; ChangeStar
			// may have hidden some of their children too.
			foreach (Transform child in dailyQuest_Anchor.transform)
			{
				if (!child.gameObject.activeSelf)
				{
					child.gameObject.SetActive(true);
				}
			}

			// Reset must run after the anchor is moved to 0, because it fades cards using the
			// anchor's current world x.
			Reset ();

			questAchievement_Anim.Play("QuestAchievement_In");
			GameManager.menu_Manager.icon_Obj.SetActive(false);
			iconSprite.gameObject.SetActive(true);
			iconSprite.SetSprite("mission");
			break;

		case Page.Achievement:
			questAchievement_Obj.SetActive(true);

			this.page = Page.Achievement;

			dailyQuest_Anchor.gameObject.SetActive(false);
			achievement_Anchor.gameObject.SetActive(true);

			foreach (Transform child in achievement_Anchor.transform)
			{
				if (!child.gameObject.activeSelf)
				{
					child.gameObject.SetActive(true);
				}
			}

			Reset ();

			questAchievement_Anim.Play("QuestAchievement_In");
			GameManager.menu_Manager.icon_Obj.SetActive(false);
			iconSprite.gameObject.SetActive(true);
			iconSprite.SetSprite("achievement");
			break;
		}
	}

	/// <summary>
	/// Plays the out-animation that matches the current page and swaps iconSprite back for the menu
	/// icon; it does not change page.
	/// </summary>
	public void Transition()
	{
		if (page == Page.MainQuest)
			questAchievement_Anim.Play("MainQuest_Out");
		else
			questAchievement_Anim.Play("QuestAchievement_Out");
		
		iconSprite.gameObject.SetActive(false);
		GameManager.menu_Manager.icon_Obj.SetActive(true);
	}
	
	/// <summary>
	/// Returns to the MainQuest state, recounts rewards through Reset so the badges stay current,
	/// and hides the panel.
	/// </summary>
	public void Close()
	{
		this.page = Page.MainQuest;
		
		dailyQuest_Anchor.localPosition = new Vector3(0, 0, 0);
		achievement_Anchor.localPosition = new Vector3(0, 0, 0);
		goal = 0;

		Reset ();

		questAchievement_Obj.SetActive(false);
		iconSprite.gameObject.SetActive(false);
		GameManager.menu_Manager.icon_Obj.SetActive(true);

		// The "Main" child under the animation object is turned off, which Initialization does not
		// turn back on here.
		questAchievement_Anim.transform.FindChild("Main").gameObject.SetActive(false);
	}
	
	public bool IsPlaying()
	{
		return questAchievement_Anim.isPlaying;
	}

	/// <summary>
	/// Each localized sprite is switched to the sprite named after its own transform plus
	/// GameManager.language_Type, so transform names must match sprite names without the language
	/// suffix.
	/// </summary>
	private void LanguageSetting()
	{
		for (int i = 0; i < localization_Sprites.Length; ++i)
		{
			string localTemp = localization_Sprites[i].transform.name;
			localization_Sprites[i].SetSprite(localTemp + GameManager.language_Type);
		}
	}

	/// <summary>
	/// Only Daily and Achievement pages scroll; on MainQuest it does nothing.
	/// </summary>
	public void UpdateInformation()
	{
		switch(page)
		{
		case Page.Daily:
			Motion(dailyQuest_Anchor, dailyQuest_Transforms);
			break;

		case Page.Achievement:
			Motion(achievement_Anchor, achievement_Transforms);
			break;
		}
	}
	
	/// <summary>
	/// Moves the anchor along x toward goal and refades the cards; it uses world position, while
	/// Initialization and Close reset local position.
	/// </summary>
	private void Motion(Transform main, Transform[] list)
	{
		// Scroll floor for a row of n cards: -5 × (n - 3) × scale; for 9 cards at scale 1 that is
		// -30, so goal is clamped to [-33, 3].
		float min = (-5 * (list.Length - 3));
		min *= GameManager.scale;

		goal = Mathf.Clamp(goal, min - boundaryMargin, boundaryMargin);

		// While a finger is down the row jumps straight to goal, so the margin allows the row to
		// overscroll.
		if (Input.touchCount > 0)
		{
			main.position = new Vector3(goal, main.position.y, main.position.z);
		}
		else
		{
			// On release a goal past either end is snapped into [min, 0], and both branches then
			// ease the row there by 10 × deltaTime of the remaining distance each call.
			if (goal < min || goal > 0)
			{
				if (goal < min)
					goal = min;
				else if (goal > 0)
					goal = 0;

				main.position = Vector3.Lerp(main.position, new Vector3(goal, main.position.y, main.position.z), (Time.deltaTime * 10));
			}
			else
			{
				main.position = Vector3.Lerp(main.position, new Vector3(goal, main.position.y, main.position.z), (Time.deltaTime * 10));
			}
		}
		
		for (int i = 0; i < list.Length; ++i)
		{
			// Card i fades against card i + 2, so the last two cards are never the left card of a
			// pair.
			if (i < (list.Length - 2))
			{
				// Card i's pair is updated once the row x reaches checkBoundary - i × minBoundary;
				// for i = 2 at scale 1 that is 12 - 10 = 2.
				if (main.position.x <= checkBoundary - (i * minBoundary))
				{
					// For card i the left fade point is -i × minBoundary and the right one is
					// alphaBoundary - i × minBoundary; for i = 1 at scale 1 that gives -5 and 2.5.
					ChangeAlpha(main, list[i], list[i + 2], -1 * (i * minBoundary), alphaBoundary - (i * minBoundary));
				}
			}
		}
	}

	/// <summary>
	/// Recomputes every card from saved progress and then recomputes the badges. A stored level
	/// that has gone out of range is written back and saved before the card is drawn.
	/// </summary>
	public void Reset()
	{
		LanguageSetting();

		for (int i = 0; i < dailyQuest_Transforms.Length; ++i)
		{
			// Sets the starting fade for each pair at the current anchor x, except for the card at
			// index 7.
			if (i < (dailyQuest_Transforms.Length - 2) && i != 7)
			{
				ChangeAlpha(dailyQuest_Anchor, dailyQuest_Transforms[i], dailyQuest_Transforms[i + 2], -1 * (i * minBoundary), alphaBoundary - (i * minBoundary));
			}

			long exp = 0;
			int saved_level = 0;

			// The card position (i + 1) selects which save counter and claimed-level field go with
			// the card, so card order must match the text-table rows.
			switch(i + 1)
			{
			case 1:
				exp = GameManager.gameSave.Daily_Played;
				saved_level = (int)GameManager.gameSave.Daily_Played_Level;

				// QuestLimitCheck only lowers a level that is above 4 or above the level earned;
				// when it differs, the new value is stored and the game is saved, and otherwise
				// nothing is written.
				if (saved_level != QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level))
				{
					saved_level = QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level);
					GameManager.gameSave.Daily_Played_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 2:
				exp = GameManager.gameSave.Daily_Win;
				saved_level = (int)GameManager.gameSave.Daily_Win_Level;

				if (saved_level != QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level))
				{
					saved_level = QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level);
					GameManager.gameSave.Daily_Win_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 3:
				exp = GameManager.gameSave.Daily_Lost;
				saved_level = (int)GameManager.gameSave.Daily_Lost_Level;

				if (saved_level != QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level))
				{
					saved_level = QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level);
					GameManager.gameSave.Daily_Lost_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 4:
				exp = GameManager.gameSave.Daily_Add;
				saved_level = (int)GameManager.gameSave.Daily_Add_Level;

				if (saved_level != QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level))
				{
					saved_level = QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level);
					GameManager.gameSave.Daily_Add_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 5:
				exp = GameManager.gameSave.Daily_Coin;
				saved_level = (int)GameManager.gameSave.Daily_Coin_Level;

				if (saved_level != QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level))
				{
					saved_level = QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level);
					GameManager.gameSave.Daily_Coin_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 6:
				exp = GameManager.gameSave.Daily_Diamond;
				saved_level = (int)GameManager.gameSave.Daily_Diamond_Level;

				if (saved_level != QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level))
				{
					saved_level = QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level);
					GameManager.gameSave.Daily_Diamond_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 7:
				exp = GameManager.gameSave.Daily_SuccessfulInvite;
				saved_level = (int)GameManager.gameSave.Daily_SuccessfulInvite_Level;

				if (saved_level != QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level))
				{
					saved_level = QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level);
					GameManager.gameSave.Daily_SuccessfulInvite_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 8:
				exp = GameManager.gameSave.Daily_RequestInvite;
				saved_level = (int)GameManager.gameSave.Daily_RequestInvite_Level;

				if (saved_level != QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level))
				{
					saved_level = QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level);
					GameManager.gameSave.Daily_RequestInvite_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 9:
				exp = GameManager.gameSave.Daily_Share;
				saved_level = (int)GameManager.gameSave.Daily_Share_Level;

				if (saved_level != QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level))
				{
					saved_level = QuestLimitCheck(dailyQuest_Transforms[i], exp, saved_level);
					GameManager.gameSave.Daily_Share_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
			}

			// Draws the card and adds any unclaimed levels to tempQuestCounts; a card index with
			// no case draws with exp 0 and level 0.
			UpdateQuestInfo(dailyQuest_Transforms[i], exp, saved_level);
		}

		for (int i = 0; i < achievement_Transforms.Length; ++i)
		{
			// The starting fade for achievements is applied only to indices 0 through 12 that also
			// have a card two places to the right.
			if (i < (achievement_Transforms.Length - 2) && i <= 12)
			{
				ChangeAlpha(achievement_Anchor, achievement_Transforms[i], achievement_Transforms[i + 2], -1 * (i * minBoundary), alphaBoundary - (i * minBoundary));
			}

			long exp = 0;
			int saved_level = 0;

			switch(i + 1)
			{
			case 1:
				exp = GameManager.gameSave.Achievement_Played;
				saved_level = (int)GameManager.gameSave.Achievement_Played_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Played_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 2:
				exp = GameManager.gameSave.Achievement_Win;
				saved_level = (int)GameManager.gameSave.Achievement_Win_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Win_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 3:
				exp = GameManager.gameSave.Achievement_Lost;
				saved_level = (int)GameManager.gameSave.Achievement_Lost_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Lost_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 4:
				exp = GameManager.gameSave.Achievement_Add;
				saved_level = (int)GameManager.gameSave.Achievement_Add_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Add_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 5:
				// The coin achievement keeps the highest Currency value seen: Achievement_Coin is
				// raised to the current Currency before it is compared with the thresholds.
				if (GameManager.gameSave.Achievement_Coin < GameManager.gameSave.Currency)
				{
					GameManager.gameSave.Achievement_Coin = GameManager.gameSave.Currency;
				}
				
				exp = GameManager.gameSave.Achievement_Coin;
				saved_level = (int)GameManager.gameSave.Achievement_Coin_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Coin_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 6:
				exp = GameManager.gameSave.Achievement_Diamond;
				saved_level = (int)GameManager.gameSave.Achievement_Diamond_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Diamond_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 7:
				exp = GameManager.gameSave.Achievement_SuccessfulInvite;
				saved_level = (int)GameManager.gameSave.Achievement_SuccessfulInvite_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_SuccessfulInvite_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 8:
				exp = GameManager.gameSave.Achievement_RequestInvite;
				saved_level = (int)GameManager.gameSave.Achievement_RequestInvite_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_RequestInvite_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 9:
				exp = GameManager.gameSave.Achievement_Share;
				saved_level = (int)GameManager.gameSave.Achievement_Share_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Share_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 10:
				exp = GameManager.gameSave.Achievement_Pair;
				saved_level = (int)GameManager.gameSave.Achievement_Pair_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Pair_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 11:
				exp = GameManager.gameSave.Achievement_TwoPair;
				saved_level = (int)GameManager.gameSave.Achievement_TwoPair_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_TwoPair_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 12:
				exp = GameManager.gameSave.Achievement_ThreeOfAKind;
				saved_level = (int)GameManager.gameSave.Achievement_ThreeOfAKind_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_ThreeOfAKind_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 13:
				exp = GameManager.gameSave.Achievement_Straight;
				saved_level = (int)GameManager.gameSave.Achievement_Straight_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Straight_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 14:
				exp = GameManager.gameSave.Achievement_FullHouse;
				saved_level = (int)GameManager.gameSave.Achievement_FullHouse_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_FullHouse_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 15:
				exp = GameManager.gameSave.Achievement_Flush;
				saved_level = (int)GameManager.gameSave.Achievement_Flush_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Flush_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 16:
				exp = GameManager.gameSave.Achievement_FourOfAKind;
				saved_level = (int)GameManager.gameSave.Achievement_FourOfAKind_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_FourOfAKind_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 17:
				exp = GameManager.gameSave.Achievement_StraightFlush;
				saved_level = (int)GameManager.gameSave.Achievement_StraightFlush_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_StraightFlush_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 18:
				exp = GameManager.gameSave.Achievement_RoyalStraightFlush;
				saved_level = (int)GameManager.gameSave.Achievement_RoyalStraightFlush_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_RoyalStraightFlush_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 19:
				exp = GameManager.gameSave.Achievement_KnockOuts;
				saved_level = (int)GameManager.gameSave.Achievement_KnockOuts_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_KnockOuts_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 20:
				exp = GameManager.gameSave.Achievement_AllIn;
				saved_level = (int)GameManager.gameSave.Achievement_AllIn_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_AllIn_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 21:
				exp = GameManager.gameSave.Achievement_Folded;
				saved_level = (int)GameManager.gameSave.Achievement_Folded_Level;

				if (saved_level != AchievementLimitCheck(achievement_Transforms[i], exp, saved_level))
				{
					saved_level = AchievementLimitCheck(achievement_Transforms[i], exp, saved_level);
					GameManager.gameSave.Achievement_Folded_Level = saved_level;
					GameManager.SaveGame();
				}
				break;
				
			case 22:
				// Card 22 has no save counter and is always drawn at exp 0 and level 0.
				exp = 0;
				saved_level = 0;
				break;
			}

			UpdateAchievementInfo(achievement_Transforms[i], exp, saved_level);
		}

		// The total is rebuilt from scratch on each Reset, so calling Reset again does not
		// double-count the quest and achievement levels.
		GameManager.rewardCounts = 0;
		GameManager.rewardCounts += (tempQuestCounts + tempAchievementCounts + tempSignInCounts);

		CheckIcons(quest_Icon, tempQuestCounts, false);
		CheckIcons(achievement_Icon, tempAchievementCounts, false);
		CheckIcons(signIn_Icon, tempSignInCounts, true);

		// Cleared so the next Reset recounts from 0; the info methods only ever add to these
		// counts.
		tempQuestCounts = 0;
		tempAchievementCounts = 0;
	}

	/// <summary>
	/// Shows the badge only when count is above 0, with the count as its text or "!" when
	/// exclaimation is set; a count of 0 or less hides it.
	/// </summary>
	private void CheckIcons(Transform tempTransform, int count, bool exclaimation)
	{
		if (count > 0)
		{
			tempTransform.gameObject.SetActive(true);

			if (exclaimation)
			{
				tempTransform.FindChild("Number").GetComponent<TextMesh>().text = "!";
			}
			else
			{
				tempTransform.FindChild("Number").GetComponent<TextMesh>().text = count.ToString();
			}
		}
		else
		{
			tempTransform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the claimed quest level, pulled back into range. The earned level is the highest i
	/// in 1..4 whose Level_i threshold exp reaches, and 0 if none is reached.
	/// </summary>
	private int QuestLimitCheck(Transform root, long exp, int savedLevel)
	{
		int currentLevel = 0;
		
		for (int i = 1; i < 5; ++i)
		{
			// A threshold that is not numeric text makes long.Parse throw, which ends the whole
			// Reset pass.
			if (exp >= long.Parse(GameManager.TextString ("Quest", "Quest_" + root.name, "Level_" + i.ToString())))
			{
				currentLevel = i;
			}
		}

		// A claimed level above 4 or above the earned one is replaced by the earned level; with
		// thresholds 10/20/30/40 and exp 25 the earned level is 2, so a claimed 3 becomes 2 while
		// a claimed 1 stays 1.
		if (savedLevel > 4)
		{
			savedLevel = currentLevel;
		}
		else if (savedLevel > currentLevel)
		{
			savedLevel = currentLevel;
		}

		return savedLevel;
	}

	/// <summary>
	/// Same rule as QuestLimitCheck but over ten achievement levels, Level_1 to Level_10, with 10
	/// as the cap.
	/// </summary>
	private int AchievementLimitCheck(Transform root, long exp, int savedLevel)
	{
		int currentLevel = 0;
		
		for (int i = 1; i < 11; ++i)
		{
			if (exp >= long.Parse(GameManager.TextString ("Achievement", "Achievement_" + root.name, "Level_" + i.ToString())))
			{
				currentLevel = i;
			}
		}

		if (savedLevel > 10)
		{
			savedLevel = currentLevel;
		}
		else if (savedLevel > currentLevel)
		{
			savedLevel = currentLevel;
		}
		
		return savedLevel;
	}

	/// <summary>
	/// Redraws one quest card, repeating the level check so the card shows the claimed level and
	/// whether a reward is waiting.
	/// </summary>
	private void UpdateQuestInfo(Transform root, long exp, int savedLevel)
	{
		int currentLevel = 0;
		bool canGetReward = false;
		
		for (int i = 1; i < 5; ++i)
		{
			if (exp >= long.Parse(GameManager.TextString ("Quest", "Quest_" + root.name, "Level_" + i.ToString())))
			{
				currentLevel = i;
			}
		}
		
		if (savedLevel > 4)
		{
			savedLevel = currentLevel;
		}
		else if (savedLevel > currentLevel)
		{
			savedLevel = currentLevel;
		}

		// When more levels are earned than claimed, the difference is added to the badge count and
		// the card is drawn at the claimed level; earned 3 and claimed 1 adds 2 and shows level 1
		// with the "1000" coin reward.
		if ((currentLevel - savedLevel) > 0)
		{
			tempQuestCounts += (currentLevel - savedLevel);
			canGetReward = true;
			currentLevel = savedLevel;
		}

		// Levels 0 to 2 offer coins with a sprite chosen by CurrencyLevel, levels 3 and 4 offer
		// diamonds, and level 4 swaps the star sprite for the crown sprite.
		switch(currentLevel)
		{
		case 0:
			ChangeQuestAll(root, "Quest_Star", "Quest_Progress", "s_coin_" + GameManager.gameSave.CurrencyLevel.ToString(), "500", -0.54f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 1:
			ChangeQuestAll(root, "Quest_Star", "Quest_Progress", "s_coin_" + GameManager.gameSave.CurrencyLevel.ToString(), "1000", -0.65f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 2:
			ChangeQuestAll(root, "Quest_Star", "Quest_Progress", "s_coin_" + GameManager.gameSave.CurrencyLevel.ToString(), "2000", -0.65f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 3:
			ChangeQuestAll(root, "Quest_Star", "Quest_Progress", "icon_s_diamond", "2", -0.42f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 4:
			ChangeQuestAll(root, "Quest_Crown", "Quest_Progress", "icon_s_diamond", "2", -0.42f, exp, currentLevel, canGetReward, root.name);
			break;
		}
	}

	/// <summary>
	/// Walks the card's direct children and sets each one by its name or tag: the completed stamp,
	/// the star icons, the progress bar, the reward label, and the title and content text.
	/// </summary>
	private void ChangeQuestAll(Transform main, string starSpriteName, string expSpriteName, string coinSpriteName, string rewardText, float xOffset, long exp, int currentLevel, bool canGetRward, string index)
	{
		foreach (Transform child in main)
		{
			if (child.name == "Completed")
			{
				// The completed stamp appears only at level 4 and uses the sprite localized for
				// the current language.
				if (currentLevel == 4)
				{
					child.gameObject.SetActive(true);
					child.GetComponent<tk2dSprite>().SetSprite ("img_clear_" + GameManager.language_Type);
				}
				else
				{
					child.gameObject.SetActive(false);
				}

			}


			switch(child.tag)
			{
			case "Star":
				// Stars fill one at a time: level 0 shows all empty, 1 fills Star_1, and 2 fills
				// every star except Star_3. At level 3 an empty crown appears only if no reward is
				// waiting, and level 4 hides the stars and fills the crown.
				switch (currentLevel)
				{
				case 0:
					if (child.name == "Crown")
					{
						child.gameObject.SetActive(false);
					}
					else
					{
						ChangeStar(child, starSpriteName, true, false);
					}
					break;
					
				case 1:
					if (child.name == "Crown")
					{
						child.gameObject.SetActive(false);
					}
					else if (child.name == "Star_1")
					{
						ChangeStar(child, starSpriteName, true, true);
					}
					else
					{
						ChangeStar(child, starSpriteName, true, false);
					}
					break;
					
				case 2:
					if (child.name == "Crown")
					{
						child.gameObject.SetActive(false);
					}
					else if (child.name != "Star_3")
					{
						ChangeStar(child, starSpriteName, true, true);
					}
					else
					{
						ChangeStar(child, starSpriteName, true, false);
					}
					break;
					
				case 3:
					if (canGetRward)
					{
						if (child.name == "Crown")
						{
							child.gameObject.SetActive(false);
						}
						else
						{
							ChangeStar(child, starSpriteName, true, true);
						}
					}
					else
					{
						if (child.name == "Crown")
						{
							ChangeStar(child, starSpriteName, true, false);
						}
						else
						{
							ChangeStar(child, starSpriteName, true, true);
						}
					}
					break;
					
				case 4:
					if (child.name == "Crown")
					{
						ChangeStar(child, starSpriteName, true, true);
					}
					else
					{
						ChangeStar(child, starSpriteName, false, false);
					}
					break;
				}
				break;
				
			case "Exp":
				// The bar measures progress toward the next level's threshold; at level 4 there is
				// no next level, so it uses the level 4 threshold.
				if (currentLevel < 4)
					ChangeExp(child, expSpriteName, canGetRward, exp, long.Parse (GameManager.TextString ("Quest", "Quest_" + main.name, "Level_" + (1 + currentLevel).ToString ())));
				else
					ChangeExp(child, expSpriteName, canGetRward, exp, long.Parse (GameManager.TextString ("Quest", "Quest_" + main.name, "Level_" + currentLevel.ToString ())));
				break;
				
			// The reward child must contain "Money" and "Coin" children; the coin is moved to
			// xOffset so the icon lines up with the amount text.
			case "Reward":
				child.FindChild("Money").GetComponent<TextMesh>().text = rewardText;
				child.FindChild("Coin").GetComponent<tk2dSprite>().SetSprite (coinSpriteName);
				child.FindChild("Coin").localPosition = new Vector3(xOffset, -0.93f, 0);
				break;
			}

			switch(child.name)
			{
			case "Title":
			{
				child.GetComponent<TextMesh>().text = GameManager.TextString ("Quest", "Quest_" + index, "Name_" + GameManager.language_Type);
				// Text-table entries hold literal backslash-n pairs, which are turned into real
				// line breaks before the text is copied to the "Outline" child.
				child.GetComponent<TextMesh>().text = child.GetComponent<TextMesh>().text.Replace ("\\n", "\n");
				child.FindChild("Outline").GetComponent<TextMesh>().text = child.GetComponent<TextMesh>().text;
				break;
			}

			case "Content":
			{
				child.GetComponent<TextMesh>().text = GameManager.TextString ("Quest", "Quest_" + index, "Content_" + GameManager.language_Type);
				child.GetComponent<TextMesh>().text = child.GetComponent<TextMesh>().text.Replace ("\\n", "\n");
				child.FindChild("Outline").GetComponent<TextMesh>().text = child.GetComponent<TextMesh>().text;
				break;
			}
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Achievement version of UpdateQuestInfo, over ten levels with the count going into
	/// tempAchievementCounts.
	/// </summary>
	private void UpdateAchievementInfo(Transform root, long exp, int savedLevel)
	{
		int currentLevel = 0;
		bool canGetReward = false;

		for (int i = 1; i < 11; ++i)
		{
			if (exp >= long.Parse(GameManager.TextString ("Achievement", "Achievement_" + root.name, "Level_" + i.ToString())))
			{
				currentLevel = i;
			}
		}

		if (savedLevel > 10)
		{
			savedLevel = currentLevel;
		}
		else if (savedLevel > currentLevel)
		{
			savedLevel = currentLevel;
		}

		// Earned 7 and claimed 4 adds 3 to the badge count and draws the card at level 4, offering
		// the level 4 reward of 5.
		if ((currentLevel - savedLevel) > 0)
		{
			tempAchievementCounts += (currentLevel - savedLevel);
			canGetReward = true;
			currentLevel = savedLevel;
		}
		
		// Star colour changes every three levels, from plain for 0 to 3, to green for 4 to 6, to
		// blue for 7 to 9, then the crown at 10; the reward rises from 1 to 100.
		switch(currentLevel)
		{
		case 0:
			ChangeAchievementAll(root, "Quest_Star", "Quest_Progress", "icon_s_diamond", "1", -0.42f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 1:
			ChangeAchievementAll(root, "Quest_Star", "Quest_Progress", "icon_s_diamond", "2", -0.42f, exp, currentLevel, canGetReward, root.name);
			break;

		case 2:
			ChangeAchievementAll(root, "Quest_Star", "Quest_Progress", "icon_s_diamond", "3", -0.42f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 3:
			ChangeAchievementAll(root, "Quest_Star", "Quest_Progress", "icon_s_diamond", "4", -0.42f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 4:
			ChangeAchievementAll(root, "Quest_Star_Green", "Quest_Progress", "icon_s_diamond", "5", -0.42f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 5:
			ChangeAchievementAll(root, "Quest_Star_Green", "Quest_Progress", "icon_s_diamond", "15", -0.45f, exp, currentLevel, canGetReward, root.name);
			break;

		case 6:
			ChangeAchievementAll(root, "Quest_Star_Green", "Quest_Progress", "icon_s_diamond", "25", -0.45f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 7:
			ChangeAchievementAll(root, "Quest_Star_Blue", "Quest_Progress", "icon_s_diamond", "50", -0.45f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 8:
			ChangeAchievementAll(root, "Quest_Star_Blue", "Quest_Progress", "icon_s_diamond", "75", -0.45f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 9:
			ChangeAchievementAll(root, "Quest_Star_Blue", "Quest_Progress", "icon_s_diamond", "100", -0.54f, exp, currentLevel, canGetReward, root.name);
			break;
			
		case 10:
			ChangeAchievementAll(root, "Quest_Crown", "Quest_Progress", "icon_s_diamond", "100", -0.54f, exp, currentLevel, canGetReward, root.name);
			break;
		}
	}

	/// <summary>
	/// Achievement counterpart of ChangeQuestAll; the stars repeat their fill pattern every three
	/// levels, and the completed stamp appears at level 10.
	/// </summary>
	private void ChangeAchievementAll(Transform main, string starSpriteName, string expSpriteName, string coinSpriteName, string rewardText, float xOffset, long exp, int currentLevel, bool canGetReward, string index)
	{
		foreach (Transform child in main)
		{
			if (child.name == "Completed")
			{
				if (currentLevel == 10)
				{
					child.gameObject.SetActive(true);
					child.GetComponent<tk2dSprite>().SetSprite ("img_clear_" + GameManager.language_Type);
				}
				else
				{
					child.gameObject.SetActive(false);
				}
				
			}
			
			switch(child.tag)
			{
			case "Star":
				// The separate if blocks act like a switch because only one level can match; for
				// example levels 1, 4 and 7 all fill only Star_1 with that tier's star sprite.
				if (currentLevel == 0)
				{
					if (child.name == "Crown")
					{
						child.gameObject.SetActive(false);
					}
					else
					{
						ChangeStar(child, starSpriteName, true, false);
					}
				}

				// At levels 3 and 6 all three stars are filled and the crown is hidden, whether or
				// not a reward is waiting.
				if (currentLevel == 3 || currentLevel == 6)
				{
					if (canGetReward)
					{
						if (child.name == "Crown")
						{
							child.gameObject.SetActive(false);
						}
						else
						{
							ChangeStar(child, starSpriteName, true, true);
						}
					}
					else
					{
						if (child.name == "Crown")
						{
							child.gameObject.SetActive(false);
						}
						else
						{
							ChangeStar(child, starSpriteName, true, true);
						}
					}
				}

				if (currentLevel == 1 || currentLevel == 4 || currentLevel == 7)
				{
					if (child.name == "Crown")
					{
						child.gameObject.SetActive(false);
					}
					else if (child.name == "Star_1")
					{
						ChangeStar(child, starSpriteName, true, true);
					}
					else
					{
						ChangeStar(child, starSpriteName, true, false);
					}
				}

				if (currentLevel == 2 || currentLevel == 5 || currentLevel == 8)
				{
					if (child.name == "Crown")
					{
						child.gameObject.SetActive(false);
					}
					else if (child.name != "Star_3")
					{
						ChangeStar(child, starSpriteName, true, true);
					}
					else
					{
						ChangeStar(child, starSpriteName, true, false);
					}
				}
				
				// At level 9 with nothing to claim, the stars are hidden and an empty crown is
				// shown; with a reward waiting, all stars stay filled.
				if (currentLevel == 9)
				{
					if (canGetReward)
					{
						if (child.name == "Crown")
						{
							child.gameObject.SetActive(false);
						}
						else
						{
							ChangeStar(child, starSpriteName, true, true);
						}
					}
					else
					{
						if (child.name == "Crown")
						{
							ChangeStar(child, starSpriteName, true, false);
						}
						else
						{
							ChangeStar(child, starSpriteName, false, false);
						}
					}
				}
				
				if (currentLevel == 10)
				{
					if (child.name == "Crown")
					{
						ChangeStar(child, starSpriteName, true, true);
					}
					else
					{
						ChangeStar(child, starSpriteName, false, false);
					}
				}
				break;
				
			case "Exp":
				// Progress aims at the next level's threshold, and at level 10 it stays at the
				// last one.
				if (currentLevel < 10)
					ChangeExp(child, expSpriteName, canGetReward, exp, long.Parse (GameManager.TextString ("Achievement", "Achievement_" + main.name, "Level_" + (1 + currentLevel).ToString ())));
				else
					ChangeExp(child, expSpriteName, canGetReward, exp, long.Parse (GameManager.TextString ("Achievement", "Achievement_" + main.name, "Level_" + currentLevel.ToString ())));
				break;
				
			case "Reward":
				child.FindChild("Money").GetComponent<TextMesh>().text = rewardText;
				child.FindChild("Coin").GetComponent<tk2dSprite>().SetSprite (coinSpriteName);
				child.FindChild("Coin").localPosition = new Vector3(xOffset, -0.93f, 0);
				break;
			}
			
			switch(child.name)
			{
			case "Title":
			{
				child.GetComponent<TextMesh>().text = GameManager.TextString ("Achievement", "Achievement_" + index, "Name_" + GameManager.language_Type);
				child.GetComponent<TextMesh>().text = child.GetComponent<TextMesh>().text.Replace ("\\n", "\n");
				child.FindChild("Outline").GetComponent<TextMesh>().text = child.GetComponent<TextMesh>().text;
				break;
			}
				
			case "Content":
			{
				child.GetComponent<TextMesh>().text = GameManager.TextString ("Achievement", "Achievement_" + index, "Content_" + GameManager.language_Type);
				child.GetComponent<TextMesh>().text = child.GetComponent<TextMesh>().text.Replace ("\\n", "\n");
				child.FindChild("Outline").GetComponent<TextMesh>().text = child.GetComponent<TextMesh>().text;
				break;
			}
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Shows or hides the star holder, and sets the fill sprite on its child of the same name
	/// before showing or hiding that child, so each star needs a child named like itself.
	/// </summary>
	private void ChangeStar(Transform main, string spriteName, bool parentActive, bool childActive)
	{
		main.gameObject.SetActive(parentActive);
		main.FindChild(main.name).GetComponent<tk2dSprite>().SetSprite(spriteName);
		main.FindChild(main.name).gameObject.SetActive(childActive);
	}
	
	/// <summary>
	/// Updates the progress bar, its "current/target" text and the claim controls on the parent
	/// card.
	/// </summary>
	private void ChangeExp(Transform main, string spriteName, bool hasComplete, long currentExp, long destExp)
	{
		// Progress past the target is capped, so the ratio is at most 1 and the label never shows
		// more than the target.
		if (currentExp > destExp)
		{
			currentExp = destExp;
		}
		
		main.GetComponent<tk2dClippedSprite>().SetSprite(spriteName);
		// The clip rect x is -(1 - current/target): 30 of 40 gives -0.25, and a full bar gives 0.
		main.GetComponent<tk2dClippedSprite>().ClipRect = new Rect(-1 * (1 - (float)currentExp/destExp), 0, 1, 1);

		string updateExp = GameManager.CurrencyType (currentExp);
		string destinationExp = GameManager.CurrencyType (destExp);

		main.FindChild("Number").GetComponent<TextMesh>().text = updateExp + "/" + destinationExp;
		
		// With no reward waiting, the numbers are shown and the receive sprite and reward button
		// collider are turned off, so the button cannot be tapped.
		if (!hasComplete)
		{
			main.FindChild("Number").gameObject.SetActive(true);
			main.FindChild("Quest_Progress_Words_").gameObject.SetActive(false);

			main.parent.FindChild("Quest_Receive_").gameObject.SetActive(false);
			main.parent.FindChild("btn_GetReward").GetComponent<BoxCollider>().enabled = false;
		}
		else
		{
			// With a reward waiting, the number is hidden and the progress-words and receive
			// sprites are shown, each localized by its own name plus language_Type, and the button
			// collider is enabled.
			string tempString = string.Empty;

			main.FindChild("Number").gameObject.SetActive(false);
			main.FindChild("Quest_Progress_Words_").gameObject.SetActive(true);
			tempString = main.FindChild("Quest_Progress_Words_").name;
			main.FindChild("Quest_Progress_Words_").GetComponent<tk2dSprite>().SetSprite (tempString + GameManager.language_Type);

			main.parent.FindChild("Quest_Receive_").gameObject.SetActive(true);
			tempString = main.parent.FindChild("Quest_Receive_").name;
			main.parent.FindChild("Quest_Receive_").GetComponent<tk2dSprite>().SetSprite (tempString + GameManager.language_Type);

			main.parent.FindChild("btn_GetReward").GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	/// <summary>
	/// Sets opacity on a pair of cards and everything under them from how far the row x is from
	/// each fade point, measured in minBoundary units.
	/// </summary>
	public void ChangeAlpha(Transform root, Transform left, Transform right, float leftPoint, float rightPoint)
	{
		tk2dSprite leftTemp = left.GetComponent<tk2dSprite>();
		// The left card's alpha is 1 - (leftPoint - x) / minBoundary: with leftPoint 0 and x -2 at
		// scale 1 that is 0.6, and it drops as the row scrolls left. The value is not clamped
		// here.
		leftTemp.color = new UnityEngine.Color(leftTemp.color.r, leftTemp.color.g, leftTemp.color.b, 1 * (1 - ((leftPoint - root.position.x)/ minBoundary)));
		
		tk2dSprite rightTemp = right.GetComponent<tk2dSprite>();
		// The right card's alpha is (rightPoint - x) / minBoundary: with rightPoint 7.5 and x 2.5
		// that is 1.0, and it rises as the row scrolls left.
		rightTemp.color = new UnityEngine.Color(rightTemp.color.r, rightTemp.color.g, rightTemp.color.b, 1 * (((rightPoint - root.position.x)/ minBoundary)));

		ChildAlpha(left, 1 * (1 - ((leftPoint - root.position.x)/ minBoundary)));
		ChildAlpha(right, 1 * (((rightPoint - root.position.x)/ minBoundary)));
	}
	
	/// <summary>
	/// Applies one alpha to every descendant, recursing through the whole subtree; a child with
	/// several of these components has each one set.
	/// </summary>
	private void ChildAlpha(Transform root, float alpha)
	{
		foreach (Transform child in root)
		{
			if (child.GetComponent<tk2dSprite> () != null)
			{
				tk2dSprite temp = child.GetComponent<tk2dSprite>();
				temp.color = new UnityEngine.Color(temp.color.r, temp.color.g, temp.color.b, alpha);
			}
			
			if (child.GetComponent<tk2dSlicedSprite> () != null)
			{
				tk2dSlicedSprite temp = child.GetComponent<tk2dSlicedSprite>();
				// Sliced sprites are capped at 0.76 opacity while every other kind takes the alpha
				// as given.
				temp.color = new UnityEngine.Color(temp.color.r, temp.color.g, temp.color.b, Mathf.Clamp (alpha, 0, 0.76f));
			}

			if (child.GetComponent<tk2dClippedSprite> () != null)
			{
				tk2dClippedSprite temp = child.GetComponent<tk2dClippedSprite>();
				temp.color = new UnityEngine.Color(temp.color.r, temp.color.g, temp.color.b, alpha);
			}
			
			if (child.GetComponent<TextMesh> () != null)
			{
				TextMesh temp = child.GetComponent<TextMesh>();
				temp.color = new UnityEngine.Color(temp.color.r, temp.color.g, temp.color.b, alpha);
			}
			
			ChildAlpha(child, alpha);
		}
	}
}
