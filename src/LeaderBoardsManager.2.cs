using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
/// <summary>
/// Builds and shows the top-hundred leaderboard, pages it by tab, scrolls it and loads profile
/// pictures only for rows that come into view.
/// </summary>
public class LeaderboardsManager : MonoBehaviour
{
	[HideInInspector]
	public int opponentIndex;

	[HideInInspector]
	public string opponentName;

	[HideInInspector]
	public long opponentCoin;

	[HideInInspector]
	public long opponentWin;

	[HideInInspector]
	public long opponentPlayed;

	[HideInInspector]
	public int opponentLevel;

	[HideInInspector]
	public int opponentTitle;

	[HideInInspector]
	public SpriteRenderer opponentSprite;

	[HideInInspector]
	public string opponentAvatarFrame;

	public Transform rankList_Transform;

	public List<Transform> rankList_Transforms = new List<Transform>();

	public float goal;

	public GameObject leaderboards_Obj;

	public Transform[] leaderboards_Transforms;

	public Animation leaderboards_Anim;

	private Color dark = new Color(0.157f, 0f, 0f, 1f);

	private Color lightColor = new Color(0.961f, 0.882f, 0.667f, 1f);

	public Material darkMaterial;

	public Material lightMaterial;

	public Material levelMaterial;

	public Tab tab;

	public int leaderboardsCounts;

	public Transform selfTexts;

	public Transform opponentInfo;

	public Transform spawnerTransform;

	public List<ProfilePics> profilePics = new List<ProfilePics>();

	private int loadingQueue;

	public string currentPage = "Leaderboard";

	private Sprite DefaultSprite;

	public TextMesh nameText;

	public TextMesh titleText;

	public TextMesh winText;

	public TextMesh lostText;

	public TextMesh drawText;

	public TextMesh winRateText;

	public TextMesh coinText;

	public TextMesh levelText;

	public tk2dSprite coin_Level;

	public Transform Coin_Text;

	public Transform Record_Text;

	private float maxBoundary;

	public Transform[] resolution_Transforms;

	public tk2dSprite coin_Level_Sprite;

	[SerializeField]
	private float boundaryMargin = 0.5f;

	private void Awake()
	{
		GameManager.ResolutionCheck(this.resolution_Transforms);
		this.darkMaterial.color = this.dark;
		this.lightMaterial.color = this.lightColor;
	}

