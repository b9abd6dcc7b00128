using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using GameServer;
using TexasHoldEmPoker;
using UnityEngine;
using Xunit;
using DecisionType = TexasHoldEmPoker.Player.DecisionType;
using Seat = TexasHoldEmPoker.Player;

namespace Game.Tests
{
	/// <summary>The table (GamePlay) in the GamePlay scene as the scene builder holds it, driven by
	/// frames: the human buys in and decides by taps on its bet buttons and bet window, the
	/// computers join and decide, every hand ends on the share page, confirmed by a tap.</summary>
	public class GamePlayTests : Scene
	{
		const float Dt = 0.1f;
		GamePlay g;
		GameServerStandIn server;

		// The human: its pick among the enabled bet buttons, its buy-in, what it does on the share
		// page and at the debug deck's panel.
		Func<GamePlay.Button[], GamePlay.Button> decide;
		Action buyIn, onShare = () => { }, onDeck;
		int hands, betHand = -1, seated;
		bool blinds;
		readonly List<long> windowBets = new List<long>();
		readonly HashSet<DecisionType> computerDecisions = new HashSet<DecisionType>();
		readonly Dictionary<Seat, DecisionType> decided = new Dictionary<Seat, DecisionType>();
		// The computers' chips: each player's stack as last seen, those brought to the table and
		// those taken away; the table's chips at the first share page.
		readonly Dictionary<Seat, long> stacks = new Dictionary<Seat, long>();
		long joined, left, start = -1;

		public GamePlayTests()
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			decide = Play;
			buyIn = () => Tap(g.btnWindowBuyInItem);
		}

		public override void Dispose()
		{
			server?.Stop();
			base.Dispose();
		}

		static long Money(GameObject text) => GameSystem.GetMoneyText(text);
		static bool Open(GameObject window) => window.activeInHierarchy && window.transform.localScale == Vector3.one;
		static Card[] Cards(string s) => s.Split(' ').Select(c => Card.Create("shdc".IndexOf(c[1]), "23456789TJQKA".IndexOf(c[0]))).ToArray();
		static string Shown(PokerCard card) => card.GetComponent<tk2dSprite>().spriteName;
		// A stack as the table shows it on the share page: the money and the chips won beside it.
		static long Shown(ComputerPlayer c) => Money(c.moneyTextObj) + Money(c.chipAnimation.chipTextObj);
		long HumanShown() => Money(g.playerMoneyTextObj) + Money(g.playerChipAnimation.chipTextObj);

		void Tick()
		{
			EngineLoop.Tick(Dt);
			// The computers' profiles come from the server: real time passes while they are asked for.
			if (server != null && GameManager.isQuering) Thread.Sleep(20);
		}

		Vector3 ScreenPoint(Vector3 world) => g.uiCamera.GetComponent<Camera>().WorldToScreenPoint(world);

		// A tap through the table's UI camera, or the given one (the main scene's, for its settings
		// panel and popups).
		void Tap(Component c, Camera camera = null)
		{
			Vector3 p = camera == null ? ScreenPoint(c.transform.position) : camera.WorldToScreenPoint(c.transform.position);
			Input.SetMouse(p, true);
			Tick();
			Input.SetMouse(p, false);
			Tick();
		}

		// The buy-in window's knob dragged past the end of its track: the most the human may bring.
		void DragBuyIn()
		{
			Vector3 knob = ScreenPoint(g.betScrollTouch.transform.position), end = ScreenPoint(g.betWindowObj.transform.TransformPoint(6f, -1f, 0f));
			Input.SetMouse(knob, true);
			Tick();
			Input.SetMouse(end, true);
			Tick();
			Tick();
			Input.SetMouse(end, false);
			Tick();
		}

