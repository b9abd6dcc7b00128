/*
 * Runs one poker table scene: it hosts a TexasHoldEmPoker Core, answers the core's callbacks with
 * animations, and turns the human's button presses into the decisions that MakeDecision hands back
 * to the core. Start fades in and leads to the buy-in. The buy-in creates the Core, seats
 * computers, and runs a short fast-forward without the human, so the player joins a table that is
 * already in play at seat 0. Update steps the core only in the update and fast-forward states;
 * animations move gameState to another state, and a delayed callback (Invoke, or a CCCallFunc that
 * names a method) sets it back. After each hand the chain onChipResult, onCommisionResult,
 * onOutResult and onNextResult settles currency and shows the share page, then
 * onAllPlayerChipAnime and onReadyNext either open a popup or reseat computers for the next hand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TexasHoldEmPoker;
using DecisionType = TexasHoldEmPoker.Player.DecisionType;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Passed in several roles to Core.CreateCustomize and used as the behaviour of the human Player,
/// which is how OnPlayerDecisionStart and OnPlayerDecisionEnd tell the human apart
/// (player.behaviour == this).
/// </summary>
public class GamePlay : MonoBehaviour, GameManager.IGambleBehavior, Core.IDebugger, Core.ICustomCards, ICoreListener, ICoreRule, TexasHoldEmPoker.Player.IBehaviour {

	/// <summary>
	/// Values of gameState. STATE_BET/STATE_BETTING and STATE_BUYIN/STATE_BUYINING are the idle and
	/// dragging halves of the slider window, and the ANIMATING states hold the game still while
	/// tweens play.
	/// </summary>
	private const int STATE_UPDATE = 0;
	private const int STATE_UPDATE_PLAYER = 1;
	private const int STATE_ANIMATING = 2;
	private const int STATE_ANIMATING_PLAYER = 3;
	private const int STATE_BET = 4;
	private const int STATE_BETTING = 5;
	private const int STATE_BUYIN = 6;
	private const int STATE_BUYINING = 7;
	private const int STATE_SHARE = 8;
	private const int STATE_FAST_FORWARD = 9;
	private const int STATE_ANIMATING_FAST_FORWARD = 10;

	/// <summary>
	/// Values of gamePopup, chosen in onReadyNext and read in PopUpButtonPressed to decide what
	/// each popup button does.
	/// </summary>
	private const int POPUP_EXIT = 0;
	private const int POPUP_GO_NEXT = 1;

	/// <summary>
	/// Values returned by GTouch.getState and GTouchScroll.getState, which Update compares against.
	/// </summary>
	private const int TOUCH_DOWN = 1;
	private const int TOUCH_MOVE = 2;
	private const int TOUCH_UP = 3;

	/// <summary>
	/// Value of Player.state for a seated player who takes part; loops over seats skip players in
	/// any other state before they read hands or money.
	/// </summary>
	private const int PLAYER_STATE_INGAME = 2;

	public DebugTestCheater testCheater;

	/// <summary>
	/// One view per computer seat; computers[j] sits at core seat j + 1 (see getProfile), because
	/// seat 0 is kept for the human.
	/// </summary>
	public ComputerPlayer[] computers;

	public tk2dSlicedSprite screenMaskSprite;

	public tk2dUICamera uiCamera;
	public Camera worldCamera;

	public GTouchScroll fullScreenTouch;
	public tk2dUIItem btnSettingItem;
	public GameObject blindsInfoTextObj;

	public GameObject[] boardPokerObjs;
	public PokerCard[] boardPokerCards;
	public GameObject[] boardPokerBGObjs;
	public PokerCard[] playerPokerCards;
	public GameObject[] playerPokerBGObjs;
	public GameObject playerMoneyTextObj;
	public ObserverController observerController;

	/// <summary>
	/// One action button with a front face (mainBoard) and a back face (backBoard), set up in the
	/// inspector; decision and enable are set from code by MakeDecision and OnPlayerDecisionEnd.
	/// </summary>
	[System.Serializable]
	public class Button {
		public tk2dUIItem item;
		public GameObject text;

		public GameObject mainBoard;
		public GameObject backBoard;

		[HideInInspector]
		public TexasHoldEmPoker.Player.DecisionType decision;
		[HideInInspector]
		public bool enable;

		/// <summary>
		/// Records the enabled flag, then shows the front face when enabled and the back face when
		/// disabled, either at once or with a squash-and-flip tween made of two 0.25-second halves.
		/// </summary>
		public void setEnable(bool enable, bool withAnimate) {
			this.enable = enable;
			if (withAnimate) {
				// The collider state records what is on screen, so a repeated call with the same
				// value skips the animation; the enable field above is still updated.
				if (enable == item.collider.enabled)
					return;
				if (enable) {
					// The collider stays off for the whole flip, and onColliderEnable turns it on
					// only after the last step, so a half-flipped button cannot be clicked.
					item.collider.enabled = false;
					mainBoard.transform.localScale = new Vector3(1.0f, 0, 1.0f);
					CocosAction.RunAction(item.gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
						CCEaseIn.Create(CCScaleTo.Create(backBoard, 0.25f, new Vector3(1.0f, 0, 1.0f)), 5.0f),
						CCSetActive.Create(backBoard, false),
						CCSetActive.Create(mainBoard, true),
						CCEaseBackOut.Create(CCScaleTo.Create(mainBoard, 0.25f, Vector3.one)),
						CCCallFunc.Create(onColliderEnable, enable)
					}));
				} else {
					// Disabling takes effect before the animation, so no click lands while the
					// button folds away.
					item.collider.enabled = enable;
					backBoard.transform.localScale = new Vector3(1.0f, 0, 1.0f);
					CocosAction.RunAction(item.gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
						CCEaseIn.Create(CCScaleTo.Create(mainBoard, 0.25f, new Vector3(1.0f, 0, 1.0f)), 5.0f),
						CCSetActive.Create(mainBoard, false),
						CCSetActive.Create(backBoard, true),
						CCEaseBackOut.Create(CCScaleTo.Create(backBoard, 0.25f, Vector3.one))
					}));
				}
			} else {
				// Without animation the faces swap at once; the scales of the faces are left as
				// they are.
				item.collider.enabled = enable;
				mainBoard.SetActive(enable);
				backBoard.SetActive(!enable);
			}
		}

		/// <summary>
		/// Callback for the CCCallFunc in setEnable; the value arrives boxed as object and is cast
		/// back to bool.
		/// </summary>
		void onColliderEnable(object enable) {
			item.collider.enabled = (bool)enable;
		}
	}
	/// <summary>
	/// MakeDecision fills slots 0 and 1 with up to two offered decisions and slot 2 with Fold;
	/// OnPlayerDecisionEnd disables all of them once the human has acted.
	/// </summary>
	public Button[] betButtons;

	public GameObject betWindowObj;
	public GameObject colliderMaskObj;

	public GTouch betScrollTouch;
	public GTouch betWindowTouch;
	public GameObject betScrollObj;
	/// <summary>
	/// Local x positions of the two ends of the slider track; the min amount maps to betLeft and
	/// the max amount to betRight.
	/// </summary>
	public float betLeft;
	public float betRight;

	public GameObject betWindowTextObj;

	public GameObject btnWindowBetTextObj;
	public GameObject btnWindowAllInTextObj;
	public GameObject btnWindowBuyInTextObj;
	public tk2dUIItem btnWindowBetItem;
	public tk2dUIItem btnWindowAllInItem;
	public tk2dUIItem btnWindowBuyInItem;
	public tk2dUIItem btnWindowCloseItem;
	public tk2dUIItem btnWindow10PerItem;
	public tk2dUIItem btnWindow30PerItem;
	public tk2dUIItem btnWindow50PerItem;
	public tk2dUIItem btnWindow70PerItem;
	public tk2dUIItem btnWindow100PerItem;

	public ChipAnimation playerChipAnimation;
	public ChipAnimation[] potChipAnimation;

	public GameObject smallBlindsIconObj;
	public GameObject bigBlindsIconObj;
	public GameObject dealerIconObj;

	public GameObject playerResultObj;
	public GameObject playerCardSetTextObj;

	public GameObject playerWaitingObj;
	public GameObject playerWaitingTextObj;

	public GameObject dealCardFromObj;

	public GameObject sharePageObj;
	public GTouch sharePageTouch;
	public GameObject shareMessageTextObj;
	public tk2dUIItem btnConfirmItem;
	public tk2dUIItem btnShareItem;
	public tk2dUIItem btnReturnItem;
	public GameObject btnConfirmTextObj;
	public GameObject btnShareTextObj;
	public GameObject btnReturnTextObj;

	public ParticleSystem playerWinParticle;

	public GameObject[] tableObjs;

	//Datas
	private Core gameCore;
	/// <summary>
	/// Mode 0 gives one fixed-size bet per action with at most 4 raises per round; mode 1 opens the
	/// slider window and has no raise cap. Start sets it from the level type, and level type 0 maps
	/// to mode 1.
	/// </summary>
	private int gameBetType;

	/// <summary>
	/// Current state, one of the STATE_ constants; Update and onButtonClicked branch on it.
	/// </summary>
	private int gameState;
	/// <summary>
	/// State to restore when the settings menu closes. While the menu is open, setGameState writes
	/// here instead of gameState, so callbacks that finish behind the menu do not resume play.
	/// </summary>
	private int gameStateStamp;
	private int gamePopup;
	/// <summary>
	/// Bet or Raise picked on the main button while the slider window is open; the window's bet
	/// button submits it.
	/// </summary>
	private DecisionType operateDecision;
	/// <summary>
	/// Decision returned by MakeDecision. None means the human has not chosen yet, so MakeDecision
	/// returns null.
	/// </summary>
	private DecisionType selectDecision;
	/// <summary>
	/// Money that goes with selectDecision. During the buy-in it holds the chosen buy-in instead,
	/// which onBuyInSelected and onFastForwardEnd give to the human.
	/// </summary>
	private ObscuredLong selectMoney;
	/// <summary>
	/// Snapshot of core.currentBet taken when the human's decision starts; it is subtracted from
	/// the slider amount when a bet is submitted.
	/// </summary>
	private ObscuredLong currentBet;

	/// <summary>
	/// Slider range for a bet: OnPlayerDecisionStart sets the min, and MakeDecision sets the max
	/// from core.getMaxBetAble.
	/// </summary>
	private ObscuredLong selectableMinMoney;
	private ObscuredLong selectableMaxMoney;
	/// <summary>
	/// Pot amounts as last shown. onChipResult and onCommisionResult tween from these values, and
	/// OnRoundEnd and OnPlayerDecisionEnd refresh them.
	/// </summary>
	private long[] allPots;

	private AudioListener audioListener;

	private ObscuredLong bigBlindsMoney;
	private ObscuredLong buyInMoney;

	/// <summary>
	/// Human stack at the last settlement; onNextResult measures the hand's win or loss from it and
	/// then moves it to the current stack.
	/// </summary>
	private ObscuredLong playerStartMoney;

	/// <summary>
	/// Round number from OnRoundStart; in fixed-size mode rounds 3 and 4 use double bets.
	/// </summary>
	private int currentRound;
	private TexasHoldEmPoker.Player operatePlayer;
	private float commision;

	/// <summary>
	/// First pot index that OnRoundEnd still animates; earlier pots keep the amount already shown.
	/// </summary>
	private int potLengthStamp;

	/// <summary>
	/// Computer profiles delivered by CPUInfo and used up in order by getProfile.
	/// </summary>
	private List<CPUProfile> profileList;

	/// <summary>
	/// Frames left in the fast-forward; Update runs one core update per frame until the count drops
	/// below zero.
	/// </summary>
	private int fastForwardCount;

	private bool menuSettingFlag;

	private bool useDebugDeck;

	/// <summary>
	/// The human's net change over the last hand; the share text reads it to choose between win and
	/// lose wording.
	/// </summary>
	private long obtainMoneyStamp;

	public int GetPlayerMaxCount() {
		return 7;
	}

	public long GetBigBlinds() {
		return bigBlindsMoney;
	}

	/// <summary>
	/// In fixed-size mode the bet unit is the big blind, doubled when currentRound is 3 or 4. With
	/// a 10,000 big blind it is 10,000 in the early rounds and 20,000 later. Mode 1 returns 0 here.
	/// </summary>
	public long GetOneBetMax() {
		if (gameBetType == 1) {
			return 0;
		}
		return currentRound == 3 || currentRound == 4 ? GetBigBlinds() * 2 : GetBigBlinds();
	}

	/// <summary>
	/// The minimum matches the maximum in fixed-limit, so a fixed-limit bet or raise is always
	/// exactly one unit. This is why onButtonClicked skips the bet window for type 0.
	/// </summary>
	public long GetOneBetMin() {
		if (gameBetType == 1) {
			return GetBigBlinds();
		}
		return currentRound == 3 || currentRound == 4 ? GetBigBlinds() * 2 : GetBigBlinds();
	}

	/// <summary>
	/// Raise cap per round: unlimited (Rules.RULE_INFINITE) in mode 1, and four in fixed-size mode.
	/// </summary>
	public int GetOneRoundRaiseMax() {
		if (gameBetType == 1) {
			return Rules.RULE_INFINITE;
		}
		return 4;
	}

	public float GetCommision() {
		return commision;
	}

	/// <summary>
	/// Seat 0 is the human. With nobody in seat 0, as during fast-forward before joining, the deck
	/// is never weighted. Otherwise the debug deck deals the cards a tester chose, or else the
	/// weighted deck of CreateCoordinateCards.
	/// </summary>
	public Card[] CreateCustomCards(Core core, int setCount) {
		if (core.getPlayerInPlay(0) == null) {
			return Core.CreateStandardCards(3);
		}
		return testCheater.getCards(core, computers);
	}

	/// <summary>
	/// Decides whether to seed a made hand, and for whom. Without a GameManager, or when no
	/// condition below holds, a plain deck from Core.CreateStandardCards is dealt.
	/// </summary>
	public static Card[] CreateCoordinateCards(Core core) {
		if (hasGameManager()) {
			// Per-level chance indexed from level 2. For example, level 4 uses levelWeights[2] =
			// 0.06, a 6% roll below. Level 1 takes no entry and always favours the player.
			float[] levelWeights = {0.0f, 0.03f, 0.06f, 0.09f, 0.12f, 0.15f, 0.18f, 0.21f, 0.24f};

			// Sum of the Result field over all stored hand histories; the thresholds below compare
			// it with half of the current currency.
			long totalLost = 0;
			GameHistory[] histories = GameManager.GetHistoryInfo();
			for (int i = 0; i < histories.Length; ++i) {
				totalLost += histories[i].Result;
			}

			// Levels below 2 get weight 0.
			float weight = GameManager.GetCurrentLevel() >= 2 ? levelWeights[GameManager.GetCurrentLevel() - 2] : 0.0f;
			// This branch seeds the hand into the first pair of deck slots (toFirstPlayer true).
			// It is taken at level 1, or when totalLost is at most minus half the currency. For
			// example, with currency 1,000,000 a totalLost of -600,000 qualifies.
			if (GameManager.GetCurrentLevel() == 1 || totalLost <= GameManager.GetCurrency() * -0.5f || (weight < 0.0f && UnityEngine.Random.Range(0, 100) < Mathf.Abs(weight) * 100)) {
				return createWithCardSets(core, true);
			} else if (totalLost >= GameManager.GetCurrency() * 0.5f || (weight > 0.0f && UnityEngine.Random.Range(0, 100) < Mathf.Abs(weight) * 100)) {
				// This branch seeds the hand into a later pair of slots. It is taken when
				// totalLost is at least half the currency, or when a roll of 0..99 falls below
				// weight × 100, for example below 6 for weight 0.06.
				return createWithCardSets(core, false);
			}
		}
		return Core.CreateStandardCards(3);
	}

	/// <summary>
	/// Builds a full 52-card order in which one pair of hole-card slots plus the five board slots
	/// hold a randomly chosen made hand. The switch builds the preset cards. Two of them go to the
	/// chosen slot pair, the rest go to the board topped up with filler, and every other slot gets
	/// leftover filler in random order.
	/// </summary>
	private static Card[] createWithCardSets(Core core, bool toFirstPlayer) {
		// Weights for the made hand, matched to the hand names beside them. They sum to 101, so
		// the roll below falls in 0..100. For example, rolls 0..21 give a pair and 22..41 give
		// two pair.
		int[] percent = {
			22,	//對子
			20,	//兩對
			18,	//三條
			16,	//順子
			11,	//同花
			7,	//葫蘆
			4,	//鐵支
			2,	//同花順
			1	//皇家同花順
		};

		int total = 0;
		for (int i = 0; i < percent.Length; ++i) {
			total += percent[i];
		}
		// The running total below maps the roll to a hand level from 1 to 9. Resetting total to 0
		// before that loop is required, because the first loop left it at 101.
		int level = UnityEngine.Random.Range(0, total);
		total = 0;
		for (int i = 0; i < percent.Length; ++i) {
			total += percent[i];
			if (level < total) {
				level = i + 1;
				break;
			}
		}

		Card[] firstSets = null;
		// Each case builds the preset cards for one hand level; numbers run 0..12 and flowers
		// 0..3, matching the 52-card loop after the switch.
		switch (level) {
		//對子
		case 1: {
			// Different numbers and different flowers within a group keep every preset card
			// unique, so the filter after the switch removes exactly the preset cards.
			int[] numbers = randomNumbers(1);
			int[] flowers = randomFlowers(2);
			firstSets = new Card[] { Card.Create(flowers[0], numbers[0]), Card.Create(flowers[1], numbers[0]) };
		}
			break;

		//兩對
		case 2: {
			int[] numbers = randomNumbers(2);
			int[] flowers1 = randomFlowers(2);
			int[] flowers2 = randomFlowers(2);
			firstSets = new Card[] { Card.Create(flowers1[0], numbers[0]), Card.Create(flowers1[1], numbers[0]), Card.Create(flowers2[0], numbers[1]), Card.Create(flowers2[1], numbers[1]) };
		}
			break;
		
		//三條
		case 3: {
			int[] numbers = randomNumbers(1);
			int[] flowers = randomFlowers(3);
			firstSets = new Card[] { Card.Create(flowers[0], numbers[0]), Card.Create(flowers[1], numbers[0]), Card.Create(flowers[2], numbers[0]) };
		}
			break;

		//順子
		case 4: {
			// Random.Range with ints leaves out the top value, so number is 3..12 and marks the
			// top of the straight; 7 gives numbers 3, 4, 5, 6, 7. Each flower is drawn on its own,
			// so flowers can repeat.
			int number = UnityEngine.Random.Range(3, 13);
			int[] flowers = new int[5];
			for (int i = 0; i < flowers.Length; ++i) {
				flowers[i] = UnityEngine.Random.Range(0, 4);
			}
			// A top number of 3 would need number -1, so this set uses 12 together with 0..3
			// instead.
			if (number == 3) {
				firstSets = new Card[] { Card.Create(flowers[0], 12), Card.Create(flowers[1], 0), Card.Create(flowers[2], 1), Card.Create(flowers[3], 2), Card.Create(flowers[4], 3) };
			} else {
				firstSets = new Card[5];
				for (int i = 0; i < firstSets.Length; ++i) {
					firstSets[i] = Card.Create(flowers[i], number - 4 + i);
				}
			}
		}
			break;

		//同花
		case 5: {
			// Five distinct numbers, all in one flower.
			int[] numbers = randomNumbers(5);
			int flower = UnityEngine.Random.Range(0, 4);
			firstSets = new Card[] { Card.Create(flower, numbers[0]), Card.Create(flower, numbers[1]), Card.Create(flower, numbers[2]), Card.Create(flower, numbers[3]), Card.Create(flower, numbers[4]) };
		}
			break;

		//葫蘆
		case 6: {
			// Two distinct numbers: three flowers for the first and two for the second.
			int[] numbers = randomNumbers(2);
			int[] flowers1 = randomFlowers(3);
			int[] flowers2 = randomFlowers(2);
			firstSets = new Card[] { Card.Create(flowers1[0], numbers[0]), Card.Create(flowers1[1], numbers[0]), Card.Create(flowers1[2], numbers[0]), Card.Create(flowers2[0], numbers[1]), Card.Create(flowers2[1], numbers[1]) };
		}
			break;

		//鐵支
		case 7: {
			int[] numbers = randomNumbers(1);
			int[] flowers = randomFlowers(4);
			firstSets = new Card[] { Card.Create(flowers[0], numbers[0]), Card.Create(flowers[1], numbers[0]), Card.Create(flowers[2], numbers[0]), Card.Create(flowers[3], numbers[0]) };
		}
			break;

		//同花順
		case 8: {
			// Same number range and wrap as the plain straight (case 4), but in a single flower.
			int number = UnityEngine.Random.Range(3, 13);
			int flower = UnityEngine.Random.Range(0, 4);
			if (number == 3) {
				firstSets = new Card[] { Card.Create(flower, 12), Card.Create(flower, 0), Card.Create(flower, 1), Card.Create(flower, 2), Card.Create(flower, 3) };
			} else {
				firstSets = new Card[5];
				for (int i = 0; i < firstSets.Length; ++i) {
					firstSets[i] = Card.Create(flower, number - 4 + i);
				}
			}
		}
			break;

		//皇家同花順
		case 9: {
			// Numbers 8 through 12, all in one flower.
			int flower = UnityEngine.Random.Range(0, 4);
			firstSets = new Card[] { Card.Create(flower, 8), Card.Create(flower, 9), Card.Create(flower, 10), Card.Create(flower, 11), Card.Create(flower, 12) };
		}
			break;
		}

		// allFirstCards becomes the filler: every one of the 52 cards that is not preset, where
		// card i has flower i % 4 and number i / 4.
		List<Card> firstCards = new List<Card>(firstSets);
		List<Card> allFirstCards = new List<Card>();
		for (int i = 0; i < 52; ++i) {
			int flower = i % 4;
			int number = i / 4;

			bool exist = false;
			for (int j = 0; j < firstCards.Count; ++j) {
				if (flower == firstCards[j].flower && number == firstCards[j].number) {
					exist = true;
					break;
				}
			}
			if (!exist) {
				allFirstCards.Add(Card.Create(flower, number));
			}
		}
		// Shuffled so that filler drawn from the front comes in random order.
		Core.ShuffleCards(3, allFirstCards);

		Card[] targetCards = new Card[52];

		// Two slots for each seated player with money; the board starts right after them, at index
		// count.
		int count = 0;
		for (int i = 0; i < core.getPlayerMaxCount(); ++i) {
			TexasHoldEmPoker.Player player = core.getPlayerInPlay(i);
			if (player != null && player.gameMoney > 0) {
				count += 2;
			}
		}

		// The first pair of slots in the first case. Otherwise a pair from 1 up to count/2 - 1;
		// for example, four funded players give count 8 and a pair index of 1..3.
		int targetStart = toFirstPlayer ? 0 : UnityEngine.Random.Range(1, count / 2);
		// Two random preset cards go into that pair of slots and leave the preset list.
		int randNum = UnityEngine.Random.Range(0, firstCards.Count);
		targetCards[targetStart * 2] = firstCards[randNum];
		firstCards.RemoveAt(randNum);
		randNum = UnityEngine.Random.Range(0, firstCards.Count);
		targetCards[targetStart * 2 + 1] = firstCards[randNum];
		firstCards.RemoveAt(randNum);

		// The preset cards that remain, topped up from the front of the filler to five, are
		// shuffled and become the board. For a pair, both preset cards are already in the hand, so
		// the board is five filler cards; for four of a kind, two preset cards join three filler
		// cards.
		for (int i = firstCards.Count; i < 5; ++i) {
			firstCards.Add(allFirstCards[0]);
			allFirstCards.RemoveAt(0);
		}
		Core.ShuffleCards(3, firstCards);
		// The remaining filler is appended after the five board cards, so the loop below draws
		// only from cards not yet placed.
		firstCards.AddRange(allFirstCards);
		for (int i = 0; i < 5; ++i) {
			targetCards[count + i] = firstCards[0];
			firstCards.RemoveAt(0);
		}

		// Every slot still empty (other players' hole cards and the rest of the deck) takes a
		// random leftover card, so each of the 52 cards appears once.
		for (int i = 0; i < targetCards.Length; ++i) {
			if (targetCards[i] == null) {
				randNum = UnityEngine.Random.Range(0, firstCards.Count);
				targetCards[i] = firstCards[randNum];
				firstCards.RemoveAt(randNum);
			}
		}

		return targetCards;
	}

	/// <summary>
	/// Returns count distinct flowers from 0..3 in random order by drawing without replacement;
	/// count must be at most 4.
	/// </summary>
	private static int[] randomFlowers(int count) {
		List<int> allFlowers = new List<int>();
		for (int i = 0; i <= 3; ++i) {
			allFlowers.Add(i);
		}
		int[] result = new int[count];
		for (int i = 0; i < result.Length; ++i) {
			int index = UnityEngine.Random.Range(0, allFlowers.Count);
			result[i] = allFlowers[index];
			allFlowers.RemoveAt(index);
		}
		return result;
	}

	/// <summary>
	/// The same draw without replacement over numbers 0..12, so count must be at most 13.
	/// </summary>
	private static int[] randomNumbers(int count) {
		List<int> allNumbers = new List<int>();
		for (int i = 0; i <= 12; ++i) {
			allNumbers.Add(i);
		}
		int[] result = new int[count];
		for (int i = 0; i < result.Length; ++i) {
			int index = UnityEngine.Random.Range(0, allNumbers.Count);
			result[i] = allNumbers[index];
			allNumbers.RemoveAt(index);
		}
		return result;
	}

	/// <summary>
	/// Builds a deck in which slots 0 and 1 and the board come from the 28 cards numbered 6..12;
	/// the 24 cards numbered 0..5 join only afterwards, for the remaining slots.
	/// </summary>
	private static Card[] createFromHalfCards(Core core) {
		List<Card> firstCards = new List<Card>();
		// i / 4 runs 0..6, so numbers are 6..12; for example, i = 27 gives flower 3, number 12.
		for (int i = 0; i < 28; ++i) {
			firstCards.Add(Card.Create(i % 4, 6 + i / 4));
		}
		Core.ShuffleCards(3, firstCards);

		Card[] targetCards = new Card[52];

		int randNum = UnityEngine.Random.Range(0, firstCards.Count);
		targetCards[0] = firstCards[randNum];
		firstCards.RemoveAt(randNum);
		randNum = UnityEngine.Random.Range(0, firstCards.Count);
		targetCards[1] = firstCards[randNum];
		firstCards.RemoveAt(randNum);

		// Counts seats with getPlayerInSeat; the board starts at index count, two slots per funded
		// player.
		int count = 0;
		for (int i = 0; i < core.getPlayerMaxCount(); ++i) {
			TexasHoldEmPoker.Player player = core.getPlayerInSeat(i);
			if (player != null && player.gameMoney > 0) {
				count += 2;
			}
		}

		for (int i = 0; i < 5; ++i) {
			randNum = UnityEngine.Random.Range(0, firstCards.Count);
			targetCards[count + i] = firstCards[randNum];
			firstCards.RemoveAt(randNum);
		}

		// The 24 low cards join the 21 high cards left over, giving exactly the 45 cards for the
		// 45 empty slots.
		for (int i = 0; i < 24; ++i) {
			firstCards.Add(Card.Create(i % 4, i / 4));
		}
		Core.ShuffleCards(3, firstCards);

		for (int i = 0; i < targetCards.Length; ++i) {
			if (targetCards[i] == null) {
				randNum = UnityEngine.Random.Range(0, firstCards.Count);
				targetCards[i] = firstCards[randNum];
				firstCards.RemoveAt(randNum);
			}
		}

		return targetCards;
	}

	/// <summary>
	/// Unity entry point: sizes the camera, applies settings, reads the level's table rules,
	/// connects the buttons to onButtonClicked, resets the table and fades in before the buy-in.
	/// </summary>
	void Start() {
		const float MIN_RATIO = 16.0f / 9.0f;
		const float MAX_RATIO = 4.0f / 3.0f;

		float curRatio = uiCamera.GetComponent<Camera>().aspect;
		// InverseLerp clamps the aspect to 0..1, with 16:9 at 0 and 4:3 at 1, and the fov follows
		// from 60 to 75. A 3:2 screen gives about 0.625 and a fov near 69.4 degrees.
		float rangeRatio = Mathf.InverseLerp(MIN_RATIO, MAX_RATIO, curRatio);
		//FOV: 60/75
		float fov = Mathf.Lerp(60.0f, 75.0f, rangeRatio);

		worldCamera.fieldOfView = fov;

		audioListener = gameObject.AddComponent<AudioListener>();

		screenMaskSprite.transform.parent = uiCamera.transform;
		screenMaskSprite.transform.localPosition = new Vector3(0f, 0f, 1f);
		screenMaskSprite.transform.localEulerAngles = Vector3.zero;
		screenMaskSprite.transform.localScale = Vector3.one;

		// Default language, replaced from the GameManager settings when one exists.
		GameSystem.Sys().language = "ZH_TW";
		if (hasGameManager()) {
			SetMusicVolume(GameManager.GetMusicVolume());
			SetSFXVolume(GameManager.GetSFXVolume());
			SetSpeed(GameManager.GetGameSpeed());
			SetLanguage(GameManager.GetLanguage());
		}

		menuSettingFlag = false;
		// Table rules used when there is no GameManager; otherwise the matching LevelInfo entry
		// replaces them.
		buyInMoney = 500000L;
		bigBlindsMoney = 10000L;
		gameBetType = 1;
		commision = 0.5f;

		if (hasGameManager()) {
			LevelInfo[] info = GameManager.GetLevelInfo();
			for (int i = 0; i < info.Length; ++i) {
				if (GameManager.GetCurrentLevel() == info[i].levelID) {
					// Level type 0 selects mode 1 (slider bets), and any other type selects mode 0
					// (fixed-size bets); condition becomes the base buy-in and price the big
					// blind.
					if (info[i].type == 0) {
						gameBetType = 1;
					} else {
						gameBetType = 0;
					}
					buyInMoney = info[i].condition;
					bigBlindsMoney = info[i].price;
					commision = info[i].commision;
					break;
				}
			}

			// Only the table model at index level - 1 stays active, so level 1 uses tableObjs[0].
			for (int i = 0; i < tableObjs.Length; ++i) {
				tableObjs[i].SetActive(i == GameManager.GetCurrentLevel() - 1);
			}
		}
		GameSystem.SetText(blindsInfoTextObj, GameSystem.GetMoneyTextFormat(bigBlindsMoney / 2) + " / " + GameSystem.GetMoneyTextFormat(bigBlindsMoney));

		// All action buttons start disabled, without animation; MakeDecision enables them when the
		// human must act.
		for (int i = 0; i < betButtons.Length; ++i) {
			betButtons[i].item.OnClickUIItem += onButtonClicked;
			betButtons[i].setEnable(false, false);
		}

		btnSettingItem.OnClickUIItem += onButtonClicked;

		btnConfirmItem.OnClickUIItem += onButtonClicked;
		btnShareItem.OnClickUIItem += onButtonClicked;
		btnReturnItem.OnClickUIItem += onButtonClicked;

		betWindowObj.SetActive(false);
		sharePageObj.SetActive(false);
		playerResultObj.SetActive(false);
		colliderMaskObj.SetActive(false);
		playerWinParticle.gameObject.SetActive(false);

		btnWindowBetItem.OnClickUIItem += onButtonClicked;
		btnWindowAllInItem.OnClickUIItem += onButtonClicked;
		btnWindowBuyInItem.OnClickUIItem += onButtonClicked;
		btnWindowCloseItem.OnClickUIItem += onButtonClicked;
		btnWindow10PerItem.OnClickUIItem += onButtonClicked;
		btnWindow30PerItem.OnClickUIItem += onButtonClicked;
		btnWindow50PerItem.OnClickUIItem += onButtonClicked;
		btnWindow70PerItem.OnClickUIItem += onButtonClicked;
		btnWindow100PerItem.OnClickUIItem += onButtonClicked;

		// A debug deck left active in the scene opens before each hand the human plays (see
		// restartUpdateState); otherwise it stays hidden.
		useDebugDeck = testCheater.gameObject.activeSelf;
		testCheater.gameObject.SetActive(false);
		initGame();

		profileList = new List<CPUProfile>();
		if (hasGameManager()) {
			// Asks for 6 computer profiles; they arrive later through CPUInfo, and getProfile
			// waits for them.
			GameManager.GetCPUInfo(this, 6);
		}

		GAudio.playBGM("THPSounds/gameplay");

		// STATE_ANIMATING keeps Update from stepping a core that does not exist yet during the
		// half-second fade; onBuyInProcess runs when the fade ends.
		gameState = STATE_ANIMATING;
		observerController.setControllerUpdate(false);
		screenMaskSprite.gameObject.SetActive(true);
		screenMaskSprite.color = Color.black;
		CocosAction.RunAction(screenMaskSprite.gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
			CCActionTween.Create(0.5f, gameObject, "onScreenMaskFade", 1, 0),
			CCSetActive.Create(screenMaskSprite.gameObject, false),
			CCCallFunc.Create(gameObject, "onBuyInProcess")
		}));
	}

	/// <summary>
	/// Hides and zeroes the pots, board, computers, icons and the player's cards, so nothing from
	/// an earlier hand shows before the first deal.
	/// </summary>
	void initGame() {
		for (int i = 0; i < potChipAnimation.Length; ++i) {
			potChipAnimation[i].updateChip(0L);
			potChipAnimation[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < boardPokerCards.Length; ++i) {
			boardPokerCards[i].gameObject.SetActive(false);
			boardPokerBGObjs[i].SetActive(false);
		}
		for (int i = 0; i < computers.Length; ++i) {
			computers[i].gameObject.SetActive(false);
			computers[i].chipAnimation.updateChip(0L);
			computers[i].waitingObj.SetActive(false);
			computers[i].isJoinGame = false;
		}
		playerChipAnimation.updateChip(0L);
		GameSystem.SetMoneyText(playerMoneyTextObj, 0L, false);
		smallBlindsIconObj.SetActive(false);
		bigBlindsIconObj.SetActive(false);
		dealerIconObj.SetActive(false);

		playerWaitingObj.SetActive(false);

		for (int i = 0; i < playerPokerCards.Length; ++i) {
			playerPokerCards[i].gameObject.SetActive(false);
			playerPokerBGObjs[i].SetActive(false);
		}
	}

	/// <summary>
	/// Offers a buy-in between the level's base amount and twice that amount, both capped by the
	/// player's currency. With a real range it opens the slider window in buy-in mode; otherwise it
	/// buys in at once at the capped amount.
	/// </summary>
	void onBuyInProcess() {
		GameSystem.SetText(btnWindowBuyInTextObj, GameSystem.GetText("TEXT_TERM_BUY_IN"));

		// With a base of 500,000: currency 700,000 gives a range of 500,000..700,000 and the
		// window, while currency 400,000 caps both ends to 400,000 and buys in directly.
		long buyIn = (long)(buyInMoney * 1.0f);
		if (hasGameManager()) {
			buyIn = buyIn <= GameManager.GetCurrency() ? buyIn : GameManager.GetCurrency();
		}

		long buyInMaxMoney = (long)(buyInMoney * 2.0f);
		if (hasGameManager()) {
			buyInMaxMoney = buyInMaxMoney <= GameManager.GetCurrency() ? buyInMaxMoney : GameManager.GetCurrency();
		}

		if (buyInMaxMoney > buyIn) {
			colliderMaskObj.SetActive(true);

			btnWindowBetItem.gameObject.SetActive(false);
			btnWindowAllInItem.gameObject.SetActive(false);
			btnWindow10PerItem.gameObject.SetActive(false);
			btnWindow30PerItem.gameObject.SetActive(false);
			btnWindow50PerItem.gameObject.SetActive(false);
			btnWindow70PerItem.gameObject.SetActive(false);
			btnWindow100PerItem.gameObject.SetActive(false);
			btnWindowBuyInItem.gameObject.SetActive(true);
			btnWindowCloseItem.gameObject.SetActive(false);

			// The bar range is buyIn..buyInMaxMoney, which is always non-empty here because of the
			// check above. This keeps the division in setBetBarWithMoney nonzero.
			setBetBarWithMoney(buyIn, buyIn, buyInMaxMoney);
			betWindowObj.SetActive(true);
			betWindowObj.transform.localScale = Vector3.zero;
			CocosAction.RunAction(betWindowObj, CCSequence.Create(new CCFiniteTimeAction[] { CCEaseBackOut.Create(CCScaleTo.Create(0.4f, Vector3.one)), CCCallFunc.Create(gameObject, "setGameState", STATE_BUYIN) }));
		} else {
			// selectMoney carries the buy-in into onBuyInSelected and later into onFastForwardEnd.
			selectMoney = buyIn;
			onBuyInSelected();
		}
	}

	/// <summary>
	/// Creates the Core with this object in its interface roles and a fresh ObscuredData, hides the
	/// blind icons, and counts the money text up from 0 to the buy-in with chip sounds before
	/// onBuyInEnd runs.
	/// </summary>
	void onBuyInSelected() {
		gameCore = Core.CreateCustomize(this, this, this, new ObscuredData(), this);
		gameCore.debug = false;
		gameCore.setDealer(3);
		playerChipAnimation.updateChip(0L);
		smallBlindsIconObj.SetActive(false);
		bigBlindsIconObj.SetActive(false);
		dealerIconObj.SetActive(false);
		CocosAction.RunAction(gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
			CCSpawn.Create(new CCFiniteTimeAction[] {
				GameSystem.TweenMoneyText(1.0f * GameSystem.Sys().gameSpeed, playerMoneyTextObj, 0, selectMoney),
				CCActionTween.Create(1.0f * GameSystem.Sys().gameSpeed, new CCActionTween.TweenLongWithoutParam(playChip02SFX), 0, 1, false)
			}),
			CCCallFunc.Create(gameObject, "onBuyInEnd")
		}));
	}

	/// <summary>
	/// Seats computers without animation, then starts the fast-forward; the human is not in the
	/// core yet.
	/// </summary>
	void onBuyInEnd() {
		playerRetireAndJoin("onFastForward", false);
	}

	/// <summary>
	/// 10..29 core updates run with computers only; Update calls onFastForwardEnd once the count
	/// drops below zero.
	/// </summary>
	void onFastForward() {
		fastForwardCount = UnityEngine.Random.Range(10, 30);
		gameState = STATE_FAST_FORWARD;
	}

	/// <summary>
	/// Reveals the table state the fast-forward reached, then seats the human at seat 0 with the
	/// buy-in. The human shows as waiting until OnOneSetStart deals them into a hand.
	/// </summary>
	void onFastForwardEnd() {
		for (int i = 0; i < computers.Length; ++i) {
			if (computers[i].isJoinGame) {
				computers[i].gameObject.SetActive(true);
				computers[i].updateInfo(computers[i].targetPlayer, -1L, -1L);
				computers[i].updateBetAction(computers[i].targetPlayer, true);
				computers[i].fadeIn(computers[i].targetPlayer, 0.4f);
			}
		}

		for (int i = 0; i < potChipAnimation.Length; ++i) {
			potChipAnimation[i].gameObject.SetActive(true);
			CocosAction.RunAction(gameObject, GameSystem.TweenSprite(0.4f, potChipAnimation[i].gameObject, 0, 1));
		}

		for (int i = 0; i < gameCore.getBoardCardCount(); ++i) {
			Card card = gameCore.getBoardCard(i);
			boardPokerCards[i].setCard(card);
			boardPokerCards[i].gameObject.SetActive(true);
			boardPokerBGObjs[i].SetActive(false);
			GameSystem.SetObjAlpha(boardPokerCards[i].gameObject, 0);
			CocosAction.RunAction(gameObject, GameSystem.TweenSprite(0.4f, boardPokerCards[i].gameObject, 0, 1));
		}

		operatePlayer = TexasHoldEmPoker.Player.Create(this, null);
		// The title's win bonus adds to what the human wins beyond their own stake.
		if (hasGameManager()) {
			operatePlayer.setWinAddition(GameManager.GetCurrentTitleBonus());
		}
		// playerStartMoney starts equal to the stack, so the first settlement in onNextResult
		// measures only that hand.
		operatePlayer.gameMoney = selectMoney;
		playerStartMoney = selectMoney;

		gameCore.addPlayer(operatePlayer, 0);

		playerWaitingObj.SetActive(true);
		GameSystem.SetObjAlpha(playerWaitingObj, 0);
		CocosAction.RunAction(gameObject, GameSystem.TweenSprite(0.4f, playerWaitingObj, 0, 1));

		// Keeps Update from stepping the core during the 0.4-second fade; restartUpdateState then
		// resumes normal play.
		gameState = STATE_ANIMATING_FAST_FORWARD;
		Invoke("restartUpdateState", 0.4f);
	}

	void playChip02SFX(long value) {
		GAudio.playSFX("THPSounds/chip2", 0.08f);
	}

	/// <summary>
	/// Tween target that sets only the alpha of the screen mask and keeps its color.
	/// </summary>
	void onScreenMaskFade(float alpha) {
		Color color = screenMaskSprite.color;
		color.a = alpha;
		screenMaskSprite.color = color;
	}

	void resumeAnimating() {
		setGameState(STATE_UPDATE);
	}

	void resumeFastForward() {
		setGameState(STATE_FAST_FORWARD);
	}

	/// <summary>
	/// Used as the end callback of animations. While the settings menu is open the target state is
	/// only recorded, and forceResetGameState applies it when the menu closes.
	/// </summary>
	void setGameState(int state) {
		if (menuSettingFlag) {
			gameStateStamp = state;
		} else {
			gameState = state;
		}
	}

	/// <summary>
	/// Restores the state recorded when the menu opened, or the latest one a callback set since
	/// then, and lets input through again.
	/// </summary>
	void forceResetGameState() {
		gameState = gameStateStamp;
		menuSettingFlag = false;
	}

	void restartUpdateState() {
		if (useDebugDeck) {
			// The tester chooses the next deal first; Start (the chosen cards) or Skip resumes.
			testCheater.open(gameObject, "resumeAnimating");
			return;
		}
		gameState = STATE_UPDATE;
	}

	//【啟動遊戲】
	void playerRetireAndJoin(string next) {
		playerRetireAndJoin(next, true);
	}

	void playerRetireAndJoin(string next, bool withAnime) {
		playerRetireAndJoin(next, withAnime, null);
	}

	/// <summary>
	/// Runs before each hand and lets computers leave and others join. forceRetires lists computers
	/// that must leave, such as broke ones during the fast-forward; next names the method to invoke
	/// once joining is done.
	/// </summary>
	void playerRetireAndJoin(string next, bool withAnime, List<ComputerPlayer> forceRetires) {
		List<ComputerPlayer> retireList = new List<ComputerPlayer>();
		for (int i = 0; i < computers.Length; ++i) {
			// Every computer's countdown drops by one per call, with a floor of 0. A seated
			// computer may leave only once its countdown reaches 0, and then with a 10% chance per
			// call; a countdown of 2 set at join allows leaving from the second call on.
			computers[i].playCountExit--;
			if (computers[i].playCountExit < 0) {
				computers[i].playCountExit = 0;
			}
			bool isForceRetire = forceRetires != null ? forceRetires.Contains(computers[i]) : false;
			if (isForceRetire || (computers[i].isJoinGame && computers[i].playCountExit == 0 && UnityEngine.Random.Range(0, 100) < 10)) {
				if (withAnime) {
					computers[i].retire(0.5f);
				} else {
					computers[i].gameObject.SetActive(false);
					computers[i].isJoinGame = false;
				}
				// The player leaves the core at once, even while the retire animation is still
				// playing.
				gameCore.removePlayer(computers[i].targetPlayer);
				computers[i].targetPlayer = null;
				retireList.Add(computers[i]);
			}
		}

		// With animated retires, joins wait 0.55 seconds, just past the 0.5-second retire
		// animation; a join count of -1 asks for a random number of joins.
		if (withAnime && retireList.Count > 0) {
			CocosAction.RunAction(gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
				CCDelayTime.Create(0.55f), CCCallFunc.Create(gameObject, "onComputerJoin", new object[] { next, withAnime, -1 })
			}));
		} else {
			onComputerJoin(new object[] { next, withAnime, -1 });
		}
	}

	/// <summary>
	/// Tries to seat exactly count more computers; if fewer seats are free, none join, and no
	/// callback follows.
	/// </summary>
	public void playerJoin(int count) {
		onComputerJoin(new object[] { string.Empty, true, count });
	}

	/// <summary>
	/// CCCallFunc passes a single object, so the arguments travel as an object array: next name,
	/// animate flag and join count.
	/// </summary>
	void onComputerJoin(object[] param) {
		StartCoroutine(getProfile((string)param [0], (bool)param [1], (int)param [2]));
	}

	/// <summary>
	/// Coroutine that picks how many free computer seats to fill, waits for enough profiles, then
	/// creates a Player with a random stack for each seat and adds it to the core.
	/// </summary>
	IEnumerator getProfile(string next, bool withAnime, int joinCount) {
		List<ComputerPlayer> joinList = new List<ComputerPlayer>();
		for (int i = 0; i < computers.Length; ++i) {
			if (!computers[i].isJoinGame) {
				joinList.Add(computers[i]);
			}
		}

		int count;
		// Random count. When every computer seat is empty, at least 2 join if the human is absent
		// and at least 1 if present, so the table gets at least two players; otherwise 0 up to all
		// free seats join.
		if (joinCount == -1) {
			int randMin;
			if (joinList.Count == computers.Length) {
				if (gameCore.getPlayerInPlay(0) == null) {
					randMin = 2;
				} else {
					randMin = 1;
				}
			} else {
				randMin = 0;
			}
			count = UnityEngine.Random.Range(randMin, joinList.Count + 1);
		} else {
			// A requested count is all or nothing; for example, asking for 1 with no free seat
			// seats nobody.
			count = joinList.Count >= joinCount ? joinCount : 0;
		}

		CPUProfile[] profiles = null;
		// Without a GameManager no profiles are used. With one, the loop below yields a frame at a
		// time until CPUInfo has delivered enough profiles.
		if (hasGameManager()) {
			//Check CPU Info readiness
			while (count > profileList.Count) {
				yield return 0;
			}

			profiles = new CPUProfile[count];
			for (int i = 0; i < profiles.Length; ++i) {
				profiles[i] = profileList [0];
				profileList.RemoveAt(0);
			}

			// Keeps about 10 profiles in reserve by requesting the shortfall.
			if (profileList.Count < 10) {
				GameManager.GetCPUInfo(this, 10 - profileList.Count);
			}
		}

		for (int i = 0; i < count; ++i) {
			int index = UnityEngine.Random.Range(0, joinList.Count);
			ComputerPlayer computer = joinList [index];
			joinList.RemoveAt(index);
			// Another join may have seated this computer while this one waited for profiles.
			if (computer.isJoinGame) {
				continue;
			}

			computer.resetSprites();
			// Number of hands before this computer may leave: 2..9 calls of playerRetireAndJoin.
			computer.playCountExit = UnityEngine.Random.Range(2, 10);
			computer.randomAIMode();
			computer.isJoinGame = true;

			if (profiles != null) {
				computer.setProfile(profiles [i]);
			}

			TexasHoldEmPoker.Player player = TexasHoldEmPoker.Player.Create(computer, new ObscuredData());
			// Stack drawn evenly between the buy-in and twice the buy-in; with 500,000, a roll of
			// 0.3 gives 650,000. extraData keeps the stack for later gain checks.
			long maxMoney = (long)(buyInMoney * 2.0f);
			float random = UnityEngine.Random.Range(0.0f, 1.0f);
			player.gameMoney = buyInMoney + (long)((maxMoney - buyInMoney) * random);
			player.extraData = player.gameMoney;
			computer.updateInfo(player, -1L, -1L);
			computer.targetPlayer = player;

			// The core seat is the computer's array index plus one.
			int computerIndex = 0;
			for (int j = 0; j < computers.Length; ++j) {
				if (computer == computers[j]) {
					computerIndex = j;
					break;
				}
			}
			gameCore.addPlayer(player, computerIndex + 1);
			if (withAnime) {
				computer.joinForWaiting(0.5f);
			}
		}

		// With animation and nobody joining, next runs at once; otherwise it waits 0.5 seconds for
		// the join animations. An empty name, as playerJoin passes, calls nothing.
		if (next != string.Empty) {
			if (withAnime && count <= 0) {
				gameObject.SendMessage(next, SendMessageOptions.DontRequireReceiver);
			} else {
				Invoke(next, 0.5f);
			}
		}
	}

	//====

	private static bool hasGameManager() {
		return GameManager.gameManager_Obj != null;
	}

	public void SetMusicVolume(float volume) {
		GAudio.setBGMVolume(volume);
	}

	public void SetSFXVolume(float volume) {
		GAudio.setSFXVolume(volume);
	}

	/// <summary>
	/// gameSpeed multiplies animation times, so setting 0 gives 2.0 (slower) and setting 2 gives
	/// 0.3 (faster); other values leave it unchanged.
	/// </summary>
	public void SetSpeed(int speed) {
		if (speed == 0) {
			GameSystem.Sys().gameSpeed = 2.0f;
		} else if (speed == 1) {
			GameSystem.Sys().gameSpeed = 1.0f;
		} else if (speed == 2) {
			GameSystem.Sys().gameSpeed = 0.3f;
		}
	}

	/// <summary>
	/// Reapplies the visible texts in the new language, including each computer's last action or,
	/// before it has acted, its blinds label.
	/// </summary>
	public void SetLanguage(string language) {
		GameSystem.Sys().language = language;
		for (int i = 0; i < betButtons.Length; ++i) {
			GameSystem.SetText(betButtons[i].text, GameSystem.GetDecisionName(betButtons[i].decision));
		}

		GameSystem.SetText(playerWaitingTextObj, GameSystem.GetText("TEXT_STATE_WAITING"));

		for (int i = 0; i < computers.Length; ++i) {
			ComputerPlayer comp = computers[i];
			GameSystem.SetText(comp.waitingTextObj, GameSystem.GetText("TEXT_STATE_WAITING"));

			TexasHoldEmPoker.Player player = comp.targetPlayer;
			if (player != null && gameCore != null) {
				if (player.getLastDecision() == DecisionType.None) {
					if (player == gameCore.getSmallBlindsPlayer()) {
						GameSystem.SetText(comp.betActionTextObj, GameSystem.GetText("TEXT_TERM_SB"));
					} else if (player == gameCore.getBigBlindsPlayer()) {
						GameSystem.SetText(comp.betActionTextObj, GameSystem.GetText("TEXT_TERM_BB"));
					}
				} else {
					GameSystem.SetText(comp.betActionTextObj, GameSystem.GetDecisionName(player.getLastDecision()));
				}
			}
		}
	}

	/// <summary>
	/// Fades the mask to opaque black over 0.5 seconds while the music fades, then asks GameManager
	/// to return to the lobby.
	/// </summary>
	public void RequestReturnToLobby() {
		audioListener.enabled = true;
		GAudio.stopBGM(0.50f);
 
		screenMaskSprite.gameObject.SetActive(true);
		screenMaskSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		CocosAction.RunAction(screenMaskSprite.gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
			CCActionTween.Create(0.5f, gameObject, "onScreenMaskFade", 0, 1),
			CCCallFunc.Create(gameObject, "onBackToLobby")
		}));
	}

	void onBackToLobby() {
		GameManager.ReturnToLobby();
	}

	/// <summary>
	/// Called when the settings menu closes: turns input and sound back on, lifts the half-dark
	/// mask and restores the recorded game state.
	/// </summary>
	public void RequestReturnToGameplay() {
		audioListener.enabled = true;
		observerController.setControllerUpdate(true);
		CocosAction.RunAction(screenMaskSprite.gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
			CCActionTween.Create(0.4f, gameObject, "onScreenMaskFade", 0.5f, 0),
			CCSetActive.Create(screenMaskSprite.gameObject, false),
			CCCallFunc.Create(gameObject, "forceResetGameState")
		}));
	}

	/// <summary>
	/// Handles the popup opened by onReadyNext. The exit popup's button leaves for the lobby. On
	/// the go-next popup, NO at index 0 keeps playing and YES at index 1 leaves for the lobby.
	/// </summary>
	public void PopUpButtonPressed(int index) {
		switch (gamePopup) {
		case POPUP_EXIT:
			RequestReturnToLobby();
			break;
		case POPUP_GO_NEXT:
			if (index == 1) {
				RequestReturnToLobby();
			} else {
				audioListener.enabled = true;
				// Continuing fades the mask away, reseats computers and then restarts updates, as
				// the normal path in onReadyNext does.
				CocosAction.RunAction(screenMaskSprite.gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
					CCActionTween.Create(0.4f, gameObject, "onScreenMaskFade", 0.5f, 0),
					CCSetActive.Create(screenMaskSprite.gameObject, false),
					CCCallFunc.Create(gameObject, "playerRetireAndJoin", "restartUpdateState")
				}));
			}
			break;
		}
	}

	/// <summary>
	/// Receives the profiles requested through GameManager.GetCPUInfo; getProfile polls profileList
	/// until enough have arrived.
	/// </summary>
	public void CPUInfo(CPUProfile[] cpuInfo) {
		profileList.AddRange(cpuInfo);
	}

	/// <summary>
	/// One click handler for every button. Clicks are ignored while the settings menu is open;
	/// otherwise gameState chooses the branch, so a button acts only in the state that shows it.
	/// </summary>
	void onButtonClicked(tk2dUIItem btnItem) {
		if (menuSettingFlag) {
			return;
		}
		// Settings open only during play or a player animation, not during the bet, buy-in or
		// share windows. The current state is stored so that Update pauses and forceResetGameState
		// can resume it.
		if (gameState == STATE_UPDATE || gameState == STATE_UPDATE_PLAYER || gameState == STATE_ANIMATING_PLAYER) {
			if (btnItem == btnSettingItem) {
				GAudio.playSFX("THPSounds/click", false);
				gameStateStamp = gameState;
				menuSettingFlag = true;
				audioListener.enabled = false;
				observerController.setControllerUpdate(false);

				screenMaskSprite.gameObject.SetActive(true);
				onScreenMaskFade(0f);
				CocosAction.RunAction(screenMaskSprite.gameObject, CCActionTween.Create(0.4f, gameObject, "onScreenMaskFade", 0f, 0.5f));

				GameManager.InitSetting(this);
				return;
			}
		}
		switch (gameState) {
		//[決定中][玩家]...
		case STATE_UPDATE_PLAYER:
			for (int i = 0; i < betButtons.Length; ++i) {
				if (btnItem == betButtons[i].item) {
					GAudio.playSFX("THPSounds/click", false);
					if (betButtons[i].decision == DecisionType.Bet || betButtons[i].decision == DecisionType.Raise) {
						operateDecision = betButtons[i].decision;
						//為了讀取方便才加上if
						if (gameBetType == 0) {
							// Fixed-size mode: the single bet unit is chosen directly, and the
							// next MakeDecision picks it up.
							selectMoney = GetOneBetMin();
							selectDecision = betButtons[i].decision;
						} else if (gameBetType == 1) {
							gameState = STATE_ANIMATING;
							observerController.setControllerUpdate(false);

							colliderMaskObj.SetActive(true);
							// The slider opens at selectableMinMoney. Input stays blocked in
							// STATE_ANIMATING until the window has scaled in and set STATE_BET.
							setBetBarWithMoney(selectableMinMoney);

							btnWindowBetItem.gameObject.SetActive(true);
							btnWindowAllInItem.gameObject.SetActive(false);
							btnWindow10PerItem.gameObject.SetActive(true);
							btnWindow30PerItem.gameObject.SetActive(true);
							btnWindow50PerItem.gameObject.SetActive(true);
							btnWindow70PerItem.gameObject.SetActive(true);
							btnWindow100PerItem.gameObject.SetActive(true);
							btnWindowBuyInItem.gameObject.SetActive(false);
							btnWindowCloseItem.gameObject.SetActive(true);

							GameSystem.SetText(btnWindowBetTextObj, GameSystem.GetDecisionName(operateDecision));
							GameSystem.SetText(btnWindowAllInTextObj, GameSystem.GetDecisionName(DecisionType.AllIn));

							betWindowObj.SetActive(true);
							betWindowObj.transform.localScale = Vector3.zero;
							CocosAction.RunAction(betWindowObj, CCSequence.Create(new CCFiniteTimeAction[] { CCEaseBackOut.Create(CCScaleTo.Create(0.4f, Vector3.one)), CCCallFunc.Create(gameObject, "setGameState", STATE_BET) }));
						}
					} else {
						// Check, Call, Fold and All-in take effect without an amount; selectMoney
						// keeps its earlier value.
						selectDecision = betButtons[i].decision;
					}
					break;
				}
			}
			break;
		//BET || BUYIN
		case STATE_BET:
		case STATE_BUYIN:
			if (btnItem == btnWindowBetItem || btnItem == btnWindowAllInItem || btnItem == btnWindowBuyInItem) {
				GAudio.playSFX("THPSounds/click", false);
				if (gameState == STATE_BET) {
					// The slider shows the total to reach, and the amount sent subtracts the bet
					// already on the table: a slider at 60,000 with currentBet 20,000 sends
					// 40,000.
					selectMoney = GameSystem.GetMoneyText(betWindowTextObj) - currentBet;
					selectDecision = btnItem == btnWindowBetItem ? operateDecision : DecisionType.AllIn;
					closeBetWindow();
				} else {
					// Buy-in mode: the slider amount itself is the buy-in, and the window closes
					// into onBuyInSelected.
					selectMoney = GameSystem.GetMoneyText(betWindowTextObj);
					gameState = STATE_ANIMATING;
					CocosAction.RunAction(betWindowObj, CCSequence.Create(new CCFiniteTimeAction[] {
						CCEaseBackIn.Create(CCScaleTo.Create(0.4f, Vector3.zero)), CCSetActive.Create(colliderMaskObj, false),
						CCSetActive.Create(betWindowObj, false), CCCallFunc.Create(gameObject, "onBuyInSelected")
					}));
				}
			} else if (btnItem == btnWindow10PerItem || btnItem == btnWindow30PerItem || btnItem == btnWindow50PerItem || btnItem == btnWindow70PerItem || btnItem == btnWindow100PerItem) {
				GAudio.playSFX("THPSounds/click", false);
				// Percent buttons place the slider at min plus that share of the range, truncated;
				// min 20,000 and max 220,000 at 30% give 80,000. 100% reaches the max, so the
				// all-in button replaces the bet button.
				long money = selectableMaxMoney - selectableMinMoney;

				if (btnItem == btnWindow10PerItem) {
					money = (long)(money * 0.1);
				} else if (btnItem == btnWindow30PerItem) {
					money = (long)(money * 0.3);
				} else if (btnItem == btnWindow50PerItem) {
					money = (long)(money * 0.5);
				} else if (btnItem == btnWindow70PerItem) {
					money = (long)(money * 0.7);
				} else if (btnItem == btnWindow100PerItem) {
					money = (long)(money * 1.0);
				}

				setBetBarWithMoney(selectableMinMoney + money);
				bool isAllIn = GameSystem.GetMoneyText(betWindowTextObj) == selectableMaxMoney;
				btnWindowBetItem.gameObject.SetActive(!isAllIn);
				btnWindowAllInItem.gameObject.SetActive(isAllIn);
			} else if (btnItem == btnWindowCloseItem) {
				GAudio.playSFX("THPSounds/click", false);
				closeBetWindow();
			}
			break;
		//[分享結果]
		case STATE_SHARE:
			// Confirm closes the share page and collects the chips before the next hand.
			if (btnItem == btnConfirmItem) {
				GAudio.playSFX("THPSounds/click", false);
				gameState = STATE_ANIMATING;
				CocosAction.RunAction(sharePageObj, CCSequence.Create(new CCFiniteTimeAction[] {
					CCEaseBackIn.Create(CCScaleTo.Create(sharePageObj, 0.4f, Vector3.zero)), CCSetActive.Create(sharePageObj, false),
					CCCallFunc.Create(gameObject, "onAllPlayerChipAnime")
				}));
			} else if (btnItem == btnShareItem) {
				GAudio.playSFX("THPSounds/click", false);
				gameState = STATE_ANIMATING;
				// A white mask acts as a camera flash: it fades in and out over 0.4 seconds, and
				// onScreenCapture takes the picture once the mask is hidden again.
				screenMaskSprite.color = Color.white;
				onScreenMaskFade(0.0f);
				CocosAction.RunAction(sharePageObj, CCSequence.Create(new CCFiniteTimeAction[] {
					CCEaseBackIn.Create(CCScaleTo.Create(sharePageObj, 0.4f, Vector3.zero)), CCSetActive.Create(sharePageObj, false), CCSetActive.Create(screenMaskSprite.gameObject, true),
					CCCallFunc.Create(gameObject, "playSFX", "THPSounds/camera"), CCActionTween.Create(0.2f, gameObject, "onScreenMaskFade", 0f, 1f), CCActionTween.Create(0.2f, gameObject, "onScreenMaskFade", 1f, 0f), CCSetActive.Create(screenMaskSprite.gameObject, false),
					CCDelayTime.Create(0.01f), CCCallFunc.Create(gameObject, "onScreenCapture")
				}));
			} else if (btnItem == btnReturnItem) {
				GAudio.playSFX("THPSounds/click", false);
				gameState = STATE_ANIMATING;
				CocosAction.RunAction(sharePageObj, CCSequence.Create(new CCFiniteTimeAction[] {
					CCEaseBackIn.Create(CCScaleTo.Create(sharePageObj, 0.4f, Vector3.zero)), CCSetActive.Create(sharePageObj, false),
					CCCallFunc.Create(gameObject, "RequestReturnToLobby")
				}));
			}
			break;
		}
	}

	void onScreenCapture() {
		if (hasGameManager()) {
			GameManager.ReportProgress(Achievement.Shares, 1);
		}
		screenMaskSprite.color = Color.black;
		StartCoroutine(captureScreenShot());
	}

	/// <summary>
	/// Waits for the end of the frame so ReadPixels copies the finished frame, then shares the
	/// picture with a text filled from the last hand and brings the share page back.
	/// </summary>
	IEnumerator captureScreenShot() {
		yield return new WaitForEndOfFrame();

		//capture screen shot
		Texture2D capture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		capture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		capture.Apply();

		//set share info
		string subject = obtainMoneyStamp >= 0 ? "TEXT_SHARE_SUBJECT_WIN" : "TEXT_SHARE_SUBJECT_LOSE";
		subject = GameSystem.GetText(subject);
		subject = subject.Replace("[app]", GameSystem.GetText("TEXT_LINK_APP_BETA"));

		// As in the subject, a change of zero counts as a win; the coin amount is shown without
		// its sign.
		string body = obtainMoneyStamp >= 0 ? "TEXT_SHARE_BODY_WIN" : "TEXT_SHARE_BODY_LOSE";
		body = GameSystem.GetText(body).Replace("[coin]", (obtainMoneyStamp < 0 ? -obtainMoneyStamp : obtainMoneyStamp).ToString());
		if (hasGameManager()) {
			body = body.Replace("[name]", GameManager.GetUserName());
		}
		body = body.Replace("[link]", "http://share.example/poker-beta");
		body = body.Replace("[app]", GameSystem.GetText("TEXT_LINK_APP_BETA"));

		ZendeNex.Share(subject, subject, body, capture);
		Destroy(capture);

		// After 0.5 seconds the share page scales back in and STATE_SHARE resumes.
		sharePageObj.transform.localScale = Vector3.zero;
		CocosAction.RunAction(sharePageObj, CCSequence.Create(new CCFiniteTimeAction[] {
			CCDelayTime.Create(0.5f), CCSetActive.Create(sharePageObj, true), CCEaseBackOut.Create(CCScaleTo.Create(sharePageObj, 0.4f, Vector3.one)), CCCallFunc.Create(gameObject, "setGameState", STATE_SHARE)
		}));
	}

	void setBetBarWithMoney(long money) {
		setBetBarWithMoney(money, selectableMinMoney, selectableMaxMoney);
	}

	/// <summary>
	/// Writes the amount to the window text and moves the handle to the matching fraction of the
	/// track: min 500,000, max 1,000,000 and money 750,000 put it halfway between betLeft and
	/// betRight.
	/// </summary>
	void setBetBarWithMoney(long money, long minMoney, long maxMoney) {
		GameSystem.SetMoneyText(betWindowTextObj, money, false);
		float value = (float)(((double)money - minMoney) / (maxMoney - minMoney));
		betScrollObj.transform.localPosition = new Vector3(betLeft + (betRight - betLeft) * value, betScrollObj.transform.localPosition.y, betScrollObj.transform.localPosition.z);
	}

	void setBetBarWithPos(float value) {
		setBetBarWithPos(value, selectableMinMoney, selectableMaxMoney);
	}

	/// <summary>
	/// The inverse of setBetBarWithMoney: the handle's x becomes a fraction of the track, then an
	/// amount truncated toward zero. Update clamps x to the track, so the amount stays within
	/// min..max, and x at betRight gives exactly max.
	/// </summary>
	void setBetBarWithPos(float value, long minMoney, long maxMoney) {
		double persent = (value - betLeft) / (betRight - betLeft);
		long money = (long)(persent * (maxMoney - minMoney) + minMoney);
		GameSystem.SetMoneyText(betWindowTextObj, money, false);
    }

	/// <summary>
	/// Clears the hand's results. Broke computers that played leave the table. For each remaining
	/// player who took part, the result view fades, the chip pile tweens to 0 and the stack text
	/// tweens to the current stack; onReadyNext follows after one second.
	/// </summary>
	void onAllPlayerChipAnime() {
		for (int i = 0; i < gameCore.getPlayerMaxCount(); ++i) {
			TexasHoldEmPoker.Player player = gameCore.getPlayerInPlay(i);
			if (player == null || player.state != PLAYER_STATE_INGAME) {
				continue;
			}
			if (player.behaviour is ComputerPlayer && player.gameMoney == 0 && player.getLastDecision() != TexasHoldEmPoker.Player.DecisionType.None) {
				ComputerPlayer comp = (ComputerPlayer)player.behaviour;
				comp.retire(0.5f);
				gameCore.removePlayer(player);
				// The same seat index is read again after the removal.
				--i;
			} else {
				// Players who sat out with no money, or who folded, have nothing on screen to
				// clear.
				if ((player.gameMoney <= 0 && player.getLastDecision() == TexasHoldEmPoker.Player.DecisionType.None) || player.getLastDecision() == TexasHoldEmPoker.Player.DecisionType.Fold) {
					continue;
				}
				ChipAnimation chipAnime;
				GameObject moneyTextObj;
				if (player.behaviour is ComputerPlayer) {
					ComputerPlayer comp = (ComputerPlayer)player.behaviour;
					chipAnime = comp.chipAnimation;
					moneyTextObj = comp.moneyTextObj;
					comp.winEffectParticle.Stop();
					CocosAction.RunAction(comp.resultObj, CCSequence.Create(new CCFiniteTimeAction[] {
						CCSpawn.Create(new CCFiniteTimeAction[] {
							GameSystem.TweenTextAlpha(0.3f, comp.cardSetTextObj, 1, 0f),
							GameSystem.TweenSprite(0.3f, comp.resultObj, comp.getHeadAlpha(), 0f)
						}), CCSetActive.Create(comp.resultObj, false), CCSetActive.Create(comp.winEffectParticle.gameObject, false)
					}));
				} else {
					chipAnime = playerChipAnimation;
					moneyTextObj = playerMoneyTextObj;

					playerWinParticle.Stop();
					CocosAction.RunAction(playerResultObj, CCSequence.Create(new CCFiniteTimeAction[] {
						CCSpawn.Create(new CCFiniteTimeAction[] {
							GameSystem.TweenSprite(0.3f, playerResultObj, 1f, 0f),
							GameSystem.TweenTextAlpha(0.3f, playerCardSetTextObj, 1, 0f),
							GameSystem.TweenTextAlpha(0.3f, playerPokerBGObjs[0], 1, 0f),
							GameSystem.TweenTextAlpha(0.3f, playerPokerBGObjs[1], 1, 0f),
							GameSystem.TweenTextAlpha(0.3f, playerPokerCards[0].gameObject, 1, 0f),
							GameSystem.TweenTextAlpha(0.3f, playerPokerCards[1].gameObject, 1, 0f)
						}), CCSetActive.Create(playerResultObj, false), CCSetActive.Create(playerWinParticle.gameObject, false)
					}));
				}
				chipAnime.tweenChip(1f, GameSystem.GetMoneyText(chipAnime.chipTextObj), 0L);
				CocosAction.RunAction(moneyTextObj, GameSystem.TweenMoneyText(1f, moneyTextObj, GameSystem.GetMoneyText(moneyTextObj), player.gameMoney));
			}
		}

		Invoke("onReadyNext", 1f);
	}

	/// <summary>
	/// Decides what follows a hand. A popup appears only while the human is seated and has either
	/// lost everything, passed the level-1 goal, or can afford an unlocked higher level. Otherwise
	/// computers are reseated and the next hand starts.
	/// </summary>
	void onReadyNext() {
		bool meLose = operatePlayer.gameMoney <= 0;

		bool meWinOver = false;
		// Passing the goal at level 1 means currency is at least twice some higher level's buy-in;
		// with a condition of 500,000, that takes 1,000,000 or more.
		if (hasGameManager() && GameManager.GetCurrentLevel() == 1) {
			LevelInfo[] info = GameManager.GetLevelInfo();
			for (int i = 0; i < info.Length; ++i) {
				if (info[i].levelID > 1 && GameManager.GetCurrency() >= info[i].condition * 2) {
					meWinOver = true;
					break;
				}
			}
		}

		bool meWin = false;
		if (hasGameManager()) {
			LevelInfo[] info = GameManager.GetLevelInfo();
			for (int i = 0; i < info.Length; ++i) {
				if (info[i].levelID > GameManager.GetCurrentLevel() && GameManager.GetCurrency() >= info[i].condition && info[i].isUnlocked && GameManager.GetCoinLevel() >= info[i].coinLevel) {
					meWin = true;
					break;
				}
			}
		}

		// Losing or passing the goal offers only OK (POPUP_EXIT); being able to afford a higher
		// level offers NO and YES (POPUP_GO_NEXT).
		if (gameCore.getPlayerInPlay(0) != null && (meLose || meWinOver || meWin)) {
			screenMaskSprite.gameObject.SetActive(true);
			onScreenMaskFade(0f);
			CocosAction.RunAction(screenMaskSprite.gameObject, CCActionTween.Create(0.4f, gameObject, "onScreenMaskFade", 0f, 0.5f));

			audioListener.enabled = false;
			if (meLose || meWinOver) {
				gamePopup = POPUP_EXIT;
			} else {
				gamePopup = POPUP_GO_NEXT;
			}
			GameManager.InitPopUpMessage(this,
				GameSystem.GetText(meLose ? "TEXT_INFO_YOU_LOSE" : meWinOver ? "TEXT_INFO_YOU_WIN_OVER" : "TEXT_INFO_YOU_WIN"),
				meLose || meWinOver ? new string[] { GameSystem.GetText("TEXT_BUTTON_OK") } :
				new string[] { GameSystem.GetText("TEXT_BUTTON_NO"), GameSystem.GetText("TEXT_BUTTON_YES") });
		} else {
			playerRetireAndJoin("restartUpdateState");
		}
	}

	/// <summary>
	/// Frame loop of the state machine. The update and fast-forward states step the core once per
	/// frame, the slider states follow the touch, and the share state toggles the share page on
	/// taps outside it.
	/// </summary>
	void Update() {
		if (menuSettingFlag) {
			return;
		}
		if (gameState == STATE_UPDATE || gameState == STATE_UPDATE_PLAYER) {
			gameCore.update();
		} else if (gameState == STATE_FAST_FORWARD) {
			// The count falls before the check, so a start of 10 gives 10 core updates before
			// onFastForwardEnd.
			--fastForwardCount;
			if (fastForwardCount < 0) {
				onFastForwardEnd();
			} else {
				gameCore.update();
			}
		} else if (gameState == STATE_BET || gameState == STATE_BUYIN) {
			// A touch on the handle starts a drag, and the drag block below already runs in the
			// same frame.
			if (betScrollTouch.getState() == TOUCH_DOWN) {
				if (gameState == STATE_BET) {
					gameState = STATE_BETTING;
				} else {
					gameState = STATE_BUYINING;
				}
			}
		}
		if (gameState == STATE_BETTING || gameState == STATE_BUYINING) {
			if (fullScreenTouch.getState() == TOUCH_MOVE) {
				// The handle follows the finger's x, clamped to the track.
				float newX = fullScreenTouch.getPointerInLocal(0).x;
				if (newX > betRight) {
					newX = betRight;
				} else if (newX < betLeft) {
					newX = betLeft;
				}
				betScrollObj.transform.localPosition = new Vector3(newX, betScrollObj.transform.localPosition.y, betScrollObj.transform.localPosition.z);
				if (gameState == STATE_BETTING) {
					setBetBarWithPos(newX);
					bool isAllIn = GameSystem.GetMoneyText(betWindowTextObj) == selectableMaxMoney;
					btnWindowBetItem.gameObject.SetActive(!isAllIn);
					btnWindowAllInItem.gameObject.SetActive(isAllIn);
				} else {
					// The buy-in range is computed again as in onBuyInProcess. The window opens
					// only when the capped max is above buyInMoney, so buyInMoney is the min here.
					long maxMoney = (long)(buyInMoney * 2.0f);
					if (hasGameManager()) {
						maxMoney = maxMoney <= GameManager.GetCurrency() ? maxMoney : GameManager.GetCurrency();
					}

					setBetBarWithPos(newX, buyInMoney, maxMoney);
				}
			} else if (fullScreenTouch.getState() == TOUCH_UP) {
				// Releasing the finger returns to the idle state and keeps the amount.
				if (gameState == STATE_BETTING) {
					gameState = STATE_BET;
				} else {
					gameState = STATE_BUYIN;
				}
			}
		}
		if (gameState == STATE_SHARE) {
			// A tap anywhere except on the page itself hides an open share page or shows a hidden
			// one, so the player can look at the table.
			if (fullScreenTouch.getState() == TOUCH_DOWN && sharePageTouch.getState() != TOUCH_DOWN) {
				if (sharePageObj.activeSelf) {
					GAudio.playSFX("THPSounds/click", false);
					gameState = STATE_ANIMATING;
					CocosAction.RunAction(sharePageObj, CCSequence.Create(new CCFiniteTimeAction[] {
						CCEaseBackIn.Create(CCScaleTo.Create(sharePageObj, 0.4f, Vector3.zero)), CCSetActive.Create(sharePageObj, false),
						CCCallFunc.Create(gameObject, "setGameState", STATE_SHARE)
					}));
				} else {
					GAudio.playSFX("THPSounds/click", false);
					gameState = STATE_ANIMATING;
					sharePageObj.SetActive(true);
					sharePageObj.transform.localScale = Vector3.zero;
					CocosAction.RunAction(sharePageObj, CCSequence.Create(new CCFiniteTimeAction[] {
						CCEaseBackOut.Create(CCScaleTo.Create(sharePageObj, 0.4f, Vector3.one)),
						CCCallFunc.Create(gameObject, "setGameState", STATE_SHARE)
					}));
				}
			}
		}
	}

	/// <summary>
	/// Scales the bet window away, then onBetWindowClosed hands control back to the button state.
	/// </summary>
	void closeBetWindow() {
		gameState = STATE_ANIMATING;
		CocosAction.RunAction(betWindowObj, CCSequence.Create(new CCFiniteTimeAction[] {
			CCEaseBackIn.Create(CCScaleTo.Create(0.4f, Vector3.zero)), CCSetActive.Create(colliderMaskObj, false),
			CCSetActive.Create(betWindowObj, false), CCCallFunc.Create(gameObject, "onBetWindowClosed")
		}));
	}

	/// <summary>
	/// If the window closed without a bet, selectDecision is still None and the buttons stay
	/// available.
	/// </summary>
	void onBetWindowClosed() {
		gameState = STATE_UPDATE_PLAYER;
		observerController.setControllerUpdate(true);
	}

	#region IDebugger
	public void Log(string message) {
		Debug.Log(message);
	}

	public void Warning(string message) {
		Debug.Log(message);
	}

	public void Error(string message) {
		Debug.Log(message);
	}
	#endregion

	#region ICoreListener
	/// <summary>
	/// Called by the core for the human. While all buttons are disabled it fills them from
	/// possibleDecisions. It returns null until a button sets selectDecision, then returns that
	/// decision with selectMoney.
	/// </summary>
	public Player.Decision MakeDecision(DecisionType[] possibleDecisions, Core core, TexasHoldEmPoker.Player player) {
		bool disableAll = true;
		for (int i = 0; i < betButtons.Length; ++i) {
			if (betButtons[i].enable) {
				disableAll = false;
				break;
			}
		}
		// Picks at most two offered decisions, in the order Bet, Check, Raise, All-in, Call;
		// All-in is offered only when neither Bet nor Raise is. A third match overwrites slot 1:
		// Check, Raise and Call become the buttons Check and Call.
		if (disableAll) {
			DecisionType[] resultTypes = new DecisionType[2];
			int addIndex = 0;

			bool containsMin = false;
			if (Player.ContainsDecision(DecisionType.Bet, possibleDecisions)) {
				if (addIndex >= resultTypes.Length) {
					addIndex = resultTypes.Length - 1;
				}
				resultTypes[addIndex] = DecisionType.Bet;
				++addIndex;
				containsMin = true;
			}
			if (Player.ContainsDecision(DecisionType.Check, possibleDecisions)) {
				if (addIndex >= resultTypes.Length) {
					addIndex = resultTypes.Length - 1;
				}
				resultTypes[addIndex] = DecisionType.Check;
				++addIndex;
			}
			if (Player.ContainsDecision(DecisionType.Raise, possibleDecisions)) {
				if (addIndex >= resultTypes.Length) {
					addIndex = resultTypes.Length - 1;
				}
				resultTypes[addIndex] = DecisionType.Raise;
				++addIndex;
				containsMin = true;
			}
			if (!containsMin && Player.ContainsDecision(DecisionType.AllIn, possibleDecisions)) {
				if (addIndex >= resultTypes.Length) {
					addIndex = resultTypes.Length - 1;
				}
				resultTypes[addIndex] = DecisionType.AllIn;
				++addIndex;
			}
			if (Player.ContainsDecision(DecisionType.Call, possibleDecisions)) {
				if (addIndex >= resultTypes.Length) {
					addIndex = resultTypes.Length - 1;
				}
				resultTypes[addIndex] = DecisionType.Call;
				++addIndex;
			}
			if (resultTypes[0] != DecisionType.None) {
				betButtons[0].decision = resultTypes[0];
				betButtons[0].setEnable(true, true);
				GameSystem.SetText(betButtons[0].text, GameSystem.GetDecisionName(betButtons[0].decision));
			}
			if (resultTypes[1] != DecisionType.None) {
				betButtons[1].decision = resultTypes[1];
				betButtons[1].setEnable(true, true);
				GameSystem.SetText(betButtons[1].text, GameSystem.GetDecisionName(betButtons[1].decision));
			}
			// The third button is set to Fold each time the buttons are filled.
			betButtons[2].decision = DecisionType.Fold;
			betButtons[2].setEnable(true, true);
			GameSystem.SetText(betButtons[2].text, GameSystem.GetDecisionName(betButtons[2].decision));

			// Upper slider limit for this decision, taken from the core.
			selectableMaxMoney = core.getMaxBetAble(player);
		}
		// Null tells the core that the human is still choosing.
		if (selectDecision == DecisionType.None) {
			return null;
		}

		// Achievement counts are reported at the moment the decision is returned.
		if (hasGameManager()) {
			if (selectDecision == DecisionType.Raise) {
				GameManager.ReportProgress(Achievement.Raised, 1);
			}
			if (selectDecision == DecisionType.AllIn) {
				GameManager.ReportProgress(Achievement.AllIn, 1);
			}
			if (selectDecision == DecisionType.Fold) {
				GameManager.ReportProgress(Achievement.Folded, 1);
			}
		}
		return new Player.Decision() {type = selectDecision, money = selectMoney};
	}

	/// <summary>
	/// Called when a hand starts. It clears the pots and board, records each player's stack in
	/// extraData, and animates the deal to each player who has money or is all-in. The blinds
	/// appear after delays, and play pauses until the deal animation ends.
	/// </summary>
	public void OnOneSetStart(Core core, int setCount) {
		potLengthStamp = 0;
		for (int i = 0; i < potChipAnimation.Length; ++i) {
			potChipAnimation[i].updateChip(0L);
		}
		for (int i = 0; i < boardPokerCards.Length; ++i) {
			boardPokerCards[i].gameObject.SetActive(false);
			boardPokerBGObjs[i].SetActive(false);
		}

		int playerCount = 0;
		for (int i = 0; i < core.getPlayerMaxCount(); ++i) {
			TexasHoldEmPoker.Player player = core.getPlayerInPlay(i);
			if (player != null && player.state == PLAYER_STATE_INGAME && player.gameMoney > 0) {
				playerCount++;
			}
		}

		// Each dealt player's delay comes from dealIndex rotated by firstDealIndex. With
		// core.getPlayerMaxCount() at 7, dealIndex 4 deals at 0 s, 6 at 0.4 s, 0 at 0.6 s and 3 at
		// 1.2 s.
		int firstDealIndex = 4;
		int dealIndex = 0;
		float space = .2f;

		for (int i = 0; i < core.getPlayerMaxCount(); ++i) {
			TexasHoldEmPoker.Player player = core.getPlayerInPlay(i);
			if (player == null || player.state != PLAYER_STATE_INGAME) {
				continue;
			}
			// extraData holds the stack at the start of the hand; OnRoundEnd and onCommisionResult
			// compare against it.
			player.extraData = player.gameMoney;
			// Broke players who are not all-in are not dealt and do not advance dealIndex.
			if (player.gameMoney <= 0 && player.getLastDecision() != Player.DecisionType.AllIn) {
				continue;
			}
			if (player.behaviour is ComputerPlayer) {
				ComputerPlayer comp = (ComputerPlayer)player.behaviour;
				comp.resetSprites();
				Card[] cards = player.getCards();
				comp.resultCards[0].setCard(cards[0]);
				comp.resultCards[1].setCard(cards[1]);
				
				// During the fast-forward nothing is animated; only the icons and the hidden
				// result cards are set.
				if (gameState != STATE_FAST_FORWARD) {
					comp.handBGCardObjs[0].SetActive(true);
					comp.handBGCardObjs[1].SetActive(true);
					Vector3 handBGPos1 = comp.handBGCardObjs[0].transform.position;
					Vector3 handBGPos2 = comp.handBGCardObjs[1].transform.position;
					Vector3 handBGRoate1 = comp.handBGCardObjs[0].transform.localEulerAngles;
					Vector3 handBGRoate2 = comp.handBGCardObjs[1].transform.localEulerAngles;
					comp.handBGCardObjs[0].transform.position = dealCardFromObj.transform.position;
					comp.handBGCardObjs[1].transform.position = dealCardFromObj.transform.position;
					comp.handBGCardObjs[0].transform.localScale = Vector3.zero;
					comp.handBGCardObjs[1].transform.localScale = Vector3.zero;
					CocosAction.RunAction(comp.gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
						CCDelayTime.Create(((dealIndex < firstDealIndex ? dealIndex + core.getPlayerMaxCount() - firstDealIndex : dealIndex - firstDealIndex) * space)),
						CCCallFunc.Create(gameObject, "playSFX", "THPSounds/card1"),
						CCSpawn.Create(new CCFiniteTimeAction[] {
							CCEaseOut.Create(CCMoveTo.Create(comp.handBGCardObjs[0], 0.40f, handBGPos1, CCCoordinate.World), 5f),
							CCEaseOut.Create(CCMoveTo.Create(comp.handBGCardObjs[1], 0.40f, handBGPos2, CCCoordinate.World), 5f),
							CCRotateBy.Create(comp.handBGCardObjs[0], 0.40f, new Vector3(0, 0, 360 * 3), CCCoordinate.Local),
							CCRotateBy.Create(comp.handBGCardObjs[1], 0.40f, new Vector3(0, 0, 360 * 3), CCCoordinate.Local),
							CCEaseIn.Create(CCScaleTo.Create(comp.handBGCardObjs[0], 0.40f, Vector3.one), 2f),
							CCEaseIn.Create(CCScaleTo.Create(comp.handBGCardObjs[1], 0.40f, Vector3.one), 2f)
						}), CCRotateTo.Create(comp.handBGCardObjs[0], 0f, handBGRoate1, CCCoordinate.Local), CCRotateTo.Create(comp.handBGCardObjs[1], 0f, handBGRoate2, CCCoordinate.Local)
					}));

					// A blind player first shows the stack from before the blind (stack plus
					// blind) and tweens down after the deal; the big blind follows 1.0 × gameSpeed
					// later.
					if (player == core.getSmallBlindsPlayer()) {
						comp.updateInfo(player, player.gameMoney + GetBigBlinds() / 2L, 0L);
						CocosAction.RunAction(comp.gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
							CCDelayTime.Create(playerCount * space  + 0.1f), CCCallFunc.Create(gameObject, "onComputerUpdateInfo", player), 
							CCCallFunc.Create(comp.gameObject, "openBetDialogue", GameSystem.GetText("TEXT_TERM_SB"))
						}));
					} else if (player == core.getBigBlindsPlayer()) {
						comp.updateInfo(player, player.gameMoney + GetBigBlinds(), 0L);
						CocosAction.RunAction(comp.gameObject, CCSequence.Create(new CCFiniteTimeAction[] { 
							CCDelayTime.Create(playerCount  * space  + 1.0f * GameSystem.Sys().gameSpeed + 0.1f), CCCallFunc.Create(gameObject, "onComputerUpdateInfo", player),
							CCCallFunc.Create(comp.gameObject, "openBetDialogue", GameSystem.GetText("TEXT_TERM_BB"))
						}));
					} else {
						comp.updateInfo(player, -1L, -1L);
						comp.updateBetAction(player, false);
					}
				}
				comp.smallBlindsIconObj.SetActive(player == core.getSmallBlindsPlayer());
				comp.bigBlindsIconObj.SetActive(player == core.getBigBlindsPlayer());
				comp.dealerIconObj.SetActive(player == core.getDealerPlayer() && player != core.getSmallBlindsPlayer() && player != core.getBigBlindsPlayer());
				comp.waitingObj.SetActive(false);
			} else {
				playerResultObj.SetActive(false);
				smallBlindsIconObj.SetActive(player == core.getSmallBlindsPlayer());
				bigBlindsIconObj.SetActive(player == core.getBigBlindsPlayer());
				dealerIconObj.SetActive(player == core.getDealerPlayer() && player != core.getSmallBlindsPlayer() && player != core.getBigBlindsPlayer());
				GameSystem.SetMoneyText(playerMoneyTextObj, player.gameMoney, false);
				playerChipAnimation.updateChip(0L);
				playerWaitingObj.SetActive(false);

				if (gameState != STATE_FAST_FORWARD) {
					if (player == core.getSmallBlindsPlayer()) {
						CocosAction.RunAction(smallBlindsIconObj, CCSequence.Create(new CCFiniteTimeAction[] {
							CCDelayTime.Create(playerCount * space + 0.1f),
							CCEaseOut.Create(CCScaleTo.Create(smallBlindsIconObj, 0.15f, new Vector3(2f, 2f, 2f)), 2f),
							CCEaseIn.Create(CCScaleTo.Create(smallBlindsIconObj, 0.15f, Vector3.one), 5f)
						}));
					} else if (player == core.getBigBlindsPlayer()) {
						CocosAction.RunAction(bigBlindsIconObj, CCSequence.Create(new CCFiniteTimeAction[] {
							CCDelayTime.Create(playerCount * space + 1.0f * GameSystem.Sys().gameSpeed + 0.1f),
							CCEaseOut.Create(CCScaleTo.Create(bigBlindsIconObj, 0.15f, new Vector3(2f, 2f, 2f)), 2f),
							CCEaseIn.Create(CCScaleTo.Create(bigBlindsIconObj, 0.15f, Vector3.one), 5f)
						}));
					}
					// The human's chip pile tweens from 0 up to the blind already posted
					// (roundBet).
					playerChipAnimation.tweenChip(1f, 0L, player.roundBet, potChipAnimation[0].getWorldOrigin());

					Card[] cards = player.getCards();
					playerPokerCards[0].setCard(cards[0]);
					playerPokerCards[1].setCard(cards[1]);
					playerPokerCards[0].gameObject.SetActive(false);
					playerPokerCards[1].gameObject.SetActive(false);
					GameSystem.SetSpriteAlpha(playerPokerCards[0].gameObject, 1);
					GameSystem.SetSpriteAlpha(playerPokerCards[1].gameObject, 1);
					playerPokerBGObjs[0].SetActive(true);
					playerPokerBGObjs[1].SetActive(true);
					GameSystem.SetSpriteAlpha(playerPokerBGObjs[0], 1);
					GameSystem.SetSpriteAlpha(playerPokerBGObjs[1], 1);

					Vector3 playerBGPos1 = playerPokerBGObjs[0].transform.position;
					Vector3 playerBGPos2 = playerPokerBGObjs[1].transform.position;
					Vector3 playerBGRoate1 = playerPokerBGObjs[0].transform.localEulerAngles;
					Vector3 playerBGRoate2 = playerPokerBGObjs[1].transform.localEulerAngles;
					playerPokerBGObjs[0].transform.position = dealCardFromObj.transform.position;
					playerPokerBGObjs[1].transform.position = dealCardFromObj.transform.position;
					playerPokerBGObjs[0].transform.localScale = Vector3.zero;
					playerPokerBGObjs[1].transform.localScale = Vector3.zero;
					CocosAction.RunAction(gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
						CCDelayTime.Create((dealIndex < firstDealIndex ? dealIndex + core.getPlayerMaxCount() - firstDealIndex : dealIndex - firstDealIndex) * space), CCCallFunc.Create(gameObject, "playSFX", "THPSounds/card1"),
						CCSpawn.Create(new CCFiniteTimeAction[] {
							CCEaseOut.Create(CCMoveTo.Create(playerPokerBGObjs[0], 0.40f, playerBGPos1, CCCoordinate.World), 5f),
							CCEaseOut.Create(CCMoveTo.Create(playerPokerBGObjs[1], 0.40f, playerBGPos2, CCCoordinate.World), 5f),
							CCRotateBy.Create(playerPokerBGObjs[0], 0.40f, new Vector3(0, 0, 360 * 3), CCCoordinate.Local),
							CCRotateBy.Create(playerPokerBGObjs[1], 0.40f, new Vector3(0, 0, 360 * 3), CCCoordinate.Local),
							CCEaseIn.Create(CCScaleTo.Create(playerPokerBGObjs[0], 0.40f, Vector3.one), 2f),
							CCEaseIn.Create(CCScaleTo.Create(playerPokerBGObjs[1], 0.40f, Vector3.one), 2f)
						}), CCRotateTo.Create(playerPokerBGObjs[0], 0f, playerBGRoate1, CCCoordinate.Local), CCRotateTo.Create(playerPokerBGObjs[1], 0f, playerBGRoate2, CCCoordinate.Local),
						CCDelayTime.Create(0.1f), CCSequence.Create(new CCFiniteTimeAction[] {
							CCSpawn.Create(new CCFiniteTimeAction[] {
								CCEaseIn.Create(CCScaleTo.Create(playerPokerBGObjs[0], 0.1f, new Vector3(0f, 1f, 1f)), 2f),
								CCEaseIn.Create(CCScaleTo.Create(playerPokerBGObjs[1], 0.1f, new Vector3(0f, 1f, 1f)), 2f)
							}), CCSetActive.Create(playerPokerBGObjs[0], false), CCSetActive.Create(playerPokerBGObjs[1], false), CCSetActive.Create(playerPokerCards[0].gameObject, true), CCSetActive.Create(playerPokerCards[1].gameObject, true),
							CCSpawn.Create(new CCFiniteTimeAction[] {
								CCEaseOut.Create(CCScaleTo.Create(playerPokerCards[0].gameObject, 0.1f, Vector3.one), 2f),
								CCEaseOut.Create(CCScaleTo.Create(playerPokerCards[1].gameObject, 0.1f, Vector3.one), 2f)
							})
						})
					}));
				}
			}
			++dealIndex;
		}
		observerController.setControllerUpdate(true);
		// Play resumes after the longest deal and blind animation: 2 × gameSpeed plus 0.2 s per
		// player plus 0.1 s. For example, 5 players at speed 1.0 give 3.1 seconds.
		if (gameState != STATE_FAST_FORWARD) {
			gameState = STATE_ANIMATING_PLAYER;
			Invoke("resumeAnimating", 2.0f * GameSystem.Sys().gameSpeed + playerCount  * space + 0.1f);
		}
	}

	void onComputerUpdateInfo(TexasHoldEmPoker.Player player) {
		((ComputerPlayer)player.behaviour).tweenInfo(player, 1f * GameSystem.Sys().gameSpeed, potChipAnimation[0].getWorldOrigin());
	}

	void playSFX(string key) {
		GAudio.playSFX(key, false);
	}

	/// <summary>
	/// Called when a hand ends. During the fast-forward, broke computers are replaced and the
	/// fast-forward continues. Otherwise a showdown is shown when more than one player is still in,
	/// and the result chain starts.
	/// </summary>
	public void OnOneSetEnd(Core core, int setCount) {
		if (gameState == STATE_FAST_FORWARD) {
			List<ComputerPlayer> loseList = new List<ComputerPlayer>();
			for (int i = 0; i < core.getPlayerMaxCount(); ++i) {
				TexasHoldEmPoker.Player player = core.getPlayerInPlay(i);
				if (player == null || player.state != PLAYER_STATE_INGAME) {
					continue;
				}
				if (player.behaviour is ComputerPlayer && player.gameMoney <= 0) {
					loseList.Add((ComputerPlayer)player.behaviour);
				}
			}

			// This state blocks core updates until the rejoin calls resumeFastForward.
			gameState = STATE_ANIMATING_FAST_FORWARD;
			playerRetireAndJoin("resumeFastForward", false, loseList);
			return;
		}

		gameState = STATE_ANIMATING;
		observerController.setControllerUpdate(false);

		// Contesting players are those who did not fold and did not sit out with no money. A
		// single one means everyone else folded, so no cards are revealed.
		int contestingCount = 0;
		for (int i = 0; i < core.getPlayerMaxCount(); ++i) {
			TexasHoldEmPoker.Player player = core.getPlayerInPlay(i);
			if (player == null || player.state != PLAYER_STATE_INGAME) {
				continue;
			}
			if (player.gameMoney == 0 && player.getLastDecision() == DecisionType.None) {
				continue;
			}
			if (player.getLastDecision() == DecisionType.Fold) {
				continue;
			}
			++contestingCount;
		}
		if (contestingCount > 1) {
			for (int i = 0; i < core.getPlayerMaxCount(); ++i) {
				TexasHoldEmPoker.Player player = core.getPlayerInPlay(i);
				if (player == null || player.state != PLAYER_STATE_INGAME) {
					continue;
				}
				if (player.gameMoney == 0 && player.getLastDecision() == DecisionType.None) {
					continue;
				}
				if (player.getLastDecision() == DecisionType.Fold) {
					continue;
				}
				if (player.behaviour is ComputerPlayer) {
					ComputerPlayer comp = (ComputerPlayer)player.behaviour;
					comp.cardSetTextObj.SetActive(false);
					comp.cardSetTextBGObj.SetActive(false);
					GameSystem.SetCardSetText(comp.cardSetTextObj, player.getResultSet().type);
					GameSystem.SetTextAlpha(comp.cardSetTextObj, 0f);
					GameSystem.SetSpriteAlpha(comp.cardSetTextBGObj, 0f);
					comp.resultObj.SetActive(true);
					CocosAction.RunAction(comp.resultObj, CCSequence.Create(new CCFiniteTimeAction[] {
						GameSystem.TweenTextAlpha(0.3f, comp.resultObj, 0f, 1f), CCSetActive.Create(comp.cardSetTextObj, true), CCSetActive.Create(comp.cardSetTextBGObj, true),
						CCSpawn.Create(new CCFiniteTimeAction[] {
							GameSystem.TweenTextAlpha(0.3f, comp.cardSetTextObj, 0f, 1f),
							GameSystem.TweenSprite(0.3f, comp.cardSetTextBGObj, 0f, 1f)
						})
					}));
					// Each result card moves to the hand card's place under the result view's
					// parent, then flies and flips back to its own place; setGameObjectParent
					// restores the old parent afterwards.
					for (int index = 0; index < comp.resultCards.Length; ++index) {
						comp.handBGCardObjs[index].SetActive(false);
						comp.resultCards[index].gameObject.SetActive(false);
						comp.resultBGCardObjs[index].SetActive(true);
						Vector3 cardPos = comp.resultCardObjs[index].transform.position;
						Vector3 cardRotate = comp.resultCardObjs[index].transform.eulerAngles;
						GameObject oldParentObj = comp.resultCardObjs[index].transform.parent.gameObject;
						comp.resultCardObjs[index].transform.parent = comp.resultObj.transform.parent;
						comp.resultCardObjs[index].transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
						comp.resultCardObjs[index].transform.position = comp.handCards[index].transform.position;
						comp.resultCardObjs[index].transform.eulerAngles = comp.handCards[index].transform.eulerAngles;
						CocosAction.RunAction(comp.resultCardObjs[index], CCSequence.Create(new CCFiniteTimeAction[] {
							CCSpawn.Create(new CCFiniteTimeAction[] {
								CCEaseOut.Create(CCMoveTo.Create(comp.resultCardObjs[index], 0.40f, cardPos, CCCoordinate.World), 2f),
								CCEaseOut.Create(CCRotateTo.Create(comp.resultCardObjs[index], 0.40f, cardRotate, CCCoordinate.World), 2f),
								CCSequence.Create(new CCFiniteTimeAction[] {
									CCEaseIn.Create(CCScaleTo.Create(comp.resultCardObjs[index], 0.2f, new Vector3(0f, 0.8f, 1f)), 2f),
									CCSetActive.Create(comp.resultBGCardObjs[index], false), CCSetActive.Create(comp.resultCards[index].gameObject, true),
									CCEaseOut.Create(CCScaleTo.Create(comp.resultCardObjs[index], 0.2f, Vector3.one), 2f)
								})
							}), CCCallFunc.Create(gameObject, "setGameObjectParent", new object[] { comp.resultCardObjs[index].gameObject, oldParentObj })
						}));
					}
				} else {
					if (hasGameManager()) {
						switch (player.getResultSet().type) {
						case Card.SET_PAIR:
							GameManager.ReportProgress(Achievement.Pair, 1);
							break;
						case Card.SET_TWO_PAIR:
							GameManager.ReportProgress(Achievement.TwoPair, 1);
							break;
						case Card.SET_THREE_KIND:
							GameManager.ReportProgress(Achievement.ThreeOfAKind, 1);
							break;
						case Card.SET_STRAIGHT:
							GameManager.ReportProgress(Achievement.Straight, 1);
							break;
						case Card.SET_FLUSH:
							GameManager.ReportProgress(Achievement.Flush, 1);
							break;
						case Card.SET_FULL_HOUSE:
							GameManager.ReportProgress(Achievement.FullHouse, 1);
							break;
						case Card.SET_FOUR_KIND:
							GameManager.ReportProgress(Achievement.FourOfAKind, 1);
							break;
						case Card.SET_STRAIGHT_FLUSH:
							GameManager.ReportProgress(Achievement.StraightFlush, 1);
							break;
						case Card.SET_ROYAL_STRAIGHT_FLUSH:
							GameManager.ReportProgress(Achievement.RoyalStraightFlush, 1);
							break;
						}
					}

					playerResultObj.SetActive(true);
					GameSystem.SetSpriteAlpha(playerResultObj, 0);
					playerCardSetTextObj.SetActive(true);
					GameSystem.SetCardSetText(playerCardSetTextObj, player.getResultSet().type);
					GameSystem.SetTextAlpha(playerCardSetTextObj, 0);
					CocosAction.RunAction(playerResultObj, CCSpawn.Create(new CCFiniteTimeAction[] {
						GameSystem.TweenSprite(0.3f, playerResultObj, 0, 1), GameSystem.TweenTextAlpha(0.3f, playerCardSetTextObj, 0, 1)
					}));
				}
			}
		}
		// A showdown needs 1.7 seconds to play before the chips move; otherwise the wait is 1
		// second.
		CocosAction.RunAction(gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
			CCDelayTime.Create(contestingCount > 1 ? 1.7f : 1f), CCCallFunc.Create(gameObject, "onChipResult", core)
		}));
	}

	/// <summary>
	/// CCCallFunc callback: objs[0] is the object and objs[1] is its new parent.
	/// </summary>
	void setGameObjectParent(object[] objs) {
		GameObject obj = (GameObject)objs[0];
		GameObject parent = (GameObject)objs[1];
		obj.transform.parent = parent.transform;
	}

	/// <summary>
	/// Tweens each pot pile from its last shown amount to the final pot amount, then shows the
	/// winnings 1.5 seconds later.
	/// </summary>
	void onChipResult(Core core) {
		long[] pots = core.getAllPots();

		for (int i = 0; i < potChipAnimation.Length; ++i) {
			if (i < allPots.Length) {
				potChipAnimation[i].tweenChip(1f, allPots[i], pots[i], dealCardFromObj.transform.position);
			} else {
				potChipAnimation[i].updateChip(0L);
			}
		}
		allPots = pots;
		CocosAction.RunAction(gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
			CCDelayTime.Create(1.5f), CCCallFunc.Create(gameObject, "onCommisionResult", core)
		}));
	}

	/// <summary>
	/// Shows who gained. A player whose stack exceeds extraData, the stack at the last round end,
	/// gets the gain as chips and a win effect, and computers that did not gain dim to 0.7 alpha.
	/// Each pot's chips then fly to its winners' piles.
	/// </summary>
	void onCommisionResult(Core core) {
		for (int i = 0; i < core.getPlayerMaxCount(); ++i) {
			TexasHoldEmPoker.Player player = core.getPlayerInPlay(i);
			if (player == null || (player.gameMoney == 0 && player.getLastDecision() == DecisionType.None) || player.getLastDecision() == DecisionType.Fold) {
				continue;
			}
			long oldValue = (long)player.extraData;
			ChipAnimation chipAnime;
			ParticleSystem winEffectParticle;
			if (player.behaviour is ComputerPlayer) {
				ComputerPlayer comp = (ComputerPlayer)player.behaviour;
				chipAnime = comp.chipAnimation;
				winEffectParticle = comp.winEffectParticle;
				if (player.gameMoney <= oldValue) {
					CocosAction.RunAction(comp.gameObject, GameSystem.TweenSprite(0.4f, comp.gameObject, comp.getHeadAlpha(), 0.7f));
				}
			} else {
				chipAnime = playerChipAnimation;
				winEffectParticle = playerWinParticle;
			}
			if (player.gameMoney > oldValue) {
				chipAnime.tweenChip(1f, 0L, player.gameMoney - oldValue, Vector3.zero);
				winEffectParticle.gameObject.SetActive(true);
				winEffectParticle.Play();
			}
		}
		TexasHoldEmPoker.Player[][] winners = core.getAllPotsWinners();
		for (int i = 0; i < potChipAnimation.Length; ++i) {
			if (i < allPots.Length) {
				if (winners == null) {
					Debug.Log("winners = null");
				}
				if (winners [i] == null) {
					Debug.Log("winners[" + i + "] = null");
				}
				Vector3[] worldPos = new Vector3[winners [i].Length];
				for (int j = 0; j < winners[i].Length; ++j) {
					TexasHoldEmPoker.Player player = winners[i] [j];
					if (player.behaviour is ComputerPlayer) {
						worldPos[j] = ((ComputerPlayer)player.behaviour).chipAnimation.getWorldOrigin();
					} else {
						worldPos[j] = playerChipAnimation.getWorldOrigin();
					}
				}
				potChipAnimation[i].tweenChip(1f, allPots[i], 0L, worldPos);
			} else {
				potChipAnimation[i].updateChip(0L);
			}
		}
		CocosAction.RunAction(gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
			CCDelayTime.Create(1f), CCCallFunc.Create(gameObject, "onOutResult", core)
		}));
	}

	/// <summary>
	/// Marks computers that ran out of money after playing, shakes the screen once if any did, and
	/// then moves on to onNextResult.
	/// </summary>
	void onOutResult(Core core) {
		bool shakeFlag = false;
		for (int i = 0; i < core.getPlayerMaxCount(); ++i) {
			TexasHoldEmPoker.Player player = core.getPlayerInPlay(i);
			if (player == null) {
				continue;
			}
			if (player.behaviour is ComputerPlayer && player.gameMoney == 0 && player.getLastDecision() != DecisionType.None) {
				ComputerPlayer comp = (ComputerPlayer)player.behaviour;
				comp.outMarkObj.SetActive(true);
				GameSystem.SetSpriteAlpha(comp.outMarkObj, 0);
				comp.outMarkObj.transform.localScale = new Vector3(10, 10, 10);
				CocosAction.RunAction(comp.outMarkObj, CCSpawn.Create(new CCFiniteTimeAction[] {
					CCEaseIn.Create(CCScaleTo.Create(comp.outMarkObj, 0.6f, Vector3.one), 2f),
					GameSystem.TweenSprite(0.3f, comp.outMarkObj, 0f, 1f)
				}));
				shakeFlag = true;
				// Knock-outs count only while the human is seated.
				if (hasGameManager() && core.getPlayerInPlay(0) != null) {
					GameManager.ReportProgress(Achievement.KnockOuts, 1);
				}
			}
		}
		if (shakeFlag) {
			Invoke("onShakeScreen", 0.6f);
		}
		// 1.5 seconds leaves time for the mark and the shake; otherwise the wait is 0.5 seconds.
		Invoke("onNextResult", shakeFlag ? 1.5f : 0.5f);
	}

	void onShakeScreen() {
		GAudio.playSFX("THPSounds/out", false);
		observerController.shake();
	}

	/// <summary>
	/// Settles the hand for the human and opens the share page; with no human seated it skips
	/// straight to clearing the table.
	/// </summary>
	void onNextResult() {
		if (gameCore.getPlayerInPlay(0) == null) {
			onAllPlayerChipAnime();
			return;
		}

		if (hasGameManager()) {
			GameManager.ReportProgress(Achievement.Played, 1);

			if (operatePlayer.gameMoney > playerStartMoney) {
				GameManager.ReportProgress(Achievement.Wins, 1);
				GameManager.ReportProgress(Achievement.Coins, operatePlayer.gameMoney - playerStartMoney);
				GameManager.ReportHistory(true, operatePlayer.gameMoney - playerStartMoney);
			}
			if (operatePlayer.gameMoney < playerStartMoney) {
				GameManager.ReportProgress(Achievement.Loses, 1);
				GameManager.ReportHistory(false, playerStartMoney - operatePlayer.gameMoney);
			}

			// Currency takes in this hand's change, with a floor of 0: currency 800,000 with a
			// start of 500,000 and a stack of 650,000 becomes 950,000.
			long fullCurrency = GameManager.GetCurrency() - playerStartMoney + operatePlayer.gameMoney;
			if (fullCurrency < 0) {
				fullCurrency = 0;
			}
			GameManager.SetCurrency(fullCurrency);
			GameManager.SaveGame();
		}
		// Resetting playerStartMoney makes the next hand's change count from here.
		obtainMoneyStamp = operatePlayer.gameMoney - playerStartMoney;
		playerStartMoney = operatePlayer.gameMoney;

		GameSystem.SetText(btnConfirmTextObj, GameSystem.GetText("TEXT_BUTTON_OK"));
		GameSystem.SetText(btnShareTextObj, GameSystem.GetText("TEXT_BUTTON_SHARE"));
		GameSystem.SetText(btnReturnTextObj, GameSystem.GetText("TEXT_BUTTON_RETURN"));
		GameSystem.SetText(shareMessageTextObj, GameSystem.GetText("TEXT_SHARE_PAGE_INFO"));

		if (hasGameManager()) {
			GameManager.ShowAd();
		}

		sharePageObj.SetActive(true);
		sharePageObj.transform.localScale = Vector3.zero;
		CocosAction.RunAction(sharePageObj, CCSequence.Create(new CCFiniteTimeAction[] {
			CCEaseBackOut.Create(CCScaleTo.Create(sharePageObj, 0.4f, Vector3.one)),
			CCCallFunc.Create(gameObject, "setGameState", STATE_SHARE)
		}));
	}

	void showAD() {
		ZendeNex.ShowAd();
	}

	/// <summary>
	/// currentRound sets the bet size in GetOneBetMin and GetOneBetMax.
	/// </summary>
	public void OnRoundStart(Core core, int roundCount) {
		currentRound = roundCount;
	}

	/// <summary>
	/// At the end of a betting round, moves each player's round bets into the pots (animated unless
	/// fast-forwarding), then reveals new board cards in onPotAnimeEnd.
	/// </summary>
	public void OnRoundEnd(Core core, int roundCount) {
		allPots = core.getAllPots();
		TexasHoldEmPoker.Player[][] relationPlayers = core.getPotRelationPlayers();

		List<Vector3>[] relationPlayerPos = new List<Vector3>[core.getPlayerMaxCount()];
		for (int i = 0; i < relationPlayerPos.Length; ++i) {
			relationPlayerPos[i] = new List<Vector3>();
		}

		// Only pots from potLengthStamp on can have grown. Each one is tweened, and each seat tied
		// to it records the pot's position so that seat's chips fly there.
		for (int i = potLengthStamp; i < potChipAnimation.Length; ++ i) {
			if (i < allPots.Length) {
				if (gameState == STATE_FAST_FORWARD) {
					potChipAnimation[i].updateChip(allPots[i]);
				} else {
					CocosAction.RunAction(gameObject, CCActionTween.Create(1.0f, new CCActionTween.TweenLongWithoutParam(potChipAnimation[i].updateChip), GameSystem.GetMoneyText(potChipAnimation[i].chipTextObj), allPots[i], false));

					for (int j = 0; j < relationPlayers[i].Length; ++j) {
						for (int k = 0; k < core.getPlayerMaxCount(); ++k) {
							if (core.getPlayerInPlay(k) == relationPlayers[i] [j]) {
								relationPlayerPos[k].Add(potChipAnimation[i].getWorldOrigin());
								break;
							}
						}
					}
				}
			} else {
				potChipAnimation[i].updateChip(0L);
			}
		}
		// The last pot can still grow, so the next round starts from it; with 3 pots the stamp
		// becomes 2.
		potLengthStamp = allPots.Length - 1;
		// With more pots than piles, the pots beyond the last pile are not shown; their chips fly to it.
		int lastPile = Mathf.Min(allPots.Length, potChipAnimation.Length) - 1;

		if (gameState == STATE_FAST_FORWARD) {
			return;
		}

		bool timeCountFlag = false;
		for (int i = 0; i < core.getPlayerMaxCount(); ++i) {
			TexasHoldEmPoker.Player player = core.getPlayerInPlay(i);
			if (player == null) {
				continue;
			}
			player.extraData = player.gameMoney;
			Vector3[] worldPos = relationPlayerPos[i].ToArray();
			// A player tied to no new pot sends chips to the last shown pile.
			if (worldPos.Length <= 0) {
				worldPos = new Vector3[] { potChipAnimation[lastPile].getWorldOrigin() };
			}
			if (player.behaviour is ComputerPlayer) {
				ComputerPlayer comp = (ComputerPlayer)player.behaviour;
				if (worldPos.Length > 0) {
					bool chipChanged = comp.tweenInfo(player, 1f * GameSystem.Sys().gameSpeed, worldPos);
					if (chipChanged) {
						timeCountFlag = true;
					}
                }
				comp.closeBetDialogue();
			} else {
				CocosAction.RunAction(gameObject, GameSystem.TweenMoneyText(1f, playerMoneyTextObj, GameSystem.GetMoneyText(playerMoneyTextObj), player.gameMoney));
				long chipMoney = GameSystem.GetMoneyText(playerChipAnimation.chipTextObj);
				if (chipMoney != player.roundBet) {
					timeCountFlag = true;
				}
				if (worldPos.Length > 0) {
					playerChipAnimation.tweenChip(1f, chipMoney, player.roundBet, worldPos);
				}
			}
		}

		// The wait is 1 × gameSpeed only when some chips moved; otherwise the board reveal follows
		// at once.
		gameState = STATE_ANIMATING_PLAYER;
		CocosAction.RunAction(gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
			CCDelayTime.Create(timeCountFlag ? 1f * GameSystem.Sys().gameSpeed : 0.0f), CCCallFunc.Create(gameObject, "onPotAnimeEnd", core)
		}));
	}

	/// <summary>
	/// Flips in each board card the core has dealt that is not shown yet, 0.2 seconds apart, then
	/// resumes play: a flop of 3 cards waits 1.4 seconds and a single card waits 1.0 second.
	/// </summary>
	void onPotAnimeEnd(Core core) {
		int index = 0;
		for (int i = 0; i < core.getBoardCardCount(); ++i) {
			if (boardPokerCards[i].gameObject.activeSelf) {
				continue;
			}
			Card card = core.getBoardCard(i);
			boardPokerCards[i].setCard(card);
			boardPokerBGObjs[i].SetActive(true);
			GameSystem.SetSpriteAlpha(boardPokerBGObjs[i], 0f);
			boardPokerBGObjs[i].transform.localEulerAngles = Vector3.zero;
			// The face starts turned 90 degrees about y and the back turns -90, so after the swap
			// the face turns to 0 and the card appears to flip.
			float offsetY = -90;
			boardPokerCards[i].transform.localEulerAngles = new Vector3(0, -offsetY, 0);
			Vector3 boardPokerPos = boardPokerObjs[i].transform.localPosition;
			CocosAction.RunAction(boardPokerObjs[i], CCSequence.Create(new CCFiniteTimeAction[] {
				CCDelayTime.Create(0.2f * index), CCCallFunc.Create(playDealCardSFX), CCSpawn.Create(new CCFiniteTimeAction[] {
					GameSystem.TweenSprite(0.2f, boardPokerBGObjs[i], 0f, 1f), CCEaseOut.Create(CCMoveBy.Create(boardPokerObjs[i], 0.3f, new Vector3(0, 20f, 0), CCCoordinate.Local), 5f), CCSequence.Create(new CCFiniteTimeAction[] {
						CCDelayTime.Create(0.2f), CCRotateBy.Create(boardPokerBGObjs[i], 0.1f, new Vector3(0, offsetY, 0), CCCoordinate.Local)
				})
				}), CCSetActive.Create(boardPokerCards[i].gameObject, true), CCSetActive.Create(boardPokerBGObjs[i], false), CCSpawn.Create(new CCFiniteTimeAction[] {
					CCEaseIn.Create(CCMoveTo.Create(boardPokerObjs[i], 0.3f, boardPokerPos, CCCoordinate.Local), 5f), CCRotateTo.Create(boardPokerCards[i].gameObject, 0.1f, Vector3.zero, CCCoordinate.Local)
				})
			}));
			++index;
		}
		Invoke("resumeAnimating", 0.8f + 0.2f * index);
	}

	void playDealCardSFX() {
		GAudio.playSFX("THPSounds/card2", false);
	}

	/// <summary>
	/// When the human must act: clears the last choice, sets the slider minimum to one bet above
	/// the current bet (20,000 + 10,000 = 30,000 with a 10,000 unit) and enables the button state.
	/// </summary>
	public void OnPlayerDecisionStart(Core core, TexasHoldEmPoker.Player player) {
		if (player.behaviour == this) {
			selectDecision = DecisionType.None;
			selectableMinMoney = GetOneBetMin() + core.currentBet;
			currentBet = core.currentBet;
			gameState = STATE_UPDATE_PLAYER;
		}
	}

	/// <summary>
	/// Animates any player's action. For the human, the buttons fold away, folded cards flip face
	/// down, and the stack and chip pile tween; for a computer, its info tweens. Play resumes after
	/// 1 × gameSpeed.
	/// </summary>
	public void OnPlayerDecisionEnd(Core core, TexasHoldEmPoker.Player player) {
		if (gameState == STATE_FAST_FORWARD) {
			return;
		}

		allPots = core.getAllPots();
		// With more pots than piles, the pots beyond the last pile are not shown; their chips fly to it.
		int lastPile = Mathf.Min(allPots.Length, potChipAnimation.Length) - 1;
		if (player.behaviour == this) {
			for (int i = 0; i < betButtons.Length; ++i) {
				betButtons[i].setEnable(false, true);
			}
			if (selectDecision == DecisionType.Fold) {
				GAudio.playSFX("THPSounds/card2", false);
				playerPokerBGObjs[0].transform.localScale = new Vector3(0f, 1f, 1f);
				playerPokerBGObjs[1].transform.localScale = new Vector3(0f, 1f, 1f);
				CocosAction.RunAction(gameObject, CCSequence.Create(new CCFiniteTimeAction[] {
					CCSpawn.Create(new CCFiniteTimeAction[] {
						CCEaseIn.Create(CCScaleTo.Create(playerPokerCards[0].gameObject, 0.1f, new Vector3(0f, 1f, 1f)), 2f),
						CCEaseIn.Create(CCScaleTo.Create(playerPokerCards[1].gameObject, 0.1f, new Vector3(0f, 1f, 1f)), 2f)
					}), CCSetActive.Create(playerPokerCards[0].gameObject, false), CCSetActive.Create(playerPokerCards[1].gameObject, false), CCSetActive.Create(playerPokerBGObjs[0], true), CCSetActive.Create(playerPokerBGObjs[1], true),
					CCSpawn.Create(new CCFiniteTimeAction[] {
						CCEaseOut.Create(CCScaleTo.Create(playerPokerBGObjs[0], 0.1f, Vector3.one), 2f),
						CCEaseOut.Create(CCScaleTo.Create(playerPokerBGObjs[1], 0.1f, Vector3.one), 2f)
					})
				}));
			}
			// Cleared so MakeDecision returns null until the human acts again.
			selectDecision = DecisionType.None;
			CocosAction.RunAction(gameObject, GameSystem.TweenMoneyText(1f * GameSystem.Sys().gameSpeed, playerMoneyTextObj, GameSystem.GetMoneyText(playerMoneyTextObj), player.gameMoney));
			playerChipAnimation.tweenChip(1f * GameSystem.Sys().gameSpeed, GameSystem.GetMoneyText(playerChipAnimation.chipTextObj), player.roundBet, potChipAnimation[lastPile].getWorldOrigin());
		} else {
			ComputerPlayer comp = (ComputerPlayer)player.behaviour;
			comp.tweenInfo(player, 1f * GameSystem.Sys().gameSpeed, potChipAnimation[lastPile].getWorldOrigin());
			comp.updateBetAction(player, false);
		}
		// The shown amount of the last pile tweens to its new total.
		CocosAction.RunAction(gameObject, CCActionTween.Create(1.0f * GameSystem.Sys().gameSpeed, new CCActionTween.TweenLongWithoutParam(potChipAnimation[lastPile].updateChip), GameSystem.GetMoneyText(potChipAnimation[lastPile].chipTextObj), allPots[lastPile], false));
		gameState = STATE_ANIMATING_PLAYER;
		Invoke("resumeAnimating", 1.0f * GameSystem.Sys().gameSpeed);

		// Random.Range(0, 100) gives 0..99, so a computer tries to join after 5% of decisions.
		if (UnityEngine.Random.Range(0, 100) < 5f) {
			playerJoin(1);
		}
	}
	#endregion

	/// <summary>
	/// Stores tagged values as ObscuredLong for the core; a tag that was never set reads as 0.
	/// </summary>
	public class ObscuredData : ISensitiveData {
		
		private Dictionary<string, ObscuredLong> table = new Dictionary<string, ObscuredLong>();
		
		public long GetLong(string tag) {
			return table.ContainsKey(tag) ? (long)table[tag] : 0L;
		}

		public void SetLong(string tag, long value) {
			table[tag] = value;
		}
	}
}
