/*
 * Tests GSprite and the movement components around it. Hero builds a GDataBase with one timed
 * "attack" action and a sprite with a collider child, ticked once so both start. Other tests build
 * a GSpriteDetector with tagged sprites, a magnet-driven GPhysic and a GPathRecorder, then advance
 * the engine loop and check ordering, positions and callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GSpriteTests : FrameworkScene
	{
		class TestSprite : GSprite
		{
			public readonly List<string> log = new List<string>();
			/// <summary>
			/// Records each action end so the test can count them.
			/// </summary>
			protected override void actionEnd(string actionName) { log.Add("end " + actionName); }
		}

		// A hero whose 1-second "attack" opens its "HitBox" child from 0.2 to 0.8 s, hits cooling 0.3 s.
		TestSprite Hero()
		{
			GDataBase.Collision hit = new GDataBase.Collision { collisionName = "hit", collideStartTime = 0.2f, collideEndTime = 0.8f, coolDown = 0.3f, colliderPath = "HitBox" };
			Make<GDataBase>("DataBase", d => d.spriteData = new[] { new GDataBase.SpriteData { spriteName = "hero",
				actionList = new[] { new GDataBase.Action { actionName = "attack", actionContinuedTime = 1f, collisions = new[] { hit } } } } });
			TestSprite hero = Make<TestSprite>("Hero", s =>
			{
				s.spriteName = "hero";
				GameObject box = new GameObject("HitBox");
				box.transform.SetParent(s.transform, false);
				box.AddComponent<BoxCollider>();
				box.AddComponent<GCollider>();
			});
			// One tick lets the database and sprite start before the test acts.
			EngineLoop.Tick(0.05f);
			return hero;
		}

		[Fact]
		public void ActionPlayedTwiceWithoutAPlayerEndsOnceAfterBothPasses()
		{
			TestSprite hero = Hero();
			// Two passes of the 1 s action last 2 s: nothing has ended at 1.5 s, and one end is
			// logged by 2.5 s.
			hero.changeAction("attack", 2);
			EngineLoop.Run(1.5f, 0.05f);
			Assert.Empty(hero.log);
			EngineLoop.Run(1f, 0.05f);
			Assert.Equal(new[] { "end attack" }, hero.log);
		}

		[Fact]
		public void DetectorListsTaggedSpritesNearestFirstAndSkipsDestroyedOnes()
		{
			// An empty sprite database, since sprites look themselves up there.
			Make<GDataBase>("DataBase", d => d.spriteData = new GDataBase.SpriteData[0]);
			// The detector's trigger sphere (radius 6, with its Rigidbody) around sprites' boxes.
			GSpriteDetector detector = Make<GSpriteDetector>("Detector", d =>
			{
				d.detectTargetTags = new[] { "enemy" };
				// A radius of 6 covers the enemies at x 1, 3 and 5.
				SphereCollider range = d.GetComponent<SphereCollider>(); range.radius = 6; range.isTrigger = true;
			});
			TestSprite Sprite(string name, float x, string tag)
			{
				return Make<TestSprite>(name, t => { t.detectTag = tag; t.transform.position = new Vector3(x, 0, 0); t.gameObject.AddComponent<BoxCollider>(); });
			}
			// The sprites are created out of distance order, so the sort by nearness is what
			// orders them.
			TestSprite far = Sprite("Far", 5, "enemy"), near = Sprite("Near", 1, "enemy"), mid = Sprite("Mid", 3, "enemy");
			// The friend is the nearest sprite but has the wrong tag, so it is not counted.
			Sprite("Friend", 0.5f, "friend");
			EngineLoop.Tick(0.05f);

			Assert.Equal(3, detector.getTargetCount());
			Assert.Same(near, detector.getTargetAtNear(0));
			Assert.Same(mid, detector.getTargetAtNear(1));
			Assert.Same(far, detector.getTargetAtNear(2));
			Object.Destroy(far.gameObject);
			EngineLoop.Tick(0.05f);
			Assert.Null(detector.getTargetAtNear(2));      // before the detector's Update drops it
			// At speed 100 the sprite moves 20 units up, beyond the radius of 6, within the 0.3 s
			// run.
			mid.moveTo(new Vector3(3, 20, 0), 100);
			EngineLoop.Run(0.3f, 0.05f);
			Assert.Null(detector.getTargetAtNear(1));
			Assert.Same(near, detector.getTargetAtNear(0));
		}

		[Fact]
		public void MagnetPullsFasterEachFrameThenSnapsOnItsPointAndCallsTheListener()
		{
			Recorder listener = Make<Recorder>("Listener");
			GPhysic coin = Make<GPhysic>("Coin", g =>
			{
				g.useMagnet = true; g.magnetForce = 100; g.magnetPoint = new Vector3(10, 0, 0);
				g.magnetCloseRadius = 0.5f; g.magnetCloseListener = listener.gameObject; g.magnetCloseCallback = "OnClose";
			});
			// Speed grows by 100/30 each frame and each frame moves speed/30. After 9 frames of
			// 1/30 s this gives x = 5.
			EngineLoop.Run(0.3f);
			Assert.Equal(5f, coin.transform.position.x, 3);      // 100·(1+…+9)/30²
			Assert.Empty(listener.calls);
			// Further frames add about 1.1, 1.2, 1.3 and 1.4, giving x 6.1, 7.3, 8.7 and then
			// 10.1. That is within 0.5 of the point, so it snaps to exactly (10, 0, 0).
			EngineLoop.Run(0.15f);
			Assert.Equal(new Vector3(10, 0, 0), coin.transform.position);
			Assert.Contains("OnClose", listener.calls);
			// The close callback passes the GPhysic itself as its argument.
			Assert.Same(coin, listener.lastArg);
		}

		[Fact]
		public void PathRecorderKeepsOnePointPerStepAndFindsPointsAlongThePath()
		{
			GPathRecorder path = Make<GPathRecorder>("Runner");
			EngineLoop.Tick(0.05f);
			// Recording starts with the object at the origin.
			path.startRecordPath();
			for (int i = 1; i <= 4; i++)
			{
				path.transform.position = new Vector3(0.25f * i, 0, 0);
				EngineLoop.Tick(0.05f);
			}
			// Points at 0, 0.1, 0.2, 0.3, 0.4 and the live position 1.
			Assert.Equal(0.35f, path.getMoveTowardsPoint(0.35f).x, 4);
			Assert.Equal(0.5f, path.getLerpPoint(0.5f).x, 4);
			Assert.Equal(1f, path.getLerpPoint(1f).x, 4);
			path.endRecordAndClearPath();
			// After clearing, a lerp along the path gives the zero vector.
			Assert.Equal(Vector3.zero, path.getLerpPoint(0.5f));
		}
	}
}
