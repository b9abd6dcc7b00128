using System;
using System.Collections.Generic;
using System.Linq;
using TexasHoldEmPoker;
using Xunit;
using DT = TexasHoldEmPoker.Player.DecisionType;

namespace Game.Tests
{
	/// <summary>The poker engine driven as the table drives it: the test plays GamePlay's part
	/// (rule, listener and deck in one object) and checks the books at every step.</summary>
	public class PokerTests
	{
		/// <summary>"As Th 2c" → cards; ranks 23456789TJQKA, suits s h d c.</summary>
		static Card[] Cards(string s) => s.Split(' ').Select(c => Card.Create("shdc".IndexOf(c[1]), "23456789TJQKA".IndexOf(c[0]))).ToArray();

		static Card.CardSet Hand(string s) => Card.CheckSet(Cards(s));

		class Store : ISensitiveData
		{
			readonly Dictionary<string, long> values = new Dictionary<string, long>();
			public long GetLong(string tag) => values.TryGetValue(tag, out long v) ? v : 0;
			public void SetLong(string tag, long value) => values[tag] = value;
		}

		/// <summary>A seat: a PlayerAI, a script of decisions, or check/call when neither answers.</summary>
		class Seat : Player.IBehaviour
		{
			public PlayerAI ai;
			public Queue<Player.Decision> script = new Queue<Player.Decision>();
			public Func<DT[], Core, Player.Decision> hook = (possible, core) => null;
			public int badCalls;

			public Player.Decision MakeDecision(DT[] possible, Core core, Player player)
			{
				Player.Decision d = hook(possible, core) ?? (ai != null ? ai.MakeDecision(possible, core, player)
					: script.Count > 0 ? script.Dequeue() : new Player.Decision(possible.Contains(DT.Check) ? DT.Check : DT.Call, 0));
				if (d != null && d.type == DT.Call && !possible.Contains(DT.Call)) badCalls++;
				return d;
			}
		}

		/// <summary>The table's part, as GamePlay does it: no-limit (max 0, min = big blind, raises
		/// unlimited) or fixed limit (one unit, doubled on rounds 3 and 4, 4 raises).</summary>
		class Table : ICoreRule, ICoreListener, Core.ICustomCards
		{
			public bool fixedLimit;
			public float rate;
			public long bigBlinds = 100;
			public Card[] top;
			public Core core;
			public List<Player> players = new List<Player>();
			public long total, taken, potBefore, betBefore;
			public int ended, round, raises;
			public bool inHand;
			readonly Dictionary<Player, long> before = new Dictionary<Player, long>();

			public Table Sit(int dealer, long[] money, params Seat[] seats)
			{
				core = Core.CreateCustomize(this, this, this, new Store());
				core.setDealer(dealer);
				for (int n = 0; n < seats.Length; n++) {
					Store store = new Store();
					store.SetLong("THPGameMoney", money[n]);  // chips are set through the player's store
					players.Add(Player.Create(seats[n], store));
					core.addPlayer(players[n], n);
				}
				total = money.Sum();
				return this;
			}

			public Table Play(int hands)
			{
				for (int n = 0; n < 1000000 && ended < hands && (inHand || players.Count(p => p.gameMoney > 0) >= 2); n++) {
					core.update();
				}
				Assert.False(inHand, "hand not finished");
				return this;
			}

			long Chips => players.Sum(p => p.gameMoney + p.roundBet) + core.getTotalPot() + taken;
			long Unit => round >= 3 ? bigBlinds * 2 : bigBlinds;

			public int GetPlayerMaxCount() => 6;
			public long GetBigBlinds() => bigBlinds;
			public long GetOneBetMax() => fixedLimit ? Unit : 0;
			public long GetOneBetMin() => fixedLimit ? Unit : bigBlinds;
			public int GetOneRoundRaiseMax() => fixedLimit ? 4 : Rules.RULE_INFINITE;
			public float GetCommision() => rate;

			public Card[] CreateCustomCards(Core c, int setCount) =>
				top == null ? Core.CreateStandardCards(3) : top.Concat(Core.CreateStandardCards(0).Where(x => !top.Contains(x))).ToArray();