		// The human's default play: one bet through the bet window per hand, otherwise check, call
		// what is small beside its stack, or fold.
		GamePlay.Button Play(GamePlay.Button[] live)
		{
			GamePlay.Button bet = live.FirstOrDefault(b => b.decision == DecisionType.Bet || b.decision == DecisionType.Raise);
			if (bet != null && betHand != hands) { betHand = hands; return bet; }
			long toCall = g.computers.Max(c => Money(c.chipAnimation.chipTextObj)) - Money(g.playerChipAnimation.chipTextObj);
			return Pick(live, toCall * 8 < Money(g.playerMoneyTextObj) ? new[] { DecisionType.Check, DecisionType.Call } : new[] { DecisionType.Check, DecisionType.Fold });
		}

		static GamePlay.Button Pick(GamePlay.Button[] live, params DecisionType[] order) =>
			order.Select(d => live.FirstOrDefault(b => b.decision == d)).FirstOrDefault(b => b != null) ?? live.Last();

		// One thing the human does, or one frame.
		void Step()
		{
			Track();
			if (g.testCheater.gameObject.activeSelf)
			{
				onDeck();
			}
			else if (g.betWindowObj.activeInHierarchy)
			{
				if (!Open(g.betWindowObj)) Tick();
				else if (g.btnWindowBuyInItem.gameObject.activeSelf) buyIn();
				else
				{
					Tap(g.btnWindow10PerItem);
					windowBets.Add(Money(g.betWindowTextObj));
					Tap(g.btnWindowBetItem.gameObject.activeSelf ? g.btnWindowBetItem : g.btnWindowAllInItem);
				}
			}
			else if (g.sharePageObj.activeInHierarchy)
			{
				if (!Open(g.sharePageObj)) Tick();
				else
				{
					onShare();
					hands++;
					Tap(g.btnConfirmItem);
				}
			}
			else
			{
				GamePlay.Button[] live = g.betButtons.Where(b => b.enable && b.item.collider.enabled).ToArray();
				if (live.Length > 0) Tap(decide(live).item);
				else Tick();
			}
		}

		void Until(Func<bool> done, float seconds = 1200f)
		{
			float end = Time.time + seconds;
			while (!done())
			{
				Assert.True(Time.time < end && errors.Count == 0, "stuck at hand " + hands + "; " + string.Join("\n", errors));
				Step();
			}
		}

		void Track()
		{
			seated = Math.Max(seated, g.computers.Count(c => c.isJoinGame));
			blinds |= (g.smallBlindsIconObj.activeSelf || g.computers.Any(c => c.smallBlindsIconObj.activeInHierarchy))
				&& (g.bigBlindsIconObj.activeSelf || g.computers.Any(c => c.bigBlindsIconObj.activeInHierarchy));
			foreach (ComputerPlayer c in g.computers)
			{
				Seat p = c.targetPlayer;
				if (p == null) continue;
				if (!stacks.ContainsKey(p)) joined += p.gameMoney;
				stacks[p] = p.gameMoney;
				DecisionType d = p.getLastDecision();
				if (!c.gameObject.activeInHierarchy) decided.Remove(p);
				else
				{
					// A seat that has just decided shows the action's name in its bubble.
					if (decided.TryGetValue(p, out DecisionType was) && was != d && d != DecisionType.None)
					{
						Assert.True(c.betActionObj.activeSelf);
						Assert.Equal(GameSystem.GetDecisionName(d), c.betActionTextObj.GetComponent<TextMesh>().text);
					}
					decided[p] = d;
					if (d != DecisionType.None) computerDecisions.Add(d);
					// A seat's hole cards show only under its result, at its showdown.
					Assert.True(c.resultObj.activeSelf || !c.resultCards[0].gameObject.activeInHierarchy, c.name + " shows its cards");
				}
			}
			foreach (Seat p in stacks.Keys.Where(p => g.computers.All(c => c.targetPlayer != p)).ToList())
			{
				left += stacks[p];
				stacks.Remove(p);
			}
		}

