/*
 * Runs one Texas Hold'em table as a state machine that moves one step on each call to update. The
 * hand goes from NONE (pick playing seats) to ONE_SET_START (deck, blinds, hole cards) to
 * ROUND_START, then loops DECISION_START, DECISION_UPDATE and DECISION_END for each player's turn,
 * and ends in ONE_SET_END (payout, dealer moves on). The states share currentBet,
 * currentPlayerIndex and lastBetPlayerIndex, plus playersArray, which is a copy of the seats taken
 * at hand start. The nested Pot turns each round's bets into per-round main and side pots. Callers
 * create a Core, seat players with addPlayer, then call update again and again.
 */
using System;
using System.Collections.Generic;

namespace TexasHoldEmPoker
{
	public class Core
	{
		/// <summary>
		/// Key used to keep currentBet in sensitiveData when one is given.
		/// </summary>
		private const string TAG_CURRENT_BET = "THPCurrentBet";
		/// <summary>
		/// Chooses where ONE_SET_START gets its deck: customCards for TYPE_CUSTOMIZE, otherwise a
		/// shuffled standard deck.
		/// </summary>
		private const int TYPE_STANDARD = 0;
		private const int TYPE_CUSTOMIZE = 1;

		/// <summary>
		/// Values of gameState; update acts on exactly one of them per call.
		/// </summary>
		private const int STATE_NONE = 0;
		private const int STATE_ONE_SET_START = 1;
		private const int STATE_ONE_SET_END = 2;
		private const int STATE_ROUND_START = 3;
		private const int STATE_ROUND_END = 4;
		private const int STATE_DECISION_START = 5;
		private const int STATE_DECISION_UPDATE = 6;
		private const int STATE_DECISION_END = 7;

		/// <summary>
		/// One generator shared by every Core, created on first use by Random or RandomDouble.
		/// </summary>
		private static System.Random _random;
		private bool _debug;
		private int coreType;
		private ICoreRule coreRule;
		private ICoreListener coreListener;
		private ISensitiveData sensitiveData;
		private ICustomCards customCards;
		private IDebugger debugger;
		private Pot gamePot;

		private int currentPlayerIndex;
		/// <summary>
		/// The betting round ends when DECISION_END moves the turn back onto this seat.
		/// </summary>
		private int lastBetPlayerIndex;
		private int bigBlindsIndex;
		private int smallBlindsIndex;
		/// <summary>
		/// Sum of the Player.PDECISION_ values allowed for the current player, built in
		/// DECISION_START and passed to askDecision.
		/// </summary>
		private int possibleDecisions;
		private long _currentBet;

		private int gameState;
		private int gameSetCount;
		/// <summary>
		/// Counts 1 to 4 within a hand; round 1 is before any board card, and rounds 1 to 3 each
		/// add board cards when they end.
		/// </summary>
		private int gameRoundCount;
		/// <summary>
		/// Bets and raises made in the current betting round, checked against GetOneRoundRaiseMax.
		/// </summary>
		private int gameRaiseCount;
		private int gameDealer;
		/// <summary>
		/// Set when a round must close with no more decisions; DECISION_END reads it and clears it.
		/// </summary>
		private bool roundEndFlag;
		/// <summary>
		/// Winners per merged pot, in the order getAllPots uses; reset to null at each hand start
		/// and filled at ONE_SET_END.
		/// </summary>
		private Player[][] potWinnersStamp;

		/// <summary>
		/// Deck still to deal; cards are always taken from index 0.
		/// </summary>
		internal List<Card> pokerList;
		internal List<Card> boardList;
		/// <summary>
		/// currentArray holds the seats as changed by addPlayer and removePlayer; playersArray is
		/// rebuilt from it in STATE_NONE and is what a hand uses.
		/// </summary>
		internal Player[] currentArray;
		internal Player[] playersArray;

		/// <summary>
		/// The seat arrays are only made when coreRule is given, and their length comes from
		/// GetPlayerMaxCount at this point; a later setRule does not resize them.
		/// </summary>
		private Core (int coreType, ICustomCards customCards, ICoreRule coreRule, ICoreListener coreListener, ISensitiveData sensitiveData, IDebugger debugger)
		{
			this.customCards = customCards;
			this.coreType = coreType;
			this.coreRule = coreRule;
			this.coreListener = coreListener;
			this.sensitiveData = sensitiveData;
			this.debugger = debugger;

			pokerList = new List<Card> ();
			boardList = new List<Card> ();
			if (coreRule != null) {
				currentArray = new Player[coreRule.GetPlayerMaxCount ()];
				playersArray = new Player[coreRule.GetPlayerMaxCount ()];
			}
			gameState = STATE_NONE;
			_debug = false;
		}

		public static Core CreateStandard (ICoreRule coreRule, ICoreListener coreListener, ISensitiveData sensitiveData = null, IDebugger debugger = null)
		{
			return new Core (TYPE_STANDARD, null, coreRule, coreListener, sensitiveData, debugger);
		}

		public static Core CreateCustomize (ICustomCards customCards, ICoreRule coreRule, ICoreListener coreListener, ISensitiveData sensitiveData = null, IDebugger debugger = null)
		{
			return new Core (TYPE_CUSTOMIZE, customCards, coreRule, coreListener, sensitiveData, debugger);
		}