	private void Start()
	{
		this.DefaultSprite = Sprite.Create(GameManager.originalTexture, new Rect(0f, 0f, (float)GameManager.originalTexture.width, (float)GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100f);
	}

	public void Initialization()
	{
		this.currentPage = "Leaderboard";
		this.profilePics = new List<ProfilePics>();
		this.leaderboardsCounts = 0;
		this.leaderboards_Obj.SetActive(true);
		// Moves the opponent panel's container under this object's parent.
		this.opponentInfo.parent.parent = base.transform.parent;
		this.opponentInfo.gameObject.SetActive(false);
		this.rankList_Transforms = new List<Transform>();
		this.ResetList(Tab.Coin, ZendeNexGamble.RankingCoin.rankingDatas, ZendeNexGamble.RankingCoin);
		this.leaderboards_Anim.Play("Leaderboards_In");
	}

	public void Info_In()
	{
		this.leaderboards_Anim.Play("LeaderboardInfo_In");
	}

	public void Info_Out()
	{
		this.leaderboards_Anim.Play("LeaderboardInfo_Out");
	}

	public void Transition()
	{
		GameManager.game_Manager.LoadingAnimation(false);
		this.opponentInfo.localScale = Vector3.zero;
		this.opponentInfo.gameObject.SetActive(false);
		this.leaderboards_Anim.Play("Leaderboards_Out");
	}

	public void Close()
	{
		this.loadingQueue = 0;
		this.goal = 0f;
		for (int i = 0; i < this.profilePics.Count; i++)
		{
			// GameManager.originalTexture is the shared fallback picture, so only downloaded
			// textures are destroyed.
			if (this.profilePics[i].image != null && this.profilePics[i].image != GameManager.originalTexture)
			{
				UnityEngine.Object.Destroy(this.profilePics[i].image);
			}
		}
		// Moving a child to spawnerTransform changes rankList_Transform's child list during the
		// foreach. The outer while repeats until every row has been despawned.
		while (this.rankList_Transform.childCount > 0)
		{
			foreach (Transform transform in this.rankList_Transform)
			{
				transform.parent = this.spawnerTransform;
				this.rankList_Transforms.Remove(transform);
				PathologicalGames.PoolManager.Pools["CardSpawner"].Despawn(transform);
			}
		}
		this.profilePics.Clear();
		// Runs after the textures are destroyed and the cache is cleared, so their memory can be
		// reclaimed at once.
		GC.Collect();
		this.leaderboards_Obj.SetActive(false);
	}

	public bool IsPlaying()
	{
		return this.leaderboards_Anim.isPlaying;
	}

	private void ResetButton(string name)
	{
		foreach (Transform transform in this.leaderboards_Transforms)
		{
			if (transform.name == name)
			{
				transform.GetComponent<tk2dSprite>().SetSprite(name + "_Press");
				transform.GetComponent<tk2dSprite>().SortingOrder = 18;
				foreach (Transform transform2 in transform)
				{
					switch (transform2.tag)
					{
					case "On":
						transform2.gameObject.SetActive(true);
						this.ChangeText(transform2, GameManager.TextString("Others", name, GameManager.language_Type));
						break;
					case "Off":
						transform2.gameObject.SetActive(false);
						break;
					default:
						transform2.gameObject.SetActive(true);
						break;
					}
				}
			}
			else
			{
				transform.GetComponent<tk2dSprite>().SetSprite(transform.name);
				transform.GetComponent<tk2dSprite>().SortingOrder = 16;
				foreach (Transform transform2 in transform)
				{
					switch (transform2.tag)
					{
					case "On":
						transform2.gameObject.SetActive(false);
						break;
					case "Off":
						transform2.gameObject.SetActive(true);
						this.ChangeText(transform2, GameManager.TextString("Others", transform.name, GameManager.language_Type));
						break;
					default:
						transform2.gameObject.SetActive(false);
						break;
					}
				}
			}
		}
	}

	public void ResetList(Tab tabs, ZendeNexGamble.Ranking.Data[] rank, ZendeNexGamble.Ranking selfRank)
	{
		// Despawns the previous tab's rows before new ones are spawned into the same parent.
		while (this.rankList_Transform.childCount > 0)
		{
			foreach (Transform transform in this.rankList_Transform)
			{
				transform.parent = this.spawnerTransform;
				this.rankList_Transforms.Remove(transform);
				PathologicalGames.PoolManager.Pools["CardSpawner"].Despawn(transform);
			}
		}
		this.leaderboardsCounts = rank.Length;
		// The list is capped at 100 rows. Any extra entries in rank are ignored.
		if (this.leaderboardsCounts > 100)
		{
			this.leaderboardsCounts = 100;
		}
		// Every tab starts scrolled to the top.
		this.rankList_Transform.localPosition = Vector3.zero;
		this.rankList_Transforms = new List<Transform>();
		switch (tabs)
		{
		case Tab.Coin:
			this.ResetButton("btn_Coin");
			break;
		case Tab.Diamond:
			this.ResetButton("btn_Diamond");
			break;
		case Tab.Played:
			this.ResetButton("btn_Played");
			break;
		case Tab.Won:
			this.ResetButton("btn_Won");
			break;
		case Tab.Title:
			this.ResetButton("btn_Title");
			break;
		case Tab.Village:
			this.ResetButton("btn_Village");
			break;
		}
		this.tab = tabs;
		this.ChangeTextAndColor(this.selfTexts.FindChild("Name"), GameManager.gameSave.PlayerName, this.lightColor, this.dark);
		this.ChangeTextAndColor(this.selfTexts.FindChild("Rank"), selfRank.myRanking.ToString(), this.lightColor, this.dark);
		if (this.tab == Tab.Title)
		{
			this.ChangeTextAndColor(this.selfTexts.FindChild("Value"), GameManager.TextString("Title", "Title_" + selfRank.myValue, "Name_" + GameManager.language_Type), this.lightColor, this.dark);
		}
		else
		{
			this.ChangeTextAndColor(this.selfTexts.FindChild("Value"), GameManager.CurrencyType(selfRank.myValue), this.lightColor, this.dark);
		}
		if (this.tab == Tab.Coin)
		{
			this.coin_Level_Sprite.gameObject.SetActive(true);
			this.coin_Level_Sprite.SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel);
		}
		else
		{
			this.coin_Level_Sprite.gameObject.SetActive(false);
		}
		// Scroll limit in list units before screen scaling: 0.4 plus one 1.19 row step for each
		// row past the fifth. For 100 rows that is 0.4 + 95 * 1.19 = 113.45; for 5 rows it is 0.4.
		this.maxBoundary = 0.4f + (float)(this.leaderboardsCounts - 5) * 1.19f;
		this.maxBoundary *= GameManager.scale;
		for (int i = 0; i < this.leaderboardsCounts; i++)
		{
			Transform transform2 = PathologicalGames.PoolManager.Pools["CardSpawner"].Spawn("Leaderboard", this.rankList_Transform);
			// The row name is its 1-based rank. UpdateProfile parses it back to an index into
			// rankingDatas, so it must stay numeric.
			transform2.name = (i + 1).ToString();
			transform2.localScale = new Vector3(1f, 1f, 1f);
			// Rows sit 1.19 apart going down from y = 0.9. Row 1 is at 0.9, row 2 at -0.29, and
			// row 100 at -116.91. The step must match the one used in maxBoundary.
			transform2.localPosition = new Vector3(0.1f, 0.9f - (float)(i + 1 - 1) * 1.19f, 0f);
			this.rankList_Transforms.Add(transform2);
			foreach (Transform transform3 in transform2)
			{
				switch (transform3.name)
				{
				case "Profile":
					transform3.GetComponent<SpriteRenderer>().sprite = this.DefaultSprite;
					GameManager.ChangeAvatarFrame(transform3.GetComponent<SpriteRenderer>(), rank[i].headFrame);
					break;
				case "Frame":
					foreach (Transform transform4 in transform3)
					{
						// Ranks 1 to 3 get a gold frame and the player's own row a red one. The
						// checks use the 1-based rank i + 1.
						if (i + 1 < 4)
						{
							if (selfRank.myRanking == i + 1)
							{
								transform4.GetComponent<tk2dClippedSprite>().SetSprite("Rank_Buttom_Red");
							}
							else
							{
								transform4.GetComponent<tk2dClippedSprite>().SetSprite("Rank_Buttom_Gold");
							}
						}
						else
						{
							if (selfRank.myRanking == i + 1)
							{
								transform4.GetComponent<tk2dClippedSprite>().SetSprite("Rank_Buttom_Red");
							}
							else
							{
								transform4.GetComponent<tk2dClippedSprite>().SetSprite("Rank_Buttom_Black");
							}
						}
					}
					break;
				case "Icon":
					switch (i + 1)
					{
					default:
						transform3.gameObject.SetActive(false);
						break;
					case 1:
						transform3.gameObject.SetActive(true);
						transform3.GetComponent<tk2dSprite>().SetSprite("Rank_Gold");
						break;
					case 2:
						transform3.gameObject.SetActive(true);
						transform3.GetComponent<tk2dSprite>().SetSprite("Rank_Silver");
						break;
					case 3:
						transform3.gameObject.SetActive(true);
						transform3.GetComponent<tk2dSprite>().SetSprite("Rank_Bronze");
						break;
					}
					break;
				case "Coin_Level":
					if (this.tab == Tab.Coin)
					{
						transform3.gameObject.SetActive(true);
						// A coin level of zero or below falls back to the first coin sprite.
						if (rank[i].coin_Level > 0)
						{
							transform3.GetComponent<tk2dSprite>().SetSprite("s_coin_" + rank[i].coin_Level);
						}
						else
						{
							transform3.GetComponent<tk2dSprite>().SetSprite("s_coin_1");
						}
					}
					else
					{
						transform3.gameObject.SetActive(false);
					}
					break;
				case "Texts":
					foreach (Transform transform5 in transform3)
					{
						switch (transform5.name)
						{
						case "Rank":
							// Only ranks 4 and up show the number; the top three show a medal icon
							// instead.
							if (i + 1 > 3)
							{
								transform5.gameObject.SetActive(true);
							}
							else
							{
								transform5.gameObject.SetActive(false);
							}
							this.ChangeTextAndMat(transform5, transform2.name, this.lightMaterial, this.darkMaterial);
							break;
						case "Name":
							// Top-three rows that are not the player's own swap the two materials
							// to suit the gold frame.
							if (i + 1 < 4)
							{
								if (selfRank.myRanking == i + 1)
								{
									this.ChangeTextAndMat(transform5, rank[i].name, this.lightMaterial, this.darkMaterial);
									this.UpdateRenderer(transform5);
								}
								else
								{
									this.ChangeTextAndMat(transform5, rank[i].name, this.darkMaterial, this.lightMaterial);
									this.UpdateRenderer(transform5);
								}
							}
							else
							{
								this.ChangeTextAndMat(transform5, rank[i].name, this.lightMaterial, this.darkMaterial);
								this.UpdateRenderer(transform5);
							}
							break;
						case "Value":
							if (this.tab == Tab.Title)
							{
								if (i + 1 < 4)
								{
									if (selfRank.myRanking == i + 1)
									{
										this.ChangeTextAndMat(transform5, GameManager.TextString("Title", "Title_" + rank[i].value, "Name_" + GameManager.language_Type), this.lightMaterial, this.darkMaterial);
										this.UpdateRenderer(transform5);
									}
									else
									{
										this.ChangeTextAndMat(transform5, GameManager.TextString("Title", "Title_" + rank[i].value, "Name_" + GameManager.language_Type), this.darkMaterial, this.lightMaterial);
										this.UpdateRenderer(transform5);
									}
								}
								else
								{
									this.ChangeTextAndMat(transform5, GameManager.TextString("Title", "Title_" + rank[i].value, "Name_" + GameManager.language_Type), this.lightMaterial, this.darkMaterial);
									this.UpdateRenderer(transform5);
								}
							}
							else if (i + 1 < 4)
							{
								string text = string.Empty;
								text = GameManager.CurrencyType(rank[i].value);
								if (selfRank.myRanking == i + 1)
								{
									this.ChangeTextAndMat(transform5, text, this.lightMaterial, this.darkMaterial);
									this.UpdateRenderer(transform5);
								}
								else
								{
									this.ChangeTextAndMat(transform5, text, this.darkMaterial, this.lightMaterial);
									this.UpdateRenderer(transform5);
								}
							}
							else
							{
								string text2 = string.Empty;
								text2 = GameManager.CurrencyType(rank[i].value);
								this.ChangeTextAndMat(transform5, text2, this.lightMaterial, this.darkMaterial);
								this.UpdateRenderer(transform5);
							}
							break;
						case "Level":
							this.levelMaterial.color = transform5.GetComponent<TextMesh>().color;
							transform5.GetComponent<MeshRenderer>().sharedMaterial = this.levelMaterial;
							transform5.GetComponent<TextMesh>().text = rank[i].titleLevel.ToString();
							break;
						}
					}
					break;
				}
			}
		}
		// Resets the scroll target so Motion does not keep the previous tab's offset.
		this.goal = 0f;
	}