		// On the share page every stack shows what the core paid; the table's chips change only by
		// players joining and leaving (and commission, when taken).
		void Books(bool commission)
		{
			Track();
			foreach (ComputerPlayer c in g.computers.Where(c => c.targetPlayer != null)) Assert.Equal(c.targetPlayer.gameMoney, Shown(c));
			long total = stacks.Values.Sum() + HumanShown();
			if (start < 0)
			{
				start = total;
				joined = left = 0;
			}
			else if (commission) Assert.True(total <= start + joined - left);
			else Assert.Equal(start + joined - left, total);
		}

		[Fact]
		public void ASessionAtTheTableWithTheGameManager()
		{
			// The shell booted to the menu against a server stand-in; the player holds 800,000 coins
			// and the no-commission item, and picks level 3 (no-limit, buy-in 500,000, blinds 500/1,000).
			server = new GameServerStandIn(0);
			server.Start();
			Scenes.ServerUrl = server.Url + "app/v1/";
			GameManager.currentScene = CurrentScene.Init;
			GameManager.sceneState = State.Initialization;
			GameManager.hasPlayed = GameManager.isSettingActive = GameManager.isQuering = false;
			GameManager.signInDay = -1;
			EngineLoop.SceneLoader = Scenes.Load;
			Scenes.Init();
			Scenes.Main();
			Stopwatch watch = Stopwatch.StartNew();
			while (GameManager.currentScene != CurrentScene.Menu || GameManager.sceneState != State.WaitingForCallBack || GameManager.signInDay < 0)
			{
				Assert.True(watch.Elapsed.TotalSeconds < 15 && errors.Count == 0, string.Join("\n", errors));
				EngineLoop.Tick(1f / 30f);
				Thread.Sleep(10);
			}
			GameSave save = GameManager.gameSave;
			GameManager.SetCurrency(800000);
			save.removeCommision = 1;
			GameManager.removeCommision = DateTime.Now.AddDays(1);
			GameManager.currentLevel = 3;
			int played = (int)save.Achievement_Played, histories = (int)save.historyCounts;
			GameManager.SceneTransition(CurrentScene.Menu, CurrentScene.Gameplay);
			while ((g = UnityEngine.Object.FindObjectOfType<GamePlay>()) == null) Tick();
			Tick();

			// The buy-in window spans 500,000 to the whole currency; the human drags its knob to the end.
			long offset = 0, last = 0;
			buyIn = () => {
				DragBuyIn();
				last = Money(g.betWindowTextObj);
				offset = GameManager.GetCurrency() - last;
				Tap(g.btnWindowBuyInItem);
			};
			// Each hand: the currency follows the stack, a won or lost hand goes to the history, the
			// hand counts as played, the save holds it all.
			onShare = () => {
				Books(false);
				long stack = HumanShown();
				Assert.Equal(GameManager.GetCurrency() - offset, stack);
				Assert.Equal(played + hands + 1, (int)save.Achievement_Played);
				if (stack != last)
				{
					Assert.Equal(++histories, (int)save.historyCounts);
					Hashtable entry = (Hashtable)JSON.JsonDecode(save.gameHistory[save.historyIndex - 1]);
					Assert.Equal(stack - last, Convert.ToInt64(entry["Result"]));
				}
				last = stack;
				Hashtable saved = (Hashtable)JSON.JsonDecode(ZendeNex.GetGameData());
				Assert.Equal(GameManager.GetCurrency(), Convert.ToInt64(saved["Currency"]));
				Assert.Equal((int)save.Achievement_Played, Convert.ToInt32(saved["Achievement_Played"]));
			};
			Until(() => hands == 1 || g.betButtons.Any(b => b.enable));
			Assert.Equal("500 / 1,000", g.blindsInfoTextObj.GetComponent<TextMesh>().text);
			Assert.Equal(800000, last);

			// The settings overlay holds the table: a bet button does nothing until its return. Its
			// Home offers another game at this table (Yes) or the lobby.
			Until(() => g.betButtons.Any(b => b.enable && b.item.collider.enabled));
			Tap(g.btnSettingItem);
			Assert.Same(g, GameManager.gambleBehavior);
			GamePlay.Button call = g.betButtons.First(b => b.enable);
			Tap(call.item);
			EngineLoop.Run(2f, Dt);
			Assert.True(call.item.collider.enabled);
			Camera menu = GameManager.game_Manager.mainCamera.GetComponent<Camera>();
			Transform settings = GameManager.setting_Manager.buttons_Transform;
			PopUpMessage popUp = GameManager.popUp_Manager;
			Tap(settings.Find("btn_Home"), menu);
			Assert.Equal("Play another game at this table?", popUp.popUpMessage_Text.text.Replace("\n", " "));
			Until(() => !popUp.IsPlaying());
			Tap(popUp.btn_Yes_Obj.transform, menu);
			Assert.False(GameManager.isSettingActive);
			EngineLoop.Run(0.5f, Dt);

			// Its buttons reach the table: the music off, the fastest speed, the other language; the
			// corner button returns to it.
			Until(() => g.betButtons.Any(b => b.enable && b.item.collider.enabled));
			Tap(g.btnSettingItem);
			Tap(settings.Find("btn_Music"), menu);
			Assert.Equal(0f, ObscuredPrefs.GetFloat("MusicVolume", 1f));
			Assert.Equal("Music: Off", GameManager.setting_Manager.texts_Transform.Find("Music").GetComponent<TextMesh>().text);
			Assert.Equal(0f, GameObject.Find("_GAudioManager").GetComponentInChildren<AudioSource>().volume);
			Tap(settings.Find("btn_Speed"), menu);
			Assert.Equal(2, save.GameSpeed);
			Assert.Equal(0.3f, GameSystem.Sys().gameSpeed);
			Tap(settings.Find("btn_ZH_TW"), menu);
			Assert.Equal("ZH_TW", ObscuredPrefs.GetString("Language", ""));
			Assert.Equal("ZH_TW", GameSystem.Sys().language);
			Assert.Equal(GameSystem.GetDecisionName(call.decision), call.text.GetComponent<TextMesh>().text);
			Tap(GameManager.menu_Manager.button_Sprite.transform, menu);
			Assert.False(GameManager.isSettingActive);
			EngineLoop.Run(0.5f, Dt);

			Until(() => hands == 3);
			// The computers sat down with the profiles the GameManager gave, showed the blinds and decided.
			Assert.InRange(seated, 2, 6);
			Assert.All(g.computers.Where(c => c.isJoinGame), c => Assert.NotEqual("", c.nameTextObj.GetComponent<TextMesh>().text));
			Assert.True(blinds);
			Assert.Contains(computerDecisions, d => d != DecisionType.Fold);
			Assert.NotEmpty(windowBets);

			// Enough coins for a higher table: the session ends on a popup; its Yes returns to the lobby.
			GameManager.SetCurrency(6000000);
			onShare = () => { };
			Until(() => popUp.popUpMessage_Obj.activeSelf && !popUp.IsPlaying());
			Tap(popUp.btn_Yes_Obj.transform, menu);
			EngineLoop.Run(2f, Dt);
			Assert.True(g == null);
			Assert.Equal(CurrentScene.Menu, GameManager.currentScene);
		}

