// The scenes of the game as the Unity project holds them (their content is not in the repository):
// the objects the scripts find by name or hold in their inspector fields, built inactive, fields
// set, then activated, as a scene load does. Scene 0: ZendeNexInit and the Splash; 1: StartUpLoading;
// 2: the main scene (GameManager, its screens' managers, the card pool, Loading); "GamePlay": the
// table, loaded additively under the root "Root". Art and sound are blank placeholders.
//
// API: Scenes.ServerUrl (the game server the SDK posts to), Scenes.Load(level, additive) (the
// EngineLoop.SceneLoader), Scenes.Init() (ZendeNexInit alone), Scenes.Main() → the GameManager,
// Scenes.Table() → the GamePlay.
using System;
using System.Collections.Generic;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scenes
{
	/// <summary>The server URL in the form the SDK takes whole (".../APP_KEY/vVERSION/").</summary>
	public static string ServerUrl = "http://127.0.0.1:8080/app/v1/";

	public static void Load(object level, bool additive)
	{
		switch (level)
		{
		case 0: Init(); Splash(); break;
		case 1: StartUp(); break;
		case 2: Main(); break;
		case "GamePlay": Table(); break;
		default: Debug.LogWarning("Scenes: no scene " + level); break;
		}
	}

	/// <summary>ZendeNexInit (kept across loads): the SDK against ServerUrl, network on.</summary>
	public static ZendeNexInit Init()
	{
		ZendeNexInit init = Root("ZendeNexInit").AddComponent<ZendeNexInit>();
		init.useFullUrl = true;
		init.serverUrl = ServerUrl;
		init.devHasNetwork = true;
		return Activate(init);
	}

	public static Splash Splash()
	{
		Splash s = Root("Splash").AddComponent<Splash>();
		s.menu_Material = Mat("Menu");
		s.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "Splash", length = 2f }, "Splash");
		return Activate(s);
	}

	public static StartUpLoading StartUp()
	{
		StartUpLoading s = Root("StartUpLoading").AddComponent<StartUpLoading>();
		Fill(s);
		return Activate(s);
	}

	/// <summary>The main scene; returns its GameManager.</summary>
	public static GameManager Main()
	{
		List<GameObject> roots = new List<GameObject>();
		GameObject mainCamera = MakeCamera("Main Camera", roots, 0f);
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<AudioListener>();
		GameObject effectCamera = MakeCamera("Effect Camera", roots, 1f);

		GameObject background = Root("Background", roots);
		SpriteRenderer backgroundSprite = background.AddComponent<SpriteRenderer>();
		SpriteRenderer dealer = Node(background.transform, "dealer", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

		// The card pool and its prefabs (inactive: they only serve as originals).
		SpawnPool pool = Root("CardSpawner", roots).AddComponent<SpawnPool>();
		pool.poolName = "CardSpawner";
		Action<Transform>[] prefabs = { CpuProfile, AvatarFramePrefab, LeaderboardPrefab, QuestPrefab, FriendPrefab, HistoryPrefab };
		string[] prefabNames = { "CPU_Profile", "AvatarFrame", "Leaderboard", "Quest", "Friend", "History" };
		for (int i = 0; i < prefabs.Length; i++)
		{
			GameObject go = new GameObject(prefabNames[i]);
			go.SetActive(false);
			prefabs[i](go.transform);
			go.transform.SetParent(pool.transform, false);
			pool.prefabs.Add(go.transform);
		}

		Root("StaticCoroutine", roots).AddComponent<StaticCoroutine>();
		TouchManager touch = Root("TouchManager", roots).AddComponent<TouchManager>();

		// Loading: the suit sprites turn under Loading_Anchor, whose animation GameManager plays.
		GameObject loadingAnchor = Root("Loading_Anchor", roots);
		Animation loadingAnim = AddAnim(loadingAnchor, "Loading_Fast", "Loading_Out");
		loadingAnim["Loading_Fast"].wrapMode = WrapMode.Loop;
		Loading loading = Node(loadingAnchor.transform, "Loading").AddComponent<Loading>();
		Fill(loading);

		GameManager gm = Root("GameManager", roots).AddComponent<GameManager>();
		gm.menuManager = Menu(roots, background.transform);
		gm.signInManager = ScreenOf<SignInManager>("SignIn", roots, SignIn);
		gm.questAchievementManager = ScreenOf<QuestAchievementManager>("QuestAchievement", roots, QuestAchievement);
		gm.dailyManager = ScreenOf<DailyManager>("Daily", roots, Daily);
		gm.leaderboardsManager = ScreenOf<LeaderboardsManager>("Leaderboards", roots, Leaderboards);
		gm.titlesManager = ScreenOf<TitlesManager>("Titles", roots, Titles);
		gm.levelManager = ScreenOf<LevelManager>("Level", roots, Level);
		gm.purchaseManager = ScreenOf<PurchaseManager>("Purchase", roots, Purchase);
		gm.historyManager = ScreenOf<HistoryManager>("History", roots, m => AddAnim(m.history_Anim.gameObject, "History_In", "History_Out"));
		gm.chestManager = ScreenOf<ChestManager>("Chest", roots, Chest);
		gm.settingManager = ScreenOf<SettingManager>("Setting", roots, Setting);
		gm.friendManager = ScreenOf<FriendManager>("Friend", roots, Friend);
		gm.renameManager = ScreenOf<RenameManager>("Rename", roots, Rename);
		gm.popUpMessageManager = PopUp(roots);
		gm.personalInfoManager = ScreenOf<PersonalInfoManager>("PersonalInfo", roots, PersonalInfo);
		gm.touchManager = touch;

		gm.mainCamera = mainCamera;
		gm.effectCamera = effectCamera;
		gm.background = backgroundSprite;
		gm.background_Obj = background;
		gm.dealer_Sprite = dealer;
		gm.loading_Anim = loadingAnim;
		gm.profileSprite = Profile(gm.menuManager.personal_Transform, "Profile");
		gm.resolution_Transforms = new[] { background.transform };
		gm.menu_AudioPlayer = gm.gameObject.AddComponent<AudioSource>();
		gm.music_AudioPlayers = new[] { gm.menu_AudioPlayer };
		gm.effect_AudioPlayers = new[] { Node(gm.transform, "Effects", typeof(AudioSource)).GetComponent<AudioSource>() };
		gm.effectClips = new[] { new AudioClip { name = "Effect_0" }, new AudioClip { name = "Effect_1" }, new AudioClip { name = "Effect_2" } };
		gm.coinSprites = new[] { gm.menuManager.coinSprite };
		gm.currencySign = new TextMesh[5];
		for (int i = 0; i < 5; i++) gm.currencySign[i] = Text(gm.transform, "CurrencySign_" + (i + 1));
		Fill(gm, "popUpMessageListner");

		// The screens are closed at load: each one's Initialization opens it.
		foreach (GameObject screen in new[] { gm.signInManager.signIn_Obj, gm.questAchievementManager.questAchievement_Obj, gm.dailyManager.daily_Obj, gm.leaderboardsManager.leaderboards_Obj, gm.titlesManager.title_Obj, gm.levelManager.level_Obj, gm.purchaseManager.purchase_Obj, gm.historyManager.history_Obj, gm.chestManager.chest_Obj, gm.settingManager.setting_Obj, gm.friendManager.friend_Obj, gm.renameManager.rename_Obj, gm.personalInfoManager.personalInfo_Obj })
			screen.SetActive(false);
		foreach (GameObject root in roots) root.SetActive(true);
		return gm;
	}

	/// <summary>The table scene (loaded additively): its root "Root" holds GamePlay, its cameras,
	/// six computer seats, the cards, chip piles, buttons and windows its fields name.</summary>
	public static GamePlay Table()
	{
		GameObject root = Root("Root");
		GamePlay g = root.AddComponent<GamePlay>();
		g.uiCamera = Node(root.transform, "UICamera", typeof(Camera), typeof(tk2dUICamera)).GetComponent<tk2dUICamera>();
		g.uiCamera.GetComponent<Camera>().orthographic = true;
		g.uiCamera.transform.position = new Vector3(0f, 0f, -10f);
		g.worldCamera = Node(root.transform, "WorldCamera", typeof(Camera)).GetComponent<Camera>();
		g.computers = new ComputerPlayer[6];
		for (int i = 0; i < g.computers.Length; i++)
		{
			ComputerPlayer seat = Node(root.transform, "Computer_" + (i + 1), typeof(tk2dSprite)).AddComponent<ComputerPlayer>();
			seat.transform.localPosition = new Vector3(Mathf.Cos(i * 0.9f) * 4f, Mathf.Sin(i * 0.9f) * 2f, 0f);
			seat.handCards = Cards(seat.transform, "Hand", 2);
			seat.handBGCardObjs = Objs(seat.transform, "HandBG", 2, typeof(tk2dSprite));
			// The result cards lie under resultObj, which shows them only at the seat's showdown.
			seat.resultObj = Node(seat.transform, "resultObj");
			seat.resultCardObjs = Objs(seat.resultObj.transform, "ResultCard", 2, typeof(tk2dSprite));
			seat.resultCards = new PokerCard[2];
			seat.resultBGCardObjs = new GameObject[2];
			for (int n = 0; n < 2; n++)
			{
				seat.resultBGCardObjs[n] = Node(seat.resultCardObjs[n].transform, "ResultBG_" + (n + 1), typeof(tk2dSprite));
				seat.resultCards[n] = Node(seat.resultCardObjs[n].transform, "Result_" + (n + 1), typeof(tk2dSprite), typeof(PokerCard)).GetComponent<PokerCard>();
			}
			seat.chipAnimation = Pile(Node(seat.transform, "Chips").AddComponent<ChipAnimation>());
			Fill(seat);
			g.computers[i] = seat;
		}
		g.boardPokerCards = Cards(root.transform, "Board", 5);
		g.boardPokerObjs = Array.ConvertAll(g.boardPokerCards, c => c.gameObject);
		g.boardPokerBGObjs = Objs(root.transform, "BoardBG", 5, typeof(tk2dSprite));
		g.playerPokerCards = Cards(root.transform, "Player", 2);
		g.playerPokerBGObjs = Objs(root.transform, "PlayerBG", 2, typeof(tk2dSprite));
		g.potChipAnimation = new ChipAnimation[6];
		for (int i = 0; i < 6; i++) g.potChipAnimation[i] = Pile(Node(root.transform, "Pot_" + (i + 1)).AddComponent<ChipAnimation>());
		g.betButtons = new GamePlay.Button[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject b = Button(root.transform, "btn_Bet_" + (i + 1));
			g.betButtons[i] = new GamePlay.Button { item = b.AddComponent<tk2dUIItem>(), text = Text(b.transform, "Text").gameObject, mainBoard = Node(b.transform, "Main", typeof(tk2dSprite)), backBoard = Node(b.transform, "Back", typeof(tk2dSprite)) };
		}
		g.tableObjs = Objs(root.transform, "Table", 10, typeof(tk2dSprite));
		g.playerChipAnimation = Pile(Node(root.transform, "PlayerChips").AddComponent<ChipAnimation>());
		Fill(g);
		foreach (FieldInfo f in typeof(GamePlay).GetFields())
			if (f.FieldType == typeof(tk2dUIItem)) ((tk2dUIItem)f.GetValue(g)).gameObject.AddComponent<BoxCollider>();
		TableParts(g);
		return Activate(g);
	}

	/// <summary>What the table's scripts read beyond their fields' objects: seats facing the world
	/// camera; the UI camera in front of it; pots, the human's chips and the deck apart; the buttons
	/// where a tap finds them (in front of the main scene), the windows' parts under their windows;
	/// the bet slider (a knob to grab on a -4…4 track, a full-screen drag surface); the debug deck's
	/// panel (seven hands, the board, Random/Start/Skip), left inactive as shipped.</summary>
	static void TableParts(GamePlay g)
	{
		DebugTestCheater deck = g.testCheater;
		foreach (ComputerPlayer seat in g.computers)
		{
			UnityEngine.Object.DestroyImmediate(seat.faceCamera.gameObject);
			seat.faceCamera = g.worldCamera;
			seat.headPositionObj.AddComponent<SpriteRenderer>();
		}
		g.uiCamera.GetComponent<Camera>().depth = 1f;
		for (int i = 0; i < g.potChipAnimation.Length; i++) g.potChipAnimation[i].transform.localPosition = new Vector3(-3f + 1.2f * i, 1f, 0f);
		g.playerChipAnimation.transform.localPosition = new Vector3(0f, -2.5f, 0f);
		g.dealCardFromObj.transform.localPosition = new Vector3(0f, 3f, 0f);
		Action<Component, Transform, float, float> place = (c, parent, x, y) => {
			if (parent != null) c.transform.SetParent(parent, false);
			c.transform.localPosition = new Vector3(x, y, parent == null ? -5f : 0f);
		};
		for (int i = 0; i < g.betButtons.Length; i++) place(g.betButtons[i].item, null, 2f + 2f * i, -4f);
		place(g.btnSettingItem, null, -8f, 4f);
		Transform window = g.betWindowObj.transform, share = g.sharePageObj.transform;
		window.localPosition = share.localPosition = new Vector3(0f, 0f, -6f);
		foreach (tk2dUIItem item in new[] { g.btnWindowBetItem, g.btnWindowAllInItem, g.btnWindowBuyInItem }) place(item, window, 4f, -2f);
		place(g.btnWindowCloseItem, window, 6f, 2f);
		tk2dUIItem[] percents = { g.btnWindow10PerItem, g.btnWindow30PerItem, g.btnWindow50PerItem, g.btnWindow70PerItem, g.btnWindow100PerItem };
		for (int i = 0; i < percents.Length; i++) place(percents[i], window, -6f + 2f * i, 2f);
		foreach (GameObject text in new[] { g.betWindowTextObj, g.btnWindowBetTextObj, g.btnWindowAllInTextObj, g.btnWindowBuyInTextObj }) text.transform.SetParent(window, false);
		g.betLeft = -4f;
		g.betRight = 4f;
		place(g.betScrollObj.transform, window, g.betLeft, -1f);
		place(g.betScrollTouch, g.betScrollObj.transform, 0f, 0f);
		g.betScrollTouch.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.2f);
		g.fullScreenTouch.gameObject.AddComponent<BoxCollider>().size = new Vector3(40f, 24f, 0.2f);
		place(g.btnConfirmItem, share, -3f, -3f);
		place(g.btnShareItem, share, 0f, -3f);
		place(g.btnReturnItem, share, 3f, -3f);
		foreach (GameObject text in new[] { g.shareMessageTextObj, g.btnConfirmTextObj, g.btnShareTextObj, g.btnReturnTextObj }) text.transform.SetParent(share, false);
		place(g.sharePageTouch, share, 0f, 0f);
		g.sharePageTouch.transform.localPosition = new Vector3(0f, 0f, 0.5f);
		g.sharePageTouch.gameObject.AddComponent<BoxCollider>().size = new Vector3(10f, 8f, 0.2f);

		deck.transform.localPosition = new Vector3(0f, 0f, -7f);
		deck.playerObjs = Objs(deck.transform, "Seat", 7);
		for (int i = 0; i < deck.playerObjs.Length; i++) deck.playerObjs[i].transform.localPosition = new Vector3(-6f + 2f * i, 3f, 0f);
		DebugPlayer hand = deck.playerPrototype;
		place(hand, deck.playerObjs[0].transform, 0f, 0f);
		foreach (tk2dUIItem item in new[] { hand.item01, hand.item02 }) Button(item.transform.parent, item.name);
		hand.item01.transform.localPosition = hand.card01.transform.localPosition = new Vector3(-0.45f, 0f, 0f);
		hand.item02.transform.localPosition = hand.card02.transform.localPosition = new Vector3(0.45f, 0f, 0f);
		foreach (PokerCard card in new[] { hand.card01, hand.card02 }) card.gameObject.AddComponent<tk2dSprite>();
		deck.boardCards = Cards(deck.transform, "Board", 5);
		deck.boardCardItems = new tk2dUIItem[5];
		for (int i = 0; i < 5; i++)
		{
			deck.boardCardItems[i] = Button(deck.transform, "btn_Board_" + (i + 1)).AddComponent<tk2dUIItem>();
			deck.boardCardItems[i].transform.localPosition = deck.boardCards[i].transform.localPosition = new Vector3(-4f + 2f * i, 0f, 0f);
		}
		tk2dUIItem[] deckButtons = { deck.btnRandom, deck.btnStart, deck.btnSkip };
		for (int i = 0; i < deckButtons.Length; i++)
		{
			Button(deck.transform, deckButtons[i].name);
			deckButtons[i].transform.localPosition = new Vector3(-3f + 3f * i, -3f, 0f);
		}
		deck.gameObject.SetActive(false);
	}

	static PokerCard[] Cards(Transform parent, string prefix, int count)
	{
		return Array.ConvertAll(Objs(parent, prefix, count, typeof(tk2dSprite), typeof(PokerCard)), o => o.GetComponent<PokerCard>());
	}

	static GameObject[] Objs(Transform parent, string prefix, int count, params Type[] components)
	{
		GameObject[] objs = new GameObject[count];
		for (int i = 0; i < count; i++) objs[i] = Node(parent, prefix + "_" + (i + 1), components);
		return objs;
	}

	// A chip pile: its chips' sprite and the amount's text.
	static ChipAnimation Pile(ChipAnimation pile)
	{
		pile.chipObj = Node(pile.transform, "Chip", typeof(tk2dSprite));
		pile.chipTextObj = Text(pile.transform, "Text").gameObject;
		return pile;
	}

	// --- the main scene's screens ---

	static GameObject MakeCamera(string name, List<GameObject> roots, float depth)
	{
		GameObject go = Root(name, roots);
		// Unity's default size, 5 (±8.9 by ±5 at 16:9): the widest page, the frames' five cards at
		// -6…6, is in view.
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.depth = depth;
		go.transform.position = new Vector3(0f, 0f, -10f);
		return go;
	}

	static MenuManager Menu(List<GameObject> roots, Transform background)
	{
		MenuManager m = Root("Menu", roots).AddComponent<MenuManager>();
		Transform t = m.transform;
		m.menu_Obj = Node(t, "Menu_Obj");
		m.menu_Anim = AddAnim(m.gameObject, "Menu_Button_In", "Menu_Button_Out", "Menu_Idle", "Menu_Mask_In", "Menu_Mask_Out");
		m.menu_Anim["Menu_Idle"].wrapMode = WrapMode.Loop;
		// The button row leaves with the menu and comes back with it.
		Shows(m.menu_Anim, "Menu_Button_Out", "Menu_Obj/Buttons", false);
		Shows(m.menu_Anim, "Menu_Button_In", "Menu_Obj/Buttons", true);
		m.currency_Transform = Node(m.menu_Obj.transform, "Currency_Anchor").transform;
		m.personal_Transform = Node(m.menu_Obj.transform, "Personal_Anchor").transform;
		m.buttons_Transform = Node(m.menu_Obj.transform, "Buttons").transform;
		m.logo_Transform = Node(m.menu_Obj.transform, "Logo", typeof(tk2dSprite)).transform;
		m.resolution_Transforms = new[] { m.currency_Transform, m.personal_Transform, m.buttons_Transform, m.logo_Transform, background };
		m.currencyText = Node(m.currency_Transform, "Coin/Text", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
		m.coinSprite = Node(m.currency_Transform, "Coin/Icon", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		m.coinAnimation = AddAnim(m.coinSprite.gameObject, "Icon_In");
		m.diamondText = Node(m.currency_Transform, "Diamond/Text", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
		m.diamondAnimation = AddAnim(Node(m.currency_Transform, "Diamond/Icon", typeof(tk2dSprite)), "Icon_In");
		m.nameText = Text(m.personal_Transform, "Name");
		m.titleText = Text(m.personal_Transform, "Title");
		m.levelText = Text(m.personal_Transform, "Level");
		// The menu's buttons (the touch handling goes by these names); the first one shows
		// btn_setting in the menu and btn_home on the other screens.
		m.button_Sprite = Button(t, "btn_Setting").GetComponent<tk2dSprite>();
		m.button_Sprite.transform.localPosition = new Vector3(-5f, 2.7f, -8f);	// over the table too
		Row(m.buttons_Transform, 0.6f, "btn_Play", "btn_Quest", "btn_Daily", "btn_Purchase", "btn_Chest", "btn_Friend", "btn_Leaderboards", "btn_Titles", "btn_Personal");
		m.questRewards = Badge(m.buttons_Transform.Find("btn_Quest"));
		m.chestRewards = Badge(m.buttons_Transform.Find("btn_Chest"));
		m.icon_Obj = Node(t, "Icon");
		m.localization_Sprites = new[] { Node(m.buttons_Transform, "btn_Play/Play_Word_", typeof(tk2dSprite)).GetComponent<tk2dSprite>() };
		Fill(m);
		return m;
	}

	static Transform Badge(Transform button)
	{
		Transform badge = Node(button, "Badge", typeof(tk2dSprite)).transform;
		Text(badge, "Number");
		return badge;
	}

	// The screens below: their manager's fields are filled first (each object named after its
	// field, under the manager), then the parts the code finds by name are added.

	static void SignIn(SignInManager m)
	{
		AddAnim(m.signIn_Anim.gameObject, "SignIn_In", "SignIn_Out");
		m.signIn_Transforms = new Transform[7];
		for (int i = 0; i < 7; i++)
		{
			Transform day = Node(m.signIn_Obj.transform, (i + 1).ToString()).transform;
			day.localPosition = new Vector3(-4.5f + 1.5f * i, 0f, 0f);
			AddAnim(day.gameObject, "SignIn_Open");
			Node(day, "Main", typeof(tk2dSprite));
			Transform on = Button(day, "btn_On").transform;
			Text(on, "Number");
			Node(on, "Icon", typeof(tk2dSprite));
			Node(day, "Number_On/Handle", typeof(tk2dSpriteAnimator));
			Node(day, "Number_On", typeof(tk2dSprite));
			Transform off = Node(day, "btn_Off", typeof(tk2dSprite)).transform;
			Text(off, "Number");
			Node(off, "Icon", typeof(tk2dSprite));
			Node(off, "signed_word_", typeof(tk2dSprite));
			Node(day, "Number_Off", typeof(tk2dSprite));
			m.signIn_Transforms[i] = day;
		}
		// After the sign-in a tap anywhere returns (shown by the code).
		m.touch_Obj.transform.SetParent(m.signIn_Obj.transform, false);
		m.touch_Obj.transform.localPosition = new Vector3(0f, 0f, -0.5f);
		m.touch_Obj.AddComponent<BoxCollider>().size = new Vector3(18f, 10f, 0.2f);
	}

	static void QuestAchievement(QuestAchievementManager m)
	{
		AddAnim(m.questAchievement_Anim.gameObject, "MainQuest_In", "MainQuest_Out", "QuestAchievement_In", "QuestAchievement_Out");
		Transform main = Node(m.questAchievement_Anim.transform, "Main").transform;
		Row(main, 2.5f, "btn_Daily", "btn_Achievement", "btn_SignIn");
		m.quest_Icon = Badge(main.Find("btn_Daily"));
		m.achievement_Icon = Badge(main.Find("btn_Achievement"));
		m.signIn_Icon = Badge(main.Find("btn_SignIn"));
		main.gameObject.SetActive(false);
		Shows(m.questAchievement_Anim, "MainQuest_In", "Main", true);
		foreach (Transform anchor in new[] { m.dailyQuest_Anchor, m.achievement_Anchor }) anchor.SetParent(m.questAchievement_Obj.transform, false);
		m.iconSprite.name = "Icon";
		m.resolution_Transforms = new[] { m.questAchievement_Obj.transform, m.iconSprite.transform };
	}

	static void Daily(DailyManager m)
	{
		AddAnim(m.daily_Anim.gameObject, "Main_Daily_In", "Main_Daily_Out", "Rules_In", "Rules_Out", "Daily_In", "Daily_Out");
		Transform main = Node(m.daily_Anim.transform, "Main").transform;
		Row(main, 1.5f, "btn_All", "btn_Coin", "btn_Diamond");
		main.gameObject.SetActive(false);
		Shows(m.daily_Anim, "Main_Daily_In", "Main", true);
		m.iconSprite.name = "Icon";
		m.resolution_Transforms = new[] { m.daily_Obj.transform, m.iconSprite.transform };
		m.coin_Transforms = TextCards(m.coin_Anchor, "Coin_", 4);
		m.diamond_Transforms = TextCards(m.diamond_Anchor, "Diamond_", 4);
		foreach (Transform anchor in new[] { m.all_Anchor, m.coin_Anchor, m.diamond_Anchor })
		{
			anchor.SetParent(m.daily_Obj.transform, false);
			anchor.gameObject.SetActive(false);	// shown by page
		}
	}

	// Cards with a title and a content text, named <prefix>1…, 5 units apart.
	static Transform[] TextCards(Transform anchor, string prefix, int count)
	{
		Transform[] cards = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			cards[i] = Node(anchor, prefix + (i + 1), typeof(tk2dSprite)).transform;
			cards[i].localPosition = new Vector3(-5 + 5 * i, 0f, 0f);
			Text(cards[i], "Title");
			Text(cards[i], "Content");
			Button(cards[i], "btn_Go");
		}
		return cards;
	}

	static void Leaderboards(LeaderboardsManager m)
	{
		// The screen's animation is on its parent, which keeps the opponent panel once
		// Initialization has moved the panel there.
		GameObject ui = new GameObject("Leaderboards_UI");
		m.transform.SetParent(ui.transform, false);
		Object.DestroyImmediate(m.leaderboards_Anim.gameObject);
		m.leaderboards_Anim = AddAnim(ui, "Leaderboards_In", "Leaderboards_Out", "LeaderboardInfo_In", "LeaderboardInfo_Out");
		Grows(m.leaderboards_Anim, "LeaderboardInfo_In", "Panel/opponentInfo");
		Shows(m.leaderboards_Anim, "LeaderboardInfo_Out", "Panel/opponentInfo", false);
		m.leaderboards_Transforms = Row(m.leaderboards_Obj.transform, 2.5f, "btn_Coin", "btn_Diamond", "btn_Played", "btn_Won", "btn_Title", "btn_Village");
		foreach (Transform tab in m.leaderboards_Transforms)
		{
			tab.localPosition += new Vector3(0f, 0f, -0.2f);	// in front of the rows
			Text(tab, "On").gameObject.tag = "On";
			Text(tab, "Off").gameObject.tag = "Off";
		}
		m.rankList_Transform.SetParent(m.leaderboards_Obj.transform, false);
		foreach (string name in new[] { "Name", "Rank", "Value" }) Text(m.selfTexts, name);
		// The opponent panel sits two levels down; Initialization moves its container beside the screen.
		m.opponentInfo.SetParent(Node(m.leaderboards_Obj.transform, "Info/Panel").transform, false);
		m.opponentInfo.localPosition = new Vector3(0f, 0f, -0.5f);
		Button(m.opponentInfo, "btn_Close").transform.localPosition = new Vector3(4.5f, 2f, 0f);
		Record(m.opponentInfo, Profile(m.opponentSprite), m.levelText, m.nameText, m.titleText, m.winText, m.lostText, m.drawText, m.winRateText, m.coinText);
		Text(m.transform, "Coin_Text");
		Text(m.transform, "Record_Text");
		m.resolution_Transforms = new[] { m.leaderboards_Obj.transform };
	}

	static void Titles(TitlesManager m)
	{
		AddAnim(m.title_Anim.gameObject, "MainUpgrade_In", "MainUpgrade_Out", "CoinUpgrade_In", "CoinUpgrade_Out", "Titles_In", "Titles_In_NotFirstTime", "Titles_Out");
		AddAnim(m.upgrade_Anim.gameObject, "Upgrade");
		Button(m.transform, "arrow_Transform").transform.localPosition = new Vector3(2.5f, -1.8f, 0f);
		m.arrow_Transform.SetParent(m.title_Obj.transform, false);
		// The titles' list is the page of Titles_In, hidden on the other pages.
		m.title_Anim.transform.SetParent(m.title_Obj.transform, false);
		m.title_Anchor.SetParent(m.title_Anim.transform, false);
		foreach (string clip in new[] { "Titles_In", "Titles_In_NotFirstTime" }) Shows(m.title_Anim, clip, "title_Anchor", true);
		AddAnim(m.arrow_Transform.gameObject, "Arrow_Active")["Arrow_Active"].wrapMode = WrapMode.Loop;
		m.iconSprite.name = "Icon";
		m.resolution_Transforms = new[] { m.title_Obj.transform, m.iconSprite.transform };
		Row(m.title_Obj.transform, 2.5f, "btn_Titles", "btn_CoinUpgrade");
		m.title_Transforms = new Transform[35];
		for (int i = 0; i < 35; i++)
		{
			Transform card = Node(m.title_Anchor, "Title_" + (i + 1)).transform;
			card.localPosition = new Vector3(-5f, 0.35f, 0f);
			AddAnim(card.gameObject, "Titles_Flip");
			foreach (string name in new[] { "Name", "Upgrade", "Contents", "Price" }) Text(card, "Texts/" + name);
			Node(card, "Texts/Price/Icon", typeof(tk2dSprite));
			foreach (string corner in new[] { "u_Left", "u_Right", "d_Left", "d_Right" }) Node(card, "Frame/Background/Corners/" + corner, typeof(tk2dSprite));
			Node(card, "Frame/Ribbons/Left", typeof(tk2dSprite));
			Node(card, "Frame/Ribbons/Right", typeof(tk2dSprite));
			Node(card, "Frame/Mask", typeof(tk2dSprite));
			Text(Button(card, "btn_TitleUpgrade/btn_Purchase").transform, "Text");
			card.Find("btn_TitleUpgrade").gameObject.SetActive(false);	// shown on the title to buy next
			Node(card, "icon_Received", typeof(tk2dSprite));
			m.title_Transforms[i] = card;
		}
	}

	static void Level(LevelManager m)
	{
		AddAnim(m.level_Anim.gameObject, "Level_In", "Level_In_NotFirstTime", "Level_Out");
		m.level_Anchor.SetParent(m.level_Obj.transform, false);
		m.level_Transforms = new Transform[10];
		for (int i = 0; i < 10; i++)
		{
			Transform row = Node(m.level_Anchor, "Level_" + (i + 1)).transform;
			row.localPosition = new Vector3(5.4f * (i - 1), 0f, 0f);	// the best level in the middle
			Text(row, "Texts/Price");
			Node(row, "Texts/Price/Icon", typeof(tk2dSprite));
			Text(row, "Texts/Condition");
			Node(row, "Best", typeof(tk2dSprite));
			Button(row, "btn_Level");
			Node(row, "Lock", typeof(tk2dSprite)).SetActive(i >= 4);	// levels 5 to 10 locked until bought
			if (i == 0) Node(row, "img_newbie_", typeof(tk2dSprite));
			m.level_Transforms[i] = row;
		}
	}

	static void Purchase(PurchaseManager m)
	{
		AddAnim(m.purchase_Anim.gameObject, "Main_Purchase_In", "Main_Purchase_Out", "Purchase_In", "Purchase_Out");
		m.iconSprite.name = "Icon";
		m.discount_Obj.name = "Discount";
		Node(m.discount_Obj.transform, "Word", typeof(tk2dSprite));
		// The avatar-frame page is the anchor's parent (shown and hidden by page).
		m.avatarFrame_Anchor.SetParent(Node(m.purchase_Obj.transform, "AvatarFrames").transform, false);
		m.resolution_Transforms = new[] { m.purchase_Obj.transform, m.main_Anchor, m.iconSprite.transform, m.discount_Obj.transform };
		m.main_Transforms = Row(m.main_Anchor, 2.5f, "btn_Diamond", "btn_Coin", "btn_Other", "btn_AvatarFrame", "btn_VIP");
		// The page tabs come in and go out with the shop.
		m.main_Anchor.SetParent(m.purchase_Anim.transform, false);
		m.main_Anchor.gameObject.SetActive(false);
		foreach (string clip in new[] { "Main_Purchase_In", "Purchase_In" }) Shows(m.purchase_Anim, clip, "main_Anchor", true);
		foreach (string clip in new[] { "Main_Purchase_Out", "Purchase_Out" }) Shows(m.purchase_Anim, clip, "main_Anchor", false);
		m.diamond_Transforms = new Transform[6];
		for (int i = 0; i < 5; i++)
		{
			Transform pack = Node(m.diamond_Anchor, (i + 1).ToString(), typeof(tk2dSprite)).transform;
			pack.localPosition = new Vector3(-5f + 5f * i, -1f, 0f);
			Text(pack, "Reward");
			Text(pack, "Diamond");
			Node(pack, "Icon_Diamond", typeof(tk2dSprite));
			Button(pack, "btn_Buy");
			m.diamond_Transforms[i] = pack;
		}
		Node(m.diamond_Transforms[0], "VIP", typeof(tk2dSprite));
		m.diamond_Transforms[5] = Node(m.diamond_Anchor, "Invite", typeof(tk2dSprite)).transform;
		Text(m.diamond_Transforms[5], "Title");
		Text(m.diamond_Transforms[5], "Content");
		// Coin packs: their price in diamonds and the coins they give, as the cards show them.
		string[] prices = { "10", "50", "100", "300", "500" }, coins = { "20,000", "110,000", "240,000", "780,000", "1,400,000" };
		m.coin_Transforms = new Transform[5];
		for (int i = 0; i < 5; i++)
		{
			m.coin_Transforms[i] = Node(m.coin_Anchor, "Coin_" + (i + 1), typeof(tk2dSprite)).transform;
			m.coin_Transforms[i].localPosition = new Vector3(-5f + 5f * i, -1f, 0f);
			Node(m.coin_Transforms[i], "Icon_Coin", typeof(tk2dSprite));
			Label(m.coin_Transforms[i], "Price", prices[i]);
			Label(m.coin_Transforms[i], "Coin", coins[i]);
			Button(m.coin_Transforms[i], "btn_Buy");
		}
		// Items, all in view (the page does not scroll); those bought with diamonds show their price.
		string[] items = { "ExpDouble_1", "ExpDouble_7", "CommisionFree_7", "CommisionFree_30", "RemoveAds" }, itemPrices = { "20", "100", "100", "300", null };
		m.other_Transforms = new Transform[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			m.other_Transforms[i] = Node(m.other_Anchor, items[i], typeof(tk2dSprite)).transform;
			m.other_Transforms[i].localPosition = new Vector3(-7f + 3.5f * i, -1f, 0f);
			Text(m.other_Transforms[i], "Title");
			Text(m.other_Transforms[i], "Day");
			if (itemPrices[i] != null) Label(m.other_Transforms[i], "Price", itemPrices[i]);
			Button(m.other_Transforms[i], "btn_Buy");
		}
		for (int i = 0; i < 4; i++) Node(m.pageTransform, (i + 1).ToString(), typeof(tk2dSprite));
		foreach (Transform anchor in new[] { m.diamond_Anchor, m.coin_Anchor, m.other_Anchor })
		{
			anchor.SetParent(m.purchase_Obj.transform, false);
			anchor.gameObject.SetActive(false);	// shown by page
		}
	}

	static void Chest(ChestManager m)
	{
		AddAnim(m.chest_Anim.gameObject, "Chest_In", "Chest_Out", "Chest_Open", "Chest_Open_VIP");
		foreach (Transform chest in new[] { m.close_Transform, m.vip_Close_Transform })
		{
			Button(m.transform, chest.name);
			AddAnim(chest.gameObject, "Chest_Idle")["Chest_Idle"].wrapMode = WrapMode.Loop;
		}
		foreach (Transform open in new[] { m.open_Transform, m.vip_Open_Transform })
			AddAnim(open.gameObject, "Chest_Sparkle")["Chest_Sparkle"].wrapMode = WrapMode.Loop;
		// The normal chest on the left, the VIP one on the right, each opening where it stands.
		Transform[] chests = { m.close_Transform, m.open_Transform, m.vip_Close_Transform, m.vip_Open_Transform };
		for (int i = 0; i < chests.Length; i++)
		{
			chests[i].SetParent(m.chest_Obj.transform, false);
			chests[i].localPosition = new Vector3(i < 2 ? -2.5f : 2.5f, 0f, 0f);
		}
		m.vip_CounterText.name = "CounterText_VIP";
		m.vipCheck_Transforms = new[] { m.vip_Close_Transform, m.vip_CounterText.transform };
	}

	static void Setting(SettingManager m)
	{
		AddAnim(m.setting_Anim.gameObject, "Setting_In", "Setting_Out");
		m.setting_Obj.transform.localPosition = new Vector3(0f, 0f, -8f);	// over the table
		m.buttons_Transform.SetParent(m.setting_Obj.transform, false);	// the panel's buttons
		Row(m.buttons_Transform, 0f, "btn_Music", "btn_Effect", "btn_Speed", "btn_History", "btn_Home", "btn_Support", "btn_ZH_TW", "btn_EN_US");
		Node(m.buttons_Transform, "btn_ZH_TW/Setting_ZH_TW_", typeof(tk2dSprite));
		Node(m.buttons_Transform, "btn_EN_US/Setting_EN_US_", typeof(tk2dSprite));
		foreach (string name in new[] { "Music", "Effect", "Speed", "Support", "Leave" }) Text(m.texts_Transform, name);
		m.historyText.transform.SetParent(m.texts_Transform, false);
		m.historyText.name = "History";
	}

	static void Friend(FriendManager m)
	{
		// The screen's animation is on the manager, above the friend's panel its Out clip closes.
		Object.DestroyImmediate(m.friend_Anim.gameObject);
		m.friend_Anim = AddAnim(m.gameObject, "Friend_In", "Friend_Out", "FriendInfo_In", "FriendInfo_Out");
		Shows(m.friend_Anim, "FriendInfo_Out", "friend_Obj/opponentInfo", false);
		Text(Node(m.friend_Obj.transform, "InviteFrame_2/Exp_Bar", typeof(tk2dClippedSprite)).transform, "Number");
		foreach (string t in new[] { "inviteCode_Text", "myCode_Transform", "inviteFrame_1_Text_Transform", "inviteFrame_2_Text_Transform" }) Text(m.transform, t);
		foreach (Transform b in new[] { m.btn_Retrieve_Sprite, m.btn_RetrieveExtra_Sprite })
		{
			Button(m.transform, b.name);
			Node(b, "Word", typeof(tk2dSprite));
		}
		Button(m.transform, m.btn_Confirm_Sprite.name);
		Node(m.btn_Confirm_Sprite.transform, "Submit_", typeof(tk2dSprite));
		Button(m.transform, m.inputCollider.name);
		// The code's field and its buttons on the left, the friends' list on the right, the
		// friend's panel in front of the list.
		Component[] parts = { m.inputCollider, m.btn_Confirm_Sprite, m.btn_Retrieve_Sprite, m.btn_RetrieveExtra_Sprite, m.friendList_Transform, m.opponentInfo };
		Vector3[] places = { new Vector3(-4f, 1.2f, 0f), new Vector3(-2.5f, 1.2f, 0f), new Vector3(-2.5f, -0.5f, 0f), new Vector3(-2.5f, -2f, 0f), new Vector3(4f, 0f, 0f), new Vector3(0f, 0f, -0.5f) };
		for (int i = 0; i < parts.Length; i++)
		{
			parts[i].transform.SetParent(m.friend_Obj.transform, false);
			parts[i].transform.localPosition = places[i];
		}
		Button(m.opponentInfo, "btn_Close").transform.localPosition = new Vector3(6.5f, 3.5f, 0f);
		Record(m.opponentInfo, Profile(m.friendSprite), m.levelText, m.nameText, m.titleText, m.winText, m.lostText, m.drawText, m.winRateText, m.coinText);
		m.resolution_Transforms = new[] { m.friend_Obj.transform };
	}

	static void Rename(RenameManager m)
	{
		AddAnim(m.rename_Anim.gameObject, "Rename_In", "Rename_Out");
		Button(m.rename_Obj.transform, "btn_RenameConfirm");
		m.btn_Confirm.transform.SetParent(m.rename_Obj.transform.Find("btn_RenameConfirm"), false);
		m.btn_Confirm.name = "Confirm_";
		Button(m.rename_Obj.transform, "btn_RenameInput").transform.localPosition = new Vector3(0f, 0.5f, 0f);
		m.rename_Obj.transform.Find("btn_RenameConfirm").localPosition = new Vector3(0f, -1.5f, 0f);
	}

	static void PersonalInfo(PersonalInfoManager m)
	{
		AddAnim(m.personalInfo_Anim.gameObject, "PersonalInfo_In", "PersonalInfo_Out");
		// The exp bar sits two levels under the panel that holds the level text.
		m.expTransform.gameObject.AddComponent<tk2dClippedSprite>();
		m.expTransform.SetParent(Node(m.personalInfo_Obj.transform, "Info/Exp").transform, false);
		Text(m.expTransform, "Percentage");
		Text(m.personalInfo_Obj.transform, "Info/Level");
		Profile(m.selfSprite);
		string[] items = { "CommisionFree", "ExpDouble", "AdFree", "VIP" };
		m.item_Transforms = new Transform[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			Transform item = Node(m.personalInfo_Obj.transform, "Items/" + items[i], typeof(tk2dSlicedSprite)).transform;
			Text(item, "Name");
			Text(item, "Timer/Day");
			Text(item, "Timer/Timer");
			Node(item, "Permanent");
			Node(item, "Icon", typeof(tk2dSprite));
			m.item_Transforms[i] = item;
		}
		m.avatarButton_Sprite.name = "btn_Avatar_";
		Button(m.transform, m.avatarButton_Sprite.name);
		m.avatarButton_Sprite.transform.SetParent(m.personalInfo_Obj.transform, false);
		m.avatarButton_Sprite.transform.localPosition = new Vector3(-4f, 1f, 0f);
		Button(m.personalInfo_Obj.transform, "btn_Rename").transform.localPosition = new Vector3(0f, -2.5f, 0f);
	}

	static PopUpMessage PopUp(List<GameObject> roots)
	{
		GameObject root = Root("PopUp", roots);
		root.transform.position = new Vector3(0f, 0f, -9f);	// in front of the screens and the table's settings
		Node(root.transform, "Mask", typeof(tk2dSprite));
		PopUpMessage p = Node(root.transform, "PopUpMessage").AddComponent<PopUpMessage>();
		p.popUpMessage_Obj = Node(p.transform, "Window");
		p.popUpMessage_Obj.SetActive(false);
		p.popUpMessage_Anim = AddAnim(p.gameObject, "PopUpMessage_In");
		Grows(p.popUpMessage_Anim, "PopUpMessage_In", "Window");
		p.popUpMessage_Text = Text(p.popUpMessage_Obj.transform, "Message");
		p.btn_Yes_Obj = Button(p.popUpMessage_Obj.transform, "btn_pop_Yes");
		p.btn_No_Obj = Button(p.popUpMessage_Obj.transform, "btn_pop_No");
		p.btn_Leave_Obj = Button(p.popUpMessage_Obj.transform, "btn_pop_Leave");
		foreach (GameObject b in new[] { p.btn_Yes_Obj, p.btn_No_Obj, p.btn_Leave_Obj }) Text(b.transform, "Text");
		p.resolution_Transform = root.transform;
		return p;
	}

	/// <summary>A player picture: the renderer shows the blank profile texture, under its frame.</summary>
	static SpriteRenderer Profile(SpriteRenderer sr)
	{
		Texture2D blank = new Texture2D(129, 129) { name = "profile" };
		sr.sprite = Sprite.Create(blank, new Rect(0, 0, 129, 129), new Vector2(0.5f, 0.5f), 100f);
		sr.sharedMaterial = Mat("Profile");
		foreach (string frame in new[] { "back_Frame", "front_Frame" })
			Node(sr.transform, frame, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sharedMaterial = Mat(frame);
		return sr;
	}

	/// <summary>An opponent's record in its panel: the picture on the left, the texts in a column beside it.</summary>
	static void Record(Transform panel, SpriteRenderer picture, params TextMesh[] texts)
	{
		picture.transform.SetParent(panel, false);
		picture.transform.localPosition = new Vector3(-3f, 1f, 0f);
		for (int i = 0; i < texts.Length; i++)
		{
			texts[i].transform.SetParent(panel, false);
			texts[i].transform.localPosition = new Vector3(0f, 2f - 0.6f * i, 0f);
		}
	}

	static SpriteRenderer Profile(Transform parent, string path) { return Profile(Node(parent, path, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()); }

	// --- the card pool's prefabs ---

	static void CpuProfile(Transform t)
	{
		Profile(t, "Profile");
		Text(t, "Level");
	}

	static void AvatarFramePrefab(Transform t)
	{
		Profile(t, "Profile");
		Text(t, "Price/Price");
		Node(t, "Price/Icon", typeof(tk2dSprite));
		Text(t, "Level");
		Text(t, "LevelRequirement");
		Transform buy = Button(t, "btn_purchase_buyframe").transform;
		Node(buy, "Text", typeof(tk2dSprite));
		Node(buy, "Background", typeof(tk2dSprite));
	}

	static void LeaderboardPrefab(Transform t)
	{
		Profile(t, "Profile");
		Node(t, "Frame/Left", typeof(tk2dClippedSprite));
		Node(t, "Frame/Right", typeof(tk2dClippedSprite));
		Node(t, "Icon", typeof(tk2dSprite));
		Node(t, "Coin", typeof(tk2dSprite));
		foreach (string name in new[] { "Rank", "Name", "Value", "Level" }) Text(t, "Texts/" + name);
		Button(t, "btn_Leaderboard_Opponent");
	}

	static void QuestPrefab(Transform t)
	{
		Transform card = Node(t, "Card", typeof(tk2dSprite)).transform;
		foreach (string star in new[] { "Star_1", "Star_2", "Star_3", "Crown" })
		{
			Node(card, star).tag = "Star";
			Node(card, star + "/" + star, typeof(tk2dSprite));
		}
		Node(card, "Completed", typeof(tk2dSprite));
		GameObject exp = Node(card, "Exp", typeof(tk2dClippedSprite));
		exp.tag = "Exp";
		Text(exp.transform, "Number");
		Node(exp.transform, "Quest_Progress_Words_", typeof(tk2dSprite));
		GameObject reward = Node(card, "Reward");
		reward.tag = "Reward";
		Text(reward.transform, "Money");
		Node(reward.transform, "Coin", typeof(tk2dSprite));
		Text(card, "Title");
		Text(card, "Content");
		Node(card, "Quest_Receive_", typeof(tk2dSprite));
		Button(card, "btn_GetReward");
	}

	static void FriendPrefab(Transform t)
	{
		Text(t, "Level");
		Text(t, "Name");
		Profile(t, "Profile");
		Button(t, "btn_Opponent");
	}

	static void HistoryPrefab(Transform t)
	{
		Node(t, "Win", typeof(tk2dSprite));
		Node(t, "Lost", typeof(tk2dSprite));
		Node(t, "Frame/Left", typeof(tk2dClippedSprite));
		Node(t, "Frame/Right", typeof(tk2dClippedSprite));
		foreach (string name in new[] { "Date", "Time", "Score" }) Text(t, "Texts/" + name);
	}

	// --- building blocks ---

	static GameObject Root(string name, List<GameObject> roots = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		roots?.Add(go);
		return go;
	}

	static T Activate<T>(T c) where T : Component
	{
		c.gameObject.SetActive(true);
		return c;
	}

	// A screen's manager on its own root: its objects made from its fields (see Fill), then the
	// parts the code looks up by name.
	static T ScreenOf<T>(string name, List<GameObject> roots, Action<T> parts) where T : MonoBehaviour
	{
		T m = Root(name, roots).AddComponent<T>();
		Fill(m);
		parts(m);
		return m;
	}

	/// <summary>The child at the path of names (made where missing), with these components.</summary>
	static GameObject Node(Transform parent, string path, params Type[] components)
	{
		Transform t = parent;
		foreach (string part in path.Split('/'))
		{
			Transform next = t.Find(part);
			if (next == null)
			{
				next = new GameObject(part).transform;
				next.SetParent(t, false);
			}
			t = next;
		}
		foreach (Type c in components) if (t.GetComponent(c) == null) t.gameObject.AddComponent(c);
		return t.gameObject;
	}

	/// <summary>A text as the screens hold them: its renderer and a stacked copy ("Outline").</summary>
	static TextMesh Text(Transform parent, string path)
	{
		GameObject go = Node(parent, path, typeof(TextMesh), typeof(MeshRenderer));
		go.GetComponent<MeshRenderer>().sharedMaterial = Mat("Font");
		Node(go.transform, "Outline", typeof(TextMesh), typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = Mat("Font");
		return go.GetComponent<TextMesh>();
	}

	/// <summary>A text showing its words (and its outline the same).</summary>
	static void Label(Transform parent, string path, string words)
	{
		TextMesh text = Text(parent, path);
		text.text = text.transform.Find("Outline").GetComponent<TextMesh>().text = words;
	}

	/// <summary>A button: a sprite with a collider to tap.</summary>
	static GameObject Button(Transform parent, string path)
	{
		GameObject go = Node(parent, path, typeof(tk2dSprite), typeof(BoxCollider));
		go.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
		return go;
	}

	/// <summary>Buttons side by side, 1.2 apart, centred at height y.</summary>
	static Transform[] Row(Transform parent, float y, params string[] names)
	{
		Transform[] row = new Transform[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			row[i] = Button(parent, names[i]).transform;
			row[i].localPosition = new Vector3(1.2f * (i - (names.Length - 1) / 2f), y, 0f);
		}
		return row;
	}

	/// <summary>An Animation with these clips (0.3 s each), played only when the code asks.</summary>
	static Animation AddAnim(GameObject go, params string[] clips)
	{
		Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		a.playAutomatically = false;
		foreach (string c in clips) a.AddClip(new AnimationClip { name = c, length = 0.3f }, c);
		return a;
	}

	/// <summary>The clip's pose: the object at the path under the animated object shown (or hidden)
	/// while it plays and after.</summary>
	static void Shows(Animation a, string clip, string path, bool shown)
	{
		float v = shown ? 1f : 0f;
		a.GetClip(clip).SetCurve(path, typeof(GameObject), "m_IsActive", AnimationCurve.Linear(0f, v, a[clip].length, v));
	}

	/// <summary>The clip's pose: the object at the path grows from scale 0 to 1.</summary>
	static void Grows(Animation a, string clip, string path)
	{
		foreach (string axis in new[] { "x", "y", "z" })
			a.GetClip(clip).SetCurve(path, typeof(Transform), "localScale." + axis, AnimationCurve.Linear(0f, 0f, a[clip].length, 1f));
	}

	static Material Mat(string name) { return new Material(Shader.Find("Unlit/Transparent")) { name = name }; }

	/// <summary>Sets the fields a scene would hold: every serialized reference still empty gets an
	/// object of its own named after the field (a child with that component, a text for a GameObject
	/// named …TextObj, a material, a clip), strings and arrays their empty value, as Unity's
	/// serialization leaves them.</summary>
	static void Fill(Component c, params string[] skip)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.IsInitOnly || f.IsNotSerialized || Array.IndexOf(skip, f.Name) >= 0) continue;
			Type t = f.FieldType;
			object v = f.GetValue(c);
			if (v != null && !(v is Object o && o == null)) continue;
			if (t == typeof(string)) f.SetValue(c, "");
			else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
			else if (typeof(Object).IsAssignableFrom(t)) f.SetValue(c, Made(c.transform, f.Name, t));
		}
	}

	static Object Made(Transform parent, string name, Type t)
	{
		if (t == typeof(Material)) return Mat(name);
		if (t == typeof(AudioClip)) return new AudioClip { name = name };
		if (t == typeof(TextMesh)) return Text(parent, name);
		if (t == typeof(GameObject)) return name.EndsWith("TextObj") ? Text(parent, name).gameObject : Node(parent, name);
		if (t == typeof(Transform)) return Node(parent, name).transform;
		if (t == typeof(Animation)) return AddAnim(Node(parent, name));
		Component comp = Node(parent, name, t).GetComponent(t);
		if (comp is Renderer r) r.sharedMaterial = Mat(name);
		if (comp is MonoBehaviour && t.Assembly == typeof(GameManager).Assembly) Fill(comp);
		return comp;
	}
}
