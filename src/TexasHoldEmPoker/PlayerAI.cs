/*
 * Implements the computer player's decision behaviour, turning the table state in Core into a
 * Player.Decision. MakeDecision returns null while the player holds no cards, then hands off to
 * one of two paths. The normal path estimates a win rate by replaying the hand `calculate` times
 * with random unseen cards (simulateGame), blends it with personality, and passes it through a
 * chain of random gates: fold, all-in, call or check, and finally raise sizing that grows until
 * calculateProfit drops to the profit threshold. The isCheater path reads every playing hand and
 * the next cards in core.pokerList to judge the outcome. callAdditionCount carries state from one
 * decision to the next.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace TexasHoldEmPoker
{
    /// <summary>
    /// 电脑的一种AI，电脑的实现与此类完全解耦
    /// </summary>
    public class PlayerAI : Player.IBehaviour
    {
		/////////////配置项
		/// <summary>
		///  1.0 - 保守型 0.0 - 冒险型（随机行为）
		/// </summary>
		public float personality = 0.5f;

		/// <summary>
		/// 临界利益（一般是0.8）
		/// </summary>
		public float profit = 0.8f;

		/// <summary>
		/// 计算模拟数量
		/// </summary>
		public int calculate = 100;

		/// <summary>
		/// 追加跟注概率
		/// </summary>
		public float callAddition = 0f;

		/// <summary>
		/// 大比例下注后一定弃牌（官方是1.0f）
		/// </summary>
		public float betRateTofold = 0.2f;

		/// <summary>
		/// 是否作弊（未开放）
		/// </summary>
		public bool isCheater = false;

		/// <summary>
		/// 作弊预算（现金池的比例）
		/// </summary>
		public float budgetRate = 0.2f;

		/// <summary>
		/// 赢牌的下界
		/// </summary>
		public float winBoundary = 0.5f;

		/// <summary>
		/// 输牌的上界
		/// </summary>
		public float loseBoundary = 0.3f;

		/// <summary>
		/// 操作失控概率
		/// </summary>
		public float uncertainty = 0.5f;

		/// <summary>
		/// Grows by callAddition each time the normal path returns Raise. It lowers the raise
		/// chance at the call gate: with callAddition 0.1, two raises take 20 points off that
		/// threshold.
		/// </summary>
		private float callAdditionCount;

        public Player.Decision MakeDecision(Player.DecisionType[] possibleDecisions, 
                                          Core core, 
                                          Player player)
        {
            // With no hand dealt there is nothing to judge; askDecision then returns null as well.
            if (player.handCards[0] == null)
                return null;
			if (isCheater)
				return makeDecisionCheat(possibleDecisions, core, player);
			return makeDecisionNormally(possibleDecisions, core, player);
        }

		private Player.Decision makeDecisionCheat(Player.DecisionType[] possibleDecisions,
		                                          Core core,
		                                          Player player)
		{
			// Playing seats keep their playersArray order, so the index found below points at this
			// player's own seven-card array.
			List<Player> playerList = new List<Player>();
			for (int i = 0; i < core.playersArray.Length; i++)
			{
				if (core.isPlayerCouldPlay(core.playersArray[i]))
				{
					playerList.Add(core.playersArray[i]);
				}
			}
			
			int playerIndex = -1;
			Card[][] cardSet = new Card[playerList.Count][];
			for (int i = 0; i < playerList.Count; i++)
			{
				if (playerList[i] == player)
					playerIndex = i;
				cardSet[i] = new Card[7];
				cardSet[i][0] = playerList[i].handCards[0];
				cardSet[i][1] = playerList[i].handCards[1];
			}
			
			// The board is completed with the first cards of core.pokerList. After the flop (3
			// board cards), pokerList[0] and pokerList[1] fill slots 3 and 4.
			Card[] curCards = new Card[5];
			for (int i = 0; i < core.boardList.Count; i++)
				curCards[i] = core.boardList[i];
			for (int i = 0; i < curCards.Length - core.boardList.Count; i++)
				curCards[core.boardList.Count + i] = core.pokerList[i];
			
			List<Card.CardSet> resultSet = new List<Card.CardSet>();
			for (int i = 0; i < playerList.Count; i++)
			{
				for (int j = 0; j < curCards.Length; j++)
					cardSet[i][2 + j] = curCards[j];
				resultSet.Add(Card.CheckSet(cardSet[i]));
			}
			
			bool isWin = true;
			for (int i = 0; i < resultSet.Count; i++)
			{
				if (i == playerIndex)
					continue;
				int compare = resultSet[playerIndex].Compare(resultSet[i]);
				// FIRST (the other hand wins) counts as losing to that player; ties count as a win.
				if (compare == Card.CardSet.FIRST)
				{
					isWin = false;
					break;
				}
			}
			
			// Example: gameMoney 1000 with budgetRate 0.2 gives budget 200, winBound 100 and
			// loseBound 60.
			long budget = (long)(this.budgetRate * player.gameMoney);
			long winBound = (long)(this.winBoundary * budget);
			long loseBound = (long)(this.loseBoundary * budget);
			long money;
			if (isWin)
				money = Core.RandomLong(winBound, budget);
			else
				money = Core.RandomLong(0, winBound);
			
			// With a chance of about uncertainty, the amount is pushed by up to one budget either
			// way and floored at zero.
			if (Core.Random(0, 100) < this.uncertainty * 100)
			{
				money += Core.RandomLong(-budget, budget);
				if (money < 0)
					money = 0;
			}
			
			if (money <= loseBound)
			{
				if (Player.containsDecision(Player.DecisionType.Check, possibleDecisions))
					return new Player.Decision(Player.DecisionType.Check, 0);
				else
					return new Player.Decision(Player.DecisionType.Fold, 0);
			}
			else if (money <= core.currentBet)
			{
				// Relational operators bind before ^, so the negated part holds when the
				// uncertainty roll equals isWin. Otherwise, unless money is over a third of
				// currentBet, control falls through to the check or bet choice below.
				if (money * 3 > core.currentBet
					|| !(Core.Random(0, 100) < this.uncertainty * 100 ^ isWin))
				{
					if (Player.containsDecision(Player.DecisionType.Call, possibleDecisions))
						return new Player.Decision(Player.DecisionType.Call, 0);
					else if (Player.containsDecision(Player.DecisionType.Check, possibleDecisions))
						return new Player.Decision(Player.DecisionType.Check, 0);
					else
						return new Player.Decision(Player.DecisionType.Fold, 0);
				}
			}
			
			if (Player.containsDecision(Player.DecisionType.Check, possibleDecisions) && Core.Random(0, 100) < 50)
			{
				return new Player.Decision(Player.DecisionType.Check, 0);
			}
			else if (Player.containsDecision(Player.DecisionType.Bet, possibleDecisions))
			{
				return new Player.Decision(Player.DecisionType.Bet, money);
			}
			else if (Player.containsDecision(Player.DecisionType.Raise, possibleDecisions))
			{
				return new Player.Decision(Player.DecisionType.Raise, money);
			}
			else
				return new Player.Decision(Player.DecisionType.AllIn, 0);
		}
		
		private Player.Decision makeDecisionNormally(Player.DecisionType[] possibleDecisions,
		                                             Core core,
		                                             Player player)
		{
			List<Player> playerList = new List<Player>();
			for (int i = 0; i < core.playersArray.Length; i++)
			{
				if (core.isPlayerCouldPlay(core.playersArray[i]))
				{
					playerList.Add(core.playersArray[i]);
				}
			}
			
			// The arrays are reused by every simulation; simulateGame overwrites each slot on
			// every run.
			Card[][] cardSet = new Card[playerList.Count][];
			for (int i = 0; i < cardSet.Length; i++)
				cardSet[i] = new Card[7];
			
			int winTime = 0;
			for (int i = 0; i < this.calculate; i++)
			{
				if (simulateGame(core, playerList, player, cardSet))
					winTime++;
			}
			
			// Fraction of simulated wins; 37 wins in 100 runs gives 0.37.
			float winRate = (float)winTime / this.calculate;
			this.personality = Core.Clamp(personality, 0f, 1f);
			
			float cardRate;
			// The card weight grows as the board fills: preflop 0.3, flop 0.7, turn 0.8, river
			// 0.9, with personality taking the rest. Example on the flop: winRate 0.4 and
			// personality 0.5 give 0.28 + 0.15 = 0.43.
			if (core.boardList.Count == 0)
				cardRate = winRate * 0.3f + this.personality * 0.7f;
			else if (core.boardList.Count == 3)
				cardRate = winRate * 0.7f + this.personality * 0.3f;
			else if (core.boardList.Count == 4)
				cardRate = winRate * 0.8f + this.personality * 0.2f;
			else
				cardRate = winRate * 0.9f + this.personality * 0.1f;
			
			if (Core.Random(0, 100) >= cardRate * 100)
			{
				if (core.currentBet <= 0)
					return new Player.Decision(Player.DecisionType.Check, 0);
				
				// Chips already committed this round make folding less likely. roundBet 100 with
				// gameMoney 300 gives 0.75, so the fold test is skipped about a quarter of the
				// time; with roundBet 0 it always runs.
				float callAmount = Core.Clamp(0.5f + (float)((double)player.roundBet / (player.gameMoney + player.roundBet)), 0, 1f);
				if (!(player.roundBet > 0 && Core.Random(0, 100) < (1 - callAmount) * 100))
				{
					// Finds the opponent with the largest roundBet (on ties the later seat wins,
					// because of >=) and folds unless the roll falls under that opponent's deceive
					// level.
					float maxDec = 0;
					long maxUsed = 0;
					for (int i = 0; i < core.playersArray.Length; i++)
					{
						if (core.playersArray[i] == null || core.playersArray[i] == player)
							continue;
						
						if (core.playersArray[i].roundBet >= maxUsed)
						{
							maxUsed = core.playersArray[i].roundBet;
							maxDec = core.playersArray[i].deceive;
						}
					}
					
					if (Core.Random(0, 100) >= maxDec * 100)
						return new Player.Decision(Player.DecisionType.Fold, 0);
				}
			}
			
			// Chips needed to match the current bet.
			long defMoney = core.currentBet - player.roundBet;
			if (player.gameMoney <= defMoney)
			{
				if (Core.Random(0, 100) < (winRate * 0.5f + this.personality * 0.5f) * 100)
					return new Player.Decision(Player.DecisionType.AllIn, player.gameMoney);
				else
					return new Player.Decision(Player.DecisionType.Fold, 0);
			}
			
			// Example: defMoney 60 of gameMoney 200 is 0.3, at or above the default 0.2, so the
			// player folds unless the roll falls under the blended rate.
			if ((double)defMoney / player.gameMoney >= this.betRateTofold 
				&& Core.Random(0, 100) >= (winRate * 0.7f + this.personality * 0.3f) * 100)
				return new Player.Decision(Player.DecisionType.Fold, 0);
			
			long oneBetMin = core.getRule().GetOneBetMin();
			// Chips left over after calling, the most a raise can add.
			long maxMoneyBet = player.gameMoney - defMoney;
			
			// When only one minimum bet or less would remain, raising is pointless: the player
			// goes all-in with chance personality, otherwise checks or calls.
			if (maxMoneyBet <= oneBetMin)
			{
				if (Core.Random(0, 100) < this.personality * 100)
					return new Player.Decision(Player.DecisionType.AllIn, player.gameMoney);
				else if (core.currentBet <= 0)
					return new Player.Decision(Player.DecisionType.Check, 0);
				else
					return new Player.Decision(Player.DecisionType.Call, 0);
			}
			
			if (Core.Random(0, 100) >= (winRate * 0.5f + this.personality * 0.5f) * 100 - this.callAdditionCount * 100)
			{
				return new Player.Decision(core.currentBet <= 0 ? Player.DecisionType.Check : Player.DecisionType.Call, 0);
			}
			
			// Raise sizing adds one oneBetMin per step with about 20% noise, floored at defMoney +
			// oneBetMin. Example: defMoney 20 and oneBetMin 10 give about 30 at step 1 and about
			// 40 at step 2. When refer is below cycles (4), the loop stops after refer steps;
			// otherwise only the profit test or the stack ends it.
			int min = 1;
			int refer = Core.Random(min, min + 4);
			int cycles = min + 3;
			long money = floating(defMoney + oneBetMin * min);
			while (true)
			{
				if (money < defMoney + oneBetMin)
					money = defMoney + oneBetMin;
				if (money - defMoney >= maxMoneyBet)
				{
					// The raise would take the whole stack, so the full gameMoney is used instead.
					money = player.gameMoney;
					break;
				}
				
				// The local profit shadows the field, and the test below compares it with
				// this.profit.
				float profit = calculateProfit(core, winRate, money, playerList);
				if (profit <= this.profit || (refer < cycles && min >= refer))
					break;
				
				min++;
				money = floating(defMoney + oneBetMin * min);
			}
			
			if (money <= defMoney)
			{
				if (core.currentBet <= 0)
					return new Player.Decision(Player.DecisionType.Check, 0);
				else
					return new Player.Decision(Player.DecisionType.Call, 0);
			}
			else if (money - defMoney >= maxMoneyBet)
			{
				return new Player.Decision(Player.DecisionType.AllIn, player.gameMoney);
			}
			
			if (core.currentBet <= 0)
			{
				// Bet and Raise carry only the amount above the call; askDecision clamps it to the
				// rule's limits and may turn it into AllIn.
				return new Player.Decision(Player.DecisionType.Bet, money - defMoney);
			}
			
			callAdditionCount += this.callAddition;
			return new Player.Decision(Player.DecisionType.Raise, money - defMoney);
		}
		
		/// <summary>
		/// 蒙特卡洛概率预测
		/// </summary>
		private bool simulateGame(Core core, 
		                          List<Player> playerList,
		                          Player player, 
		                          Card[][] simulateCards)
		{
			// A fresh deck minus this player's cards and the board; i-- keeps the loop on the
			// element that slides into the removed slot.
			List<Card> restCards = new List<Card>(Core.CreateStandardCards(0));
			for (int i = 0; i < restCards.Count; i++)
			{
				// Cards are matched with Equals (same suit and number), since the deck holds new
				// instances of the cards in play.
				if (restCards[i].Equals(player.handCards[0]) || restCards[i].Equals(player.handCards[1]))
				{
					restCards.RemoveAt(i);
					i--;
					continue;
				}
				for (int j = 0; j < core.boardList.Count; j++)
				{
					if (restCards[i].Equals(core.boardList[j]))
					{
						restCards.RemoveAt(i);
						i--;
						break;
					}
				}
			}
			
			// Opponents' real cards are unknown here, so each gets two random cards from the
			// shuffled rest; the board is then completed from what remains.
			Core.ShuffleCards(3, restCards);
			for (int i = 0; i < playerList.Count; i++)
			{
				if (playerList[i] == player)
				{
					simulateCards[i][0] = playerList[i].handCards[0];
					simulateCards[i][1] = playerList[i].handCards[1];
				}
				else
				{
					simulateCards[i][0] = restCards[0];
					restCards.RemoveAt(0);
					simulateCards[i][1] = restCards[0];
					restCards.RemoveAt(0);
				}
			}
			
			Card[] curCards = new Card[5];
			for (int i = 0; i < curCards.Length; i++)
			{
				if (i < core.boardList.Count)
					curCards[i] = core.boardList[i];
				else
				{
					curCards[i] = restCards[0];
					restCards.RemoveAt(0);
				}
			}
			
			List<Card.CardSet> resultSet = new List<Card.CardSet>();
			for (int i = 0; i < playerList.Count; i++)
			{
				for (int j = 0; j < curCards.Length; j++)
					simulateCards[i][2 + j] = curCards[j];
				resultSet.Add(Card.CheckSet(simulateCards[i]));
			}
			
			int winIndex = -1;
			Card.CardSet maxSet = null;
			for (int i = 0; i < resultSet.Count; i++)
			{
				if (maxSet == null)
				{
					maxSet = resultSet[i];
					winIndex = i;
				}
				else
				{
					int compare = resultSet[i].Compare(maxSet);
					// A result of 0 makes the new hand the leader; BOTH (a tie) does so only for
					// this player, so ties go to this player.
					if (compare == 0 ||
						compare == Card.CardSet.BOTH && playerList[i] == player)
					{
						maxSet = resultSet[i];
						winIndex = i;
					}
				}
			}
			
			// A win means this player's hand ends as the leader, and ties count for this player.
			if (winIndex != -1 && playerList[winIndex] == player)
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// 蒙特卡洛金钱预测
		/// </summary>
		private static float calculateProfit(Core core, 
		                                     float winRate, 
		                                     long bet, 
		                                     List<Player> playerList)
		{
			// Pot plus the chips in front of every playing player this round.
			long totalMoney = core.getTotalPot();
			for (int i = 0; i < playerList.Count; i++)
				totalMoney += playerList[i].roundBet;
			// The two divisions by bet cancel, so the ratio is w(T + b) / (wT + b), which falls
			// from near 1 toward w as b grows. Example: w 0.5, T 100: b 20 gives 60/70 ≈ 0.86,
			// still over 0.8; b 100 gives 100/150 ≈ 0.67, which stops the raise loop.
			double mulMoney = (double)(winRate * (totalMoney + bet)) / bet;
			mulMoney /= (double)(winRate * totalMoney + bet) / bet;
			return (float)mulMoney;
		}
		
		/// <summary>
		/// 赌金金额波动
		/// </summary>
		/// <returns>The money.</returns>
		/// <param name="money">Money.</param>
		private static long floating(long money)
		{
			// Shifts the amount by the random percentage, truncated toward zero; 100 ends up
			// roughly between 80 and 120.
			return money + (long)(money * (Core.Random(-20, 20) / 100.0));
		}
    }
}