		[Fact]
		public void TheTableOnItsOwnPlaysWithItsDefaults()
		{
			// No GameManager: buy-in 500,000 to 1,000,000, blinds 5,000 / 10,000, commission 0.5.
			g = Scenes.Table();
			Tick();
			long bought = 0;
			buyIn = () => { bought = Money(g.betWindowTextObj); Tap(g.btnWindowBuyInItem); };
			int showdowns = 0;
			onShare = () => {
				Books(true);
				if (g.playerResultObj.activeSelf || g.computers.Any(c => c.resultObj.activeSelf)) showdowns++;
			};
			Until(() => hands >= 3 && showdowns > 0);

			Assert.Equal("5,000 / 10,000", g.blindsInfoTextObj.GetComponent<TextMesh>().text);
			Assert.Equal(500000, bought);
			Assert.InRange(seated, 2, 6);
			Assert.True(blinds);
			Assert.Contains(computerDecisions, d => d != DecisionType.Fold);
			Assert.NotEmpty(windowBets);
		}

		/// <summary>A computer seat whose decisions the test scripts.</summary>
		class ScriptedSeat : ComputerPlayer, Seat.IBehaviour
		{
			public Func<DecisionType[], Core, Seat, Seat.Decision> script;
			public new Seat.Decision MakeDecision(DecisionType[] possible, Core core, Seat player) => script(possible, core, player);
		}

