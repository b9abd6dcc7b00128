using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game shell (GameManager, its save and screens) in the main scene as the host builds it.</summary>
	public class ShellTests : Scene
	{
		GameServerStandIn server;

		public override void Dispose()
		{
			server?.Stop();
			base.Dispose();
		}

		// The main scene after ZendeNexInit pointed the SDK at a server stand-in in process.
		GameManager Boot()
		{
			server = new GameServerStandIn(0);
			server.Start();
			Scenes.ServerUrl = server.Url + "app/v1/";
			// A new run of the game: the statics a process start sets.
			GameManager.currentScene = CurrentScene.Init;
			GameManager.sceneState = State.Initialization;
			GameManager.hasPlayed = GameManager.isSettingActive = GameManager.isQuering = false;
			GameManager.signInDay = -1;
			EngineLoop.SceneLoader = Scenes.Load;
			Scenes.Init();
			return Scenes.Main();
		}

		// Runs frames in real time (the server answers over HTTP) until done, 15 s at most.
		void Until(Func<bool> done)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(watch.Elapsed.TotalSeconds < 15, "stuck at " + GameManager.currentScene + " / " + GameManager.sceneState + " going to " + GameManager.destinationScene + "; " + string.Join(" | ", errors));
				EngineLoop.Tick(1f / 30f);
				Thread.Sleep(2);
			}
		}

		static bool At(CurrentScene scene, State state) { return GameManager.currentScene == scene && GameManager.sceneState == state; }

		// The menu shown and its sign-in query answered (one request at a time, as a player taps).
		void Menu()
		{
			Until(() => At(CurrentScene.Menu, State.WaitingForCallBack) && GameManager.signInDay >= 0);
			GameManager.signInDay = -1;
		}

		[Fact]
		public void BootLogsInLoadsTheSaveAndShowsTheMenu()
		{
			GameManager gm = Boot();
			Menu();
			Assert.Equal("30,000", gm.menuManager.currencyText.text);
			Assert.Equal(GameManager.gameSave.PlayerName, gm.menuManager.nameText.text);
			Assert.False(GameManager.gameSave.IsFirstTime);
			// The first run's save went to the SDK's store (ObscuredPrefs "ZendeNex").
			Assert.True(ObscuredPrefs.HasKey("ZendeNex"));
			Assert.Empty(errors);
		}

		[Fact]
		public void EveryScreenAndPageOpensAndReturnsToTheMenu()
		{
			Boot();
			Menu();
			var screens = new (CurrentScene, Page)[] { (CurrentScene.Quest, Page.MainQuest), (CurrentScene.Quest, Page.Daily), (CurrentScene.Quest, Page.Achievement),
				(CurrentScene.Daily, Page.MainDaily), (CurrentScene.Daily, Page.All), (CurrentScene.Daily, Page.Coin), (CurrentScene.Daily, Page.Diamond),
				(CurrentScene.Purchase, Page.MainPurchase), (CurrentScene.Purchase, Page.Diamond), (CurrentScene.Purchase, Page.Coin), (CurrentScene.Purchase, Page.Other),
				(CurrentScene.Purchase, Page.AvatarFrame), (CurrentScene.Titles, Page.MainUpgrade), (CurrentScene.Titles, Page.Titles), (CurrentScene.Titles, Page.CoinUpgrade),
				(CurrentScene.Level, 0), (CurrentScene.Friend, 0), (CurrentScene.Leaderboard, 0), (CurrentScene.Chest, 0), (CurrentScene.SignIn, 0),
				(CurrentScene.History, 0), (CurrentScene.Setting, 0), (CurrentScene.Rename, 0), (CurrentScene.Personal, 0) };
			foreach ((CurrentScene screen, Page page) in screens)
			{
				GameManager.currentPage = GameManager.currentDailyPage = GameManager.currentPurchasePage = GameManager.currentUpgradePage = page;
				GameManager.SceneTransition(CurrentScene.Menu, screen);
				Until(() => At(screen, State.Listening));
				GameManager.SceneTransition(screen, CurrentScene.Menu);
				Menu();
				Assert.True(errors.Count == 0, screen + " " + page + ": " + string.Join("\n", errors));
			}
		}

		[Fact]
		public void ALevelStartsTheTableAndReturningToTheLobbyClosesIt()
		{
			GameManager gm = Boot();
			Menu();
			GameManager.SceneTransition(CurrentScene.Menu, CurrentScene.Level);
			Until(() => At(CurrentScene.Level, State.Listening));
			GameManager.SceneTransition(CurrentScene.Level, CurrentScene.Gameplay);
			Until(() => GameManager.currentScene == CurrentScene.Gameplay && GameManager.root_Obj != null);
			Assert.False(gm.mainCamera.activeSelf);
			EngineLoop.Run(3f);
			GameManager.ReturnToLobby();
			Menu();
			Assert.Null(GameObject.Find("Root"));
			Assert.True(errors.Count == 0, string.Join("\n", errors));
		}
	}
}
