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
			EngineLoop.Run(0.5f);
			Assert.Null(loaded);
			EngineLoop.Run(1f);
			Assert.Equal(1, loaded);
			Assert.Empty(errors);
		}

		[Fact]
		public void StartUpLoadingMovesToTheMainScene()
		{
			object loaded = null;
			EngineLoop.SceneLoader = (level, additive) => loaded = level;
			Make<StartUpLoading>("StartUpLoading");
			EngineLoop.Tick(0.02f);
			Assert.Equal(2, loaded);
			Assert.Equal(2, Application.loadedLevel);
		}
	}
}
