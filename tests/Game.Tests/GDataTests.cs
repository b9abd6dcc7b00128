/*
 * Gives each test its own resource folder, pointed to by Resources.root, and puts that root and
 * the screen resolution back on Dispose; Recorder collects callbacks sent by message name. The
 * tests cover GExcel sheet parsing and lookup, switching GDataBase, GXML tree registration and
 * BinaryFormatter round trips, GLevel hook order, GAnimationMedley repeats and the reload
 * controller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A scene with its own Resources folder and the screen size put back afterwards.</summary>
	public abstract class FrameworkScene : Scene
	{
		/// <summary>
		/// Read before the constructor replaces the root, so Dispose can restore it.
		/// </summary>
		readonly string oldRoot = Resources.root;
		/// <summary>
		/// xUnit builds a new test-class instance for each test, so the new GUID gives every test a
		/// fresh folder.
		/// </summary>
		protected readonly string resources = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "Resources");

		protected FrameworkScene() { Resources.root = resources; }

		/// <summary>
		/// The path is relative to the Resources folder; missing directories are created before the
		/// bytes are written.
		/// </summary>
		protected void WriteResource(string path, byte[] data)
		{
			string file = Path.Combine(resources, path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, data);
		}

		public override void Dispose()
		{
			Resources.root = oldRoot;
			// Tests such as GViewTests change the resolution, so it is reset for the tests that
			// follow.
			Screen.SetResolution(1280, 720, false);
			base.Dispose();
		}
	}

	/// <summary>Receives the framework's callbacks by message and keeps them in order.</summary>
	public class Recorder : MonoBehaviour
	{
		public readonly List<string> calls = new List<string>();
		public object lastArg;
		/// <summary>
		/// These methods are private and are reached only by message name; each appends to calls in
		/// arrival order.
		/// </summary>
		void OnEnd(string name) { calls.Add("OnEnd " + name); }
		void OnDone() { calls.Add("OnDone"); }
		void OnClose(GPhysic physic) { calls.Add("OnClose"); lastArg = physic; }
	}

	public class GDataTests : FrameworkScene
	{
		[Fact]
		public void ExcelSheetGivesRowsByIndexAndByKeyAndDropsAPartialRow()
		{
			// The text holds a row count (2), a column count (3), then the cells row by row. The
			// trailing "axe 12" fills only two of the three cells, so it forms no row.
			WriteResource("Excels/Items.txt", System.Text.Encoding.UTF8.GetBytes("2\t3\tsword\t10\t1.5\tshield\t4\t0.25\taxe\t12"));
			GExcel.addSheet("items", "Excels/Items", 0);
			try
			{
				Assert.Equal(2, GExcel.getRowCount("items"));
				Assert.Equal(3, GExcel.getColCount("items"));
				// Looks up the row keyed "shield" and reads column 1, which holds 4.
				Assert.Equal(4, GExcel.getIntData("items", "shield", 1));
				Assert.Equal(1.5f, GExcel.getFloatData("items", 0, 2));
				Assert.Equal(new[] { "shield", "4", "0.25" }, GExcel.getStrData("items", 1));
				// The partial row was dropped, so its key finds nothing.
				Assert.Null(GExcel.getStrData("items", "axe"));
				System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
				// The de-DE culture writes decimals with a comma, and the float reads must still
				// parse "1.5" and "0.25".
				System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // a decimal comma
				try
				{
					Assert.Equal(1.5f, GExcel.getFloatData("items", 0, 2));
					Assert.Equal(0.25f, GExcel.getFloatData("items", "shield", 2));
				}
				finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
			}
			finally { GExcel.removeSheet("items"); }
		}

		/// <summary>
		/// Builds one sprite with one action and no collisions, enough for containsAction lookups.
		/// </summary>
		static GDataBase.SpriteData[] Data(string sprite, string action)
		{
			return new[] { new GDataBase.SpriteData { spriteName = sprite, actionList = new[] { new GDataBase.Action { actionName = action, collisions = new GDataBase.Collision[0] } } } };
		}

		[Fact]
		public void DataBaseSetAgainOrSwitchedOnItsOwnObjectKeepsServingLookups()
		{
			GDataBase first = Make<GDataBase>("DataBase", d => d.spriteData = Data("hero", "attack"));
			GDataBase.SetDataBase(first);
			// A tick lets the component run its engine callbacks before lookups.
			EngineLoop.Tick(0.02f);
			Assert.True(GDataBase.IsDatabaseExist());
			Assert.True(GDataBase.containsAction("hero", "attack"));

			// The second database sits on the same GameObject as the first.
			GDataBase second = first.gameObject.AddComponent<GDataBase>();
			second.spriteData = Data("enemy", "idle");
			GDataBase.SetDataBase(second);
			EngineLoop.Tick(0.02f);
			Assert.True(GDataBase.IsDatabaseExist());
			Assert.True(GDataBase.containsAction("enemy", "idle"));
			// Lookups now come only from the database switched to, not from a merge of both.
			Assert.False(GDataBase.containsAction("hero", "attack"));
		}

		[Fact]
		public void XmlComponentRegistersItsNodeTreeUntilDestroyedAndTheTreeSurvivesBinaryFormatter()
		{
			// The root has two children, item x and group; group holds item y. One item is
			// self-closed and the other has an explicit closing tag.
			string xml = "<root a='1'><item id='x'/><group><item id='y'></item></group></root>";
			GXML comp = Make<GXML>("Xml", x => x.xmlDatas = new[] { new GXML.XMLData { key = "menu", xmlData = new TextAsset(xml) } });

			GXML.Node root = GXML.GetXMLData("menu");
			Assert.Equal("root", root.getName());
			Assert.Equal("1", root.getAttribute("a"));
			Assert.Equal(2, root.getChildCount());
			Assert.Equal("x", root.getChild(0).getAttribute("id"));
			GXML.Node inner = root.getChild(1).getChild(0);
			Assert.Equal("y", inner.getAttribute("id"));
			Assert.Same(root, inner.getParent().getParent());

			MemoryStream bytes = new MemoryStream();
			// The tree is serialized with BinaryFormatter, then registered from the bytes under a
			// second key. The read after it checks that the nested structure survived.
			new BinaryFormatter().Serialize(bytes, root);
			GXML.AddSerializeXMLData("menu-bin", bytes.ToArray());
			Assert.Equal("y", GXML.GetXMLData("menu-bin").getChild(1).getChild(0).getAttribute("id"));
			GXML.RemoveXMLData("menu-bin");

			// Destroy takes effect at the next tick, after which the "menu" key is gone.
			UnityEngine.Object.Destroy(comp.gameObject);
			EngineLoop.Tick(0.02f);
			Assert.Null(GXML.GetXMLData("menu"));
		}

		class StepLevel : GLevel
		{
			public List<string> log;
			protected override void onLevelInitialize() { log.Add(name + ".init"); }
			protected override void onLevelAdded() { log.Add(name + ".added"); }
			protected override void onLevelStart() { log.Add(name + ".start"); }
			/// <summary>
			/// Update is logged only once so the log stays independent of the number of ticks.
			/// </summary>
			protected override void onLevelUpdate() { if (!log.Contains(name + ".update")) log.Add(name + ".update"); }
			protected override void onLevelEnd() { log.Add(name + ".end"); }
			protected override void onLevelRemoved() { log.Add(name + ".removed"); }
			protected override void onLevelBack(GLevel from) { log.Add(name + ".back from " + from.name); }
			protected override void onLevelAnimateIn(GLevel from) { log.Add(name + ".in"); }
			protected override void onLevelAnimateOut(GLevel to) { log.Add(name + ".out to " + to.name); }
		}

		[Fact]
		public void LevelStackCallsItsHooksInOrderThroughAnimatedAndPlainChanges()
		{
			List<string> log = new List<string>();
			GLevel driver = GLevel.NewDriver();
			StepLevel a = new GameObject("A").AddComponent<StepLevel>(), b = new GameObject("B").AddComponent<StepLevel>();
			a.log = b.log = log;

			driver.Next(a);
			EngineLoop.Tick(0.02f);
			EngineLoop.Tick(0.02f);
			driver.Next(b, true);
			// The change to B is animated and not yet finished, so this Back must do nothing; the
			// expected log shows no effect from it.
			driver.Back();                     // refused while animating
			a.LevelAnimateEnd();
			// Both animations must report their end before the change completes.
			b.LevelAnimateEnd();
			EngineLoop.Tick(0.02f);
			driver.Back();
			EngineLoop.Tick(0.02f);

			// In the animated change, A.out comes before A.end and B.in before B.start. On Back, B
			// ends and is removed before A's back hook and restart.
			Assert.Equal(new[] { "A.init", "A.added", "A.start", "A.update", "A.out to B", "A.end", "B.init", "B.added", "B.in",
				"B.start", "B.end", "B.removed", "A.back from B", "A.start" }, log);
			Assert.Same(a, driver.Current());
			Assert.Same(driver, a.Parent());
		}

		[Theory]
		[InlineData(GAnimationPlayer.Type.UnityAnimation)]
		[InlineData(GAnimationPlayer.Type.UnityAnimator)]
		public void MedleyPlaysAClipNTimesThenCallsBack(GAnimationPlayer.Type type)
		{
			// At speed 2 each 0.5 s pass takes 0.25 s, so three passes end at 0.75 s: after 0.7 s,
			// not yet; after 0.9 s, done.
			AnimationClip jump = new AnimationClip { name = "Jump", length = 0.5f };
			Recorder listener = Make<Recorder>("Listener");
			GAnimationPlayer player = Make<GAnimationPlayer>("Hero", p =>
			{
				p.playerType = type;
				if (type == GAnimationPlayer.Type.UnityAnimation) { p.unityAnimation = p.gameObject.AddComponent<Animation>(); p.unityAnimation.AddClip(jump, "Jump"); }
				else { p.unityAnimator = p.gameObject.AddComponent<Animator>(); p.unityAnimator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { jump } }; }
			});
			GAnimationMedley medley = Make<GAnimationMedley>("Medley", m => { m.medleyPlayer = player; m.listener = listener.gameObject; m.callbackOnEnd = "OnEnd"; });

			medley.setSpeedRate(2f);           // before any play: kept for it
			medley.play("Jump", 3);
			EngineLoop.Run(0.7f);
			Assert.Empty(listener.calls);
			Assert.Equal("Jump", medley.getCurrent());
			EngineLoop.Run(0.2f);
			Assert.Equal(new[] { "OnEnd Jump" }, listener.calls);
			Assert.Null(medley.getCurrent());
			Assert.Empty(errors);
		}

		[Fact]
		public void ReloadControllerReloadsTheLoadedLevel()
		{
			object loaded = null;
			// Replaces scene loading so the requested level index is captured instead of loaded.
			EngineLoop.SceneLoader = (level, additive) => loaded = level;
			Make<tk2dDemoReloadController>("Reload").SendMessage("Reload");
			EngineLoop.Tick(0.02f);
			Assert.Equal(0, loaded);
		}
	}
}
