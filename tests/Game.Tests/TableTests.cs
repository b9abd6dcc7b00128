/*
 * Tests the poker table's own pieces against a simulated engine loop: money and hand-name labels,
 * animated chip piles, and the observer camera's drag and shake. Each test drives time with
 * EngineLoop.Tick or Run and then reads back scene state, so every assertion depends on the
 * simulated seconds run before it. The language is a global setting on GameSystem, so the first
 * test sets it back to EN_US when it finishes.
 */
using System;
using TexasHoldEmPoker;
using UnityEngine;
using Xunit;
using DecisionType = TexasHoldEmPoker.Player.DecisionType;

namespace Game.Tests
{
	/// <summary>The table's own classes: texts and money labels, chip piles, taps.</summary>
	public class TableTests : Scene
	{
		[Fact]
		public void MoneyLabelsReadBackExactlyAndNamesComeInBothLanguages()
		{
			GameObject label = new GameObject("Label", typeof(TextMesh));
			// The values cover zero, a small amount, a grouped amount, a negative and
			// long.MaxValue, so writing a label and parsing it back must keep sign and full 64-bit
			// range.
			foreach (long money in new[] { 0L, 7L, 1234567L, -50000L, long.MaxValue })
			{
				GameSystem.SetMoneyText(label, money, false);
				Assert.Equal(money, GameSystem.GetMoneyText(label));
			}
			Assert.Equal("1,234,567", GameSystem.GetMoneyTextFormat(1234567));

			// A counted label ends on its exact amount, however large.
			CocosAction.RunAction(label, GameSystem.TweenMoneyText(1f, label, 0, 987654321012L));
			// The tween lasts 1 second, so running 1.1 seconds lets it reach its final frame
			// before the label is read.
			EngineLoop.Run(1.1f);
			Assert.Equal(987654321012L, GameSystem.GetMoneyText(label));

			// The language is shared state, so each switch changes every name read after it until
			// it is set again.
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
				// Hand types run from SET_HIGH up to but not including SET_COUNT, and each is
				// looked up by its key, for example "TEXT_CARD_SET_" followed by the type number,
				// so a returned text that still holds the key prefix fails the check.
				for (int type = Card.SET_HIGH; type < Card.SET_COUNT; type++)
					Assert.DoesNotContain("TEXT_", GameSystem.GetText("TEXT_CARD_SET_" + type));
			}
			// Put back to English so tests that run later read English names.
			GameSystem.Sys().language = "EN_US";
		}

		[Fact]
		public void ChipsCountDownToTheirValueAndFlyToEachPoint()
		{
			// The human's pile on the table the host builds, before the buy-in.
			GamePlay table = Scenes.Table();
			// One tick lets the new table finish setting up before its pile is used.
			EngineLoop.Tick(0.05f);
			ChipAnimation pile = table.playerChipAnimation;
			pile.updateChip(5000);
			Vector3 at = pile.getWorldOrigin();
			Vector3[] winners = { at + new Vector3(10f, 0f, 0f), at - new Vector3(10f, 0f, 0f) };
			// Counting down from 5000 to 1200 with two target points should add one flying child
			// per point for the tween's 1 second.
			pile.tweenChip(1f, 5000, 1200, winners);
			EngineLoop.Run(0.5f);
			// Two children remain when the pile is at rest (see the count after the tween), so 4
			// means both flying chips are still out halfway through.
			Assert.Equal(4, pile.transform.childCount);
			Transform flying = pile.transform.GetChild(2);
			// At 0.5 of the 1-second flight toward the point 10 units to the right, the chip must
			// have moved, but not all the way.
			Assert.InRange(flying.position.x - at.x, 1f, 9.99f);
			long halfway = GameSystem.GetMoneyText(pile.chipTextObj);
			Assert.InRange(halfway, 1201L, 4999L);

			// 0.5 plus 0.6 is 1.1 seconds, past the tween's end, so the label holds its target and
			// the flying chips are gone.
			EngineLoop.Run(0.6f);
			Assert.Equal(1200, GameSystem.GetMoneyText(pile.chipTextObj));
			Assert.Equal(2, pile.transform.childCount);

			// Counting up flies nothing; an empty pile hides its chips and label.
			pile.tweenChip(0.5f, 1200, 3000, winners);
			EngineLoop.Run(0.6f);
			Assert.Equal(2, pile.transform.childCount);
			Assert.Equal(3000, GameSystem.GetMoneyText(pile.chipTextObj));
			// No target points are passed, and the target is 0, which should hide both the label
			// and the chip object.
			pile.tweenChip(0.5f, 3000, 0);
			EngineLoop.Run(0.6f);
			Assert.False(pile.chipTextObj.activeSelf || pile.chipObj.activeSelf);
			Assert.Empty(errors);
		}

		[Fact]
		public void ObserverTurnsWithADragOnlyWhileControlledAndShakesBack()
		{
			ObserverController observer = Make<ObserverController>("Observer");
			// Before setControllerUpdate(true) the same drag must leave the rotation at 0.
			Drag(observer);
			Assert.Equal(0f, observer.transform.localEulerAngles.y, 3);
			observer.setControllerUpdate(true);
			Drag(observer);
			// The drag is twice the distance of maxAngle divided by dragSpeed, so the test expects
			// the turn to stop at maxAngle rather than overshoot it.
			Assert.Equal(observer.maxAngle, observer.transform.localEulerAngles.y, 3);

			observer.shake();
			// One tick after shake() the camera is expected to be off its rest position; running
			// shakeDuration brings it back to zero.
			EngineLoop.Tick(0.05f);
			Assert.NotEqual(Vector3.zero, observer.transform.localPosition);
			EngineLoop.Run(observer.shakeDuration);
			Assert.Equal(Vector3.zero, observer.transform.localPosition);
		}

		static void Drag(ObserverController observer)
		{
			// A press, a move while held, then a release, each followed by a tick so the
			// controller sees every step.
			Input.SetMouse(new Vector3(100f, 100f, 0f), true);
			EngineLoop.Tick(0.05f);
			Input.SetMouse(new Vector3(100f + 2f * observer.maxAngle / observer.dragSpeed, 100f, 0f), true);
			EngineLoop.Tick(0.05f);
			Input.SetMouse(Vector3.zero, false);
			EngineLoop.Tick(0.05f);
		}
	}
}
