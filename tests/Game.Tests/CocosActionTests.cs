/*
 * Runs the cocos-style action system on bare GameObjects and steps the engine loop in fixed frames
 * to check the results. CocosAction.RunAction attaches an action to a target, EngineLoop.Run or
 * Tick advances time, and the tests read back transforms, callbacks and counts. The tests cover
 * Bezier moves, sequences with delays and callbacks, and spawns whose inner actions act on other
 * objects. They also cover ease curves, integer and float tweens, lookup and stopping by tag, and
 * a target destroyed mid-action. ActionReceiver is the script whose private methods receive those
 * messages and log them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Receives the messages actions send (private methods, as the game's are).</summary>
	public class ActionReceiver : MonoBehaviour
	{
		public readonly List<string> calls = new List<string>();
		public readonly List<float> fades = new List<float>();
		/// <summary>
		/// Logs the value together with Time.time, so a test can check both what was passed and the
		/// frame time it arrived at.
		/// </summary>
		void onDone(object value) { calls.Add("done " + value + " at " + Time.time); }
		void onFade(float alpha) { fades.Add(alpha); }
	}

	public class CocosActionTests : Scene
	{
		/// <summary>
		/// 0.125 s is a power of two, so frame times add up exactly in float and callbacks land on
		/// whole seconds such as 1.
		/// </summary>
		const float Frame = 0.125f;

		static void AssertNear(Vector3 expected, Vector3 actual)
		{
			// Compares by distance with a 0.001 tolerance, since curved and eased paths end on
			// float sums that are not exact.
			Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
		}

		[Fact]
		public void BezierMoveFollowsItsControlPointsToTheEndPoint()
		{
			GameObject card = new GameObject("Card");
			card.transform.position = new Vector3(10, 0, 0);
			// After the duration come the end point and then the two control points, as the final
			// assert at (15,0,5) shows.
			CocosAction.RunAction(card, CCBezierTo.Create(1f, new Vector3(15, 0, 5), new Vector3(8, 10, 0), new Vector3(12, 10, 0), CCCoordinate.World));

			EngineLoop.Run(0.5f, Frame);
			// Halfway: start + 3/8 of each control offset ((-2,10,0), (2,10,0)) + 1/8 of the end offset (5,0,5).
			AssertNear(new Vector3(10.625f, 7.5f, 0.625f), card.transform.position);
			EngineLoop.Run(0.5f, Frame);
			AssertNear(new Vector3(15, 0, 5), card.transform.position);
			// A finished action no longer counts as running on its target.
			Assert.Equal(0, CocosAction.NumberOfRunningActions(card));
		}

		[Fact]
		public void SequenceMovesWaitsThenCallsBackInOrder()
		{
			GameObject chip = new GameObject("Chip");
			ActionReceiver receiver = Make<ActionReceiver>("Table");
			CocosAction.RunAction(chip, CCSequence.Create(
				CCMoveTo.Create(chip, 0.5f, new Vector3(4, 2, 0), CCCoordinate.World),
				CCDelayTime.Create(0.5f),
				CCCallFunc.Create(receiver.gameObject, "onDone", "chip")));

			EngineLoop.Run(0.5f, Frame);
			AssertNear(new Vector3(4, 2, 0), chip.transform.position);
			// The move ends at 0.5 s and the delay at 1 s, so at 0.875 s the callback has not run.
			EngineLoop.Run(0.375f, Frame);
			Assert.Empty(receiver.calls);
			EngineLoop.Run(1f, Frame);
			// The callback ran once, in the frame that reached 1 s, with the argument given to
			// CCCallFunc.Create.
			Assert.Equal(new[] { "done chip at 1" }, receiver.calls);
			Assert.Empty(errors);
		}

		[Fact]
		public void DealRunsOnOneObjectWhileItsInnerActionsMoveOthers()
		{
			// The shape of GamePlay's deal: a sequence run on the seat, moves bound to the card,
			// a targetless scale acting on the seat, and a zero-length rotation at the end.
			GameObject seat = new GameObject("Seat"), card = new GameObject("Card");
			seat.transform.localScale = Vector3.zero;
			bool called = false;
			CocosAction.RunAction(seat, CCSequence.Create(new CCFiniteTimeAction[] {
				CCSpawn.Create(new CCFiniteTimeAction[] {
					CCEaseOut.Create(CCMoveTo.Create(card, 0.5f, new Vector3(1, 2, 3), CCCoordinate.World), 5f),
					CCRotateBy.Create(card, 0.5f, new Vector3(0, 0, 360 * 3), CCCoordinate.Local),
					CCEaseBackOut.Create(CCScaleTo.Create(0.25f, Vector3.one))
				}),
				CCRotateTo.Create(card, 0f, new Vector3(0, 0, 30), CCCoordinate.Local),
				CCCallFunc.Create(() => called = true)
			}));

			EngineLoop.Run(0.25f, Frame);
			// The targetless scale, 0.25 s long, has brought the seat to one. The callback still
			// waits because the spawn lasts as long as its longest member, 0.5 s.
			AssertNear(Vector3.one, seat.transform.localScale);
			Assert.False(called);
			EngineLoop.Run(0.25f, Frame);
			AssertNear(new Vector3(1, 2, 3), card.transform.position);
			// Three full turns (1080°) bring z back to 0, and then the zero-length RotateTo sets
			// it to 30.
			Assert.Equal(30f, card.transform.localEulerAngles.z, 3);
			Assert.True(called);
			Assert.Equal(0, CocosAction.NumberOfRunningActions(seat));
		}

		[Fact]
		public void EaseCurvesStartAndEndOnTheirActionsValues()
		{
			Func<CCActionInterval, CCActionInterval>[] eases = {
				a => CCEaseIn.Create(a, 5f), a => CCEaseOut.Create(a, 2f), a => CCEaseBackIn.Create(a),
				a => CCEaseBackOut.Create(a), a => CCEaseBounceOut.Create(a)
			};
			List<float>[] seen = new List<float>[eases.Length];
			for (int i = 0; i < eases.Length; i++)
			{
				List<float> values = seen[i] = new List<float>();
				GameObject go = new GameObject("Eased" + i);
				// Each ease drives its own object from scale 1 to 2 over 1 s, and BeforeFrame
				// samples its x scale before every 1/64 s frame.
				CocosAction.RunAction(go, eases[i](CCScaleTo.Create(go, 1f, new Vector3(2, 2, 2))));
				EngineLoop.BeforeFrame += () => values.Add(go.transform.localScale.x);
			}
			// Running 1.5 s, past the actions' end, makes the last sample the settled end value.
			EngineLoop.Run(1.5f, 1f / 64f);

			foreach (List<float> values in seen)
			{
				// The second sample must still be near the start value 1; the band leaves room for
				// each curve's first small step, including back-in's dip below 1.
				Assert.InRange(values[1], 0.9f, 1.15f);
				Assert.Equal(2f, values[values.Count - 1], 5);
			}
			Assert.True(seen[2].Exists(v => v < 1f), "back-in pulls back first");
			Assert.True(seen[3].Exists(v => v > 2f), "back-out overshoots");
			// The counts differ only if some bounce-out samples fall between 1.5 and 1.95.
			Assert.True(seen[4].FindAll(v => v > 1.95f).Count < seen[4].FindAll(v => v > 1.5f).Count, "bounce-out leaves the end and comes back");
		}

		[Fact]
		public void TweenReportsEveryWholeNumberOnceAndSendsFloatsToMessageReceivers()
		{
			List<long> up = new List<long>(), down = new List<long>();
			GameObject runner = new GameObject("Runner");
			CocosAction.RunAction(runner, CCActionTween.Create(1f, new CCActionTween.TweenLongWithoutParam(v => up.Add(v)), 0, 10, true));
			CocosAction.RunAction(runner, CCActionTween.Create(1f, new CCActionTween.TweenLongWithoutParam(v => down.Add(v)), 5, -5, true));
			ActionReceiver receiver = Make<ActionReceiver>("Mask");
			CocosAction.RunAction(runner, CCActionTween.Create(0.5f, receiver.gameObject, "onFade", 1, 0));

			EngineLoop.Run(1.25f, 0.25f);
			// With 0.25 s frames only five frames run, yet every whole number from start to end is
			// reported once and in order, also when counting down.
			Assert.Equal(new long[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, up);
			Assert.Equal(new long[] { 5, 4, 3, 2, 1, 0, -1, -2, -3, -4, -5 }, down);
			// The float tween sends onFade once per frame: 0.5 after 0.25 s and 0 at 0.5 s. The
			// start value 1 is not sent.
			Assert.Equal(new[] { 0.5f, 0f }, receiver.fades);
			Assert.Empty(errors);
		}

		[Fact]
		public void ActionsAreFoundByTagAndStoppedByTagActionOrTarget()
		{
			GameObject a = new GameObject("A"), b = new GameObject("B");
			CCAction first = CCDelayTime.Create(5f), tagged = CCDelayTime.Create(5f), alsoTagged = CCDelayTime.Create(5f);
			tagged.tag = 2;
			alsoTagged.tag = 2;
			CocosAction.RunAction(a, first);
			CocosAction.RunAction(a, tagged);
			CocosAction.RunAction(a, alsoTagged);
			CocosAction.RunAction(b, CCDelayTime.Create(5f));
			EngineLoop.Tick(Frame);

			Assert.Equal(3, CocosAction.NumberOfRunningActions(a));
			// Of the two actions tagged 2, the one run first is returned.
			Assert.Same(tagged, CocosAction.GetActionByTag(a, 2));
			Assert.Null(CocosAction.GetActionByTag(b, 2));
			CocosAction.StopActionByTag(a, 2);
			// Stopping by tag removes both tagged actions and leaves only first.
			Assert.Equal(1, CocosAction.NumberOfRunningActions(a));
			CocosAction.RunAction(a, tagged);
			CocosAction.StopAction(a, first);
			// After tagged runs again and first is stopped by reference, tagged is the action
			// found.
			Assert.Same(tagged, CocosAction.GetActionByTag(a, 2));
			CocosAction.StopAllActions(a);
			Assert.Equal(0, CocosAction.NumberOfRunningActions(a));
			// Stopping every action on a leaves b's action running.
			Assert.Equal(1, CocosAction.NumberOfRunningActions(b));
		}

		[Fact]
		public void ActionOfADestroyedObjectStopsWithoutRunningOn()
		{
			GameObject seat = new GameObject("Seat");
			bool called = false;
			CocosAction.RunAction(seat, CCSequence.Create(CCScaleTo.Create(0.5f, Vector3.zero), CCCallFunc.Create(() => called = true)));
			EngineLoop.Tick(Frame);
			UnityEngine.Object.Destroy(seat);
			EngineLoop.Run(1f, Frame);

			// Once the target is destroyed, the rest of the sequence, callback included, does not
			// run, and nothing is logged as an error.
			Assert.False(called);
			Assert.Empty(errors);
		}
	}
}
