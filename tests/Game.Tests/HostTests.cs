using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The host's part: the scenes booted by its loader on the phone's platform against the
	/// game server stand-in, played by lines typed into its standard input (PlayerInput) as each
	/// screen shows.</summary>
	public class HostTests : Scene
	{
		// Standard input as a person types it: a line comes when the test writes it.
		class Typed : TextReader
		{
			public readonly BlockingCollection<string> lines = new BlockingCollection<string>();
			public override string ReadLine() { string line; return lines.TryTake(out line, Timeout.Infinite) ? line : null; }
		}

		readonly GameServerStandIn server = new GameServerStandIn(0);
		readonly Typed typed = new Typed();
		readonly StringWriter shown = new StringWriter();
		PlayerInput player;

		public override void Dispose()
		{
			typed.lines.CompleteAdding();
			server.Stop();
			base.Dispose();
		}

		// Frames (and a little real time for the server's replies) until the screen shows.
		void Until(Func<bool> done)
		{
			for (System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < 20 && !done();)
			{
				player.Frame(1f / 30f);
				Thread.Sleep(1);
			}
			Assert.True(done(), "stuck at " + GameManager.currentScene + " / " + GameManager.sceneState);
		}

		bool At(CurrentScene screen) { return GameManager.currentScene == screen && GameManager.sceneState == State.Listening; }

		[Fact]
		public void TypedLinesTakeTheMenuIntoTheTitlesThroughAPopupAndBack()
		{
			server.Start();
			// The statics a process start sets.
			GameManager.currentScene = CurrentScene.Init;
			GameManager.sceneState = State.Initialization;
			GameManager.hasPlayed = GameManager.isSettingActive = GameManager.isQuering = false;
			GameManager.signInDay = -1;
			Application.platform = RuntimePlatform.Android;
			Scenes.ServerUrl = server.Url + "app/v1/";
			EngineLoop.SceneLoader = Scenes.Load;
			Scenes.Load(0, false);
			player = new PlayerInput(typed, shown);
			Until(() => At(CurrentScene.Menu));

			typed.lines.Add("tap btn_Titles");
			Until(() => At(CurrentScene.Titles));
			typed.lines.Add("tap btn_Titles");
			Until(() => At(CurrentScene.Titles) && GameManager.titles_Manager.upgradePage == Page.Titles);
			typed.lines.Add("tap btn_Purchase");
			PopUpMessage popUp = GameManager.game_Manager.popUpMessageManager;
			Until(() => shown.ToString().Contains("host: popup") && !popUp.IsPlaying());
			typed.lines.Add("tap btn_pop_No");
			typed.lines.Add("tap btn_Setting");
			Until(() => At(CurrentScene.Menu));
			Assert.Contains("host: popup \"Buy this title for 10,000 coins?\" [btn_pop_No: No] [btn_pop_Yes: Yes]", shown.ToString());
			Assert.Equal(1, (int)GameManager.gameSave.CurrentTitle);
			Assert.False(popUp.popUpMessage_Obj.activeSelf);
			Assert.Empty(errors);
		}
	}
}