	/// <summary>
	/// Fills the opponent panel from the opponent fields. opponentIndex indexes the current tab's
	/// ranking.
	/// </summary>
	public void OpponentInfo()
	{
		ZendeNexGamble.Ranking ranking = default(ZendeNexGamble.Ranking);
		switch (this.tab)
		{
		case Tab.Coin:
			ranking = ZendeNexGamble.RankingCoin;
			break;
		case Tab.Diamond:
			ranking = ZendeNexGamble.RankingDiamond;
			break;
		case Tab.Played:
			ranking = ZendeNexGamble.RankingPlay;
			break;
		case Tab.Won:
			ranking = ZendeNexGamble.RankingWin;
			break;
		case Tab.Title:
			ranking = ZendeNexGamble.RankingTitle;
			break;
		}
		this.levelText.text = this.opponentLevel.ToString();
		this.nameText.text = this.opponentName;
		// Names over five characters lose one font point per extra character. A 12-character name
		// gives 28.
		if (this.opponentName.Length > 5)
		{
			this.nameText.fontSize = 35 - (this.opponentName.Length - 5);
		}
		else
		{
			this.nameText.fontSize = 35;
		}
		this.titleText.text = GameManager.TextString("Title", "Title_" + this.opponentTitle, "Name_" + GameManager.language_Type);
		this.titleText.text = this.titleText.text.Replace("\\n", "\n");
		this.winText.text = this.opponentWin + GameManager.TextString("Others", "Win", GameManager.language_Type);
		long num = this.opponentPlayed - this.opponentWin;
		this.lostText.text = num + GameManager.TextString("Others", "Lost", GameManager.language_Type);
		long num2 = this.opponentPlayed - (this.opponentWin + num);
		this.drawText.text = num2 + GameManager.TextString("Others", "Draw", GameManager.language_Type);
		float num3 = 0f;
		// The win rate stays 0 with no wins or no games, which avoids dividing by zero. For 37
		// wins of 50 it shows "74 %".
		if (this.opponentWin != 0L && this.opponentPlayed != 0L)
		{
			num3 = (float)this.opponentWin / (float)this.opponentPlayed * 100f;
		}
		this.winRateText.text = num3.ToString("F0") + " % " + GameManager.TextString("Others", "WinRate", GameManager.language_Type);
		this.coinText.text = GameManager.CurrencyType(this.opponentCoin);
		if (this.profilePics.Count > 0)
		{
			bool flag = false;
			for (int i = 0; i < this.profilePics.Count; i++)
			{
				if (ranking.rankingDatas[this.opponentIndex].uid == this.profilePics[i].id)
				{
					Sprite sprite = Sprite.Create(this.profilePics[i].image, new Rect(0f, 0f, (float)this.profilePics[i].image.width, (float)this.profilePics[i].image.height), new Vector2(0.5f, 0.5f), 100f);
					this.opponentSprite.sprite = sprite;
					flag = true;
				}
				// Only a null URL falls back to the default picture here, unlike the row path.
				if (i == this.profilePics.Count - 1 && !flag)
				{
					if (ranking.rankingDatas[this.opponentIndex].imageURL != null)
					{
						base.StartCoroutine(this.LoadProfile(ranking.rankingDatas[this.opponentIndex].imageURL, this.opponentSprite, ranking.rankingDatas[this.opponentIndex].uid));
					}
					else
					{
						Sprite sprite2 = Sprite.Create(GameManager.originalTexture, new Rect(0f, 0f, (float)GameManager.originalTexture.width, (float)GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100f);
						this.opponentSprite.sprite = sprite2;
						this.profilePics.Add(new ProfilePics(ranking.rankingDatas[this.opponentIndex].uid, GameManager.originalTexture));
					}
				}
			}
		}
		else if (ranking.rankingDatas[this.opponentIndex].imageURL != null)
		{
			base.StartCoroutine(this.LoadProfile(ranking.rankingDatas[this.opponentIndex].imageURL, this.opponentSprite, ranking.rankingDatas[this.opponentIndex].uid));
		}
		else
		{
			Sprite sprite3 = Sprite.Create(GameManager.originalTexture, new Rect(0f, 0f, (float)GameManager.originalTexture.width, (float)GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100f);
			this.opponentSprite.sprite = sprite3;
			this.profilePics.Add(new ProfilePics(ranking.rankingDatas[this.opponentIndex].uid, GameManager.originalTexture));
		}
		this.ChangeText(this.Coin_Text, GameManager.TextString("Others", "Personal_Coins", GameManager.language_Type));
		this.ChangeText(this.Record_Text, GameManager.TextString("Others", "Personal_Stats", GameManager.language_Type));
		GameManager.ChangeAvatarFrame(this.opponentSprite, this.opponentAvatarFrame);
	}

	public void UpdateInformation()
	{
		this.UpdateProfile();
		this.Motion(this.rankList_Transform);
	}

	private void Motion(Transform main)
	{
		// Five rows or more may scroll from -boundaryMargin to maxBoundary + boundaryMargin.
		// Shorter lists may only move within ±boundaryMargin. The margin allows overscroll while
		// dragging.
		if (this.leaderboardsCounts >= 5)
		{
			this.goal = Mathf.Clamp(this.goal, -this.boundaryMargin, this.maxBoundary + this.boundaryMargin);
		}
		else
		{
			this.goal = Mathf.Clamp(this.goal, -this.boundaryMargin, this.boundaryMargin);
		}
		// While touching, the list follows goal directly.
		if (Input.touchCount > 0)
		{
			main.position = new Vector3(main.position.x, this.goal, main.position.z);
		}
		else if (this.goal > this.maxBoundary || this.goal > 0f || this.goal < 0f)
		{
			if (this.leaderboardsCounts >= 5)
			{
				if (this.goal > this.maxBoundary)
				{
					this.goal = this.maxBoundary;
				}
			}
			else if (this.goal > 0f)
			{
				this.goal = 0f;
			}
			if (this.goal < 0f)
			{
				this.goal = 0f;
			}
			main.position = Vector3.Lerp(main.position, new Vector3(main.position.x, this.goal, main.position.z), Time.deltaTime * 10f);
		}
		else
		{
			main.position = Vector3.Lerp(main.position, new Vector3(main.position.x, this.goal, main.position.z), Time.deltaTime * 10f);
		}
	}

	private void ChangeTextAndMat(Transform root, string text, Material mat_1, Material mat_2)
	{
		// Both materials take the font texture of this text's renderer. They are shared assets, so
		// every text using them sees the change.
		mat_1.mainTexture = root.GetComponent<MeshRenderer>().material.mainTexture;
		mat_2.mainTexture = root.GetComponent<MeshRenderer>().material.mainTexture;
		// levelMaterial gets a font texture only once, from the first text styled.
		if (this.levelMaterial.mainTexture == null)
		{
			this.levelMaterial.mainTexture = mat_1.mainTexture;
		}
		// Turns the two-character sequence backslash-n from localized strings into a real line
		// break.
		text = text.Replace("\\n", "\n");
		root.GetComponent<TextMesh>().text = text;
		root.GetComponent<MeshRenderer>().sharedMaterial = mat_1;
		// Child TextMeshes repeat the text with mat_2, while the root uses mat_1.
		IEnumerator enumerator = root.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				object obj = enumerator.Current;
				Transform transform = (Transform)obj;
				transform.GetComponent<TextMesh>().text = text;
				transform.GetComponent<MeshRenderer>().sharedMaterial = mat_2;
			}
		}
		finally
		{
			IDisposable disposable;
			if ((disposable = (enumerator as IDisposable)) != null)
			{
				disposable.Dispose();
			}
		}
	}

