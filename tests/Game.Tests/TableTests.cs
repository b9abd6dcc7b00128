using System;
using System.Collections.Generic;
using TexasHoldEmPoker;
using UnityEngine;
using Xunit;
using DecisionType = TexasHoldEmPoker.Player.DecisionType;

namespace Game.Tests
{
	/// <summary>The table's own classes: a computer seat, texts and money labels, chip piles, cards, taps.</summary>
	public class TableTests : Scene
	{
		static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		static ChipAnimation MakePile(string name, Transform parent = null)
		{
			return Make<ChipAnimation>(name, c => {
				c.chipTextObj = Child(c.gameObject, "Text", typeof(TextMesh));
				c.chipObj = Child(c.gameObject, "Chip", typeof(tk2dSprite));
			}, parent);
		}

		static ComputerPlayer MakeSeat(string name)
		{
			ChipAnimation pile = MakePile(name + "Chips");
			return Make<ComputerPlayer>(name, c => {
				GameObject go = c.gameObject;
				Child(go, "Head", typeof(tk2dSprite));
				c.nameTextObj = Child(go, "Name", typeof(TextMesh));
				c.moneyTextObj = Child(go, "Money", typeof(TextMesh));
				c.betActionObj = Child(go, "Bubble", typeof(tk2dSprite));
				c.betActionTextObj = Child(c.betActionObj, "Text", typeof(TextMesh));
				c.resultObj = Child(go, "Result");
				c.winEffectParticle = Child(go, "Win", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
				c.waitingObj = Child(go, "Waiting", typeof(tk2dSprite));
				c.handBGCardObjs = new[] { Child(go, "Back1", typeof(tk2dSprite)), Child(go, "Back2", typeof(tk2dSprite)) };
				c.chipAnimation = pile;
			});
		}

		class Purse : ISensitiveData
		{
			readonly Dictionary<string, long> values = new Dictionary<string, long>();
			public Purse(long money) { values["THPGameMoney"] = money; }
			public long GetLong(string tag) { return values.TryGetValue(tag, out long v) ? v : 0L; }
			public void SetLong(string tag, long value) { values[tag] = value; }
		}

		class Rules : ICoreRule, ICoreListener
		{
			public readonly List<TexasHoldEmPoker.Player> decided = new List<TexasHoldEmPoker.Player>();
			public int GetPlayerMaxCount() { return 4; }
			public long GetBigBlinds() { return 100; }
			public long GetOneBetMax() { return -1; }
			public long GetOneBetMin() { return 100; }
			public int GetOneRoundRaiseMax() { return -1; }
			public float GetCommision() { return 0f; }
			public void OnOneSetStart(Core core, int setCount) { }
			public void OnOneSetEnd(Core core, int setCount) { }
			public void OnRoundStart(Core core, int roundCount) { }
			public void OnRoundEnd(Core core, int roundCount) { }
			public void OnPlayerDecisionStart(Core core, TexasHoldEmPoker.Player player) { }
			// As GamePlay does: the seat counts its money and chips and shows its action.
			public void OnPlayerDecisionEnd(Core core, TexasHoldEmPoker.Player player)
			{
				ComputerPlayer comp = (ComputerPlayer)player.behaviour;
				comp.tweenInfo(player, 0.5f, Vector3.zero);
				comp.updateBetAction(player, false);
				decided.Add(player);
			}
		}

		[Fact]
		public void ComputerSeatInAHandDecidesAndShowsItsActionAndMoney()
		{
			GameSystem.Sys().language = "EN_US";
			Rules rules = new Rules();
			Core core = Core.CreateStandard(rules, rules);
			ComputerPlayer[] seats = { MakeSeat("Seat1"), MakeSeat("Seat2") };
			for (int i = 0; i < seats.Length; i++)
			{
				// The stack is handed in through the player's store of sensitive numbers.
				TexasHoldEmPoker.Player player = TexasHoldEmPoker.Player.Create(seats[i], new Purse(10000));
				seats[i].targetPlayer = player;
				seats[i].updateInfo(player);
				core.addPlayer(player, i + 1);
			}
			Assert.Equal(10000, GameSystem.GetMoneyText(seats[0].moneyTextObj));

			for (int frame = 0; frame < 300 && rules.decided.Count == 0; frame++)
			{
				core.update();
				EngineLoop.Tick(0.05f);
			}
			Assert.NotEmpty(rules.decided);
			TexasHoldEmPoker.Player decided = rules.decided[0];
			ComputerPlayer seat = (ComputerPlayer)decided.behaviour;
			EngineLoop.Run(1f, 0.05f);

			DecisionType decision = decided.getLastDecision();
			Assert.NotEqual(DecisionType.None, decision);
			Assert.Equal(GameSystem.GetDecisionName(decision), seat.betActionTextObj.GetComponent<TextMesh>().text);
			// A fold closes the bubble and dims the head; any other action leaves it open.
			Assert.Equal(decision != DecisionType.Fold, seat.betActionObj.activeSelf);
			Assert.Equal(decided.gameMoney, GameSystem.GetMoneyText(seat.moneyTextObj));
			Assert.Equal(decided.roundBet, GameSystem.GetMoneyText(seat.chipAnimation.chipTextObj));
			Assert.Empty(errors);
		}

		[Fact]
		public void MoneyLabelsReadBackExactlyAndNamesComeInBothLanguages()
		{
			GameObject label = new GameObject("Label", typeof(TextMesh));
			foreach (long money in new[] { 0L, 7L, 1234567L, -50000L, long.MaxValue })
			{
				GameSystem.SetMoneyText(label, money, false);
				Assert.Equal(money, GameSystem.GetMoneyText(label));
			}
			Assert.Equal("1,234,567", GameSystem.GetMoneyTextFormat(1234567));

			// A counted label ends on its exact amount, however large.
			CocosAction.RunAction(label, GameSystem.TweenMoneyText(1f, label, 0, 987654321012L));
			EngineLoop.Run(1.1f);
			Assert.Equal(987654321012L, GameSystem.GetMoneyText(label));

			GameSystem.Sys().language = "EN_US";
			Assert.Equal("All In", GameSystem.GetDecisionName(DecisionType.AllIn));
			GameSystem.SetCardSetText(label, Card.SET_FULL_HOUSE);
			Assert.Equal("Full House", label.GetComponent<TextMesh>().text);
			GameSystem.Sys().language = "ZH_TW";
			Assert.Equal("棄牌", GameSystem.GetDecisionName(DecisionType.Fold));
			GameSystem.SetCardSetText(label, Card.SET_ROYAL_STRAIGHT_FLUSH);
			Assert.Equal("皇家同花順", label.GetComponent<TextMesh>().text);

			// Every decision and hand has a name in both languages.
			foreach (string language in new[] { "EN_US", "ZH_TW" })
			{
				GameSystem.Sys().language = language;
				foreach (DecisionType d in Enum.GetValues(typeof(DecisionType)))
					Assert.DoesNotContain("TEXT_", GameSystem.GetDecisionName(d));
				for (int type = Card.SET_HIGH; type < Card.SET_COUNT; type++)
					Assert.DoesNotContain("TEXT_", GameSystem.GetText("TEXT_CARD_SET_" + type));
			}
			GameSystem.Sys().language = "EN_US";
		}

		[Fact]
		public void ChipsCountDownToTheirValueAndFlyToEachPoint()
		{
			ChipAnimation pile = MakePile("Pot");
			pile.updateChip(5000);
			Vector3[] winners = { new Vector3(10f, 0f, 0f), new Vector3(-10f, 0f, 0f) };
			pile.tweenChip(1f, 5000, 1200, winners);
			EngineLoop.Run(0.5f);
			Assert.Equal(4, pile.transform.childCount);
			Transform flying = pile.transform.GetChild(2);
			Assert.InRange(flying.position.x, 1f, 9.99f);
			long halfway = GameSystem.GetMoneyText(pile.chipTextObj);
			Assert.InRange(halfway, 1201L, 4999L);

			EngineLoop.Run(0.6f);
			Assert.Equal(1200, GameSystem.GetMoneyText(pile.chipTextObj));
			Assert.Equal(2, pile.transform.childCount);

			// Counting up flies nothing; an empty pile hides its chips and label.
			pile.tweenChip(0.5f, 1200, 3000, winners);
			EngineLoop.Run(0.6f);
			Assert.Equal(2, pile.transform.childCount);
			Assert.Equal(3000, GameSystem.GetMoneyText(pile.chipTextObj));
			pile.tweenChip(0.5f, 3000, 0);
			EngineLoop.Run(0.6f);
			Assert.False(pile.chipTextObj.activeSelf || pile.chipObj.activeSelf);
			Assert.Empty(errors);
		}

		[Fact]
		public void CardShowsTheCardItIsGivenEvenBeforeItWakes()
		{
			GameObject go = new GameObject("Card", typeof(tk2dSprite));
			go.SetActive(false);
			PokerCard card = go.AddComponent<PokerCard>();
			card.setCard(Card.Create(Card.HEART, Card.NUM_10));
			Assert.Equal("Heart-10", go.GetComponent<tk2dSprite>().spriteName);
			card.setCard(Card.Create(Card.SPADE, Card.NUM_A));
			Assert.Equal("Spade-A", go.GetComponent<tk2dSprite>().spriteName);
		}

		[Fact]
		public void ObserverTurnsWithADragOnlyWhileControlledAndShakesBack()
		{
			ObserverController observer = Make<ObserverController>("Observer");
			Drag(observer);
			Assert.Equal(0f, observer.transform.localEulerAngles.y, 3);
			observer.setControllerUpdate(true);
			Drag(observer);
			Assert.Equal(observer.maxAngle, observer.transform.localEulerAngles.y, 3);

			observer.shake();
			EngineLoop.Tick(0.05f);
			Assert.NotEqual(Vector3.zero, observer.transform.localPosition);
			EngineLoop.Run(observer.shakeDuration);
			Assert.Equal(Vector3.zero, observer.transform.localPosition);
		}

		static void Drag(ObserverController observer)
		{
			Input.SetMouse(new Vector3(100f, 100f, 0f), true);
			EngineLoop.Tick(0.05f);
			Input.SetMouse(new Vector3(100f + 2f * observer.maxAngle / observer.dragSpeed, 100f, 0f), true);
			EngineLoop.Tick(0.05f);
			Input.SetMouse(Vector3.zero, false);
			EngineLoop.Tick(0.05f);
		}
	}
}
