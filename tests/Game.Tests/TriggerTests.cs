using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The framework's colliders and detector fed by the trigger messages of the frame loop.</summary>
	public class TriggerTests : FrameworkScene
	{
		class TestSprite : GSprite
		{
			public readonly List<string> log = new List<string>();
			protected override void onCollide(GSprite target, string a, string b) { log.Add("hit " + target.name + " " + a + "/" + b); }
			protected override void onCollideNative(Collider self, Collider other) { log.Add("native " + other.name); }
		}

		// A sprite's action collider: a child box with a GCollider.
		static void Child(Component sprite, string name, Vector3 at, bool trigger = false)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(sprite.transform, false);
			go.transform.localPosition = at;
			go.AddComponent<BoxCollider>().isTrigger = trigger;
			go.AddComponent<GCollider>();
		}

		[Fact]
		public void AnAttackHitsTheSpriteAndTheWallItOverlapsAndTheDetectorListsTheSpriteWhileItIsInRange()
		{
			// The hero (with a Rigidbody) attacks for 1 s: its trigger "HitBox" (x 0.5 to 1.5) opens from
			// 0.2 to 0.8 s, its hits cooling 0.3 s. The enemy's "idle" keeps its "Body" (x 1.2 to 2.2)
			// open; its own box (x 1.7 to 2.7) is out of reach, a wall's box is not. The detector's
			// range (radius 2 around x 6) lists "enemy" sprites.
			GDataBase.Collision hit = new GDataBase.Collision { collisionName = "hit", collideStartTime = 0.2f, collideEndTime = 0.8f, coolDown = 0.3f, colliderPath = "HitBox" };
			GDataBase.Collision body = new GDataBase.Collision { collisionName = "body", colliderPath = "Body" };
			Make<GDataBase>("DataBase", d => d.spriteData = new[] {
				new GDataBase.SpriteData { spriteName = "hero", actionList = new[] { new GDataBase.Action { actionName = "attack", actionContinuedTime = 1f, collisions = new[] { hit } } } },
				new GDataBase.SpriteData { spriteName = "enemy", actionList = new[] { new GDataBase.Action { actionName = "idle", collisions = new[] { body } } } } });
			TestSprite hero = Make<TestSprite>("Hero", s => { s.spriteName = "hero"; s.gameObject.AddComponent<Rigidbody>(); Child(s, "HitBox", new Vector3(1, 0, 0), true); });
			TestSprite enemy = Make<TestSprite>("Enemy", s =>
			{
				s.spriteName = "enemy"; s.detectTag = "enemy"; s.transform.position = new Vector3(2.2f, 0, 0);
				s.gameObject.AddComponent<BoxCollider>();
				Child(s, "Body", new Vector3(-0.5f, 0, 0));
			});
			Make<BoxCollider>("Wall", w => w.transform.position = new Vector3(1, 0.8f, 0));
			GSpriteDetector detector = Make<GSpriteDetector>("Detector", d =>
			{
				d.detectTargetTags = new[] { "enemy" }; d.transform.position = new Vector3(6, 0, 0);
				SphereCollider range = d.GetComponent<SphereCollider>(); range.radius = 2; range.isTrigger = true;
			});
			EngineLoop.Tick(0.05f);
			enemy.changeAction("idle", 0);
			hero.changeAction("attack", 1);

			// Enter when the box opens, then Stay for 11 frames: a plain collider is hit each frame.
			EngineLoop.Run(1f, 0.05f);
			Assert.Equal(new[] { "hit Enemy hit/body", "hit Enemy hit/body" }, hero.log.Where(l => l.StartsWith("hit")));
			Assert.Equal(11, hero.log.Count(l => l == "native Wall"));
			Assert.Equal("hit Hero body/hit", enemy.log[0]);
			Assert.Equal(0, detector.getTargetCount());

			enemy.moveTo(new Vector3(5, 0, 0), 20);
			EngineLoop.Run(0.25f, 0.05f);
			Assert.Same(enemy, detector.getTargetAtNear(0));
			Assert.Equal(1, detector.getTargetCount());
			enemy.moveTo(new Vector3(10, 0, 0), 20);
			EngineLoop.Run(0.3f, 0.05f);
			Assert.Equal(0, detector.getTargetCount());
			// At the range box's corner, its boxes (nearest points 2.1 and 2.5 away) are beyond the radius.
			enemy.moveTo(new Vector3(8.3f, 2.2f, 0), 20);
			EngineLoop.Run(0.3f, 0.05f);
			Assert.Equal(0, detector.getTargetCount());
			Assert.Empty(errors);
		}
	}
}