			public void OnOneSetStart(Core c, int setCount)
			{
				inHand = true;
				Player sb = c.getSmallBlindsPlayer(), bb = c.getBigBlindsPlayer();
				Assert.NotSame(sb, bb);
				Assert.True(sb.roundBet == bigBlinds / 2 || sb.gameMoney == 0, "small blind posted");
				Assert.True(bb.roundBet == bigBlinds || bb.gameMoney == 0, "big blind posted");
				Assert.Equal(total, Chips);
			}

			public void OnRoundStart(Core c, int roundCount)
			{
				round = roundCount;
				raises = 0;
			}

			public void OnPlayerDecisionStart(Core c, Player player) => betBefore = players.Max(p => p.roundBet);

			public void OnPlayerDecisionEnd(Core c, Player player)
			{
				Assert.Equal(total, Chips);
				DT d = player.getLastDecision();
				if (fixedLimit && (d == DT.Bet || d == DT.Raise)) {
					Assert.Equal(betBefore + Unit, player.roundBet);
					Assert.True(++raises <= 4, "raises per round");
				}
			}

			public void OnRoundEnd(Core c, int roundCount)
			{
				potBefore = c.getTotalPot();
				foreach (Player p in players) before[p] = p.gameMoney;
			}

			public void OnOneSetEnd(Core c, int setCount)
			{
				inHand = false;
				ended++;
				long paid = c.getTotalPot(), take = potBefore - paid;
				Player[] winners = c.getAllPotsWinners().SelectMany(w => w).ToArray();
				Assert.NotEmpty(winners);
				Assert.InRange(take, 0, (long)(rate * potBefore) + winners.Length);
				taken += take;
				Assert.Equal(total, players.Sum(p => p.gameMoney) + taken);
				Assert.Equal(paid, players.Sum(p => p.gameMoney - before[p]));
				Assert.All(players.Where(p => p.gameMoney > before[p]), p => Assert.Contains(p, winners));
				Assert.All(players, p => Assert.Equal(0, p.roundBet));
			}
		}

		static Seat Script(params Player.Decision[] decisions) => new Seat { script = new Queue<Player.Decision>(decisions) };

		static Player.Decision D(DT type, long money = 0) => new Player.Decision(type, money);

		[Theory]
		[InlineData(false, 0f)]
		[InlineData(true, 0.5f)]
		public void HandsWithPlayerAIAtEverySeatPlayToTheEndWithChipsConserved(bool fixedLimit, float rate)
		{
			Seat[] seats = Enumerable.Range(0, 6).Select(n => new Seat { ai = new PlayerAI { isCheater = n % 2 == 1 } }).ToArray();
			Table t = new Table { fixedLimit = fixedLimit, rate = rate }.Sit(3, Enumerable.Repeat(3000L, 6).ToArray(), seats).Play(12);

			Assert.True(t.ended >= 3, "hands played: " + t.ended);
			Assert.Equal(0, seats.Sum(s => s.badCalls));
			if (rate == 0) Assert.Equal(0, t.taken);
		}

		[Fact]
		public void EveryHandTypeIsFoundAndRanksAboveTheOnesBelow()
		{
			string[] hands = {
				"2s 5h 7d 9c Jh Kd 3c", "2s 2h 7d 9c Jh Kd 4c", "2s 2h 7d 7c Jh Kd 4c", "2s 2h 2d 7c Jh Kd 4c",
				"3s 4h 5d 6c 7h Kd Jc", "2h 5h 7h 9h Jh Kd 3c", "2s 2h 2d 7c 7h Kd 4c", "2s 2h 2d 2c 7h Kd 4c",
				"3h 4h 5h 6h 7h Kd Jc", "Th Jh Qh Kh Ah 2d 3c",
			};
			for (int i = 0; i < hands.Length; i++) {
				Card.CardSet set = Hand(hands[i]);
				Assert.Equal(i, set.type);
				Assert.Equal(5, set.cards.Length);
				Assert.Equal(Card.CardSet.BOTH, set.Compare(Hand(hands[i])));
				for (int j = 0; j < i; j++) {
					Assert.Equal(0, set.Compare(Hand(hands[j])));
					Assert.Equal(Card.CardSet.FIRST, Hand(hands[j]).Compare(set));
				}
			}
			// Same type: the kicker, then the higher pair of two pairs decide.
			Assert.Equal(Card.CardSet.FIRST, Hand("2s 2h 7d 9c Jh Qd 4c").Compare(Hand("2s 2h 7d 9c Jh Kd 4c")));
			Assert.Equal(0, Hand("Ks Kh 3d 3c Jh Qd 4c").Compare(Hand("8s 8h Qd Qc Jh Kd 4c")));
		}