		/// <summary>
		/// Card n gets (n / 13, n % 13), so the first argument runs 0 to 3 and the second 0 to 12;
		/// for example n = 27 gives (2, 1).
		/// </summary>
		public static Card[] CreateStandardCards (int shuffleCount = 0)
		{
			List<Card> cards = new List<Card> ();
			for (int n = 0; n < 52; n++) {
				cards.Add (Card.Create (n / 13, n % 13));
			}
			if (shuffleCount > 0) {
				ShuffleCards (shuffleCount, cards);
			}
			return cards.ToArray ();
		}

		/// <summary>
		/// Each pass swaps every position with a random index anywhere in the list, and the
		/// recursion repeats the pass count times; a count of 0 or 1 still runs one pass.
		/// </summary>
		public static void ShuffleCards (int count, List<Card> list)
		{
			for (int i = 0; i < list.Count; i++) {
				int randomIndex = Random (0, list.Count);
				Card temp = list [i];
				list [i] = list [randomIndex];
				list [randomIndex] = temp;
			}
			count--;
			if (count > 0) {
				ShuffleCards (count, list);
			}
		}

		/// <summary>
		/// Makes at most one state change per call; a DECISION_UPDATE with no answer yet leaves the
		/// state unchanged, so the caller keeps calling.
		/// </summary>
		public void update ()
		{
			if (coreRule == null) {
				error ("You must set ICoreRule else core will NOT update.");
				return ;
			}

			switch (gameState) {
			case STATE_NONE:
				{
					// Seats with money are copied into playersArray, and waiting players become
					// playing. Only playing seats are counted, and the state stays NONE until
					// there are at least two.
					int playerCount = 0;
					for (int n = 0; n < currentArray.Length; n++) {
						playersArray [n] = null;
						if (currentArray [n] != null && currentArray [n].gameMoney > 0) {
							if (currentArray [n].state == Player.STATE_WATING) {
								currentArray [n].state = Player.STATE_PLAY;
							}
							playersArray [n] = currentArray [n];
							if (currentArray [n].state == Player.STATE_PLAY) {
								playerCount++;
							}
						}
					}
					if (playerCount >= 2) {
						gameSetCount = 0;
						gameState = STATE_ONE_SET_START;
					}
					else if (debug) {
						log ("available " + playerCount + " player are not enough");
					}
				}
				break;

			case STATE_ONE_SET_START:
				{
					// A new hand: a fresh deck and board, with the hole cards, decisions and bets
					// of every seat reset.
					gameSetCount++;
					gameRoundCount = 0;
					potWinnersStamp = null;
					pokerList.Clear ();
					boardList.Clear ();
					//PRE FLOP
					if (coreType == TYPE_CUSTOMIZE && customCards != null) {
						pokerList.AddRange (customCards.CreateCustomCards (this, gameSetCount));
					}
					else {
						pokerList.AddRange (CreateStandardCards ());
						shuffleCards (3);
					}
					for (int n = 0; n < playersArray.Length; n++) {
						if (playersArray [n] == null) {
							continue;
						}
						playersArray [n].resetCards ();
						playersArray [n].resetDecision ();
						playersArray [n].roundBet = 0;
					}
					// The small blind is half the big blind, rounded down by integer division; a
					// big blind of 25 gives 12.
					long bigBlinds = coreRule.GetBigBlinds ();
					long smallBlinds = bigBlinds / 2;
					// Blinds go to the first seats that can act after the dealer.
					smallBlindsIndex = getNextPlayer (gameDealer, false);
					// A stack no larger than the blind goes all-in, and currentBet becomes what it
					// could post.
					if (playersArray [smallBlindsIndex].gameMoney <= smallBlinds) {
						playersArray [smallBlindsIndex].roundBet += playersArray [smallBlindsIndex].gameMoney;
						playersArray [smallBlindsIndex].gameMoney = 0;
						playersArray [smallBlindsIndex].setLastDecision (Player.DecisionType.AllIn);
						currentBet = playersArray [smallBlindsIndex].roundBet;
					}
					else {
						playersArray [smallBlindsIndex].gameMoney -= smallBlinds;
						playersArray [smallBlindsIndex].roundBet += smallBlinds;
						currentBet = smallBlinds;
					}
					lastBetPlayerIndex = smallBlindsIndex;
					bigBlindsIndex = getNextPlayer (smallBlindsIndex, false);
					if (playersArray [bigBlindsIndex].gameMoney <= bigBlinds) {
						playersArray [bigBlindsIndex].roundBet += playersArray [bigBlindsIndex].gameMoney;
						playersArray [bigBlindsIndex].gameMoney = 0;
						playersArray [bigBlindsIndex].setLastDecision (Player.DecisionType.AllIn);
						// A short big blind raises currentBet only if it posted more than the
						// small blind; otherwise the small blind stays the last bettor.
						if (playersArray [bigBlindsIndex].roundBet > currentBet) {
							currentBet = playersArray [bigBlindsIndex].roundBet;
							lastBetPlayerIndex = bigBlindsIndex;
						}
					}
					else {
						playersArray [bigBlindsIndex].gameMoney -= bigBlinds;
						playersArray [bigBlindsIndex].roundBet += bigBlinds;
						currentBet = bigBlinds;
						lastBetPlayerIndex = bigBlindsIndex;
					}
					// With no seat left to act after the blinds, the hand runs out to the showdown
					// from ROUND_START as when the players are all-in.
					currentPlayerIndex = getBetableCount () > 0 ? getNextPlayer (bigBlindsIndex, false) : bigBlindsIndex;

					// Pot is made once per Core and then cleared for each new hand, which also
					// opens its first round.
					if (gamePot == null) {
						gamePot = new Pot (sensitiveData);
					}
					else {
						gamePot.clear ();
					}
					// Two hole cards each, dealt from the front of the deck in seat order.
					for (int n = 0; n < playersArray.Length; n++) {
						if (playersArray [n] != null && playersArray [n].state == Player.STATE_PLAY) {
							playersArray [n].dealCards (dealPokerList (2));
						}
					}
					if (coreListener != null) {
						coreListener.OnOneSetStart (this, gameSetCount);
					}
					gameState = STATE_ROUND_START;
				}
				break;

			case STATE_ROUND_START:
				{
					// Raises are counted per round, so the raise cap starts fresh on each street.
					gameRoundCount++;
					gameRaiseCount = 0;
					int betableCount = getBetableCount ();
					// Pre-flop the seat to act is the only one that can bet when betableCount is 1;
					// from the flop on nothing is bet yet, so that seat has matched the bet.
					if (betableCount == 0
					    || betableCount == 1 && (gameRoundCount > 1 || playersArray [currentPlayerIndex].roundBet >= currentBet)) {
						//NO body could bet, go to round end.
						if (coreListener != null) {
							coreListener.OnRoundStart (this, gameRoundCount);
						}
						// When no player can still bet, or only one that has matched the bet, the
						// round is closed with no decisions. A seat that still owes the bet is asked
						// as any seat is. The board is still dealt by DECISION_END, which runs out the
						// remaining streets.
						roundEndFlag = true;
						gameState = STATE_DECISION_END;
					}
					else {
						// After the first round, the first seat after the dealer that can act
						// opens and also becomes the last bettor, so the round ends when the turn
						// comes back to it. currentBet goes back to 0 because countPot has already
						// moved the bets into the pots.
						if (gameRoundCount > 1) {
							lastBetPlayerIndex = currentPlayerIndex = getNextPlayer (gameDealer, false);
							currentBet = 0;
						}
						// All-in and fold decisions carry over into later rounds; every other
						// decision is cleared.
						for (int n = 0; n < playersArray.Length; n++) {
							if (playersArray [n] == null) {
								continue;
							}
							if (playersArray [n].getLastDecision () != Player.DecisionType.AllIn
							    && playersArray [n].getLastDecision () != Player.DecisionType.Fold) {
								playersArray [n].resetDecision ();
							}
						}
						if (coreListener != null) {
							coreListener.OnRoundStart (this, gameRoundCount);
						}
						gameState = STATE_DECISION_START;
					}
				}
				break;

			case STATE_DECISION_START:
				{
					possibleDecisions = 0;
					Player player = playersArray [currentPlayerIndex];
					long max = coreRule.GetOneBetMax ();
					long min = coreRule.GetOneBetMin ();
					// secondMax is the most that any other active seat could put in (stack plus
					// round bet). Bet and raise are offered only if that is more than the minimum
					// step above currentBet: with currentBet 0, min 10 and secondMax 15, a bet is
					// offered if the player has more than 10.
					long secondMax = getOtherPlayerMax (player);
					if (currentBet == 0 && secondMax > currentBet + min && player.gameMoney > min) {
						possibleDecisions += Player.PDECISION_BET;
					}
					// Call needs more than currentBet in stack plus round bet; a player with
					// exactly currentBet or less can only go all-in.
					if (currentBet > 0 && player.gameMoney + player.roundBet > currentBet) {
						possibleDecisions += Player.PDECISION_CALL;
					}
					int oneRoundRaiseMax = coreRule.GetOneRoundRaiseMax ();
					// The raise cap is skipped when the rule returns RULE_INFINITE.
					if (currentBet > 0
					    && (oneRoundRaiseMax == Rules.RULE_INFINITE || gameRaiseCount < oneRoundRaiseMax)
					    && secondMax > currentBet + min
					    && player.gameMoney + player.roundBet > currentBet + min) {
						possibleDecisions += Player.PDECISION_RAISE;
					}
					// All-in is offered when there is no one-bet maximum (max <= 0), when the
					// stack fits under it, or when the stack cannot cover currentBet. For example,
					// max 100, stack 150 and currentBet 200 still offer all-in.
					if (player.gameMoney > 0 && (max <= 0 || player.gameMoney <= max || player.gameMoney <= currentBet)) {
						possibleDecisions += Player.PDECISION_ALLIN;
					}
					if (currentBet == 0) {
						possibleDecisions += Player.PDECISION_CHECK;
					}
					possibleDecisions += Player.PDECISION_FOLD;

					if (coreListener != null) {
						coreListener.OnPlayerDecisionStart (this, player);
					}
					gameState = STATE_DECISION_UPDATE;
				}
				break;

			case STATE_DECISION_UPDATE:
				{
					// Moves on only once askDecision returns a decision; null keeps this state for
					// the next update.
					Player player = playersArray [currentPlayerIndex];
					// A player removed during the hand is no longer STATE_PLAY and is passed over.
					if (player.state != Player.STATE_PLAY) {
						gameState = STATE_DECISION_END;
						break;
					}
					Player.Decision decision = player.askDecision (this, possibleDecisions);
					if (decision != null) {
						switch (decision.type) {
						case Player.DecisionType.Bet:
							{
								// A Bet's money is the whole new currentBet, so this is only
								// reached when currentBet was 0.
								long money = decision.money;
								this.currentBet = money;
								player.gameMoney -= money;
								player.roundBet += money;
								this.lastBetPlayerIndex = currentPlayerIndex;
								gameRaiseCount++;
								// deceive rises by 0.01 for each minimum bet in the amount; a bet
								// of 50 with a minimum of 10 adds 0.05, then the value is held in
								// 0 to 1.
								player.deceive += (float)(0.01 * money / coreRule.GetOneBetMin ());
								player.deceive = Clamp (player.deceive, 0, 1);
							}
							break;
						case Player.DecisionType.Call:
							{
								// Pays only the gap between currentBet and what this player has
								// already put in this round.
								long money = currentBet - player.roundBet;
								player.gameMoney -= money;
								player.roundBet += money;
							}
							break;
						case Player.DecisionType.AllIn:
							{
								// A short all-in puts in the whole stack and leaves currentBet
								// unchanged.
								if (player.gameMoney + player.roundBet < currentBet) {
									player.roundBet += player.gameMoney;
									player.gameMoney = 0;
								}
								else {
									// The player first calls, then raises with what is left,
									// capped by the largest stack among the others, not counting
									// their round bets. For example, currentBet 100, round bet 20
									// and stack 500 pays 80; if the largest other stack is 300,
									// currentBet becomes 400 and 120 stays behind.
									long money = currentBet - player.roundBet;
									player.gameMoney -= money;
									player.roundBet += money;
									//have extra, raise
									if (player.gameMoney > 0) {
										money = Min (getOtherPlayerMax (player, false), player.gameMoney);
										currentBet += money;
										player.gameMoney -= money;
										player.roundBet += money;
										lastBetPlayerIndex = currentPlayerIndex;
										gameRaiseCount++;
									}
								}
							}
							break;
						case Player.DecisionType.Raise:
							{
								// Pays the call first, then decision.money as the raise on top of
								// currentBet.
								long money = currentBet - player.roundBet;
								player.gameMoney -= money;
								player.roundBet += money;
								money = decision.money;
								currentBet += money;
								player.gameMoney -= money;
								player.roundBet += money;
								lastBetPlayerIndex = currentPlayerIndex;
								gameRaiseCount++;
								player.deceive += (float)(0.01 * money / coreRule.GetOneBetMin ());
								player.deceive = Clamp (player.deceive, 0, 1);
							}
							break;
						case Player.DecisionType.Fold:
							// A folded bet goes straight into the current round's main pot, and
							// the player no longer has a stake in any side pot.
							gamePot.addToMainPot (player.roundBet);
							player.roundBet = 0;
							break;
						}
						if (coreListener != null) {
							coreListener.OnPlayerDecisionEnd (this, player);
						}
						gameState = STATE_DECISION_END;
					}
				}
				break;

			case STATE_DECISION_END:
				{
					int notFoldCount = getNotFoldCount ();
					if (notFoldCount <= 1) {
						roundEndFlag = true;
					}
					else {
						// stopInLastBet true makes the search stop at lastBetPlayerIndex even if
						// that seat can no longer act, so the round can end there.
						currentPlayerIndex = getNextPlayer (currentPlayerIndex, true);
					}
					if (roundEndFlag || currentPlayerIndex == lastBetPlayerIndex) {
						//GO TO NEXT ROUND
						roundEndFlag = false;
						// countPot moves every round bet into the pots before the board changes or
						// the hand ends.
						gamePot.countPot (this);
						if (notFoldCount <= 1) {
							//Round end
							if (coreListener != null) {
								coreListener.OnRoundEnd (this, gameRoundCount);
							}
							gameState = STATE_ONE_SET_END;
						}
						else {
							// The flop is dealt after round 1, and one card after each of rounds 2
							// and 3. A round closed by ROUND_START still passes here, so the board
							// reaches five cards.
							if (gameRoundCount == 1) {
								boardList.AddRange (dealPokerList (3));
							}
							else if (gameRoundCount <= 3) {
								boardList.AddRange (dealPokerList (1));
							}
							if (coreListener != null) {
								coreListener.OnRoundEnd (this, gameRoundCount);
							}
							// Round 4 leads to the showdown; earlier rounds open a new level of
							// pots.
							if (gameRoundCount >= 4) {
								gameState = STATE_ONE_SET_END;
							}
							else {
								gamePot.nextRound ();
								gameState = STATE_ROUND_START;
							}
						}
					}
					else {
						gameState = STATE_DECISION_START;
					}
				}
				break;

			case STATE_ONE_SET_END:
				{
					// Hands are only ranked once the board has five cards; if the hand ended
					// early, count finds the lone remaining player.
					int count = 0;
					Player winner = null;
					for (int n = 0; n < playersArray.Length; n++) {
						if (playersArray [n] != null && isPlayerCouldPlay (playersArray [n])) {
							if (boardList.Count >= 5) {
								List<Card> pokers = new List<Card> (playersArray [n].getCards ());
								pokers.AddRange (boardList);
								playersArray [n].resultSet = Card.CheckSet (pokers.ToArray ());
							}
							count++;
							winner = playersArray [n];
						}
					}
					// The share a winner keeps of money beyond their own stake, with the
					// commission held in 0 to 1.
					double winnerRate = 1 - Clamp (coreRule.GetCommision (), 0, 1);
					List<Player[]> cachePotWinners = new List<Player[]> ();
					// For each pot, commission is taken only from what exceeds one contributor's
					// share. For example, a pot of 400 from 2 players at 0.05 is set to 390; the
					// winner also gets the summed excess times getWinAddition.
					if (count <= 1) {
						long extra = 0;
						for (int numRound = 0; numRound < gameRoundCount; numRound++) {
							for (int n = 0; n < gamePot.getPotCount (numRound); n++) {
								long money = gamePot.getPot (numRound, n);
								Player[] potPlayers = gamePot.getPotRelationPlayers (numRound, n);
								// A pot with no contributors counts as fully the winner's own
								// stake, so it pays no commission.
								long average = potPlayers.Length == 0 ? money : money / potPlayers.Length;
								if (money > average) {
									extra += money - average;
									money = average + (long)((money - average) * winnerRate);
								}
								gamePot.setPot (numRound, n, money);
							}
						}
						winner.gameMoney += gamePot.getTotal () + (long)(extra * winner.getWinAddition ());
						cachePotWinners.Add (new Player[]{ winner });
					}
					else {
						// Winners are listed per pot as getAllPots merges the pots, so entry i of
						// getAllPotsWinners names who won pot i there.
						int potIndex = 0;
						for (int numRound = 0; numRound < gameRoundCount; numRound++) {
							for (int n = 0; n < gamePot.getPotCount (numRound); n++) {
								// potIndex is not reset per round, so a round's first pot shares
								// its index with the previous round's last pot, the same merging
								// that getAllPots does.
								if (n >= 1) {
									potIndex++;
								}
								Player[] potPlayers = gamePot.getPotRelationPlayers (numRound, n);
								// Empty pots with no contributors are skipped and get no winners
								// entry of their own.
								if (gamePot.getPot (numRound, n) == 0 && potPlayers.Length == 0) {
									continue;
								}
								List<Player> potWinners = new List<Player> ();
								Card.CardSet potBest = null;
								for (int m = 0; m < potPlayers.Length; m++) {
									// Only players still playing and not folded can win a pot.
									if (potPlayers [m].state != Player.STATE_PLAY || potPlayers [m].getLastDecision () == Player.DecisionType.Fold) {
										continue;
									}
									if (potBest == null) {
										potBest = potPlayers [m].resultSet;
										potWinners.Add (potPlayers [m]);
									}
									else {
										// FIRST replaces the best set with this player's set and
										// restarts the winner list; BOTH is a tie and adds the
										// player.
										int compare = potBest.Compare (potPlayers [m].resultSet);
										if (compare == Card.CardSet.FIRST) {
											potBest = potPlayers [m].resultSet;
											potWinners.Clear ();
											potWinners.Add (potPlayers [m]);
										}
										else if (compare == Card.CardSet.BOTH) {
											potWinners.Add (potPlayers [m]);
										}
									}
								}
								long counting = gamePot.getPot (numRound, n);
								// average is the pot per contributor, and potAverage is the pot
								// per winner. Commission applies only to what a winner gets beyond
								// their own stake. Example: a pot of 300, 3 contributors, 1 winner
								// gives average 100, extra 200 and, at a 0.1 commission, a payout
								// of 280.
								// The odd chips of a split go one each to the first winners in seat
								// order after the dealer.
								long average = counting / potPlayers.Length;
								long potAverage = counting / potWinners.Count;
								long odd = counting % potWinners.Count;
								// Sorts by distance after the dealer: with 6 seats and the dealer
								// at 2, seat 3 sorts as 0 and seat 1 as 4.
								potWinners.Sort (delegate (Player a, Player b) {
									return (Array.IndexOf (playersArray, a) + playersArray.Length - gameDealer - 1) % playersArray.Length
									       - (Array.IndexOf (playersArray, b) + playersArray.Length - gameDealer - 1) % playersArray.Length;
								});
								counting = 0;
								for (int m = 0; m < potWinners.Count; m++) {
									// For example, a pot of 301 split by 2 gives potAverage 150
									// and odd 1, so the first winner gets 151.
									long money = potAverage + (m < odd ? 1 : 0);
									long extra = 0;
									if (money > average) {
										extra = money - average;
										money = average + (long)(extra * winnerRate);
									}
									counting += money;
									potWinners [m].gameMoney += money + (long)(extra * potWinners [m].getWinAddition ());
									// Every pot won lowers deceive by 0.05, held in 0 to 1.
									potWinners [m].deceive -= 0.05f;
									potWinners [m].deceive = Clamp (potWinners [m].deceive, 0, 1);
								}
								// The pot is rewritten to the amount actually paid after
								// commission.
								gamePot.setPot (numRound, n, counting);
								// Pads the list up to potIndex, then merges this pot's winners
								// with earlier rounds' winners at the same index without
								// duplicates.
								while (cachePotWinners.Count <= potIndex) {
									cachePotWinners.Add (new Player[0]);
								}
								List<Player> merged = new List<Player> (cachePotWinners [potIndex]);
								for (int m = 0; m < potWinners.Count; m++) {
									if (!merged.Contains (potWinners [m])) {
										merged.Add (potWinners [m]);
									}
								}
								cachePotWinners [potIndex] = merged.ToArray ();
							}
						}
					}
					potWinnersStamp = cachePotWinners.ToArray ();
					if (coreListener != null) {
						coreListener.OnOneSetEnd (this, gameSetCount);
					}
					// The button moves to the next seat that still has money, wrapping at the end
					// of the table.
					while (true) {
						gameDealer++;
						if (gameDealer >= playersArray.Length) {
							gameDealer = 0;
						}
						if (playersArray [gameDealer] != null && playersArray [gameDealer].gameMoney > 0) {
							break;
						}
					}
					gameState = STATE_NONE;
				}
				break;
			}
		}

