/*
 * Drives the touch and menu classes through the engine's input and frame loop. The touch tests put
 * a GTouch with a BoxCollider in front of an orthographic camera and feed mouse or finger input at
 * screen points the camera computes. They then tick one frame at a time and read getState. The
 * menu tests give GMenuList and GMenuScroll twenty rows and a pool of View items, then move every
 * view up one unit per step as a scroll would and call updateMenu. They check that the views end
 * up one unit apart, showing consecutive rows.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FrameworkATests : Scene
	{
		static Camera OrthographicCamera()
		{
			Camera cam = new GameObject("UICamera").AddComponent<Camera>();
			cam.orthographic = true;
			// orthographicSize 5 shows 10 world units from bottom to top around the camera's axis,
			// looking from z = -10.
			cam.orthographicSize = 5f;
			cam.transform.position = new Vector3(0, 0, -10);
			return cam;
		}

		static T Touchable<T>(string name, Vector3 position, Vector3 size) where T : GTouch
		{
			return Make<T>(name, t =>
			{
				t.transform.position = position;
				// The BoxCollider is the area that takes touches; its size is in the object's
				// local units.
				t.gameObject.AddComponent<BoxCollider>().size = size;
			});
		}

		[Fact]
		public void TouchGoesDownMovesAndUpForAPressOnItsCollider()
		{
			Camera cam = OrthographicCamera();
			GTouch knob = Touchable<GTouch>("Knob", new Vector3(3, 1, 0), new Vector3(1, 1, 0.2f));
			GTouch hidden = Touchable<GTouch>("Hidden", new Vector3(3, 1, 0), new Vector3(1, 1, 0.2f));
			// This object sits on the same spot but its collider is disabled, and Frame asserts
			// its state stays 0 on every frame.
			hidden.GetComponent<Collider>().enabled = false;
			Vector3 onKnob = cam.WorldToScreenPoint(knob.transform.position);
			List<int> states = new List<int>();
			void Frame() { EngineLoop.Tick(0.02f); states.Add(knob.getState()); Assert.Equal(0, hidden.getState()); }

			Input.SetMouse(onKnob + new Vector3(100, 0, 0), true);
			Frame();
			Input.SetMouse(onKnob, false);
			Frame();
			Input.SetMouse(onKnob, true);
			Frame();
			Input.SetMouse(onKnob + new Vector3(300, 0, 0), true);
			Frame();
			Input.SetMouse(onKnob + new Vector3(300, 0, 0), false);
			Frame();
			Frame();
			// Traced: a press off the knob gives 0 and a plain move over it 0. A press on it gives
			// 1, dragging off while held 2, release there 3, and one frame later 0.
			Assert.Equal(new[] { 0, 0, 1, 2, 3, 0 }, states);

			states.Clear();
			Input.SetTouches(new Touch { fingerId = 4, position = onKnob, phase = TouchPhase.Began });
			Frame();
			Input.SetTouches(new Touch { fingerId = 4, position = onKnob, phase = TouchPhase.Moved });
			Frame();
			Input.SetTouches(new Touch { fingerId = 4, position = onKnob, phase = TouchPhase.Ended });
			Frame();
			// The finger phases Began, Moved and Ended give the same 1, 2, 3 as the mouse.
			Assert.Equal(new[] { 1, 2, 3 }, states);
		}

		[Fact]
		public void ScrollTouchGivesThePointerInItsLocalSpace()
		{
			Camera cam = OrthographicCamera();
			GTouchScroll screen = Touchable<GTouchScroll>("FullScreen", new Vector3(1, 0, 0), new Vector3(20, 10, 0.2f));
			// Scale 2 doubles the 20 by 10 collider to 40 by 20 world units around (1,0,0).
			screen.transform.localScale = new Vector3(2, 2, 1);
			Input.SetMouse(cam.WorldToScreenPoint(Vector3.zero), true);
			EngineLoop.Tick(0.02f);
			Assert.Equal(1, screen.getState());

			Input.SetMouse(cam.WorldToScreenPoint(new Vector3(5, 0, 0)), true);
			EngineLoop.Tick(0.02f);
			Assert.Equal(2, screen.getState());
			// Local x is (5 - 1) / 2 = 2: the world x 5 minus the position 1, divided by the scale
			// 2.
			Assert.Equal(2f, screen.getPointerInLocal(0).x, 3);
		}

		class Row : IDataItem { public int n; }

		class View : GMenuList.IVisualItem, GMenuScroll.IVisualItem
		{
			public float y;
			public Row row;
			public bool active;
			public readonly HashSet<int> shown;
			public View(HashSet<int> shown) { this.shown = shown; }
			/// <summary>
			/// Each item is 4 wide and 1 high, and its rect starts at its current y.
			/// </summary>
			public Rect getItemRange() { return new Rect(0, y, 4, 1); }
			public void setItemPosition(float x, float y) { this.y = y; }
			public void setItemData(IDataItem data) { row = (Row)data; shown.Add(row.n); }
			public void setItemActive(bool active) { this.active = active; }
			/// <summary>
			/// Clones share the shown set, so it gathers every row that any view displayed.
			/// </summary>
			public GMenuList.IVisualItem cloneItem() { return new View(shown); }
			GMenuScroll.IVisualItem GMenuScroll.IVisualItem.cloneItem() { return new View(shown); }
		}

		[Fact]
		public void MenuListWithDefaultItemsScrollsDownThroughEveryRowInOrder()
		{
			IDataItem[] rows = new IDataItem[20];
			for (int i = 0; i < rows.Length; i++) rows[i] = new Row { n = i };
			HashSet<int> shown = new HashSet<int>();
			GMenuList menu = new GMenuList().setMenuRange(new Rect(0, 0, 4, 8)).setStartPosition(new Vector2(0, 1.5f))
				.setVisualItem(new View(shown), new GMenuList.IVisualItem[] { new View(shown), new View(shown) }).setDataItem(rows);
			menu.updateMenu();
			List<View> recycled = new List<View>();
			void Chained()
			{
				recycled.Clear();
				foreach (GMenuList.IVisualItem item in menu.getVisualItems()) recycled.Add((View)item);
				// The first two views returned are left out of the check. Each of the rest must be
				// 1 below the one before and show the next row.
				recycled.RemoveRange(0, 2);
				for (int i = 1; i < recycled.Count; i++)
				{
					Assert.Equal(recycled[i - 1].y - 1f, recycled[i].y, 3);
					Assert.Equal(recycled[i - 1].row.n + 1, recycled[i].row.n);
				}
			}

			// Drag the list up a row at a time, as a scroll view moves its items.
			for (int step = 0; step < 30; step++)
			{
				if (step == 3) menu.setMenuRange(new Rect(0, 0, 4, 4));      // shrunk: a rebuild with views to spare
				foreach (GMenuList.IVisualItem item in menu.getVisualItems()) ((View)item).y += 1f;
				menu.updateMenu();
				// The check runs right after the shrink, so the rebuild must already chain the
				// views.
				if (step == 3) Chained();
			}

			Chained();
			Assert.Equal(19, recycled[recycled.Count - 1].row.n);
			// By the end the last view shows row 19, and all 20 rows were shown at some step.
			Assert.Equal(20, shown.Count);
		}

		[Fact]
		public void MenuScrollWithMoreViewsThanItNeedsScrollsDownThroughEveryRowInOrder()
		{
			IDataItem[] rows = new IDataItem[20];
			for (int i = 0; i < rows.Length; i++) rows[i] = new Row { n = i };
			HashSet<int> shown = new HashSet<int>();
			List<View> views = new List<View>();
			for (int i = 0; i < 11; i++) views.Add(new View(shown));
			GMenuScroll menu = new GMenuScroll().setMenuRange(new Rect(0, 0, 4, 4)).setStartPosition(new Vector2(0, 1.5f), 0)
				.setVisualItem(views[10], views.GetRange(0, 10).ToArray()).setDataItem(rows);
			menu.updateMenu();

			for (int step = 0; step < 30; step++)
			{
				// Every view moves, the template included.
				foreach (View view in views) view.y += 1f;
				menu.updateMenu();
			}

			views.Sort((p, q) => q.y.CompareTo(p.y));
			for (int i = 1; i < views.Count; i++)
			{
				Assert.Equal(views[i - 1].y - 1f, views[i].y, 3);
				Assert.Equal(views[i - 1].row.n + 1, views[i].row.n);
			}
			// Sorted from top to bottom, all eleven views chain 1 apart, so with the last on row
			// 19 the first shows row 9.
			Assert.Equal(19, views[views.Count - 1].row.n);
			Assert.Equal(20, shown.Count);
		}
	}
}