		[Fact]
		public void TheWheelIsTheLowestStraightAndASixMakesItSixHigh()
		{
			Card.CardSet wheel = Hand("As 2h 3d 4c 5h 9d Jc"), six = Hand("2s 3h 4d 5c 6h 9d Jc"), aceToSix = Hand("As 2h 3d 4c 5h 6d Jc");
			Assert.Equal(Card.SET_STRAIGHT, wheel.type);
			Assert.Equal(Card.CardSet.FIRST, wheel.Compare(six));
			Assert.Equal(Card.SET_STRAIGHT, aceToSix.type);
			Assert.Equal(Card.NUM_6, aceToSix.cards[4].number);
			Assert.Equal(Card.CardSet.BOTH, aceToSix.Compare(six));
			Assert.Equal(0, aceToSix.Compare(wheel));

			Card.CardSet steelWheel = Hand("Ah 2h 3h 4h 5h 9d Jc"), flushToSix = Hand("Ah 2h 3h 4h 5h 6h Jc");
			Assert.Equal(Card.SET_STRAIGHT_FLUSH, steelWheel.type);
			Assert.Equal(Card.SET_STRAIGHT_FLUSH, flushToSix.type);
			Assert.Equal(Card.NUM_6, flushToSix.cards[4].number);
			Assert.Equal(0, flushToSix.Compare(steelWheel));
			// A 6 of another suit leaves the steel wheel, which still beats any straight.
			Assert.Equal(Card.SET_STRAIGHT_FLUSH, Hand("Ah 2h 3h 4h 5h 6d Jc").type);
		}

		[Fact]
		public void ATiedPotIsSplitAndTheOddChipGoesToTheFirstWinnerAfterTheDealer()
		{
			// Dealer seat 0; the small blind (seat 1) folds its 5, so seats 0 and 2 split 25 on a
			// royal flush board. Seat 2 sits first after the dealer and gets the odd chip.
			Table t = new Table { bigBlinds = 10, top = Cards("2c 3d 4c 5d 6c 7d Ts Js Qs Ks As") }
				.Sit(0, new long[] { 1000, 1000, 1000 }, Script(D(DT.Call)), Script(D(DT.Fold)), Script()).Play(1);

			Assert.Equal(new long[] { 1002, 995, 1003 }, t.players.Select(p => p.gameMoney));
			Assert.Equal(new[] { t.players[2], t.players[0] }, t.core.getAllPotsWinners()[0]);
		}

		[Fact]
		public void AShortAllInWinsTheMainPotAndTheSidePotGoesToTheBestOfTheRestLessCommission()
		{
			// Dealer seat 2 calls, seat 0 (300 chips) goes all-in, seat 1 raises 200 and seat 2
			// calls: main pot 900 for seats 0-2, side pot 400 for seats 1-2. Aces beat kings beat queens.
			Table t = new Table { rate = 0.25f, top = Cards("As Ah Ks Kh Qs Qh 2c 7d 9h 3s 8c") }
				.Sit(2, new long[] { 300, 1000, 1000 }, Script(D(DT.AllIn)), Script(D(DT.Raise, 200)), Script(D(DT.Call), D(DT.Call))).Play(1);

			// Commission is taken only on the part above each winner's own share:
			// main 300 + 600 * 0.75, side 200 + 200 * 0.75.
			Assert.Equal(new long[] { 750, 500 + 350, 500 }, t.players.Select(p => p.gameMoney));
			Assert.Equal(200, t.taken);
			Assert.Equal(new[] { 750L, 350 }, t.core.getAllPots().Take(2));
			Player[][] winners = t.core.getAllPotsWinners();
			Assert.Same(t.players[0], winners[0].Single());
			Assert.Same(t.players[1], winners[1].Single());
		}

		[Fact]
		public void BlindsThatPutBothSeatsAllInRunTheHandOutToTheShowdown()
		{
			// Heads-up at blinds 50/100: the small blind (seat 0, 40 chips) and the big blind (seat 1,
			// 70 chips) are both all-in, so no seat is left to act. Main pot 80, side pot 30.
			Table t = new Table { top = Cards("As Ah Ks Kh 2c 7d 9h 3s 8c") }
				.Sit(1, new long[] { 40, 70 }, Script(), Script()).Play(1);

			Assert.Equal(5, t.core.getBoardCardCount());
			Assert.Equal(new long[] { 80, 30 }, t.players.Select(p => p.gameMoney));
		}

