/*
 * Checks the startup screens. The splash and start-up loaders run frame by frame, with
 * EngineLoop.SceneLoader replaced by a lambda that records the asked level, to see which level
 * loads and when. The loading screen is checked for how it fits its background to the screen.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BootTests : Scene
	{
		[Fact]
		public void SplashLoadsItsTextureAndMovesToSceneOneWhenItsAnimationEnds()
		{
			object loaded = null;
			EngineLoop.SceneLoader = (level, additive) => loaded = level;
			Material menu = new Material(Shader.Find("Unlit"));
			Splash splash = Make<Splash>("Splash", s =>
			{
				s.menu_Material = menu;
				Animation anim = s.gameObject.AddComponent<Animation>();
				anim.AddClip(new AnimationClip { name = "Splash", length = 1f }, "Splash");
			});

			Assert.Equal(4, menu.mainTexture.width);
			// The clip lasts 1 s. After 0.5 s it is still playing and no level is asked for; after
			// another second it has ended and level 1 is loaded.
			EngineLoop.Run(0.5f);
			Assert.Null(loaded);
			EngineLoop.Run(1f);
			Assert.Equal(1, loaded);
			Assert.Empty(errors);
		}

		[Fact]
		public void LoadingScalesItsBackgroundToTheScreenAndKeepsItWhereItStands()
		{
			Make<Camera>("Main Camera", c => { c.orthographic = true; c.gameObject.tag = "MainCamera"; c.transform.position = new Vector3(0f, 0f, -10f); });
			Transform background = new GameObject("Loading_Anchor").transform, screen = new GameObject("Screen").transform;
			background.position = screen.position = new Vector3(2f, 1f, 0f);
			// On a 1280 by 720 screen (not 1136 by 640) the anchors stay in place; the background
			// takes the ratio of the screen's ratio to 1136:640.
			Make<Loading>("Loading", null, background);
			GameManager.SceneResolution(screen, true);
			foreach (Transform t in new[] { background, screen })
			{
				Assert.Equal(2f, t.position.x, 3);
				Assert.Equal(1f, t.position.y, 3);
			}
			// 1280/720 ≈ 1.7778 and 1136/640 = 1.775, so the expected x scale is about 1.0016.
			Assert.Equal(1280f / 720f / (1136f / 640f), background.localScale.x, 4);
		}

		[Fact]
		public void StartUpLoadingMovesToTheMainScene()
		{
			object loaded = null;
			EngineLoop.SceneLoader = (level, additive) => loaded = level;
			Make<StartUpLoading>("StartUpLoading");
			EngineLoop.Tick(0.02f);
			Assert.Equal(2, loaded);
			// Application.loadedLevel also reads 2, so the level is recorded even though the
			// loader lambda only stores it.
			Assert.Equal(2, Application.loadedLevel);
		}
	}
}