	private void ChangeTextAndColor(Transform root, string text, Color color, Color childColor)
	{
		text = text.Replace("\\n", "\n");
		root.GetComponent<TextMesh>().text = text;
		root.GetComponent<TextMesh>().color = color;
		IEnumerator enumerator = root.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				object obj = enumerator.Current;
				Transform transform = (Transform)obj;
				transform.GetComponent<TextMesh>().text = text;
				transform.GetComponent<TextMesh>().color = childColor;
			}
		}
		finally
		{
			IDisposable disposable;
			if ((disposable = (enumerator as IDisposable)) != null)
			{
				disposable.Dispose();
			}
		}
	}

	private void ChangeText(Transform root, string text)
	{
		root.GetComponent<TextMesh>().text = text;
		IEnumerator enumerator = root.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				object obj = enumerator.Current;
				Transform transform = (Transform)obj;
				transform.GetComponent<TextMesh>().text = text;
			}
		}
		finally
		{
			IDisposable disposable;
			if ((disposable = (enumerator as IDisposable)) != null)
			{
				disposable.Dispose();
			}
		}
	}

	public void UpdateProfile()
	{
		ZendeNexGamble.Ranking ranking = default(ZendeNexGamble.Ranking);
		foreach (Transform transform in this.rankList_Transforms)
		{
			// Only rows whose Profile renderer is visible request a picture.
			if (transform.FindChild("Profile").GetComponent<SpriteRenderer>().renderer.isVisible)
			{
				// z is a per-row flag. A spawned row starts at z = 0 and is set to -1 once
				// handled, so it is looked up once per spawn.
				if (transform.localPosition.z == 0f)
				{
					transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -1f);
					switch (this.tab)
					{
					case Tab.Coin:
						ranking = ZendeNexGamble.RankingCoin;
						break;
					case Tab.Diamond:
						ranking = ZendeNexGamble.RankingDiamond;
						break;
					case Tab.Played:
						ranking = ZendeNexGamble.RankingPlay;
						break;
					case Tab.Won:
						ranking = ZendeNexGamble.RankingWin;
						break;
					case Tab.Title:
						ranking = ZendeNexGamble.RankingTitle;
						break;
					}
					// Converts the 1-based row name back to an index in this tab's rankingDatas.
					int num = int.Parse(transform.name) - 1;
					if (this.profilePics.Count > 0)
					{
						bool flag = false;
						for (int i = 0; i < this.profilePics.Count; i++)
						{
							if (ranking.rankingDatas[num].uid == this.profilePics[i].id)
							{
								Sprite sprite = Sprite.Create(this.profilePics[i].image, new Rect(0f, 0f, (float)this.profilePics[i].image.width, (float)this.profilePics[i].image.height), new Vector2(0.5f, 0.5f), 100f);
								transform.FindChild("Profile").GetComponent<SpriteRenderer>().sprite = sprite;
								flag = true;
							}
							// The load decision comes only after the last cached entry, so a uid
							// match anywhere prevents a download.
							if (i == this.profilePics.Count - 1 && !flag)
							{
								// An empty URL, or this fixed URL, uses the default sprite and is
								// cached without downloading.
								if (!string.IsNullOrEmpty(ranking.rankingDatas[num].imageURL) && ranking.rankingDatas[num].imageURL != "https://lh3.googleusercontent.com/-XdUIqdMkCWA/AAAAAAAAAAI/AAAAAAAAAAA/4252rscbv5M/photo.jpg")
								{
									// Allows a new download while loadingQueue is at most 3, so at
									// most four run at once. A skipped row keeps z = -1 and is not
									// retried.
									if (this.loadingQueue <= 3)
									{
										base.StartCoroutine(this.LoadProfile(ranking.rankingDatas[num].imageURL, transform.FindChild("Profile").GetComponent<SpriteRenderer>(), ranking.rankingDatas[num].uid));
										this.loadingQueue++;
									}
								}
								else
								{
									transform.FindChild("Profile").GetComponent<SpriteRenderer>().sprite = this.DefaultSprite;
									this.profilePics.Add(new ProfilePics(ranking.rankingDatas[num].uid, GameManager.originalTexture));
								}
							}
						}
					}
					else if (!string.IsNullOrEmpty(ranking.rankingDatas[num].imageURL) && ranking.rankingDatas[num].imageURL != "https://lh3.googleusercontent.com/-XdUIqdMkCWA/AAAAAAAAAAI/AAAAAAAAAAA/4252rscbv5M/photo.jpg")
					{
						if (this.loadingQueue <= 3)
						{
							base.StartCoroutine(this.LoadProfile(ranking.rankingDatas[num].imageURL, transform.FindChild("Profile").GetComponent<SpriteRenderer>(), ranking.rankingDatas[num].uid));
							this.loadingQueue++;
						}
					}
					else
					{
						transform.FindChild("Profile").GetComponent<SpriteRenderer>().sprite = this.DefaultSprite;
						this.profilePics.Add(new ProfilePics(ranking.rankingDatas[num].uid, GameManager.originalTexture));
					}
				}
			}
			// The opponent button only takes taps while the row's picture is on screen.
			if (transform.FindChild("Profile").GetComponent<SpriteRenderer>().renderer.isVisible)
			{
				transform.FindChild("btn_Leaderboard_Opponent").GetComponent<BoxCollider>().enabled = true;
			}
			else if (!transform.FindChild("Profile").GetComponent<SpriteRenderer>().renderer.isVisible)
			{
				transform.FindChild("btn_Leaderboard_Opponent").GetComponent<BoxCollider>().enabled = false;
			}
		}
	}

	public IEnumerator LoadProfile(string url, SpriteRenderer sprite, long id)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.isDone)
		{
			// A failed WWW image load returns an 8×8 texture, which is cached as the default
			// picture.
			if (www.texture.width != 8 && www.texture.height != 8)
			{
				Texture2D selfTexture = www.texture;
				// Pictures are resized to 129×129 before display and caching.
				TextureScale.Bilinear(selfTexture, 129, 129);
				// The target renderer may have been destroyed while the download ran.
				if (sprite != null)
				{
					Sprite TempSprite = Sprite.Create(selfTexture, new Rect(0f, 0f, (float)selfTexture.width, (float)selfTexture.height), new Vector2(0.5f, 0.5f), 100f);
					sprite.sprite = TempSprite;
				}
				this.profilePics.Add(new ProfilePics(id, selfTexture));
			}
			else
			{
				if (sprite != null)
				{
					sprite.sprite = this.DefaultSprite;
				}
				this.profilePics.Add(new ProfilePics(id, GameManager.originalTexture));
			}
			// The in-flight slot is released only when the request reports done.
			this.loadingQueue--;
		}
		yield break;
	}

	private void UpdateRenderer(Transform temp)
	{
	}
}