		ScriptedSeat[] seats;

		// The scene's table cut to three seats (the human and two scripted computers), its debug deck
		// left active; the random draws seeded.
		void ThreeSeats()
		{
			UnityEngine.Random.InitState(8);
			g = Scenes.Table();
			seats = new ScriptedSeat[2];
			for (int i = 0; i < g.computers.Length; i++)
			{
				ComputerPlayer c = g.computers[i];
				c.gameObject.SetActive(false);
				if (i >= seats.Length) continue;
				seats[i] = c.gameObject.AddComponent<ScriptedSeat>();
				foreach (FieldInfo f in typeof(ComputerPlayer).GetFields()) f.SetValue(seats[i], f.GetValue(c));
				UnityEngine.Object.DestroyImmediate(c);
				seats[i].gameObject.SetActive(true);
				seats[i].script = (possible, core, p) => new Seat.Decision(new[] { DecisionType.Check, DecisionType.Call, DecisionType.AllIn }.First(possible.Contains), 0);
			}
			g.computers = seats;
			g.testCheater.playerObjs = g.testCheater.playerObjs.Take(3).ToArray();
			g.testCheater.gameObject.SetActive(true);
			buyIn = () => {
				DragBuyIn();
				Tap(g.btnWindowBuyInItem);
			};
			Tick();
		}

		// At the debug deck's panel: each seat's two cards and the board are stepped by taps to
		// the cards given (first moved off any card wanted elsewhere), then Start.
		void Deal(string[] hands, string board)
		{
			DebugTestCheater deck = g.testCheater;
			var slots = new List<(tk2dUIItem item, PokerCard card, Card want)>();
			for (int i = 0; i < hands.Length; i++)
			{
				DebugPlayer hand = deck.playerObjs[i].GetComponentInChildren<DebugPlayer>(true);
				Card[] cards = Cards(hands[i]);
				slots.Add((hand.item01, hand.card01, cards[0]));
				slots.Add((hand.item02, hand.card02, cards[1]));
			}
			Card[] boardCards = Cards(board);
			for (int i = 0; i < 5; i++) slots.Add((deck.boardCardItems[i], deck.boardCards[i], boardCards[i]));
			string[] wanted = slots.Select(s => s.want.debugInfo).ToArray();
			foreach (var s in slots) while (wanted.Contains(Shown(s.card))) Tap(s.item);
			foreach (var s in slots) while (Shown(s.card) != s.want.debugInfo) Tap(s.item);
			Tap(deck.btnStart);
		}