		public bool debug {
			get {
				return _debug;
			}
			set {
				_debug = value;
			}
		}

		public void setRule (ICoreRule rule)
		{
			coreRule = rule;
		}

		public ICoreRule getRule ()
		{
			return coreRule;
		}

		/// <summary>
		/// Reports 1 before any round has started.
		/// </summary>
		public int getRoundCount ()
		{
			return (gameRoundCount <= 0) ? 1 : gameRoundCount;
		}

		/// <summary>
		/// dealerIndex is a seat index; the blinds are found from it at the next hand start.
		/// </summary>
		public void setDealer (int dealerIndex)
		{
			gameDealer = dealerIndex;
		}

		public Player getDealerPlayer ()
		{
			return playersArray [gameDealer];
		}

		public Player getSmallBlindsPlayer ()
		{
			return playersArray [smallBlindsIndex];
		}

		public Player getBigBlindsPlayer ()
		{
			return playersArray [bigBlindsIndex];
		}

		public int getPlayerMaxCount ()
		{
			return playersArray.Length;
		}

		public int getPlayerExistCount ()
		{
			int count = 0;
			for (int n = 0; n < playersArray.Length; n++) {
				if (playersArray [n] != null) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Returns the seat from the current hand's copy, which differs from getPlayerInSeat after
		/// seats change mid-hand.
		/// </summary>
		public Player getPlayerInPlay (int index)
		{
			return playersArray [index];
		}

		public Player getPlayerInSeat (int index)
		{
			return currentArray [index];
		}

		/// <summary>
		/// Ignored for a player with no money or for a taken seat; the player waits until the next
		/// STATE_NONE makes them playing.
		/// </summary>
		public void addPlayer (Player player, int positionIndex)
		{
			if (player.gameMoney <= 0) {
				return ;
			}
			if (currentArray [positionIndex] != null) {
				return ;
			}
			currentArray [positionIndex] = player;
			player.state = Player.STATE_WATING;
			player.core = this;
		}

		/// <summary>
		/// Marks the player out; if they are in the current hand, their round bet is moved into the
		/// current round's main pot.
		/// </summary>
		public void removePlayer (int positionIndex)
		{
			Player player = currentArray [positionIndex];
			if (player != null) {
				currentArray [positionIndex] = null;
				player.state = Player.STATE_OUT;
				if (player == playersArray [positionIndex] && player.roundBet > 0) {
					gamePot.addToMainPot (player.roundBet);
					player.roundBet = 0;
				}
			}
		}

		public void removePlayer (Player player)
		{
			for (int n = 0; n < currentArray.Length; n++) {
				if (currentArray [n] == player) {
					removePlayer (n);
					break;
				}
			}
		}

		/// <summary>
		/// The most this player can commit this round: their own stack plus round bet, capped by
		/// the largest total of any other active seat.
		/// </summary>
		public long getMaxBetAble (Player player)
		{
			return Min (getOtherPlayerMax (player), player.gameMoney + player.roundBet);
		}

		public int getBoardCardCount ()
		{
			return boardList.Count;
		}

		public Card getBoardCard (int index)
		{
			return boardList [index];
		}

		public long getTotalPot ()
		{
			return gamePot == null ? 0 : gamePot.getTotal ();
		}

		/// <summary>
		/// Pots are merged across rounds by the shared counter. Rounds with pots [A, B] and [C, D]
		/// give [A, B + C, D].
		/// </summary>
		public long[] getAllPots ()
		{
			List<long> pots = new List<long> ();
			int counter = 0;
			for (int numRound = 0; numRound < gameRoundCount; numRound++) {
				for (int n = 0; n < gamePot.getPotCount (numRound); n++) {
					if (n >= 1) {
						counter++;
					}
					if (counter >= pots.Count) {
						pots.Add (gamePot.getPot (numRound, n));
					}
					else {
						pots [counter] += gamePot.getPot (numRound, n);
					}
				}
			}
			return pots.ToArray ();
		}

		/// <summary>
		/// Uses the same merge as getAllPots, joining the contributor lists of pots that share an
		/// entry without duplicates.
		/// </summary>
		public Player[][] getPotRelationPlayers ()
		{
			List<List<Player>> info = new List<List<Player>> ();
			int counter = 0;
			for (int numRound = 0; numRound < gameRoundCount; numRound++) {
				for (int n = 0; n < gamePot.getPotCount (numRound); n++) {
					if (n >= 1) {
						counter++;
					}
					if (counter >= info.Count) {
						info.Add (new List<Player> (gamePot.getPotRelationPlayers (numRound, n)));
					}
					else {
						Player[] additionPlayers = gamePot.getPotRelationPlayers (numRound, n);
						for (int m = 0; m < additionPlayers.Length; m++) {
							if (!info [counter].Contains (additionPlayers [m])) {
								info [counter].Add (additionPlayers [m]);
							}
						}
					}
				}
			}
			List<Player>[] temp = info.ToArray ();
			Player[][] out_players = new Player[temp.Length][];
			for (int n = 0; n < out_players.Length; n++) {
				out_players [n] = temp [n].ToArray ();
			}
			return out_players;
		}

		/// <summary>
		/// Null from the start of a hand until ONE_SET_END fills it.
		/// </summary>
		public Player[][] getAllPotsWinners ()
		{
			return potWinnersStamp;
		}

		internal void log (string message)
		{
			if (debugger != null) {
				debugger.Log (message);
			}
		}

		internal void warning (string message)
		{
			if (debugger != null) {
				debugger.Warning (message);
			}
		}

		internal void error (string message)
		{
			if (debugger != null) {
				debugger.Error (message);
			}
		}

		/// <summary>
		/// The upper bound is excluded, as with System.Random.Next.
		/// </summary>
		internal static int Random (int min, int max)
		{
			if (_random == null) {
				_random = new System.Random ();
			}
			return _random.Next (min, max);
		}

		internal static double RandomDouble (double min, double max)
		{
			if (_random == null) {
				_random = new System.Random ();
			}
			return min + _random.NextDouble () * (max - min);
		}

		/// <summary>
		/// Scales a value in [0, 1) to the range and truncates it toward zero, so max itself is
		/// never returned.
		/// </summary>
		internal static long RandomLong (long min, long max)
		{
			return min + (long)(RandomDouble (0, 1) * (max - min));
		}

		/// <summary>
		/// Stored in sensitiveData under TAG_CURRENT_BET when present, otherwise in _currentBet.
		/// </summary>
		internal long currentBet {
			get {
				return sensitiveData == null ? _currentBet : sensitiveData.GetLong (TAG_CURRENT_BET);
			}
			set {
				if (sensitiveData == null) {
					_currentBet = value;
				}
				else {
					sensitiveData.SetLong (TAG_CURRENT_BET, value);
				}
			}
		}

		private Card[] dealPokerList (int count)
		{
			Card[] cards = new Card[count];
			for (int n = 0; n < count; n++) {
				cards [n] = pokerList [0];
				pokerList.RemoveAt (0);
			}
			return cards;
		}

		/// <summary>
		/// Wraps from the last seat to seat 0.
		/// </summary>
		private int getNextPlayer (int current, bool stopInLastBet)
		{
			current++;
			if (current >= playersArray.Length) {
				current = 0;
			}
			if (stopInLastBet && current == lastBetPlayerIndex) {
				return current;
			}
			// The search recurses past empty, out, broke, all-in and folded seats. With
			// stopInLastBet false it is called only while some seat can still bet.
			if (playersArray [current] == null
			    || playersArray [current].state != Player.STATE_PLAY
			    || playersArray [current].gameMoney <= 0
			    || playersArray [current].getLastDecision () == Player.DecisionType.AllIn
			    || playersArray [current].getLastDecision () == Player.DecisionType.Fold) {
				current = getNextPlayer (current, stopInLastBet);
			}
			return current;
		}

		/// <summary>
		/// Seats that can still act: playing, with money, and neither all-in nor folded.
		/// </summary>
		private int getBetableCount ()
		{
			int count = 0;
			for (int n = 0; n < playersArray.Length; n++) {
				if (playersArray [n] != null
				    && playersArray [n].state == Player.STATE_PLAY
				    && playersArray [n].gameMoney > 0
				    && playersArray [n].getLastDecision () != Player.DecisionType.AllIn
				    && playersArray [n].getLastDecision () != Player.DecisionType.Fold) {
					count++;
				}
			}
			return count;
		}

		private int getNotFoldCount ()
		{
			int count = 0;
			for (int n = 0; n < playersArray.Length; n++) {
				if (isPlayerCouldPlay (playersArray [n])) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Still in the hand: playing, not folded, and either with money left or all-in.
		/// </summary>
		internal bool isPlayerCouldPlay (Player player)
		{
			return player != null && player.state == Player.STATE_PLAY
			       && (player.gameMoney > 0
			           || player.getLastDecision () == Player.DecisionType.AllIn) && player.getLastDecision () != Player.DecisionType.Fold;
		}

		/// <summary>
		/// withRoundBet false counts only stacks, which the all-in raise uses to cap its raise.
		/// </summary>
		internal long getOtherPlayerMax (Player player, bool withRoundBet = true)
		{
			long max = 0;
			for (int n = 0; n < playersArray.Length; n++) {
				if (player == playersArray [n]) {
					continue;
				}
				if (playersArray [n] != null
				    && playersArray [n].state == Player.STATE_PLAY
				    && playersArray [n].gameMoney > 0
				    && playersArray [n].getLastDecision () != Player.DecisionType.AllIn
				    && playersArray [n].getLastDecision () != Player.DecisionType.Fold) {
					max = Max (max, playersArray [n].gameMoney + (withRoundBet ? playersArray [n].roundBet : 0));
				}
			}
			return max;
		}

		private void shuffleCards (int count = 1)
		{
			ShuffleCards (count, pokerList);
		}

		internal static long Clamp (long value, long min, long max)
		{
			if (value < min) {
				value = min;
			}
			else if (value > max) {
				value = max;
			}
			return value;
		}

		internal static float Clamp (float value, float min, float max)
		{
			if (value < min) {
				value = min;
			}
			else if (value > max) {
				value = max;
			}
			return value;
		}

		internal static long Max (long value1, long value2)
		{
			return value1 < value2 ? value2 : value1;
		}

		internal static long Min (long value1, long value2)
		{
			return value1 > value2 ? value2 : value1;
		}

		#region Sub Classes

		/// <summary>
		/// The cards returned become the deck for hand number setCount and are dealt from index 0.
		/// </summary>
		public interface ICustomCards
		{
			Card[] CreateCustomCards (Core core, int setCount);
		}

		public interface IDebugger
		{
			void Log (string message);

			void Warning (string message);

			void Error (string message);
		}

		/// <summary>
		/// potList[round][pot] holds each round's pots, with index 0 the round's main pot and later
		/// entries side pots; parentIndex is the current round.
		/// </summary>
		private class Pot
		{
			private class PotPool
			{
				/// <summary>
				/// Used only when there is no sensitiveData.
				/// </summary>
				public long potMoney;
				public List<Player> relationPlayers;

				public PotPool ()
				{
					relationPlayers = new List<Player> ();
				}
			}

			/// <summary>
			/// Each pot is stored in sensitiveData under its own key made from round and pot index.
			/// </summary>
			private const string TAG_POT_MONEY = "THPPotMoney";
			private ISensitiveData sensitiveData;
			private List<List<PotPool>> potList;
			private int parentIndex;

			public Pot (ISensitiveData sensitiveData)
			{
				this.sensitiveData = sensitiveData;
				potList = new List<List<PotPool>> ();
				clear ();
			}

			/// <summary>
			/// Zeroes every stored amount before dropping the lists so that sensitiveData keys from
			/// the last hand read 0, then opens round 0.
			/// </summary>
			public void clear ()
			{
				for (int parent = 0; parent < potList.Count; parent++) {
					for (int child = 0; child < potList [parent].Count; child++) {
						setPotMoney (parent, child, 0);
					}
				}
				potList.Clear ();
				parentIndex = -1;
				nextRound ();
			}

			public long getTotal ()
			{
				long total = 0;
				for (int n = 0; n < potList.Count; n++) {
					for (int m = 0; m < potList [n].Count; m++) {
						total += getPotMoney (n, m);
					}
				}
				return total;
			}

			/// <summary>
			/// Rounds not yet opened report no pots.
			/// </summary>
			public int getPotCount (int roundIndex)
			{
				return roundIndex >= potList.Count ? 0 : potList [roundIndex].Count;
			}

			public long getPot (int roundIndex, int index)
			{
				return getPotMoney (roundIndex, index);
			}

			public void setPot (int roundIndex, int index, long value)
			{
				setPotMoney (roundIndex, index, value);
			}

			public Player[] getPotRelationPlayers (int roundIndex, int index)
			{
				return potList [roundIndex] [index].relationPlayers.ToArray ();
			}

			/// <summary>
			/// Adds to pot 0 of the round that is currently open.
			/// </summary>
			public void addToMainPot (long value)
			{
				setPotMoney (parentIndex, 0, getPotMoney (parentIndex, 0) + value);
			}

			/// <summary>
			/// Splits the round bets into pots by levels. Players are sorted by round bet, then
			/// each pass drops zero, out and folded entries, takes the smallest remaining bet as
			/// the level and collects it from everyone left. For example, bets of 50, 100 and 100
			/// give pot 0 150 from three players and pot 1 100 from two.
			/// </summary>
			public void countPot (Core core)
			{
				List<Player> players = new List<Player> ();
				for (int n = 0; n < core.playersArray.Length; n++) {
					if (core.playersArray [n] != null) {
						players.Add (core.playersArray [n]);
					}
				}
				for (int i = 0; i < players.Count - 1; i++) {
					for (int n = 0; n < players.Count - 1; n++) {
						if (players [n].roundBet > players [n + 1].roundBet) {
							Player swap = players [n];
							players [n] = players [n + 1];
							players [n + 1] = swap;
						}
					}
				}
				int potIndex = 0;
				while (true) {
					for (int n = 0; n < players.Count; n++) {
						// Folded bets go into the main pot here instead of into a level.
						if (players [n].roundBet == 0 || players [n].state != Player.STATE_PLAY || players [n].getLastDecision () == Player.DecisionType.Fold) {
							if (players [n].getLastDecision () == Player.DecisionType.Fold) {
								addToMainPot (players [n].roundBet);
								players [n].roundBet = 0;
							}
							players.RemoveAt (n);
							n--;
						}
					}
					if (players.Count == 0) {
						break;
					}
					long levelMoney = players [0].roundBet;
					long countedMoney = 0;
					for (int n = 0; n < players.Count; n++) {
						players [n].roundBet -= levelMoney;
						countedMoney += levelMoney;
					}
					if (potIndex >= potList [parentIndex].Count) {
						potList [parentIndex].Add (new PotPool ());
					}
					setPotMoney (parentIndex, potIndex, getPotMoney (parentIndex, potIndex) + countedMoney);
					for (int n = 0; n < players.Count; n++) {
						if (!potList [parentIndex] [potIndex].relationPlayers.Contains (players [n])) {
							potList [parentIndex] [potIndex].relationPlayers.Add (players [n]);
						}
					}
					potIndex++;
				}
			}

			/// <summary>
			/// Opens a new round whose main pot starts empty; parentIndex follows it.
			/// </summary>
			public void nextRound ()
			{
				parentIndex++;
				List<PotPool> parent = new List<PotPool> ();
				parent.Add (new PotPool ());
				potList.Add (parent);
			}

			/// <summary>
			/// Goes to sensitiveData when one is set, otherwise to the pot's own field.
			/// </summary>
			private void setPotMoney (int parent, int child, long value)
			{
				if (sensitiveData == null) {
					potList [parent] [child].potMoney = value;
				}
				else {
					sensitiveData.SetLong (getTag (parent, child), value);
				}
			}

			private long getPotMoney (int parent, int child)
			{
				return sensitiveData == null ? potList [parent] [child].potMoney : sensitiveData.GetLong (getTag (parent, child));
			}

			private string getTag (int parent, int child)
			{
				return TAG_POT_MONEY + "_" + parent + "_" + child;
			}
		}

		#endregion
	}
}
