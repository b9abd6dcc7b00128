/*
 * Tests view components under a set screen resolution, which FrameworkScene resets afterwards. The
 * tests cover GOrthographic sizing and edge pinning, GCameraClipping viewports, GByFrameAnimation
 * frame timing, GImage quads and billboarding, HUDFPS text, and the render-queue and sorting-order
 * components.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GViewTests : FrameworkScene
	{
		[Theory]
		[InlineData(1280, 720, 4.5f)]
		[InlineData(720, 1280, 14.2222f)]
		public void OrthographicCameraShowsAFixedWidthAndPinsObjectsToItsEdges(int width, int height, float size)
		{
			Screen.SetResolution(width, height, false);
			GameObject pin = new GameObject("Pin");
			pin.transform.position = new Vector3(0, 0, 3);
			GOrthographic ortho = Make<GOrthographic>("Camera", o =>
			{
				o.fixedType = GOrthographic.FixedType.FillWidth; o.fixedSize = 16;
				// TopLeft moves the pin to the left edge (-8) and the top edge (y = size), keeping
				// its z.
				o.alignSettings = new[] { new GOrthographic.AlignSetting { align = GOrthographic.Align.TopLeft, alignTarget = pin } };
			});
			Assert.Equal(size, ortho.GetComponent<Camera>().orthographicSize, 3);
			Assert.Equal(16f, ortho.getWidth(), 3);
			Assert.Equal(-8f, pin.transform.position.x, 3);
			Assert.Equal(size, pin.transform.position.y, 3);
			Assert.Equal(3f, pin.transform.position.z);
		}

		[Fact]
		public void ClippingCameraCoversItsRectangleInsideTheTargetsViewport()
		{
			// The target uses the right half of a 1280×720 screen, a 640×720 area, so its
			// 10-unit-tall view is about 8.89 units wide.
			Camera target = Make<Camera>("Main", c => { c.orthographic = true; c.orthographicSize = 5; c.rect = new Rect(0.5f, 0, 0.5f, 1); c.transform.position = new Vector3(0, 0, -10); });
			GCameraClipping clip = Make<GCameraClipping>("Clip", c => { c.clippingTarget = target; c.clippingSize = new Vector2(4, 2); });
			EngineLoop.Tick(0.02f);

			Camera cam = clip.clippingCamera;
			Assert.Same(clip.transform, cam.transform.parent);
			Assert.Equal(1f, cam.depth);
			Assert.Equal(1f, cam.orthographicSize, 4);
			// 4×2 units of the right half-screen view (8.9×10 units) around its centre.
			Assert.Equal(0.6375f, cam.rect.x, 4);
			Assert.Equal(0.4f, cam.rect.y, 4);
			Assert.Equal(0.225f, cam.rect.width, 4);
			Assert.Equal(0.2f, cam.rect.height, 4);
		}

		[Fact]
		public void ClippingWiderThanItsParentOrTheScreenOnBothSidesIsCutToIt()
		{
			Camera target = Make<Camera>("Main", c => { c.orthographic = true; c.orthographicSize = 5; c.transform.position = new Vector3(0, 0, -10); });
			GCameraClipping outer = Make<GCameraClipping>("Clip", c => { c.clippingTarget = target; c.clippingSize = new Vector2(4, 2); });
			// Inner is a child of outer, and its 10×6 rectangle is cut to outer's 4×2. Wide's
			// 30×20 exceeds the whole 17.8×10 view on both sides and is cut to the full screen.
			GCameraClipping inner = Make<GCameraClipping>("Inner", c => { c.clippingTarget = target; c.clippingSize = new Vector2(10, 6); }, outer.transform);
			GCameraClipping wide = Make<GCameraClipping>("Wide", c => { c.clippingTarget = target; c.clippingSize = new Vector2(30, 20); });
			EngineLoop.Tick(0.02f);

			Rect a = outer.clippingCamera.rect, b = inner.clippingCamera.rect, w = wide.clippingCamera.rect;
			Assert.Equal(a.x, b.x, 4);
			Assert.Equal(a.y, b.y, 4);
			Assert.Equal(a.width, b.width, 4);
			Assert.Equal(a.height, b.height, 4);
			Assert.Equal(new[] { 0f, 0f, 1f, 1f }, new[] { w.x, w.y, w.width, w.height });
			Assert.Equal(5f, wide.clippingCamera.orthographicSize, 4);
			Assert.Equal(0f, wide.clippingCamera.transform.position.x, 4);
		}

		static Texture2D Tex(string name, int w = 4, int h = 4) { return new Texture2D(w, h) { name = name }; }

		[Fact]
		public void FlipBookShowsOneFramePerPeriodAndCallsBackAfterItsPasses()
		{
			Recorder listener = Make<Recorder>("Listener");
			GByFrameAnimation anim = Make<GByFrameAnimation>("Flip", a =>
			{
				a.animationSequence = new[] { Tex("t0"), Tex("t1"), Tex("t2") };
				// 10 frames per second with 0.05 s ticks holds each frame for two ticks. Two
				// passes of three frames last 0.6 s, which ends at the twelfth tick.
				a.animetionFPS = 10; a.animationListener = listener.gameObject; a.animationCallback = "OnDone";
			});
			anim.play(2);
			List<string> shown = new List<string>();
			for (int i = 0; i < 12; i++)
			{
				EngineLoop.Tick(0.05f);
				shown.Add(anim.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);
				if (i == 10) Assert.Empty(listener.calls);
			}
			// The first frame shows for one tick only, and the last frame stays after the end.
			Assert.Equal("t0 t1 t1 t2 t2 t0 t0 t1 t1 t2 t2 t2", string.Join(" ", shown));
			Assert.Equal(new[] { "OnDone" }, listener.calls);
			Assert.False(anim.isPlaying());
			// For the 4×4 frame, the third vertex of the quad is at (2, -2).
			Assert.Equal(new Vector3(2, -2, 0), anim.GetComponent<MeshFilter>().sharedMesh.vertices[2]);
		}

		[Fact]
		public void ReversedFlipBookWithoutFramesDrawsAnEmptyQuad()
		{
			// Negative frames per second with no frames: the run and stop must raise no errors and
			// leave no texture.
			GByFrameAnimation anim = Make<GByFrameAnimation>("Flip", a => { a.animationSequence = new Texture2D[0]; a.animetionFPS = -10; });
			anim.play();
			EngineLoop.Run(0.3f, 0.05f);
			anim.stop();
			Assert.Null(anim.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
			Assert.All(anim.GetComponent<MeshFilter>().sharedMesh.vertices, v => Assert.Equal(Vector3.zero, v));
			Assert.Empty(errors);
		}

		[Fact]
		public void ImageBuildsItsAnchoredQuadAndFacesItsCamera()
		{
			Camera cam = Make<Camera>("Camera", c => c.transform.rotation = Quaternion.Euler(0, 30, 0));
			Texture2D tex = Tex("photo", 64, 32);
			// LeftTop builds the quad from the object's origin to the right and down, sized 64×32
			// by the texture's pixels.
			GImage image = Make<GImage>("Image", i => { i.image = tex; i.adjust = GImage.Adjust.LeftTop; i.billboardCamera = cam; });
			EngineLoop.Tick(0.02f);
			Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(0, -32, 0), new Vector3(64, -32, 0), new Vector3(64, 0, 0) }, image.GetComponent<MeshFilter>().mesh.vertices);
			Assert.Same(tex, image.GetComponent<MeshRenderer>().material.mainTexture);
			Assert.Equal(64f, image.getWidth());
			// The billboard turns the image to share the camera's forward direction.
			Assert.True(cam.transform.forward == image.transform.forward);
		}

		[Fact]
		public void FpsCounterWritesTheAverageRateEachInterval()
		{
			TextMesh text = new GameObject("Fps").AddComponent<TextMesh>();
			Make<HUDFPS>("Hud", h => { h.textDisplay = text; h.color = Color.red; });
			// The loop's default step gives 30 frames a second, which is written with two
			// decimals.
			EngineLoop.Run(0.6f);
			Assert.Equal("30.00 FPS", text.text);
			Assert.Equal(Color.red, text.color);
		}

		[Fact]
		public void RenderOrderComponentsSetQueueSortingLayerAndOrderDownTheTree()
		{
			Shader textShader = Shader.Find("Text");
			MeshRenderer Rend(Transform parent)
			{
				GameObject go = new GameObject("Part");
				go.transform.SetParent(parent, false);
				MeshRenderer r = go.AddComponent<MeshRenderer>();
				r.sharedMaterial = new Material(Shader.Find("Unlit"));
				return r;
			}
			MeshRenderer queueChild = null, orderChild = null, textChild = null;
			SetRenderQueue queue = Make<SetRenderQueue>("Queue", q => { q.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit")); queueChild = Rend(Rend(q.transform).transform); });
			// The order component's own renderer has no material; only its sorting values are
			// checked.
			ChangeTextOrder order = Make<ChangeTextOrder>("Order", o => { o.gameObject.AddComponent<MeshRenderer>(); o.sortingOrder = 5; orderChild = Rend(o.transform); });
			ChangeTextRenderer text = Make<ChangeTextRenderer>("Text", t => { t.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit")); t.textShader = textShader; t.layerName = "Top"; textChild = Rend(t.transform); });
			EngineLoop.Tick(0.02f);

			// The queue component sets render queue 3000 on its own material and on a
			// grandchild's, and sorting order 50 on its own renderer.
			Assert.Equal(3000, queue.GetComponent<MeshRenderer>().sharedMaterial.renderQueue);
			Assert.Equal(50, queue.GetComponent<MeshRenderer>().sortingOrder);
			Assert.Equal(3000, queueChild.sharedMaterial.renderQueue);
			Assert.Equal(new[] { "Text", "Text" }, new[] { order.GetComponent<MeshRenderer>().sortingLayerName, orderChild.sortingLayerName });
			// The object's own renderer ends one above the set order 5, while its child gets 5
			// itself.
			Assert.Equal(new[] { 6, 5 }, new[] { order.GetComponent<MeshRenderer>().sortingOrder, orderChild.sortingOrder });
			Assert.Same(textShader, text.GetComponent<MeshRenderer>().sharedMaterial.shader);
			Assert.Equal("Top", textChild.sortingLayerName);
			// The text component swaps its shader, puts the child on layer "Top" and gives its own
			// renderer order 1.
			Assert.Equal(1, text.GetComponent<MeshRenderer>().sortingOrder);
		}
	}
}