		[Fact]
		public void ASeatThatOwesTheBetAfterBlindsThatPutTheOthersAllInIsAsked()
		{
			// Dealer seat 2 (5000 chips); seats 0 (40) and 1 (70) are all-in on the blinds 50/100.
			// Seat 2 is asked, calls 70 and wins both pots with aces.
			Seat c = Script(D(DT.Call));
			Table t = new Table { top = Cards("Qs Qh Ks Kh As Ah 2c 7d 9h 3s 8c") }
				.Sit(2, new long[] { 40, 70, 5000 }, Script(), Script(), c).Play(1);

			Assert.Empty(c.script);
			Assert.Equal(new long[] { 0, 0, 5110 }, t.players.Select(p => p.gameMoney));
		}

		/// <summary>Seat 0 holds quad sevens (7c 4d on 7s 7h 7d 2c 3h), which no unseen card can
		/// beat; the others check or call. At the river, with nothing bet, its PlayerAI answers 40
		/// times.</summary>
		static List<DT> RiverAnswers(float personality, out DT[] offered)
		{
			PlayerAI ai = new PlayerAI { personality = personality };
			List<DT> answers = new List<DT>();
			DT[] seen = null;
			Seat me = new Seat { hook = (possible, core) => {
				if (core.getRoundCount() < 4) return null;
				seen = possible;
				for (int n = 0; n < 40; n++) answers.Add(ai.MakeDecision(possible, core, core.getPlayerInPlay(0)).type);
				return D(DT.Check);
			} };
			Seat[] seats = new[] { me }.Concat(Enumerable.Range(0, 5).Select(n => new Seat())).ToArray();
			new Table { top = Cards("7c 4d Ks Kh Qs Qh Js Jh 9s 9h 8s 8h 7s 7h 7d 2c 3h") }.Sit(5, Enumerable.Repeat(2000L, 6).ToArray(), seats).Play(1);
			offered = seen;
			return answers;
		}

		[Fact]
		public void TheAIsSimulatedDeckLeavesOutTheCardsInPlay()
		{
			// With the cards in play left out the simulated win rate is exactly 1, so a bold AI
			// (personality 1) always bets; copies of the sevens in the deck would make it check.
			List<DT> answers = RiverAnswers(1f, out DT[] offered);
			Assert.All(answers, a => Assert.Contains(a, new[] { DT.Bet, DT.AllIn }));
		}

		[Fact]
		public void TheAIChecksInsteadOfCallingWhenNothingIsBet()
		{
			// The core rejects an answer outside the offered ones and asks again every update.
			List<DT> answers = RiverAnswers(0f, out DT[] offered);
			Assert.DoesNotContain(DT.Call, offered);
			Assert.All(answers, a => Assert.Contains(a, offered));
			Assert.Contains(DT.Check, answers);
		}

		[Fact]
		public void TheAIsRaiseFacingABetIsSizedOnTheChipsLeftAfterTheCall()
		{
			// Seat 0 (dealer, the quad sevens above, 1000 chips left) faces a 400 bet at the river:
			// 600 are left after the call, so a bold AI's raises reach 200 and more before all-in.
			PlayerAI ai = new PlayerAI { personality = 1f };
			List<Player.Decision> answers = new List<Player.Decision>();
			Seat me = new Seat { hook = (possible, core) => {
				if (core.getRoundCount() < 4) return null;
				for (int n = 0; n < 40; n++) answers.Add(ai.MakeDecision(possible, core, core.getPlayerInPlay(0)));
				return D(DT.Fold);
			} };
			Seat bettor = new Seat { hook = (possible, core) => core.getRoundCount() == 4 && possible.Contains(DT.Bet) ? D(DT.Bet, 400) : null };
			Seat[] seats = new[] { me, bettor }.Concat(Enumerable.Range(0, 4).Select(n => new Seat())).ToArray();
			new Table { top = Cards("7c 4d Ks Kh Qs Qh Js Jh 9s 9h 8s 8h 7s 7h 7d 2c 3h") }.Sit(0, Enumerable.Repeat(1100L, 6).ToArray(), seats).Play(1);

			Assert.Contains(answers, a => a.type == DT.Raise && a.money >= 200);
		}
	}
}
