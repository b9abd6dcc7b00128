/*
 * Runs a shop screen with five pages: main, diamond, coin, other and avatar frame. Initialization
 * (with its entry animation) or SwitchPage (without it) picks a page through PageReset, which sets
 * the shared page field and shows and zeroes the anchors. UpdateInformation then drags the active
 * anchor to goal, or eases it back to a rest position, and Motion refreshes card fades through
 * ChangeAlpha. The avatar frame page spawns pooled cards, decodes frame textures from Resources
 * and sets each card's button through AvatarFrameReset, and Transition destroys those sprites and
 * textures. ChangeAvatarFrame draws a frame by id on any profile sprite, caching sprites in the
 * static avatarFrameSprite that Start builds. Awake scales the fade boundaries, so it must run
 * before any fade is computed.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;

public class PurchaseManager : MonoBehaviour {
	/// <summary>
	/// Base diamond amounts that RewardUpdate shows on cards "1" to "5" when buyTime is neither 99
	/// nor 0. PriceChange formats them with "N0" in the current culture, so 20375 shows with a
	/// group separator, such as "20,375".
	/// </summary>
	private const int pile = 200;
	private const int pouch = 650;
	private const int bag = 3125;
	private const int box = 8140;
	private const int crate = 20375;
	/// <summary>
	/// Parents that scroll. PageReset shows or hides them and resets them to local zero, Motion
	/// moves the active one, and ChangeAlpha reads its world x.
	/// </summary>
	public Transform main_Anchor;
	public Transform coin_Anchor;
	public Transform diamond_Anchor;
	public Transform other_Anchor;
	public Transform avatarFrame_Anchor;
	/// <summary>
	/// Cards on each page in left-to-right order. The fades pair card i with card i+3 on the main
	/// page and with card i+2 on the other pages.
	/// </summary>
	public Transform[] main_Transforms;
	public Transform[] coin_Transforms;
	public Transform[] diamond_Transforms;
	public Transform[] other_Transforms;
	public GameObject purchase_Obj;
	public Animation purchase_Anim;
	/// <summary>
	/// Written only by PageReset and Close. UpdateInformation switches on it every call, and
	/// Transition uses it to pick the exit animation.
	/// </summary>
	public Page page = Page.Diamond;
	
	//畫面變數
	private float mainBoundary = 3.7f;
	
	/// <summary>
	/// Distance over which a card's alpha changes by 1 in ChangeAlpha. Awake multiplies it by
	/// GameManager.scale.
	/// </summary>
	private float minBoundary = 5f;
	
	/// <summary>
	/// Awake overwrites this with 1.5 × the scaled minBoundary. At a scale of 1 that is 5 + 2.5, so
	/// the value stays 7.5.
	/// </summary>
	private float alphaBoundary = 7.5f;
	
	/// <summary>
	/// Overscroll allowed past either end while a finger is down. Awake does not scale it.
	/// </summary>
	private float boundaryMargin = 3f;
	
	/// <summary>
	/// Motion refreshes pair i only while the anchor's local x is at or below checkBoundary − i ×
	/// minBoundary.
	/// </summary>
	private float checkBoundary = 12f;
	
	//可操控變數
	public float goal = 0f;
	/// <summary>
	/// Banner that is shown only when gameSave.buyTime is 99 or 0, with sprite "Banner_2_" or
	/// "Banner_1_" plus the language code.
	/// </summary>
	public GameObject discount_Obj;
	public string currentIndex;
	
	//Frame
	public Material basicFrame_Material_1;
	/// <summary>
	/// Frame materials. The first basic material goes on a card's "front_Frame" layer and the
	/// second on every other layer. The special material goes on "S" frames and on the default
	/// frame.
	/// </summary>
	public Material basicFrame_Material_2;
	public Material specialFrame_Material;
	/// <summary>
	/// Despawned cards are moved under this transform before they go back to the "CardSpawner"
	/// pool.
	/// </summary>
	public Transform spawnerTransform;
	
	/// <summary>
	/// Cards spawned by the last AvatarFrame Initialization: 10 special cards first, then 50 basic
	/// ones. AvatarFrameReset() and Transition walk this list, and it is cleared before each
	/// rebuild.
	/// </summary>
	private List<Transform> avatarFrame_Transforms = new List<Transform>();
	
	public Transform pageTransform;
	/// <summary>
	/// Snapped page of the frame list, from 0 to 11. Its rest x is currentPage × −18, which is 18
	/// units per group of five cards.
	/// </summary>
	public int currentPage;
	public tk2dSprite iconSprite;
	
	/// <summary>
	/// Each tint is a pair. Index 0 colours the "front_Frame" layer and index 1 colours the other
	/// layers. The variant digit picks the tint: 1 silver, 2 gold, 3 blue, 4 pink, 5 red.
	/// </summary>
	public static UnityEngine.Color[] goldColor = new UnityEngine.Color[]{new Color(0.88235295f, 0.81960785f, 0.45490196f, 1f), new Color(0.29411766f, 0.101960786f, 0f, 1f)};
	public static UnityEngine.Color[] silverColor = new UnityEngine.Color[]{new Color(0.88235295f, 0.9411765f, 0.88235295f, 1f), new Color(0.078431375f, 0f, 0.08235294f, 1f)};
	public static UnityEngine.Color[] blueColor = new UnityEngine.Color[]{new Color(0.25490198f, 0.69411767f, 0.75686276f, 1f), new Color(0.20392157f, 0.16862746f, 0.34509805f, 1f)};
	public static UnityEngine.Color[] pinkColor = new UnityEngine.Color[]{new Color(0.6745098f, 0.28235295f, 0.5176471f, 1f), new Color(0.34509805f, 0.32941177f, 0.32941177f, 1f)};
	public static UnityEngine.Color[] redColor = new UnityEngine.Color[]{new Color(0.6039216f, 0.2509804f, 0.2509804f, 1f), new Color(0.4392157f, 0f, 0f, 1f)};
	/// <summary>
	/// Colour of the level text. Where the level is not reached, the avatar page halves its RGB
	/// values.
	/// </summary>
	public static UnityEngine.Color levelColor = new Color(0.9882353f, 0.49411765f, 0.99215686f, 1f);
	
	//多國語言
	public tk2dSprite[] localization_Sprites;
	
	/// <summary>
	/// Static cache shared by every instance, so ChangeAvatarFrame can reuse decoded frame sprites.
	/// Start fills the ids and ChangeAvatarFrame fills the sprites the first time each id is drawn.
	/// </summary>
	public static AvatarFrameSprite[] avatarFrameSprite;
	
	/// <summary>
	/// Transforms adjusted by GameManager.SceneResolution in Awake. Those named "Icon" or
	/// "Discount" get the false flag and all others get true.
	/// </summary>
	public Transform[] resolution_Transforms;
	
	private void Awake () {
		for(int i = 0; i < resolution_Transforms.Length; i++) {
			if(resolution_Transforms[i].name != "Icon" && resolution_Transforms[i].name != "Discount") {
				GameManager.SceneResolution(resolution_Transforms[i], true);
			}
			else {
				GameManager.SceneResolution(resolution_Transforms[i], false);
			}
		}
		// The scrolling and fade boundaries follow the screen scale, so a scale of 1.2 gives
		// minBoundary 6, mainBoundary 4.44 and checkBoundary 14.4. boundaryMargin keeps its
		// unscaled 3.
		mainBoundary *= GameManager.scale;
		minBoundary *= GameManager.scale;
		checkBoundary *= GameManager.scale;
		
		// alphaBoundary is derived after minBoundary is scaled, so at a scale of 1.2 it is 6 + 3 =
		// 9.
		alphaBoundary = minBoundary + (minBoundary/2f);
	}
	
	private void Start () {
		// 21 slots hold 10 special ids, "S1" to "S10" at indices 0 to 9, then 11 basic ids.
		// Allocating a new array drops any sprites cached by an earlier Start.
		avatarFrameSprite = new AvatarFrameSprite[21];
		for(int i = 0; i < 10; i++) {
			avatarFrameSprite[i] = new AvatarFrameSprite();
			avatarFrameSprite[i].id = "S" + (i+1).ToString();
			avatarFrameSprite[i].sprite = null;
		}
		
		// k continues after the special entries. Index 10 gets the empty id, which matches
		// ChangeAvatarFrame's empty-id branch, and indices 11 to 20 get "1" to "10", which match a
		// basic frame's tier prefix.
		int k = 10;
		for(int i = 0; i < 11; i++) {
			avatarFrameSprite[k] = new AvatarFrameSprite();
			if(i == 0) {
				avatarFrameSprite[k].id = string.Empty;
			}
			else {
				avatarFrameSprite[k].id = i.ToString();
			}
			avatarFrameSprite[i].sprite = null;
			k++;
		}
	}
	
	//多國語言
	private void LanguageSetting() {
		// Each sprite's own object name is the base sprite name, with the language code appended.
		// For example, "Title" becomes "TitleEN_US". "Btn_View_Word" is the exception: under EN_US
		// it becomes "Btn_GO_Word", and under any other code it keeps its name without a suffix.
		for(int i = 0; i < localization_Sprites.Length; i++) {
			string spriteName = localization_Sprites[i].transform.name;
			
			if(spriteName == "Btn_View_Word") {
				switch (GameManager.language_Type) {
					case "EN_US":
						spriteName = "Btn_GO_Word";
						break;
					case "ZH_TW":
						spriteName = localization_Sprites[i].transform.name;
						break;
				}
				localization_Sprites[i].SetSprite(spriteName);
			}
			else {
				localization_Sprites[i].SetSprite(spriteName + GameManager.language_Type);
			}
		}
		
		TextLocalization(diamond_Transforms	, "Diamond");
		TextLocalization(other_Transforms		, "Items");
	}
	
	/// <summary>
	/// Rewrites card text for the current language. Card names are looked up in the
	/// GameManager.TextString tables, and words already on a card are swapped between their ZH_TW
	/// and EN_US forms.
	/// </summary>
	private void TextLocalization(Transform[] tempTransform, string type) {
		switch (type) {
			case "Diamond":
				for (int i = 0; i < tempTransform.Length; i++) {
					// Card index 5 gets its title and body from the "Daily"/"Diamond_2" entry.
					// Every other card only has its reward word switched.
					if(i == 5) {
						Transform Title = tempTransform[i].FindChild("Title");
						Title.GetComponent<TextMesh>().text = GameManager.TextString("Daily", "Diamond_2", "Name_" + GameManager.language_Type);
						Title.FindChild("Outline").GetComponent<TextMesh>().text = GameManager.TextString("Daily", "Diamond_2", "Name_" + GameManager.language_Type);
						
						Transform Content = tempTransform[i].FindChild("Content");
						string tempString = GameManager.TextString("Daily", "Diamond_2", "Content_" + GameManager.language_Type);
						// The table holds the two characters backslash and n, so they are turned
						// into real line breaks before display.
						tempString = tempString.Replace("\\n", "\n");
						Content.GetComponent<TextMesh>().text = tempString;
						Content.FindChild("Outline").GetComponent<TextMesh>().text = tempString;
					}
					else {
						Transform Reward = tempTransform[i].FindChild("Reward");
						string tempString = Reward.GetComponent<TextMesh>().text;
						if(GameManager.language_Type == "EN_US") {
							// Replace swaps the other language's word for the current one. If the
							// text already uses the current language, nothing matches and the text
							// stays as it is.
							tempString = tempString.Replace(GameManager.TextString("Shop", "Diamond_1", "Name_ZH_TW"), GameManager.TextString("Shop", "Diamond_1", "Name_EN_US"));
						}
						else {
							tempString = tempString.Replace(GameManager.TextString("Shop", "Diamond_1", "Name_EN_US"), GameManager.TextString("Shop", "Diamond_1", "Name_ZH_TW"));
						}
						Reward.GetComponent<TextMesh>().text = tempString;
						// Each child of Reward, such as an outline copy, must carry a TextMesh,
						// because every child is given the same text.
						foreach(Transform child in Reward) {
							child.GetComponent<TextMesh>().text = tempString;
						}
						
					}
				}
				break;
			case "Items":
				// The last item card is skipped. Titles are looked up by the card's own name under
				// "Shop".
				for (int i = 0; i < tempTransform.Length-1 ; i++) {
					Transform Title = tempTransform[i].FindChild("Title");
					Title.GetComponent<TextMesh>().text = GameManager.TextString("Shop", Title.parent.name, "Name_" + GameManager.language_Type);
					foreach(Transform child in Title) {
						child.GetComponent<TextMesh>().text = GameManager.TextString("Shop", Title.parent.name, "Name_" + GameManager.language_Type);
					}
					
					string DayType = string.Empty;
					// The first item card uses the singular "Day" entry and the rest use "Days".
					// The word is then swapped between languages the same way as the diamond
					// reward word.
					if(i == 0) {
						DayType = "Day";
					}
					else {
						DayType = "Days";
					}
					Transform Day = tempTransform[i].FindChild("Day");
					string tempString = Day.GetComponent<TextMesh>().text;
					if(GameManager.language_Type == "EN_US") {
						tempString = tempString.Replace(GameManager.TextString("Shop", DayType, "Name_ZH_TW"), GameManager.TextString("Shop", DayType, "Name_EN_US"));
					}
					else {
						tempString = tempString.Replace(GameManager.TextString("Shop", DayType, "Name_EN_US"), GameManager.TextString("Shop", DayType, "Name_ZH_TW"));
					}
					Day.GetComponent<TextMesh>().text = tempString;
					foreach(Transform child in Day) {
						child.GetComponent<TextMesh>().text = tempString;
					}
				}
				break;
		}
	}
	
	public void VIPCheck() {
		if(GameManager.isVIP) {
			// The VIP badge lives on the first diamond card and is shown only to players who are
			// not VIP.
			diamond_Transforms[0].FindChild("VIP").gameObject.SetActive(false);
		}
		else {
			diamond_Transforms[0].FindChild("VIP").gameObject.SetActive(true);
		}
	}
	
	public void Initialization(Page inPage) {
		// Language and reward text are refreshed and goal is set back to 0 before any branch runs,
		// so each page opens unscrolled with current amounts.
		LanguageSetting();
		goal = 0;
		RewardUpdate();
		
		switch(inPage) {
			case Page.MainPurchase:
				{
					// The main page leaves purchase_Obj as it is, unlike the other branches, and
					// it plays "Main_Purchase_In" instead of "Purchase_In".
					PageReset(Page.MainPurchase, false, false, false, false);
					
					for (int i = 0; i < main_Transforms.Length; i++) {
						// With the anchor at zero, this sets the first fade state. With seven
						// cards, for example, the pairs are (0,3), (1,4) and (2,5), and i = 3 is
						// excluded. For i = 1 at scale 1, leftPoint is −3.7 and rightPoint is 0.
						if(i < main_Transforms.Length - 3 && i != 3) {
							ChangeAlpha(main_Anchor, main_Transforms[i], main_Transforms[i + 3], -1f * (i * mainBoundary), mainBoundary - (i * mainBoundary));
						}
					}
					
					GameManager.menu_Manager.icon_Obj.SetActive(true);
					iconSprite.gameObject.SetActive(false);
					purchase_Anim.Play("Main_Purchase_In");
				}
				break;
			case Page.Diamond:
				{
					purchase_Obj.SetActive(true);
					PageReset(Page.Diamond, false, true, false, false);
					VIPCheck();
					// The same buyTime tests are used in RewardUpdate, SwitchPage and
					// UpdateInformation, so the banner and the amounts always switch together.
					if(GameManager.gameSave.buyTime == 99) 
					{
						discount_Obj.SetActive(true);
						discount_Obj.transform.FindChild("Word").GetComponent<tk2dSprite>().SetSprite("Banner_2_"+GameManager.language_Type);
					}
					else if(GameManager.gameSave.buyTime == 0)
					{
						discount_Obj.SetActive(true);
						discount_Obj.transform.FindChild("Word").GetComponent<tk2dSprite>().SetSprite("Banner_1_"+GameManager.language_Type);
					}
					else 
					{
						discount_Obj.SetActive(false);
					}
					for(int i = 0; i < diamond_Transforms.Length; i++) {
						// Pairs card i with card i+2. For i = 1 at scale 1, leftPoint is −5 and
						// rightPoint is 7.5 − 5 = 2.5.
						if(i < diamond_Transforms.Length - 2 && i != 3) {
							ChangeAlpha(diamond_Anchor, diamond_Transforms[i], diamond_Transforms[i + 2], -1f * (i * minBoundary), alphaBoundary - (i * minBoundary));
						}
					}
					
					GameManager.menu_Manager.icon_Obj.SetActive(false);
					iconSprite.gameObject.SetActive(true);
					iconSprite.SetSprite("Diamond");
					purchase_Anim.Play("Purchase_In");
				}
				break;
			case Page.Coin:
				{
					purchase_Obj.SetActive(true);
					PageReset(Page.Coin, false, false, true, false);
					discount_Obj.SetActive(false);
					
					for(int i = 0; i < coin_Transforms.Length; i++) {
						tk2dSprite sprite = coin_Transforms[i].FindChild("Icon_Coin").GetComponent<tk2dSprite>();
						// Coin icons follow the saved currency level. For example, level 2 selects
						// sprite "s_coin_2".
						sprite.SetSprite("s_coin_"+GameManager.gameSave.CurrencyLevel);
						if(i < coin_Transforms.Length - 2 && i != 3) {
							ChangeAlpha(coin_Anchor, coin_Transforms[i], coin_Transforms[i + 2], -1f * (i * minBoundary), alphaBoundary - (i * minBoundary));
						}
					}
					
					GameManager.menu_Manager.icon_Obj.SetActive(false);
					iconSprite.gameObject.SetActive(true);
					iconSprite.SetSprite("Coin");
					purchase_Anim.Play("Purchase_In");
				}
				break;
			case Page.Other:
				{
					purchase_Obj.SetActive(true);
					PageReset(Page.Other, false, false, false, true);
					discount_Obj.SetActive(false);
					
					for (int i = 0; i < other_Transforms.Length; i++) {
						// Unlike the diamond and coin pages, only indices below Length − 4 are
						// faded here, although each is still paired with card i+2.
						if(i < other_Transforms.Length - 4 && i != 3) {
							ChangeAlpha(other_Anchor, other_Transforms[i], other_Transforms[i + 2], -1f * (i * minBoundary), alphaBoundary - (i * minBoundary));
						}
					}

					GameManager.menu_Manager.icon_Obj.SetActive(false);
					iconSprite.gameObject.SetActive(true);
					iconSprite.SetSprite("Others");
					purchase_Anim.Play("Purchase_In");
				}
				break;
			case Page.AvatarFrame:
				{
					// Resets the page indicator to its first dot before the frame list is rebuilt.
					currentPage = 0;
					ChangePage();
					purchase_Obj.SetActive(true);
					PageReset(Page.AvatarFrame, true, false, false, false);
					discount_Obj.SetActive(false);
					
					// Reparenting a card removes it from the child list that the foreach walks.
					// The outer while repeats the pass until the anchor is empty, so cards that
					// one pass misses are still despawned.
					while(avatarFrame_Anchor.childCount > 0) {
						foreach(Transform tempTransform in avatarFrame_Anchor) {
							tempTransform.parent = spawnerTransform;
							PoolManager.Pools["CardSpawner"].Despawn(tempTransform);
						}
					}
					
					avatarFrame_Transforms.Clear();
					// Cards sit 3 units apart. When posX reaches basicPosX + 15 after five cards,
					// 3 more units are added. So the special cards sit at −6, −3, 0, 3, 6 and then
					// 12, 15, 18, 21, 24, and the basic cards start at 30. Each group of five
					// spans 18 units, matching one snap page.
					int posX = -6;
					int basicPosX = -6;
					// Every special frame's price is written back into its matching save entry as
					// 100. The card shows "100" with a diamond icon.
					long basicPrice = 100;
					// One sprite made from GameManager.selfTexture is shared as the profile
					// picture on every card.
					Sprite neutralSprite = Sprite.Create(GameManager.selfTexture, new Rect(0,0,GameManager.selfTexture.width,GameManager.selfTexture.height), new Vector2(0.5f,0.5f), 100);
					for(int i = 0; i < 10; i++) {
						Transform tempTransform = PoolManager.Pools["CardSpawner"].Spawn("AvatarFrame", avatarFrame_Anchor);
						tempTransform.name = "S" + (i+1).ToString();
						tempTransform.localScale = new Vector3(1f,1f,1f);
						avatarFrame_Transforms.Add(tempTransform);
						tempTransform.localPosition = new Vector3(posX, 0.5f, 0);
						posX += 3;
						if(posX == basicPosX + 15) {
							posX += 3;
							basicPosX = posX;
						}
						
						bool unlocked = false;
						// If several save entries share the id, the last one wins. If none
						// matches, unlocked stays false and the card shows as buyable.
						for(int j = 0; j < GameManager.gameSave.avatarFrames.Length; j++) {
							if(GameManager.gameSave.avatarFrames[j].id == tempTransform.name) {
								GameManager.gameSave.avatarFrames[j].price = basicPrice;
								unlocked = GameManager.gameSave.avatarFrames[j].unlocked;
							}
						}
						
						foreach(Transform childTransform in tempTransform) {
							switch(childTransform.name) {
							case "Profile":
								childTransform.GetComponent<SpriteRenderer>().sprite = neutralSprite;
								childTransform.GetComponent<SpriteRenderer>().color = Color.white;
								string index = "_" + (i+1).ToString();
								// Loads "AvatarFrames/SpecialFrame_n" as raw bytes and decodes
								// them into a new texture. Apply(false, true) uploads the texture
								// and drops its CPU copy. Each card owns its texture until
								// Transition destroys it.
								TextAsset fileData = (TextAsset)Resources.Load("AvatarFrames/SpecialFrame" + index);
								Texture2D Tex = new Texture2D(0,0,TextureFormat.ARGB32,false);
								Tex.LoadImage(fileData.bytes);
								Tex.Apply(false, true);
								// Every layer is switched on first, then all layers except
								// "front_Frame" are hidden, so a special frame draws one layer in
								// white.
								foreach(Transform grandsonTransform in childTransform) {
									grandsonTransform.gameObject.SetActive(true);
									if(grandsonTransform.name == "front_Frame") {
										Sprite StretchSprite = Sprite.Create(Tex, new Rect(0,0,Tex.width,Tex.height), new Vector2(0.5f,0.5f), 100);
										grandsonTransform.GetComponent<SpriteRenderer>().sprite = StretchSprite;
										grandsonTransform.GetComponent<SpriteRenderer>().color = Color.white;
										grandsonTransform.GetComponent<SpriteRenderer>().material = specialFrame_Material;
										
										ChangeColor(grandsonTransform, Color.white, true);
									}
									else {
										grandsonTransform.gameObject.SetActive(false);
									}
								}
								break;
							case "Price":
								if(unlocked) {
									childTransform.gameObject.SetActive(false);
								}
								else {
									childTransform.gameObject.SetActive(true);
									TextMesh Price_Word = childTransform.FindChild("Price").GetComponent<TextMesh>();
									Price_Word.text = "100";
									Price_Word.color = new Color(17f/255f, 171f/255f, 1, 1);
									tk2dSprite Price_Icon = childTransform.FindChild("Icon").GetComponent<tk2dSprite>();
									Price_Icon.SetSprite("icon_s_diamond");
									Price_Icon.transform.localPosition = new Vector3(Price_Icon.transform.localPosition.x, -0.5f, Price_Icon.transform.localPosition.z);
								}
								break;
							case "Level":
								TextMesh Level_Word = childTransform.GetComponent<TextMesh>();
								Level_Word.color = levelColor;
								Level_Word.text = GameManager.gameSave.CurrentTitleLevel.ToString();
								break;
							case "LevelRequirement":
								childTransform.gameObject.SetActive(false);
								break;
							case "btn_purchase_buyframe":
								// Special frames have no level gate, so the level check always
								// passes for them.
								AvatarFrameReset("Special", childTransform, true, unlocked, tempTransform);
								break;
								
							}
						}
					}
					
					posX = 30;
					basicPosX = 30;
					basicPrice = 5000;
					// The price is multiplied by 10 before each tier. Tier 1 costs 50,000, tier 2
					// costs 500,000, and tier 10 costs 5×10^13, which still fits in a long. All
					// five colour variants of a tier share one price.
					for(int i = 0; i < 10; i++) {
						basicPrice *= 10;
						for(int j = 0; j < 5; j++) {
							Transform tempTransform = PoolManager.Pools["CardSpawner"].Spawn("AvatarFrame", avatarFrame_Anchor);
							// Basic cards are named "tier_variant", so "3_2" is the gold variant
							// of tier 3. AvatarFrameReset() and ChangeAvatarFrame read this name.
							tempTransform.name = (i+1).ToString() + "_" + (j+1).ToString();
							tempTransform.localScale = new Vector3(1f,1f,1f);
							avatarFrame_Transforms.Add(tempTransform);
							tempTransform.localPosition = new Vector3(posX, 0.5f, 0);
							posX += 3;
							if(posX == basicPosX + 15) {
								posX += 3;
								basicPosX = posX;
							}
							
							int basicLevel = 0;
							
							bool levelReached = false;
							bool unlocked = false;
							for(int k = 0; k < GameManager.gameSave.avatarFrames.Length; k++) {
								if(GameManager.gameSave.avatarFrames[k].id == tempTransform.name) {
									GameManager.gameSave.avatarFrames[k].price = basicPrice;
									basicLevel = GameManager.gameSave.avatarFrames[k].level;
									unlocked = GameManager.gameSave.avatarFrames[k].unlocked;
								}
							}
							
							// The level is reached when CurrentTitleLevel is at least the level in
							// the save entry. When no save entry matches, the required level stays
							// 0.
							if(GameManager.gameSave.CurrentTitleLevel < basicLevel) {
								levelReached = false;
							}
							else {
								levelReached = true;
							}
							
							foreach(Transform childTransform in tempTransform) {
								switch(childTransform.name) {
									case "Profile":
										childTransform.GetComponent<SpriteRenderer>().sprite = neutralSprite;
										if(levelReached) {
											childTransform.GetComponent<SpriteRenderer>().color = Color.white;
										}
										else {
											childTransform.GetComponent<SpriteRenderer>().color = Color.grey;
										}
										string index = (i+1).ToString();
										// All layers of a tier share the "AvatarFrames/Frame_tier"
										// texture. Each layer's colour comes from the variant
										// digit, and ChangeColor halves it while the level is not
										// reached.
										TextAsset fileData = (TextAsset)Resources.Load("AvatarFrames/Frame_" + index);
										Texture2D Tex = new Texture2D(0,0,TextureFormat.ARGB32,false);
										Tex.LoadImage(fileData.bytes);
										Tex.Apply(false, true);
										foreach(Transform grandsonTransform in childTransform) {
											grandsonTransform.gameObject.SetActive(true);
											if(grandsonTransform.name == "front_Frame") {
												Sprite StretchSprite = Sprite.Create(Tex, new Rect(0,0,Tex.width,Tex.height), new Vector2(0.5f,0.5f), 100);
												grandsonTransform.GetComponent<SpriteRenderer>().sprite = StretchSprite;
												grandsonTransform.GetComponent<SpriteRenderer>().material = basicFrame_Material_1;
												switch(j+1) {
													case 1:
														ChangeColor(grandsonTransform, silverColor[0], levelReached);
														break;
													case 2:
														ChangeColor(grandsonTransform, goldColor[0], levelReached);
														break;
													case 3:
														ChangeColor(grandsonTransform, blueColor[0], levelReached);
														break;
													case 4:
														ChangeColor(grandsonTransform, pinkColor[0], levelReached);
														break;
													case 5:
														ChangeColor(grandsonTransform, redColor[0], levelReached);
														break;
												}
											}
											else {
												Sprite StretchSprite = Sprite.Create(Tex, new Rect(0,0,Tex.width,Tex.height), new Vector2(0.5f,0.5f), 100);
												grandsonTransform.GetComponent<SpriteRenderer>().sprite = StretchSprite;
												grandsonTransform.GetComponent<SpriteRenderer>().material = basicFrame_Material_2;
												switch(j+1) {
													case 1:
														ChangeColor(grandsonTransform, silverColor[1], levelReached);
														break;
													case 2:
														ChangeColor(grandsonTransform, goldColor[1], levelReached);
														break;
													case 3:
														ChangeColor(grandsonTransform, blueColor[1], levelReached);
														break;
													case 4:
														ChangeColor(grandsonTransform, pinkColor[1], levelReached);
														break;
													case 5:
														ChangeColor(grandsonTransform, redColor[1], levelReached);
														break;
												}
											}
										}
										break;
									case "Price":
										if(unlocked) {
											childTransform.gameObject.SetActive(false);
										}
										else {
											childTransform.gameObject.SetActive(true);
											TextMesh Price_Word = childTransform.FindChild("Price").GetComponent<TextMesh>();
											// GameManager.CurrencyType formats the long price for
											// display, and the icon follows the saved currency
											// level, as on the coin page.
											Price_Word.text = GameManager.CurrencyType(basicPrice);
											Price_Word.color = new Color(246f/255f, 203f/255f, 16f/255f, 1f);
											tk2dSprite Price_Icon = childTransform.FindChild("Icon").GetComponent<tk2dSprite>();
											Price_Icon.SetSprite("s_coin_"+GameManager.gameSave.CurrencyLevel);
											Price_Icon.transform.localPosition = new Vector3(Price_Icon.transform.localPosition.x, -0.5f, Price_Icon.transform.localPosition.z);
										}
										break;
									case "Level":
										TextMesh VIPLevel_Word = childTransform.GetComponent<TextMesh>();
										VIPLevel_Word.text = GameManager.gameSave.CurrentTitleLevel.ToString();
										if(levelReached) {
											VIPLevel_Word.color = levelColor;
										}
										else {
											VIPLevel_Word.color = new Color(levelColor.r * 0.5f, levelColor.g * 0.5f, levelColor.b * 0.5f, 1f);
										}
										break;
									case "LevelRequirement":
										if(levelReached){
											childTransform.gameObject.SetActive(false);
										}
										else {
											// Shows the required level, for example "LV.25", only
											// on cards the player cannot yet reach.
											childTransform.GetComponent<TextMesh>().text = "LV." + basicLevel.ToString();
											childTransform.gameObject.SetActive(true);
										}
										break;
									case "btn_purchase_buyframe":
										AvatarFrameReset("Basic", childTransform, levelReached, unlocked, tempTransform);
										break;
								}
							}
						}
					}
					
					GameManager.game_Manager.LoadingAnimation(false);
					GameManager.menu_Manager.icon_Obj.SetActive(false);
					iconSprite.gameObject.SetActive(true);
					iconSprite.SetSprite("Frame");
					purchase_Anim.Play("Purchase_In");
				}
				break;
		}
	}
	
	//Avatar Reset
	public void AvatarFrameReset() {
		// Updates every spawned card's price and button from the save data without reloading any
		// texture. Cards whose name starts with 'S' are special and the rest are basic.
		foreach(Transform tempTransform in avatarFrame_Transforms) {
			bool levelReached = false;
			bool unlocked = false;
			int basicLevel = 0;
			for(int k = 0; k < GameManager.gameSave.avatarFrames.Length; k++) {
				if(GameManager.gameSave.avatarFrames[k].id == tempTransform.name) {
					basicLevel = GameManager.gameSave.avatarFrames[k].level;
					unlocked = GameManager.gameSave.avatarFrames[k].unlocked;
				}
			}
			
			if(GameManager.gameSave.CurrentTitleLevel < basicLevel) {
				levelReached = false;
			}
			else {
				levelReached = true;
			}
			
			if(unlocked) {
				tempTransform.FindChild("Price").gameObject.SetActive(false);
			}
			else {
				tempTransform.FindChild("Price").gameObject.SetActive(true);
			}
			
			Transform tempBtnTransform = tempTransform.FindChild("btn_purchase_buyframe");
			// Special names start with 'S'. Basic names start with a tier digit, so they take the
			// default branch.
			switch (tempTransform.name[0]) {
				case 'S':
					AvatarFrameReset("Special", tempBtnTransform, true, unlocked, tempTransform);
					break;
				default:
					AvatarFrameReset("Basic", tempBtnTransform, levelReached, unlocked, tempTransform);
					break;
			}
		}
	}
	
	/// <summary>
	/// Sets a card's button text, background and clickability, with the language code appended to
	/// each sprite name (for example "equip_EN_US"). The "Text" child gets the word and every other
	/// child gets the background.
	/// </summary>
	public void AvatarFrameReset(string type, Transform tempTransform, bool levelReached, bool unlocked, Transform parent) {
		switch (type) {
			case "Special":
				tempTransform.GetComponent<BoxCollider>().enabled = true;
				
				string word = string.Empty;
				string background = string.Empty;
				if(unlocked) {
					parent.FindChild("Price").gameObject.SetActive(false);
					// The equipped frame gets a black "current" button with its collider turned
					// off, so the player cannot click it again.
					if(GameManager.gameSave.CurrentAvatarFrame == parent.name) {
						tempTransform.GetComponent<BoxCollider>().enabled = false;
						word = "current_" + GameManager.language_Type;
						background = "btn_bg_black";
					}
					else {
						tempTransform.GetComponent<BoxCollider>().enabled = true;
						word = "equip_" + GameManager.language_Type;
						background = "btn_bg_green";
					}
				}
				else {
					parent.FindChild("Price").gameObject.SetActive(true);
					
					tempTransform.GetComponent<BoxCollider>().enabled = true;
					word = "purchase_" + GameManager.language_Type;
					background = "btn_bg_green";
				}
				
				foreach(Transform childTransfrom in tempTransform) {
					if(childTransfrom.name == "Text") {
						childTransfrom.GetComponent<tk2dSprite>().SetSprite(word);
					}
					else {
						childTransfrom.GetComponent<tk2dSprite>().SetSprite(background);
					}
				}
				break;
			case "Basic":
				tempTransform.GetComponent<BoxCollider>().enabled = true;
				
				string word2 = string.Empty;
				string background2 = string.Empty;
					// Price starts visible and is hidden only when the level is reached and the
					// frame is unlocked. A frame that is unlocked but above the player's level
					// falls to the locked branch.
					parent.FindChild("Price").gameObject.SetActive(true);
					
					if(levelReached && unlocked) {
						parent.FindChild("Price").gameObject.SetActive(false);
						if(GameManager.gameSave.CurrentAvatarFrame == parent.name) {
							tempTransform.GetComponent<BoxCollider>().enabled = false;
							word2 = "current_" + GameManager.language_Type;
							background2 = "btn_bg_black";
						}
						else {
							tempTransform.GetComponent<BoxCollider>().enabled = true;
							word2 = "equip_" + GameManager.language_Type;
							background2 = "btn_bg_green";
						}
					}
					else if(levelReached && !unlocked) {
						tempTransform.GetComponent<BoxCollider>().enabled = true;
						word2 = "purchase_" + GameManager.language_Type;
						background2 = "btn_bg_green";
					}
					else if(!levelReached) {
						// Below the required level the button reads "locked" and its collider is
						// off, whether or not the frame is owned.
						tempTransform.GetComponent<BoxCollider>().enabled = false;
						word2 = "locked_" + GameManager.language_Type;
						background2 = "btn_bg_black";
					}
				
				foreach(Transform childTransfrom in tempTransform) {
					if(childTransfrom.name == "Text") {
						childTransfrom.GetComponent<tk2dSprite>().SetSprite(word2);
					}
					else {
						childTransfrom.GetComponent<tk2dSprite>().SetSprite(background2);
					}
				}
				break;
		}
	}
	
	public void ChangeAvatarFrame(SpriteRenderer profileSprite, string id) {
		// Three kinds of id are handled: an empty id draws the default frame, an id starting with
		// "S" draws a special frame, and anything else is read as "tier_variant". A null id also
		// enters this branch but matches no cache entry, so only the colour and material change.
		if(string.IsNullOrEmpty(id)) {
			foreach(Transform child in profileSprite.transform) {
				if(child.name == "front_Frame") {
					for(int i = 0; i < avatarFrameSprite.Length; i++) {
						if(id == avatarFrameSprite[i].id) {
							if(avatarFrameSprite[i].sprite != null) {
								child.GetComponent<SpriteRenderer>().sprite = avatarFrameSprite[i].sprite;
							}
							else {
								// The decoded "Frame_0" sprite is stored in the empty-id slot at
								// index 10, so later calls reuse it.
								TextAsset fileData = (TextAsset) Resources.Load("AvatarFrames/Frame_0");
								Texture2D Tex = new Texture2D(0,0,TextureFormat.ARGB32,false);
								Tex.LoadImage(fileData.bytes);
								Tex.Apply(false, true);
								Sprite StretchSprite = Sprite.Create(Tex, new Rect(0,0,Tex.width,Tex.height), new Vector2(0.5f,0.5f), 100);
								child.GetComponent<SpriteRenderer>().sprite = StretchSprite;
								avatarFrameSprite[i].sprite = StretchSprite;
							}
						}
					}
					
					child.GetComponent<SpriteRenderer>().color = Color.white;
					child.GetComponent<SpriteRenderer>().material = specialFrame_Material;
				}
				else {
					child.gameObject.SetActive(false);
				}
			}
		}
		else if(id[0] == 'S') {
			foreach(Transform child in profileSprite.transform) {
				if(child.name == "front_Frame") {
					for(int i = 0; i < avatarFrameSprite.Length; i++) {
						if(id == avatarFrameSprite[i].id) {
							if(avatarFrameSprite[i].sprite != null) {
								child.GetComponent<SpriteRenderer>().sprite = avatarFrameSprite[i].sprite;
							}
							else {
								TextAsset fileData = null;
								// Three-character ids read two digits: "S10" loads
								// "SpecialFrame_10", while "S4" loads "SpecialFrame_4".
								if(id.Length >= 3) {
									fileData = (TextAsset) Resources.Load("AvatarFrames/SpecialFrame_" + id[1] + id[2]);
								}
								else{
									fileData = (TextAsset) Resources.Load("AvatarFrames/SpecialFrame_" + id[1]);
								}
								
								Texture2D Tex = new Texture2D(0,0,TextureFormat.ARGB32,false);
								Tex.LoadImage(fileData.bytes);
								Tex.Apply(false, true);
								Sprite StretchSprite = Sprite.Create(Tex, new Rect(0,0,Tex.width,Tex.height), new Vector2(0.5f,0.5f), 100);
								child.GetComponent<SpriteRenderer>().sprite = StretchSprite;
								avatarFrameSprite[i].sprite = StretchSprite;
							}
						}
					}
					
					child.GetComponent<SpriteRenderer>().color = Color.white;
					child.GetComponent<SpriteRenderer>().material = specialFrame_Material;
				}
				else {
					child.gameObject.SetActive(false);
				}
			}
		}
		else {
			// Turns the id into its tier prefix, which is the cache key: "3_2" (three characters)
			// gives "3", and "10_5" (four characters) gives "10".
			Sprite tempSprite = new Sprite();
			string spriteIndex = id;
			if(spriteIndex.Length < 4) {
				spriteIndex = spriteIndex.Remove(1);
			}
			else {
				spriteIndex = spriteIndex.Remove(2);
			}
			
			for(int i = 0; i < avatarFrameSprite.Length; i++) {
				if(spriteIndex == avatarFrameSprite[i].id) {
					if(avatarFrameSprite[i].sprite != null) {
						tempSprite = avatarFrameSprite[i].sprite;
					}
					else {
						TextAsset fileData = null;
						// "Frame_10" is used only for four-character ids whose second character is
						// '0'. Any other id loads "Frame_" plus its first digit.
						if(id.Length >= 4 && id[1] == '0') {
							fileData = (TextAsset) Resources.Load("AvatarFrames/Frame_" + id[0] + id[1]);
						}
						else{
							fileData = (TextAsset) Resources.Load("AvatarFrames/Frame_" + id[0]);
						}
						
						Texture2D Tex = new Texture2D(0,0,TextureFormat.ARGB32,false);
						Tex.LoadImage(fileData.bytes);
						Tex.Apply(false, true);
						Sprite StretchSprite = Sprite.Create(Tex, new Rect(0,0,Tex.width,Tex.height), new Vector2(0.5f,0.5f), 100);
						tempSprite = StretchSprite;
					}
				}
			}
			
			// Every layer is switched back on, because the special and default branches hide all
			// layers but the front one. Each layer gets the tier sprite and its material.
			foreach(Transform child in profileSprite.transform) {
				child.gameObject.SetActive(true);
				if(child.name == "front_Frame") {
					child.GetComponent<SpriteRenderer>().sprite = tempSprite;
					child.GetComponent<SpriteRenderer>().material = basicFrame_Material_1;
					// The last character is the variant digit, so "3_4" gives pink. An id ending
					// in any other character keeps the layer's previous colour.
					switch(id[id.Length - 1]) {
						case '1':
							child.GetComponent<SpriteRenderer>().color = silverColor[0];
							break;
						case '2':
							child.GetComponent<SpriteRenderer>().color = goldColor[0];
							break;
						case '3':
							child.GetComponent<SpriteRenderer>().color = blueColor[0];
							break;
						case '4':
							child.GetComponent<SpriteRenderer>().color = pinkColor[0];
							break;
						case '5':
							child.GetComponent<SpriteRenderer>().color = redColor[0];
							break;
					}
				}
				else {
					child.GetComponent<SpriteRenderer>().sprite = tempSprite;
					child.GetComponent<SpriteRenderer>().material = basicFrame_Material_2;
					switch(id[id.Length - 1]) {
						case '1':
							child.GetComponent<SpriteRenderer>().color = silverColor[1];
							break;
						case '2':
							child.GetComponent<SpriteRenderer>().color = goldColor[1];
							break;
						case '3':
							child.GetComponent<SpriteRenderer>().color = blueColor[1];
							break;
						case '4':
							child.GetComponent<SpriteRenderer>().color = pinkColor[1];
							break;
						case '5':
							child.GetComponent<SpriteRenderer>().color = redColor[1];
							break;
					}
				}
			}
		}
	}
	
	//角框顔色
	private void ChangeColor(Transform tempTransform, Color tempColor, bool levelReached) {
		// When the level is not reached, RGB is halved and alpha is kept. For example, the gold
		// front red channel drops from about 0.88 to about 0.44.
		if(levelReached) {
			tempTransform.GetComponent<SpriteRenderer>().color = tempColor;
		}
		else {
			tempTransform.GetComponent<SpriteRenderer>().color = new Color(tempColor.r * 0.5f, tempColor.g * 0.5f, tempColor.b * 0.5f, tempColor.a);
		}
	}
	
	public void Transition() {
		if(page == Page.MainPurchase) {
			purchase_Anim.Play("Main_Purchase_Out");
		}
		else {
			purchase_Anim.Play("Purchase_Out");
		}
		
		// Cards that Unity has already destroyed compare equal to null and are skipped.
		for(int i = 0; i < avatarFrame_Transforms.Count; i++) {
			if(avatarFrame_Transforms[i] != null) {
				Transform profile = avatarFrame_Transforms[i].FindChild("Profile");
				foreach(Transform child in profile) {
					// Destroying the runtime sprites and their textures frees the Texture2D objects
					// created per card. UnloadUnusedAssets below does not release textures that
					// are still referenced.
					if(child.GetComponent<SpriteRenderer>().sprite != null) {
						Destroy(child.GetComponent<SpriteRenderer>().sprite.texture);
					}
					Destroy(child.GetComponent<SpriteRenderer>().sprite);
				}
			}
		}
		
		GameManager.menu_Manager.icon_Obj.SetActive(true);
		iconSprite.gameObject.SetActive(false);
		// Runs after the sprites are destroyed, so assets they referenced can be released in the
		// same call.
		Resources.UnloadUnusedAssets();
	}
	
	public void Close() {
		// Only resets the page and hides the panel. The anchors and goal stay where they are until
		// the next PageReset.
		page = Page.MainPurchase;
		purchase_Obj.SetActive(false);
	}
	
	//是否正在播放
	public bool IsPlaying() {
		return purchase_Anim.isPlaying;
	}
	
	/// <summary>
	/// Fills each diamond card "1" to "5" by name. When buyTime is 99 each amount is twice the base
	/// (200 becomes 400). When buyTime is 0 each amount is 1.2 times the base (200 becomes 240).
	/// Any other value shows the base amount.
	/// </summary>
	public void RewardUpdate() {
		foreach(Transform type in diamond_Transforms) {
			switch(type.name) {
				case "1":
					Transform Right1_Diamond = type.FindChild("Diamond");
					Transform Icon1_Diamond = type.FindChild("Icon_Diamond");
					if(GameManager.gameSave.buyTime == 99) {
						PriceChange(Right1_Diamond, 400);
					}
					else if(GameManager.gameSave.buyTime == 0) {
						PriceChange(Right1_Diamond, 240);
					}
					else {
						PriceChange(Right1_Diamond, pile);
					}
					// The icon moves left as the text gets longer: "200" gives x = −0.1 − 0.3 =
					// −0.4, and "20,375", where the separator counts, gives −0.7.
					Icon1_Diamond.localPosition = new Vector3(-0.1f-0.1f*Right1_Diamond.GetComponent<TextMesh>().text.Length, 0.9f, 0f);
					
					
					break;
				case "2":
					Transform Right2_Diamond = type.FindChild("Diamond");
					Transform Icon2_Diamond = type.FindChild("Icon_Diamond");
					if(GameManager.gameSave.buyTime == 99) {
						PriceChange(Right2_Diamond, 1300);
					}
					else if(GameManager.gameSave.buyTime == 0) {
						PriceChange(Right2_Diamond, 780);
					}
					else {
						PriceChange(Right2_Diamond, pouch);
					}
					Icon2_Diamond.localPosition = new Vector3(-0.1f-0.1f*Right2_Diamond.GetComponent<TextMesh>().text.Length, 0.9f, 0f);
					break;
				case "3":
					Transform Right3_Diamond = type.FindChild("Diamond");
					Transform Icon3_Diamond = type.FindChild("Icon_Diamond");
					if(GameManager.gameSave.buyTime == 99) {
						PriceChange(Right3_Diamond, 6250);
					}
					else if(GameManager.gameSave.buyTime == 0) {
						PriceChange(Right3_Diamond, 3750);
					}
					else {
						PriceChange(Right3_Diamond, bag);
					}
					Icon3_Diamond.localPosition = new Vector3(-0.1f-0.1f*Right3_Diamond.GetComponent<TextMesh>().text.Length, 0.9f, 0f);
					break;
				case "4":
					Transform Right4_Diamond = type.FindChild("Diamond");
					Transform Icon4_Diamond = type.FindChild("Icon_Diamond");
					if(GameManager.gameSave.buyTime == 99) {
						PriceChange(Right4_Diamond, 16280);
					}
					else if(GameManager.gameSave.buyTime == 0) {
						PriceChange(Right4_Diamond, 9768);
					}
					else {
						PriceChange(Right4_Diamond, box);
					}
					Icon4_Diamond.localPosition = new Vector3(-0.1f-0.1f*Right4_Diamond.GetComponent<TextMesh>().text.Length, 0.9f, 0f);
					break;
				case "5":
					Transform Right5_Diamond = type.FindChild("Diamond");
					Transform Icon5_Diamond = type.FindChild("Icon_Diamond");
					if(GameManager.gameSave.buyTime == 99) {
						// Only the last card also moves its amount text, placing it 0.1 further
						// right for the doubled 40,750 than in the other two cases.
						Right5_Diamond.localPosition = new Vector3(0.3f, 0.88f, -2f);
						PriceChange(Right5_Diamond, 40750);
					}
					else if(GameManager.gameSave.buyTime == 0) {
						Right5_Diamond.localPosition = new Vector3(0.2f, 0.88f, -2f);
						PriceChange(Right5_Diamond, 24450);
					}
					else {
						Right5_Diamond.localPosition = new Vector3(0.2f, 0.88f, -2f);
						PriceChange(Right5_Diamond, crate);
					}
					Icon5_Diamond.localPosition = new Vector3(-0.1f-0.1f*Right5_Diamond.GetComponent<TextMesh>().text.Length, 0.9f, 0f);
					break;
			}
		}
	}
	
	private void PriceChange(Transform tempTransform, int value) {
		// Every child must carry a TextMesh, because each one is given the same formatted text as
		// its parent.
		tempTransform.GetComponent<TextMesh>().text = value.ToString("N0");
		foreach(Transform child in tempTransform) {
			child.GetComponent<TextMesh>().text = value.ToString("N0");
		}
	}
	
	//轉換畫面
	public void SwitchPage(Page inPage) {
		// Same page setup as Initialization, but without the language pass, VIP check or
		// animations. The avatar frame branch neither rebuilds cards nor calls PageReset, so page
		// keeps its previous value.
		goal = 0;
		RewardUpdate();
		
		switch(inPage) {
			case Page.MainPurchase:
				{
					// Unlike Initialization, returning to the main page hides the purchase panel.
					purchase_Obj.SetActive(false);
					PageReset(Page.MainPurchase, false, false, false, false);
					
					for (int i = 0; i < main_Transforms.Length; i++) {
						if(i < main_Transforms.Length - 3 && i != 3) {
							ChangeAlpha(main_Anchor, main_Transforms[i], main_Transforms[i + 3], -1f * (i * mainBoundary), mainBoundary - (i * mainBoundary));
						}
					}
					
					iconSprite.gameObject.SetActive(false);
				}
				break;
			case Page.Diamond:
				{
					purchase_Obj.SetActive(true);
					PageReset(Page.Diamond, false, true, false, false);
					if(GameManager.gameSave.buyTime == 99) 
					{
						discount_Obj.SetActive(true);
						discount_Obj.transform.FindChild("Word").GetComponent<tk2dSprite>().SetSprite("Banner_2_"+GameManager.language_Type);
					}
					else if(GameManager.gameSave.buyTime == 0)
					{
						discount_Obj.SetActive(true);
						discount_Obj.transform.FindChild("Word").GetComponent<tk2dSprite>().SetSprite("Banner_1_"+GameManager.language_Type);
					}
					else 
					{
						discount_Obj.SetActive(false);
					}
					for(int i = 0; i < diamond_Transforms.Length; i++) {
						if(i < diamond_Transforms.Length - 2 && i != 4) {
							ChangeAlpha(diamond_Anchor, diamond_Transforms[i], diamond_Transforms[i + 2], -1f * (i * minBoundary), alphaBoundary - (i * minBoundary));
						}
					}
					
					iconSprite.gameObject.SetActive(true);
					iconSprite.SetSprite("Diamond");
				}
				break;
			case Page.Coin:
				{
					purchase_Obj.SetActive(true);
					PageReset(Page.Coin, false, false, true, false);
					discount_Obj.SetActive(false);
					
					for(int i = 0; i < coin_Transforms.Length; i++) {
						tk2dSprite sprite = coin_Transforms[i].FindChild("Icon_Coin").GetComponent<tk2dSprite>();
						sprite.SetSprite("s_coin_"+GameManager.gameSave.CurrencyLevel);
						
						if(i < coin_Transforms.Length - 2 && i != 3) {
							// The coin and other pages shift their fade points by one card here.
							// For i = 2 at scale 1, leftPoint is −5 and rightPoint is 7.5 − 5 =
							// 2.5.
							ChangeAlpha(coin_Anchor, coin_Transforms[i], coin_Transforms[i + 2], -1f * ((i-1) * minBoundary), alphaBoundary - ((i-1) * minBoundary));
						}
					}
					
					iconSprite.gameObject.SetActive(true);
					iconSprite.SetSprite("Coin");
				}
				break;
			case Page.Other:
				{
					purchase_Obj.SetActive(true);
					PageReset(Page.Other, false, false, false, true);
					discount_Obj.SetActive(false);
					
					for (int i = 0; i < other_Transforms.Length; i++) {
						if(i < other_Transforms.Length - 4 && i != 4) {
							ChangeAlpha(other_Anchor, other_Transforms[i], other_Transforms[i + 2], -1f * ((i-1) * minBoundary), alphaBoundary - ((i-1) * minBoundary));
						}
					}
					
					iconSprite.gameObject.SetActive(true);
					iconSprite.SetSprite("Others");
				}
				break;
			case Page.AvatarFrame:
				{
					discount_Obj.SetActive(false);
					
					iconSprite.gameObject.SetActive(true);
					iconSprite.SetSprite("Frame");
				}
				break;
		}
	}
	
	//背景移動
	public void UpdateInformation () {
		// Each page's scroll limit is its left boundary: −4.45, −15 and −10 times the scale for
		// main, diamond and coin. The other page uses 0, so it can only move within the margin.
		switch(page) {
			case Page.MainPurchase:
				Motion(main_Anchor, main_Transforms, -4.45f * GameManager.scale, true);
				break;
			case Page.Diamond:
				Motion(diamond_Anchor, diamond_Transforms, -15f * GameManager.scale, false);
				// The banner is re-evaluated on every call, so a change to buyTime shows up while
				// the diamond page is open.
				if(GameManager.gameSave.buyTime == 99) 
				{
					discount_Obj.SetActive(true);
					discount_Obj.transform.FindChild("Word").GetComponent<tk2dSprite>().SetSprite("Banner_2_"+GameManager.language_Type);
				}
				else if(GameManager.gameSave.buyTime == 0)
				{
					discount_Obj.SetActive(true);
					discount_Obj.transform.FindChild("Word").GetComponent<tk2dSprite>().SetSprite("Banner_1_"+GameManager.language_Type);
				}
				else 
				{
					discount_Obj.SetActive(false);
				}
				break;
			case Page.Coin:
				Motion(coin_Anchor, coin_Transforms, -10f * GameManager.scale, false);
				break;
			case Page.Other:
				Motion(other_Anchor, other_Transforms, 0f * GameManager.scale, false);
				break;
			case Page.AvatarFrame:
				// The range is −198 (page 11 × −18) to 0, plus the 3-unit margin, giving −201 to
				// 3. While a finger is down, the anchor follows goal directly.
				goal = Mathf.Clamp(goal, -198f - boundaryMargin, boundaryMargin);
				
				if(Input.touchCount > 0) {
					avatarFrame_Anchor.position = new Vector3(goal, avatarFrame_Anchor.position.y, avatarFrame_Anchor.position.z);
				}
				else {
					// On release, a drag more than 4 units past the current page moves one page.
					// For example, on page 2 (rest x −36), releasing at −41 passes −40, so the
					// list goes to page 3 and eases toward −54.
					if(goal <= currentPage * -18 - 4) {
						if(goal <= -198f) {
							currentPage = 11;
						}
						else {
							currentPage++;
						}
						ChangePage();
					}
					else if(goal >= currentPage * -18 + 4) {
						// Releasing at or beyond 0 forces page 0 and resets goal, so a right
						// overscroll always settles on the first page.
						if(goal >= 0f) {
							currentPage = 0;
							goal = 0;
						}
						else {
							currentPage--;
						}
						ChangePage();
					}
					
					if(currentPage <= 0) {
						currentPage = 0;
					}
					if(currentPage >= 11) {
						currentPage = 11;
					}
					
					// Eases the world position about 10 × deltaTime of the remaining gap per call,
					// so it settles over several frames.
					goal = currentPage * -18;
					avatarFrame_Anchor.position = Vector3.Lerp(avatarFrame_Anchor.position, new Vector3(goal, avatarFrame_Anchor.position.y, avatarFrame_Anchor.position.z), Time.deltaTime * 10f);
				}
				break;
		}
	}
	
	private void Motion(Transform main, Transform[] list, float boundary, bool isMain) {
		float leftBoundary = boundary;
		// The limits depend on the page. For the diamond page at scale 1, goal stays between −18
		// and 3 while dragging, and after release it is pulled back into the range −15 to 0.
		goal = Mathf.Clamp(goal, leftBoundary-boundaryMargin, boundaryMargin);
		
		
		if(Input.touchCount > 0) {
			main.position = new Vector3(goal, main.position.y, main.position.z);
		}
		else {
			if(goal < leftBoundary || goal > 0f) {
				if(goal < leftBoundary) {
					goal = leftBoundary;
				}
				else if(goal > 0f) {
					goal = 0;
				}
				main.position = Vector3.Lerp(main.position, new Vector3(goal, main.position.y, main.position.z), Time.deltaTime * 10f);
			}
			else {
				main.position = Vector3.Lerp(main.position, new Vector3(goal, main.position.y, main.position.z), Time.deltaTime * 10f);
			}
		}
		
		//主畫面
		if(isMain) {
			for (int i = 0; i < list.Length; i++) {
				if(i < list.Length - 3) {
					// A main pair is refreshed once the anchor's local x is at or below 11.1 ×
					// scale − i × mainBoundary. At scale 1 that is 11.1 for i = 0 and 7.4 for i =
					// 1.
					if(main.localPosition.x <= 11.1f*GameManager.scale - (i * mainBoundary)) {
						
						ChangeAlpha(main, list[i], list[i + 3], -1f * (i * mainBoundary), mainBoundary - (i * mainBoundary));
					}
				}
			}
		}
		//其他畫面
		else {
			for (int i = 0; i < list.Length; i++) {
				if(i < list.Length - 2) {
					if(main.localPosition.x <= checkBoundary - (i * minBoundary)) {
						ChangeAlpha(main, list[i], list[i + 2], -1f * (i * minBoundary), alphaBoundary - (i * minBoundary));
					}
				}
			}
		}
	}
	
	//畫面變數初始化
	private void PageReset(Page tempPage, bool Avatar_On, bool Diamond_On, bool Coin_On, bool Other_On) {
		// Besides setting page, every anchor goes back to local zero, so the newly shown page
		// starts unscrolled to match goal = 0. The avatar page shows or hides the anchor's parent,
		// not the anchor itself.
		page = tempPage;
		avatarFrame_Anchor.parent.gameObject.SetActive(Avatar_On);
		avatarFrame_Anchor.localPosition = Vector3.zero;
		diamond_Anchor.gameObject.SetActive(Diamond_On);
		diamond_Anchor.localPosition = Vector3.zero;
		coin_Anchor.gameObject.SetActive(Coin_On);
		coin_Anchor.localPosition = Vector3.zero;
		other_Anchor.gameObject.SetActive(Other_On);
		other_Anchor.localPosition = Vector3.zero;
	}
	
	//改變目前的分頁
	private void ChangePage() {
		// Indicator children are named by 1-based page number, so currentPage 0 turns child "1"
		// yellow and every other dot blue.
		foreach(Transform tempTransform in pageTransform) {
			if(tempTransform.name == (currentPage + 1).ToString()) {
				tempTransform.GetComponent<tk2dSprite>().SetSprite("Slide_yellow");
			}
			else {
				tempTransform.GetComponent<tk2dSprite>().SetSprite("Slide_blue");
			}
		}
	}
	
	//淡出
	public void ChangeAlpha(Transform root, Transform left, Transform right, float leftPoint, float rightPoint) {
		tk2dSprite Left = left.GetComponent<tk2dSprite>();
		// The left card fades out and the right card fades in as the root moves left. At
		// minBoundary 5, leftPoint −5, rightPoint 2.5 and root x −7.5, left alpha is 1 − 2.5/5 =
		// 0.5 and right alpha is 10/5 = 2. These values are not clamped here.
		Left.color = new Color(Left.color.r, Left.color.g, Left.color.b, 1f * (1f - ((leftPoint - root.position.x)/minBoundary)));
		
		tk2dSprite Right = right.GetComponent<tk2dSprite>();
		Right.color = new Color(Right.color.r, Right.color.g, Right.color.b, 1f * ((rightPoint - root.position.x)/minBoundary));
		
		ChildAlpha(left, 1f * (1f - ((leftPoint - root.position.x)/minBoundary)));
		ChildAlpha(right, 1f * ((rightPoint - root.position.x)/minBoundary));
	}
	
	/// <summary>
	/// Recurses through every descendant, but not the root itself, and sets alpha on each sprite,
	/// sliced sprite, clipped sprite and text component it finds. Sliced sprites are clamped to the
	/// range 0 to 0.76, and all other components take the alpha as given.
	/// </summary>
	private void ChildAlpha(Transform root, float alpha) {
		foreach(Transform child in root) {
			// 遍歷每一個有材質的物件設定alpha
			if(child.GetComponent<tk2dSprite>() != null) {
				tk2dSprite spriteTemp = child.GetComponent<tk2dSprite>();
				spriteTemp.color = new Color(spriteTemp.color.r, spriteTemp.color.g, spriteTemp.color.b, alpha);
			}
			if(child.GetComponent<tk2dSlicedSprite>() != null) {
				tk2dSlicedSprite spriteTemp = child.GetComponent<tk2dSlicedSprite>();
				spriteTemp.color = new Color(spriteTemp.color.r, spriteTemp.color.g, spriteTemp.color.b, Mathf.Clamp(alpha, 0f, 0.76f));
			}
			if(child.GetComponent<tk2dClippedSprite>() != null) {
				tk2dClippedSprite spriteTemp = child.GetComponent<tk2dClippedSprite>();
				spriteTemp.color = new Color(spriteTemp.color.r, spriteTemp.color.g, spriteTemp.color.b, alpha);
			}
			if(child.GetComponent<TextMesh>() != null) {
				TextMesh textTemp = child.GetComponent<TextMesh>();
				textTemp.color = new Color(textTemp.color.r, textTemp.color.g, textTemp.color.b, alpha);
			}
			ChildAlpha(child, alpha);
		}
	}
}
