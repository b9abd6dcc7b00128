/*
 * Builds and runs a scrollable ranking panel. Initialization opens it on the coin ranking.
 * ResetList fills pooled rows and the player's own summary for a tab, and records that tab so
 * UpdateProfile and OpponentInfo read the matching ranking source. UpdateInformation loads avatars
 * for visible rows and then eases the list toward the scroll target goal. Downloads are counted in
 * loadingQueue, and their textures are cached by uid in profilePics. Close returns rows to the
 * pool and destroys the cached textures that were downloaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
public class LeaderboardsManager : MonoBehaviour {

	public Transform rankList_Transform;
	public List<Transform> rankList_Transforms = new List<Transform>();
	/// <summary>
	/// Target Y for rankList_Transform's world position. Motion clamps it and moves toward it, and
	/// ResetList and Close set it back to 0.
	/// </summary>
	public float goal;
	public GameObject leaderboards_Obj;
	public Transform[] leaderboards_Transforms;
	public Animation leaderboards_Anim;
	/// <summary>
	/// Text colors applied to darkMaterial and lightMaterial in Awake. ResetList also uses them
	/// directly for the player's own summary texts.
	/// </summary>
	Color dark = new Color (40f/255f, 0f, 0f, 1);
	Color lightColor = new Color ((245f/255), (225/255f), (170/255f), 1);
	public Material darkMaterial;
	public Material lightMaterial;
	public Material levelMaterial;
	public Tab tab;
	/// <summary>
	/// Number of rows built by ResetList, capped at 100. Motion uses it to tell a list of at least
	/// five rows from a shorter one.
	/// </summary>
	public int leaderboardsCounts;
	public Transform selfTexts;
	public Transform opponentInfo;
	public Transform spawnerTransform;
	/// <summary>
	/// Avatar cache keyed by player uid. Entries that hold GameManager.originalTexture share that
	/// texture, so Close skips them when destroying images.
	/// </summary>
	public List<ProfilePics> profilePics = new List<ProfilePics>();
	/// <summary>
	/// Count of LoadProfile downloads started by UpdateProfile that have not finished. LoadProfile
	/// decrements it once its download is done.
	/// </summary>
	int loadingQueue;
	public string currentPage = "Leaderboard";
	/// <summary>
	/// Placeholder avatar built once in Start from GameManager.originalTexture and reused by every
	/// row that has no picture yet.
	/// </summary>
	Sprite DefaultSprite;

	// Use this for initialization
	void Awake () {
		// The materials are assets shared by every renderer that uses them, so setting their
		// colors here recolors all rank texts at once.
		GameManager.ResolutionCheck(resolution_Transforms);
		darkMaterial.color = dark;
		lightMaterial.color = lightColor;
	}
	void Start(){
		// Pivot (0.5, 0.5) centers the sprite, and 100 is the pixels-per-unit value, so a
		// 100-pixel-wide texture spans one world unit.
		DefaultSprite = Sprite.Create(GameManager.originalTexture, new Rect(0, 0, GameManager.originalTexture.width, GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
	}
	public void Initialization(){
		currentPage = "Leaderboard";
		profilePics = new List<ProfilePics>();
		leaderboardsCounts = 0;
		leaderboards_Obj.SetActive(true);
		// Makes the opponent card's grandparent a sibling of this panel, so the card no longer
		// sits under the panel's own hierarchy.
		opponentInfo.parent.parent = transform.parent;
		opponentInfo.gameObject.SetActive(false);
		rankList_Transforms = new List<Transform>();
		// The panel opens on the coin tab, with the coin rankings for both the rows and the
		// player's own line.
		ResetList(Tab.Coin, ZendeNexGamble.RankingCoin.rankingDatas, ZendeNexGamble.RankingCoin);
		leaderboards_Anim.Play("Leaderboards_In");
	}
	public void Info_In(){
		leaderboards_Anim.Play("LeaderboardInfo_In");
	}
	public void Info_Out(){
		leaderboards_Anim.Play("LeaderboardInfo_Out");
	}
	public void Transition(){
		GameManager.game_Manager.LoadingAnimation(false);
		// Collapses the opponent card to zero scale as well as hiding it, so it starts from
		// nothing the next time it is shown.
		opponentInfo.localScale = Vector3.zero;
		opponentInfo.gameObject.SetActive(false);
		leaderboards_Anim.Play("Leaderboards_Out");
	}
	public void Close(){
		// Downloads still running stop here, as their slots are freed below; the rows load again
		// on the next opening.
		StopAllCoroutines();
		loadingQueue = 0;
		goal = 0;
		// GameManager.originalTexture is excluded because DefaultSprite and other cache entries
		// still use it.
		for(int i = 0; i < profilePics.Count; i++){
			if(profilePics[i].image != null && profilePics[i].image != GameManager.originalTexture){
				Destroy(profilePics[i].image);
			}
		}
		// Each row is reparented to spawnerTransform before it goes back to the "CardSpawner"
		// pool. The outer loop repeats until the container has no children left.
		while (rankList_Transform.childCount > 0) {
			foreach (Transform temp in rankList_Transform) {
				temp.parent = spawnerTransform;
				rankList_Transforms.Remove(temp);
				PathologicalGames.PoolManager.Pools["CardSpawner"].Despawn (temp);
			}
		}
		profilePics.Clear ();
		System.GC.Collect ();
		leaderboards_Obj.SetActive (false);
	}
	public bool IsPlaying(){
		return leaderboards_Anim.isPlaying;
	}
	/// <summary>
	/// Marks the button whose name matches as pressed. It gets the "_Press" sprite and sorting
	/// order 18, so it draws above the others at 16. Its "On" children show the localized label,
	/// and its "Off" children hide. The other buttons get the reverse. Untagged children are shown
	/// only on the pressed button.
	/// </summary>
	void ResetButton(string name){
		foreach (Transform temp in leaderboards_Transforms) {
			if(temp.name == name){
				temp.GetComponent<tk2dSprite>().SetSprite(name + "_Press");
				temp.GetComponent<tk2dSprite>().SortingOrder = 18;
				foreach(Transform temp_2 in temp){
					switch(temp_2.tag){
					case "On":
						temp_2.gameObject.SetActive(true);
						ChangeText(temp_2, GameManager.TextString("Others", name, GameManager.language_Type));
						break;
					case "Off":
						temp_2.gameObject.SetActive(false);
						break;
					default:
						temp_2.gameObject.SetActive(true);
						break;
					}
				}
			}else{
				temp.GetComponent<tk2dSprite>().SetSprite(temp.name);
				temp.GetComponent<tk2dSprite>().SortingOrder = 16;
				foreach(Transform temp_2 in temp){
					switch(temp_2.tag){
					case "On":
						temp_2.gameObject.SetActive(false);
						break;
					case "Off":
						temp_2.gameObject.SetActive(true);
						ChangeText(temp_2, GameManager.TextString("Others", temp.name, GameManager.language_Type));
						break;
					default:
						temp_2.gameObject.SetActive(false);
						break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Rebuilds every row for one tab. It clears the old rows, caps the count at 100, highlights
	/// the tab button and fills the player's own line. It then spawns a pooled "Leaderboard" row
	/// per entry, and the scroll target goes back to 0 at the end.
	/// </summary>
	public void ResetList(Tab tabs, ZendeNexGamble.Ranking.Data[] rank, ZendeNexGamble.Ranking selfRank){
		while (rankList_Transform.childCount > 0) {
			foreach (Transform temp in rankList_Transform) {
				temp.parent = spawnerTransform;
				rankList_Transforms.Remove(temp);
				PathologicalGames.PoolManager.Pools["CardSpawner"].Despawn (temp);
			}
		}
		// With 250 entries only the first 100 get rows. The cap also bounds maxBoundary below.
		leaderboardsCounts = rank.Length;
		if(leaderboardsCounts > 100){
			leaderboardsCounts = 100;
		}
		rankList_Transform.localPosition = Vector3.zero;
		rankList_Transforms = new List<Transform>();
		// Maps each tab to its button name, Village included.
		switch(tabs){
		case Tab.Coin:
			ResetButton("btn_Coin");
			break;
		case Tab.Diamond:
			ResetButton("btn_Diamond");
			break;
		case Tab.Played:
			ResetButton("btn_Played");
			break;
		case Tab.Won:
			ResetButton("btn_Won");
			break;
		case Tab.Title:
			ResetButton("btn_Title");
			break;
		case Tab.Village:
			ResetButton("btn_Village");
			break;
		}
		tab = tabs;
		// The main text takes the light color and its child texts take the dark one.
		ChangeTextAndColor(selfTexts.FindChild("Name"), GameManager.gameSave.PlayerName, lightColor, dark);
		ChangeTextAndColor(selfTexts.FindChild("Rank"), selfRank.myRanking.ToString(), lightColor, dark);
		// On the Title tab the value is a title index, shown by its localized name. The other tabs
		// format the number through GameManager.CurrencyType.
		if(tab == Tab.Title){
			ChangeTextAndColor(selfTexts.FindChild("Value"), GameManager.TextString("Title", "Title_" + selfRank.myValue, "Name_" + GameManager.language_Type), lightColor, dark);
		}else{
			ChangeTextAndColor(selfTexts.FindChild("Value"), GameManager.CurrencyType(selfRank.myValue), lightColor, dark);
		}
		if(tab == Tab.Coin){
			coin_Level_Sprite.gameObject.SetActive(true);
			coin_Level_Sprite.SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel);
		}else{
			coin_Level_Sprite.gameObject.SetActive(false);
		}
		// Lets the list scroll until the last row is in view. With 5 rows the result is 0.4, and
		// with 100 rows it is 0.4 + 95 × 1.19 = 113.45 before the multiplication by
		// GameManager.scale.
		maxBoundary = 0.4f + (leaderboardsCounts - 5) * (1.19f);
		maxBoundary *= GameManager.scale;
		for(int i = 0; i < leaderboardsCounts; i++){
			Transform temp = PathologicalGames.PoolManager.Pools["CardSpawner"].Spawn ("Leaderboard", rankList_Transform);
			// The row's name is its 1-based rank. UpdateProfile parses it back, so row "7" reads
			// rankingDatas[6].
			temp.name = (i + 1).ToString();
			temp.localScale = new Vector3(1, 1, 1);
			// Rows are 1.19 apart, starting at y 0.90, so the third row (i = 2) sits at -1.48. Z
			// is 0 here, which marks the row as needing an avatar in UpdateProfile.
			temp.localPosition = new Vector3(.1f, .90f - i * 1.19f, 0);
			rankList_Transforms.Add(temp);
			foreach(Transform temp_2 in temp){
				switch(temp_2.name){
				case "Profile":
					temp_2.GetComponent<SpriteRenderer>().sprite = DefaultSprite;
					GameManager.ChangeAvatarFrame(temp_2.GetComponent<SpriteRenderer>(), rank[i].headFrame);
					break;
				case "Frame":
					foreach(Transform temp_3 in temp_2){
						// Ranks 1 to 3 get a gold frame and the rest a black one. The player's own
						// rank gets red in either case.
						if(i + 1 < 4){
							if(selfRank.myRanking == i + 1){
								temp_3.GetComponent<tk2dClippedSprite>().SetSprite ("Rank_Buttom_Red");
							}else{
								temp_3.GetComponent<tk2dClippedSprite>().SetSprite ("Rank_Buttom_Gold");
							}
						}else{
							if(selfRank.myRanking == i + 1){
								temp_3.GetComponent<tk2dClippedSprite>().SetSprite ("Rank_Buttom_Red");
							}else{
								temp_3.GetComponent<tk2dClippedSprite>().SetSprite ("Rank_Buttom_Black");
							}
						}
					}
					break;
				case "Icon":
					// Medal icons are shown for ranks 1, 2 and 3 and hidden for every other rank.
					switch(i + 1){
					default:
						temp_2.gameObject.SetActive(false);
						break;
					case 1:
						temp_2.gameObject.SetActive(true);
						temp_2.GetComponent<tk2dSprite>().SetSprite("Rank_Gold");
						break;
					case 2:
						temp_2.gameObject.SetActive(true);
						temp_2.GetComponent<tk2dSprite>().SetSprite("Rank_Silver");
						break;
					case 3:
						temp_2.gameObject.SetActive(true);
						temp_2.GetComponent<tk2dSprite>().SetSprite("Rank_Bronze");
						break;
					}
					break;
				case "Coin_Level":
					if(tab == Tab.Coin){
						temp_2.gameObject.SetActive(true);
						// A coin level of 0 or below is shown as level 1.
						if(rank[i].coin_Level > 0){
							temp_2.GetComponent<tk2dSprite>().SetSprite ("s_coin_" + rank[i].coin_Level);
						}else{
							temp_2.GetComponent<tk2dSprite>().SetSprite ("s_coin_1");
						}
					}else{
						temp_2.gameObject.SetActive(false);
					}
					break;
				case "Texts":
					foreach(Transform temp_3 in temp_2){
						switch(temp_3.name){
						case "Rank":
							// The rank number is hidden for the top three, whose rank is shown by
							// the medal icon instead.
							if(i + 1 > 3){
								temp_3.gameObject.SetActive(true);
							}else{
								temp_3.gameObject.SetActive(false);
							}
							ChangeTextAndMat(temp_3, temp.name, lightMaterial, darkMaterial);
							break;
						case "Name":
							// Top-three rows that are not the player's swap the two materials, so
							// the main text is dark and the children light. All other rows use
							// light over dark.
							if(i + 1 < 4){
								if(selfRank.myRanking == i + 1){
									ChangeTextAndMat(temp_3, rank[i].name, lightMaterial, darkMaterial);
									UpdateRenderer(temp_3);
								}else{
									ChangeTextAndMat(temp_3, rank[i].name, darkMaterial, lightMaterial);
									UpdateRenderer(temp_3);
								}
							}else{
								ChangeTextAndMat(temp_3, rank[i].name, lightMaterial, darkMaterial);
								UpdateRenderer(temp_3);
							}
							break;
						case "Value":
							if(tab == Tab.Title){
								if(i + 1 < 4){
									if(selfRank.myRanking == i + 1){
										ChangeTextAndMat(temp_3, GameManager.TextString("Title", "Title_" + rank[i].value, "Name_" + GameManager.language_Type), lightMaterial, darkMaterial);
										UpdateRenderer(temp_3);
									}else{
										ChangeTextAndMat(temp_3, GameManager.TextString("Title", "Title_" + rank[i].value, "Name_" + GameManager.language_Type), darkMaterial, lightMaterial);
										UpdateRenderer(temp_3);
									}
								}else{
									ChangeTextAndMat(temp_3, GameManager.TextString("Title", "Title_" + rank[i].value, "Name_" + GameManager.language_Type), lightMaterial, darkMaterial);
									UpdateRenderer(temp_3);
								}
							}else{
								if(i + 1 < 4){
									string valueText = GameManager.CurrencyType(rank[i].value);
									if(selfRank.myRanking == i + 1){
										ChangeTextAndMat(temp_3, valueText, lightMaterial, darkMaterial);
										UpdateRenderer(temp_3);
									}else{
										ChangeTextAndMat(temp_3, valueText, darkMaterial, lightMaterial);
										UpdateRenderer(temp_3);
									}
								}else{
									string valueText = GameManager.CurrencyType(rank[i].value);
									ChangeTextAndMat(temp_3, valueText, lightMaterial, darkMaterial);
									UpdateRenderer(temp_3);
								}
							}
							break;
						case "Level":
							// levelMaterial is one shared material, so each row sets it to that
							// row's TextMesh color as the row is built.
							levelMaterial.color = temp_3.GetComponent<TextMesh>().color;
							temp_3.GetComponent<MeshRenderer>().sharedMaterial = levelMaterial;
							temp_3.GetComponent<TextMesh>().text = rank[i].titleLevel.ToString();
							break;
						}
					}
					break;
				}
			}
		}
		goal = 0;
	}
	/// <summary>
	/// Fills the opponent card from the opponent fields and the current tab's ranking.
	/// opponentIndex picks the entry whose uid and image URL are used for the avatar.
	/// </summary>
	public void OpponentInfo(){
		ZendeNexGamble.Ranking rankings = new ZendeNexGamble.Ranking();
		switch(tab){
		case Tab.Coin:
			rankings = ZendeNexGamble.RankingCoin;
			break;
		case Tab.Diamond:
			rankings = ZendeNexGamble.RankingDiamond;
			break;
		case Tab.Played:
			rankings = ZendeNexGamble.RankingPlay;
			break;
		case Tab.Won:
			rankings = ZendeNexGamble.RankingWin;
			break;
		case Tab.Title:
			rankings = ZendeNexGamble.RankingTitle;
			break;
		}
		levelText.text = opponentLevel.ToString();
		nameText.text = opponentName;
		if(opponentName.Length > 5){
			// Shrinks the font by one point per character beyond five, so a nine-character name is
			// drawn at 31.
			nameText.fontSize = 35 - (opponentName.Length - 5);
		}else{
			nameText.fontSize = 35;
		}
		titleText.text = GameManager.TextString("Title", "Title_" + opponentTitle, "Name_" + GameManager.language_Type);
		titleText.text = titleText.text.Replace("\\n", "\n");
		winText.text = opponentWin.ToString() + GameManager.TextString("Others", "Win", GameManager.language_Type);
		// Losses are counted as games played minus wins. For example, 10 played with 4 won gives
		// 6.
		long lose = opponentPlayed - (opponentWin);
		lostText.text = lose.ToString() + GameManager.TextString("Others", "Lost", GameManager.language_Type);
		long draw = opponentPlayed - (opponentWin + lose);
		drawText.text = draw.ToString() + GameManager.TextString("Others", "Draw", GameManager.language_Type);
		float PercentWin = 0f;
		// The guard skips the division when there are no wins or no games. With 4 of 10 the rate
		// is 40, and "F0" prints it with no decimals.
		if(opponentWin != 0 && opponentPlayed != 0){
			PercentWin = (float)opponentWin / (float)opponentPlayed * 100f;
		}
		winRateText.text = PercentWin.ToString("F0") + " % " + GameManager.TextString("Others", "WinRate", GameManager.language_Type);
		coinText.text = GameManager.CurrencyType(opponentCoin);
		// Scans the cache for the opponent's uid. On the last pass, if nothing matched, it either
		// starts a download or falls back to the original texture and caches it. An empty cache
		// takes the else branch, since the loop would not run.
		if(profilePics.Count > 0){
			bool hasSameId = false;
			for(int i = 0; i < profilePics.Count; i++){
				if(rankings.rankingDatas[opponentIndex].uid == profilePics[i].id){
					Sprite sprite = Sprite.Create(profilePics[i].image, new Rect(0, 0, profilePics[i].image.width, profilePics[i].image.height), new Vector2(0.5f, 0.5f), 100.0f);
					opponentSprite.sprite = sprite;
					hasSameId = true;
				}
				if(i == profilePics.Count - 1){
					if(!hasSameId){
						if(rankings.rankingDatas[opponentIndex].imageURL != null){
							StartCoroutine(LoadProfile(rankings.rankingDatas[opponentIndex].imageURL, opponentSprite, rankings.rankingDatas[opponentIndex].uid));
						}else{
							Sprite sprite = Sprite.Create(GameManager.originalTexture, new Rect(0, 0, GameManager.originalTexture.width, GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
							opponentSprite.sprite = sprite;
							profilePics.Add(new ProfilePics(rankings.rankingDatas[opponentIndex].uid, GameManager.originalTexture));
						}
					}
				}
			}
		}else{
			if(rankings.rankingDatas[opponentIndex].imageURL != null){
				StartCoroutine(LoadProfile(rankings.rankingDatas[opponentIndex].imageURL, opponentSprite, rankings.rankingDatas[opponentIndex].uid));
			}else{
				Sprite sprite = Sprite.Create(GameManager.originalTexture, new Rect(0, 0, GameManager.originalTexture.width, GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
				opponentSprite.sprite = sprite;
				profilePics.Add(new ProfilePics(rankings.rankingDatas[opponentIndex].uid, GameManager.originalTexture));
			}
		}
		ChangeText(Coin_Text, GameManager.TextString("Others", "Personal_Coins", GameManager.language_Type));
		ChangeText(Record_Text, GameManager.TextString("Others", "Personal_Stats", GameManager.language_Type));
		GameManager.ChangeAvatarFrame(opponentSprite, opponentAvatarFrame);
	}
	/// <summary>
	/// Avatar loading runs first and scrolling second, both on the same call.
	/// </summary>
	public void UpdateInformation(){
		UpdateProfile();
		Motion(rankList_Transform);
	}
	/// <summary>
	/// While a finger touches the screen, the list snaps to goal, which may overshoot either end by
	/// boundaryMargin. Without a touch, goal is pulled back into range and the list eases toward
	/// it. For example, a goal of -0.3 on release becomes 0. Each frame the list then covers
	/// deltaTime × 10 of the remaining distance, about a sixth at 60 frames per second.
	/// </summary>
	void Motion(Transform main){
		if(leaderboardsCounts >= 5)
		{
			// Lists of five or more rows may range from -0.5 to maxBoundary + 0.5. Shorter lists
			// only get ±0.5 around the top.
			goal = Mathf.Clamp(goal, -boundaryMargin, maxBoundary + boundaryMargin);
		}else{
			goal = Mathf.Clamp(goal , -boundaryMargin, boundaryMargin);
		}
		if (Input.touchCount > 0){
			main.position = new Vector3 (main.position.x, goal, main.position.z);
		}else{
			if(goal > maxBoundary || goal > 0 || goal < 0){
				if(leaderboardsCounts >= 5){
					if(goal > maxBoundary){
						goal = maxBoundary;
					}
				}else{
					if(goal > 0){
						goal = 0;
					}
				}
				if(goal < 0){
					goal = 0;
				}
				main.position = Vector3.Lerp(main.position, new Vector3(main.position.x, goal, main.position.z), Time.deltaTime * 10);
			}else{
				main.position = Vector3.Lerp(main.position, new Vector3(main.position.x, goal, main.position.z), Time.deltaTime * 10);
			}
		}
	}
	/// <summary>
	/// Copies the text's current font texture into both materials so they draw the same glyph
	/// atlas. The root text gets mat_1 and every child gets mat_2. Because the materials are
	/// shared, the texture set by the latest call applies to every text using them.
	/// </summary>
	void ChangeTextAndMat(Transform root, string text, Material mat_1, Material mat_2){
		mat_1.mainTexture = root.GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
		mat_2.mainTexture = root.GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
		// levelMaterial takes its font texture from the first text set through here.
		if(levelMaterial.mainTexture == null){
			levelMaterial.mainTexture = mat_1.mainTexture;
		}
		// Turns literal backslash-n sequences in the text into real line breaks.
		text = text.Replace("\\n", "\n");
		root.GetComponent<TextMesh>().text = text;
		root.GetComponent<MeshRenderer>().sharedMaterial = mat_1;
		// Every child of root must have a TextMesh and MeshRenderer, because each one is given the
		// same text.
		foreach(Transform temp in root){
			temp.GetComponent<TextMesh>().text = text;
			temp.GetComponent<MeshRenderer>().sharedMaterial = mat_2;
		}
	}
	void ChangeTextAndColor(Transform root, string text, Color color, Color childColor){
		text = text.Replace("\\n", "\n");
		root.GetComponent<TextMesh>().text = text;
		root.GetComponent<TextMesh>().color = color;
		foreach(Transform temp in root){
			temp.GetComponent<TextMesh>().text = text;
			temp.GetComponent<TextMesh>().color = childColor;
		}
	}
	void ChangeText(Transform root, string text){
		root.GetComponent<TextMesh>().text = text;
		foreach(Transform temp in root){
			temp.GetComponent<TextMesh>().text = text;
		}
	}
	/// <summary>
	/// Loads avatars only for rows currently rendered on screen, using the cache when the uid is
	/// already known. New downloads are limited by loadingQueue. It also turns each row's tap
	/// collider on or off to match visibility.
	/// </summary>
	public void UpdateProfile(){
		ZendeNexGamble.Ranking rankings = new ZendeNexGamble.Ranking();
		foreach(Transform temp in rankList_Transforms){
			if(temp.FindChild("Profile").GetComponent<SpriteRenderer>().renderer.isVisible){
				// z doubles as a per-row flag. A freshly spawned row has z = 0. Once handled it is
				// moved to -1, so it is looked up once per spawn unless its download has to wait.
				if(temp.localPosition.z == 0){
					temp.localPosition = new Vector3(temp.localPosition.x, temp.localPosition.y, -1f);
					switch(tab){
					case Tab.Coin:
						rankings = ZendeNexGamble.RankingCoin;
						break;
					case Tab.Diamond:
						rankings = ZendeNexGamble.RankingDiamond;
						break;
					case Tab.Played:
						rankings = ZendeNexGamble.RankingPlay;
						break;
					case Tab.Won:
						rankings = ZendeNexGamble.RankingWin;
						break;
					case Tab.Title:
						rankings = ZendeNexGamble.RankingTitle;
						break;
					}
					// Row "12" maps to index 11 of the current tab's rankingDatas.
					int index = int.Parse(temp.name) - 1;
					if(profilePics.Count > 0){
						bool hasSameId = false;
						// The fallback on the last pass only runs when no cached uid matched.
						for(int i = 0; i < profilePics.Count; i++){
							if(rankings.rankingDatas[index].uid == profilePics[i].id){
								Sprite sprite = Sprite.Create(profilePics[i].image, new Rect(0, 0, profilePics[i].image.width, profilePics[i].image.height), new Vector2(0.5f, 0.5f), 100.0f);
								temp.FindChild("Profile").GetComponent<SpriteRenderer>().sprite = sprite;
								hasSameId = true;
							}
							if(i == profilePics.Count - 1){
								if(!hasSameId){
									// An empty URL, or one equal to the fixed URL in this test,
									// gets DefaultSprite. The uid is then cached with the original
									// texture, so later lookups hit the cache instead of retrying.
									if(!string.IsNullOrEmpty(rankings.rankingDatas[index].imageURL) && rankings.rankingDatas[index].imageURL != "https://lh3.googleusercontent.com/-XdUIqdMkCWA/AAAAAAAAAAI/AAAAAAAAAAA/4252rscbv5M/photo.jpg"){
										// Starts a download only while loadingQueue is at most 3,
										// so at most four run at once. A row skipped here goes back
										// to z = 0 and is tried again on a later frame.
										if(loadingQueue <= 3){
											StartCoroutine(LoadProfile(rankings.rankingDatas[index].imageURL, temp.FindChild("Profile").GetComponent<SpriteRenderer>(), rankings.rankingDatas[index].uid));
											loadingQueue++;
										}else{
											temp.localPosition = new Vector3(temp.localPosition.x, temp.localPosition.y, 0f);
										}
									}else{
										temp.FindChild("Profile").GetComponent<SpriteRenderer>().sprite = DefaultSprite;
										profilePics.Add(new ProfilePics(rankings.rankingDatas[index].uid, GameManager.originalTexture));
									}
								}
							}
						}
					}else{
						if(!string.IsNullOrEmpty(rankings.rankingDatas[index].imageURL) && rankings.rankingDatas[index].imageURL != "https://lh3.googleusercontent.com/-XdUIqdMkCWA/AAAAAAAAAAI/AAAAAAAAAAA/4252rscbv5M/photo.jpg"){
							if(loadingQueue <= 3){
								StartCoroutine(LoadProfile(rankings.rankingDatas[index].imageURL, temp.FindChild("Profile").GetComponent<SpriteRenderer>(), rankings.rankingDatas[index].uid));
								loadingQueue++;
							}else{
								temp.localPosition = new Vector3(temp.localPosition.x, temp.localPosition.y, 0f);
							}
						}else{
							temp.FindChild("Profile").GetComponent<SpriteRenderer>().sprite = DefaultSprite;
							profilePics.Add(new ProfilePics(rankings.rankingDatas[index].uid, GameManager.originalTexture));
						}
					}
				}
			}
			// Only rows whose avatar is rendered can be tapped, so off-screen rows cannot open the
			// opponent card.
			if (temp.FindChild("Profile").GetComponent<SpriteRenderer>().renderer.isVisible == true){
				temp.FindChild("btn_Leaderboard_Opponent").GetComponent<BoxCollider>().enabled = true;
			}else if(temp.FindChild("Profile").GetComponent<SpriteRenderer>().renderer.isVisible == false){
				temp.FindChild("btn_Leaderboard_Opponent").GetComponent<BoxCollider>().enabled = false;
			}
		}
	}
	/// <summary>
	/// Yielding the WWW object suspends the coroutine until the request finishes.
	/// </summary>
	public IEnumerator LoadProfile(string url, SpriteRenderer sprite, long id){
		WWW www = new WWW(url);
		yield return www;
		if(www.isDone){
			Texture2D selfTexture = www.texture;
			// A texture that is exactly 8 by 8 is discarded. Any other size is resized to 129 by
			// 129 by TextureScale.Bilinear before use and caching.
			if(selfTexture.width != 8 || selfTexture.height != 8){
				TextureScale.Bilinear(selfTexture, 129, 129);
				// If no renderer was passed, the image is only cached.
				if(sprite != null){
					Sprite TempSprite = Sprite.Create(selfTexture, new Rect(0, 0, selfTexture.width, selfTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
					sprite.sprite = TempSprite;
				}
				profilePics.Add(new ProfilePics(id, selfTexture));
			}else{
				// The discarded texture is destroyed at once, and the uid is cached with the
				// shared original texture instead.
				Destroy(selfTexture);
				if(sprite != null){
					sprite.sprite = DefaultSprite;
				}
				profilePics.Add(new ProfilePics(id, GameManager.originalTexture));
			}
			// Frees a download slot, so UpdateProfile can start another row on a later call.
			loadingQueue--;
		}
	}
	void UpdateRenderer(Transform temp){
	}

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
	/// <summary>
	/// Set by ResetList from the row count and GameManager.scale, and used by Motion as the bottom
	/// scroll limit.
	/// </summary>
	float maxBoundary;
	public Transform[] resolution_Transforms;
	public tk2dSprite coin_Level_Sprite;
	[SerializeField]
	float boundaryMargin = 0.5f;
}