		[Fact]
		public void TheDebugDeckDealsTheCardsATesterChose()
		{
			ThreeSeats();
			string[] chosen = { "As Ks", "2h 7c", "9d 9c" };
			int opened = 0;
			onDeck = () => {
				// The table waits while the panel is open.
				long[] before = seats.Select(s => s.targetPlayer.gameMoney).ToArray();
				EngineLoop.Run(3f, Dt);
				Assert.True(g.testCheater.gameObject.activeSelf);
				Assert.Equal(before, seats.Select(s => s.targetPlayer.gameMoney));
				opened++;
				Deal(chosen, "Ah Kh 3c 8d Jd");
			};
			decide = live => Pick(live, DecisionType.Check, DecisionType.Call);
			Until(() => hands == 1);

			Assert.True(opened >= 1);
			Assert.Equal(new[] { "Spade-A", "Spade-K" }, g.playerPokerCards.Select(Shown));
			Assert.Equal(Cards("Ah Kh 3c 8d Jd").Select(c => c.debugInfo), g.boardPokerCards.Select(Shown));
			for (int i = 0; i < 2; i++) Assert.Equal(Cards(chosen[i + 1]).Select(c => c.debugInfo), seats[i].resultCards.Select(Shown));
		}

		// The hand of the mended slips: the short computer holds aces and moves all in on the flop,
		// the human (kings, the biggest stack) raises over it, the other computer (queens) calls:
		// the main pot is the short computer's, the side pot the human's.
		void SidePot()
		{
			ScriptedSeat shortSeat = null;
			onDeck = () => {
				Assert.Equal(2, seats.Count(s => s.targetPlayer != null));
				shortSeat = seats.OrderBy(s => s.targetPlayer.gameMoney).First();
				Deal(shortSeat == seats[0] ? new[] { "Ks Kh", "As Ah", "Qs Qh" } : new[] { "Ks Kh", "Qs Qh", "As Ah" }, "2c 7d 9h 3s 8c");
			};
			foreach (ScriptedSeat s in seats)
			{
				var rest = s.script;
				s.script = (possible, core, p) => s == shortSeat && core.getPlayerInPlay(0) != null && core.getBoardCardCount() == 3 && possible.Contains(DecisionType.Bet)
					? new Seat.Decision(DecisionType.AllIn, 0) : rest(possible, core, p);
			}
			decide = live => g.boardPokerCards.Count(c => c.gameObject.activeSelf) >= 3 && live.All(b => b.decision != DecisionType.Check)
				? Pick(live, DecisionType.Raise, DecisionType.AllIn) : Pick(live, DecisionType.Check, DecisionType.Call);
		}

		[Fact]
		public void SidePotChipsFlyToTheSeatThatWonThem()
		{
			ThreeSeats();
			SidePot();
			// Where each pot pile's chips end up, by the pile they land on.
			var landed = new Dictionary<ChipAnimation, HashSet<ChipAnimation>>();
			var flying = new Dictionary<GameObject, (ChipAnimation pot, Vector3 at)>();
			Action deal = onDeck;
			onDeck = () => { landed.Clear(); deal(); };
			onShare = () => { };
			Until(() => {
				ChipAnimation[] piles = g.computers.Select(c => c.chipAnimation).Append(g.playerChipAnimation).ToArray();
				foreach (ChipAnimation pot in g.potChipAnimation)
					foreach (Transform t in pot.transform)
						if (t.name == "Chip(Clone)") flying[t.gameObject] = (pot, t.position);
				foreach (var f in flying.Where(f => f.Key == null).ToList())
				{
					ChipAnimation to = piles.OrderBy(p => Vector3.Distance(p.getWorldOrigin(), f.Value.at)).First();
					if (Vector3.Distance(to.getWorldOrigin(), f.Value.at) < Vector3.Distance(g.dealCardFromObj.transform.position, f.Value.at))
					{
						if (!landed.ContainsKey(f.Value.pot)) landed[f.Value.pot] = new HashSet<ChipAnimation>();
						landed[f.Value.pot].Add(to);
					}
					flying.Remove(f.Key);
				}
				return hands == 1;
			});

			ScriptedSeat aces = seats.First(s => s.resultCards.Select(Shown).Contains("Spade-A"));
			Assert.Equal(new[] { aces.chipAnimation }, landed[g.potChipAnimation[0]]);
			Assert.Equal(new[] { g.playerChipAnimation }, landed[g.potChipAnimation[1]]);
		}
	}
}
