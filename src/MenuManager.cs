/*
 * Drives the main menu screen. Start adjusts layout transforms for screen resolution.
 * Initialization parks the currency, personal, button and logo panels off-screen and fills in
 * sprites, currency, player text and badges. MenuAnimation is called repeatedly; it slides those
 * panels to their targets and then sets GameManager.sceneState to State.Initialization.
 * Initialization must run first because it computes the target positions. Most shown values come
 * from GameManager.gameSave, and UpdateCurrency and UpdateIcons also write back to it.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;

public class MenuManager : MonoBehaviour
{
	/* Menu Objects */
	public GameObject menu_Obj;
	public Animation menu_Anim;
	
	public tk2dTextMesh currencyText;
	public tk2dTextMesh diamondText;
	public TextMesh titleText;
	public TextMesh nameText;
	public TextMesh levelText;

	public Animation coinAnimation;
	public Animation diamondAnimation;

	public Transform questRewards;
	public Transform chestRewards;
	public GameObject icon_Obj;

	/* Components */
	public tk2dSprite[] localization_Sprites;
	public Transform[] resolution_Transforms;

	public Transform currency_Transform;
	public Transform personal_Transform;
	public Transform buttons_Transform;
	public Transform logo_Transform;

	private Vector3 currencyPos_From;
	private Vector3 currencyPos_To;

	private Vector3 personalPos_From;
	private Vector3 personalPos_To;

	private Vector3 buttonsPos_From;
	private Vector3 buttonsPos_To;

	private Vector3 logoPos_From;
	private Vector3 logoPos_To;
	
	public tk2dSprite button_Sprite;
	public tk2dSprite coinSprite;
	
	private void Start(){
		// The four panel anchors get SceneResolution with false and every other transform with
		// true; a child named dealer is scaled by 1 + (1 - scale) per axis, e.g. scale 0.8 gives
		// 1.2.
		for(int i = 0; i < resolution_Transforms.Length; i++){
			if(resolution_Transforms[i].name != "Currency_Anchor" && resolution_Transforms[i].name != "Personal_Anchor" && resolution_Transforms[i].name != "Buttons" && resolution_Transforms[i].name != "Logo"){
				GameManager.SceneResolution(resolution_Transforms[i], true);

				if(resolution_Transforms[i].FindChild("dealer") != null){
					resolution_Transforms[i].FindChild("dealer").localScale = new Vector3(1f + (1f - GameManager.scale), 1f + (1f - GameManager.scale), 1f + (1f - GameManager.scale));
				}
			}else{
				GameManager.SceneResolution(resolution_Transforms[i], false);
			}
		}
	}
	
	public void Initialization(){
		// Targets come from viewport points at depth 100: top edge at x 0.36 and 0.73 for the
		// personal and currency panels, bottom centre for buttons, top centre for the logo. Their
		// z is then overwritten, and each From sits 4 units past the screen edge.
		personalPos_To = Camera.main.ViewportToWorldPoint(new Vector3(0.36f, 1f, 100f));
		currencyPos_To = Camera.main.ViewportToWorldPoint(new Vector3(0.73f, 1f, 100f));
		currencyPos_To = new Vector3(currencyPos_To.x, currencyPos_To.y, -10f);
		currencyPos_From = new Vector3(currencyPos_To.x, currencyPos_To.y + 4f, -10f);
		
		personalPos_To = new Vector3(personalPos_To.x, personalPos_To.y, -10f);
		personalPos_From = new Vector3(personalPos_To.x, personalPos_To.y + 4f, -10f);
		
		buttonsPos_To = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0f, 100f));
		buttonsPos_To = new Vector3(buttonsPos_To.x, buttonsPos_To.y, 0f);
		buttonsPos_From = new Vector3(buttonsPos_To.x, buttonsPos_To.y - 4f, 0f);
		
		logoPos_To = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1f, 100f));
		logoPos_To = new Vector3(logoPos_To.x, logoPos_To.y, 0f);
		logoPos_From = new Vector3(logoPos_To.x, logoPos_To.y + 4, 0f);
		
		currency_Transform.position = currencyPos_From;
		personal_Transform.position = personalPos_From;
		buttons_Transform.position = buttonsPos_From;
		logo_Transform.position = logoPos_From;
		
		/* Basic Setting */
		GameManager.game_Manager.mainCamera.SetActive(true);
		GameManager.game_Manager.effectCamera.SetActive(true);
		LanguageSetting();
		menu_Obj.SetActive(true);
		GameManager.questAchievement_Manager.Reset();
		UpdateCurrency(false, false);
		UpdateText();
		UpdateIcons();
		icon_Obj.SetActive(true);
	}

	/// <summary>
	/// Uses Time.deltaTime, so it suits a per-frame call. Lerp only approaches its target, so each
	/// aim point is 0.1 past To; that lets y actually cross To, where the panel is snapped onto it.
	/// The three small panels snap when the currency panel crosses, and the logo moves at a slower
	/// rate. Only when the logo crosses are all four snapped and the scene state advanced.
	/// </summary>
	public void MenuAnimation(){
		if(logo_Transform.position.y > logoPos_To.y){
			if(currency_Transform.position.y > currencyPos_To.y){
				currency_Transform.position = Vector3.Lerp(currency_Transform.position, new Vector3(currencyPos_To.x, currencyPos_To.y - 0.1f, 0), Time.deltaTime * 4);
				personal_Transform.position = Vector3.Lerp(personal_Transform.position, new Vector3(personalPos_To.x, personalPos_To.y - 0.1f, 0), Time.deltaTime * 4);
				buttons_Transform.position = Vector3.Lerp(buttons_Transform.position, new Vector3(buttonsPos_To.x, buttonsPos_To.y + 0.1f, 0), Time.deltaTime * 4);
			}else{
				currency_Transform.position = currencyPos_To;
				personal_Transform.position = personalPos_To;
				buttons_Transform.position = buttonsPos_To;
			}
			
			logo_Transform.position = Vector3.Lerp(logo_Transform.position, new Vector3(logoPos_To.x, logoPos_To.y - 0.1f, 0), Time.deltaTime * 3f);
		}else{
			currency_Transform.position = currencyPos_To;
			personal_Transform.position = personalPos_To;
			buttons_Transform.position = buttonsPos_To;
			logo_Transform.position = logoPos_To;
			
			GameManager.sceneState = State.Initialization;
		}
	}
	
	public void Idle(){
		menu_Anim.CrossFade("Menu_Idle");
	}
	
	public void Stop(){
		menu_Anim.Stop();
	}

	public void ButtonIn(){
		button_Sprite.SetSprite("btn_setting");
		menu_Anim.Play("Menu_Button_In");
	}
	
	public void ButtonOut(){
		button_Sprite.SetSprite("btn_home");
		menu_Anim.Play("Menu_Button_Out");
	}
	
	public void MaskIn(){
		menu_Anim.Play("Menu_Mask_In");
	}
	
	public void MaskOut(){
		menu_Anim.Play("Menu_Mask_Out");
	}
	
	/// <summary>
	/// An empty clip name asks whether any clip is playing; otherwise only that clip is checked.
	/// </summary>
	public bool IsPlaying(string clipName){
		if(clipName == string.Empty){
			return menu_Anim.isPlaying;
		}else{
			return menu_Anim.IsPlaying(clipName);
		}
	}

	public void LanguageSetting(){
		// Sprite names join the object name and the language code, so an object btn_play with
		// EN_US shows btn_playEN_US.
		for(int i = 0; i < localization_Sprites.Length; i++){
			string objectName = localization_Sprites[i].transform.name;
			localization_Sprites[i].SetSprite(objectName + GameManager.language_Type);
		}
		
		// Language codes other than these two leave ZendeNex.LanguageSetting as it was.
		switch(GameManager.language_Type){
			case "EN_US": ZendeNex.LanguageSetting = ZendeNex.Language.EN_US; break;
			case "ZH_TW": ZendeNex.LanguageSetting = ZendeNex.Language.ZH_TW; break;
		}
	}
	
	/// <summary>
	/// Recurses depth-first over every descendant; root's own layer is left unchanged.
	/// </summary>
	private void ChangeLayer(Transform root, int layer){
		foreach(Transform child in root){
			child.gameObject.layer = layer;
			ChangeLayer(child, layer);
		}
	}

	public void UpdateCurrency(bool isCoinAnimated, bool isDiamondAnimated){
		// The stored currency is clamped and written back before display; the coin sprite carries
		// CurrencyLevel, e.g. level 3 selects s_coin_3.
		long currencyLimit = NumberLimit(GameManager.gameSave.Currency);
		GameManager.gameSave.Currency = currencyLimit;
		currencyText.text = GameManager.CurrencyType(GameManager.gameSave.Currency);
		diamondText.text = GameManager.CurrencyType(GameManager.gameSave.Diamond);
		coinSprite.SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel.ToString());

		if(isCoinAnimated == true){
			coinAnimation.Play("Icon_In");
		}
		
		if(isDiamondAnimated == true){
			diamondAnimation.Play("Icon_In");
		}
		
		GameManager.CurrencyUpdate();
	}
	
	public void UpdateIcons(){
		// When the stored day stamp differs from today's, every daily counter and its _Level
		// partner is zeroed, the stamp is set to today and the game is saved.
		if(GameManager.gameSave.dailyTime != GameManager.GetTimestamp(System.DateTime.Today)){
			GameManager.gameSave.Daily_Played = 0;
			GameManager.gameSave.Daily_Win = 0;
			GameManager.gameSave.Daily_Lost = 0;
			GameManager.gameSave.Daily_Add = 0;
			GameManager.gameSave.Daily_Coin = 0;
			GameManager.gameSave.Daily_Diamond = 0;
			GameManager.gameSave.Daily_SuccessfulInvite = 0;
			GameManager.gameSave.Daily_RequestInvite = 0;
			GameManager.gameSave.Daily_Share = 0;
			
			GameManager.gameSave.Daily_Played_Level = 0;
			GameManager.gameSave.Daily_Win_Level = 0;
			GameManager.gameSave.Daily_Lost_Level = 0;
			GameManager.gameSave.Daily_Add_Level = 0;
			GameManager.gameSave.Daily_Coin_Level = 0;
			GameManager.gameSave.Daily_Diamond_Level = 0;
			GameManager.gameSave.Daily_SuccessfulInvite_Level = 0;
			GameManager.gameSave.Daily_RequestInvite_Level = 0;
			GameManager.gameSave.Daily_Share_Level = 0;
			
			GameManager.gameSave.dailyTime = GameManager.GetTimestamp(System.DateTime.Today);
			GameManager.SaveGame();
		}
		
		// The quest badge shows only with at least one pending reward and displays that count.
		if(GameManager.rewardCounts > 0){
			questRewards.gameObject.SetActive(true);
			questRewards.FindChild("Number").GetComponent<TextMesh>().text = GameManager.rewardCounts.ToString();
		}else{
			questRewards.gameObject.SetActive(false);
		}
		
		int chestCounts = 0;
		// Both cooldowns still running hides the chest badge. Otherwise the regular chest counts
		// when its cooldown is zero or less, and the VIP chest only for VIP players. E.g. regular
		// cooldown 30, VIP cooldown 0, non-VIP player: the count is 0, so the badge is hidden
		// again.
		if(ZendeNexGamble.TreasureCooldown > 0 && ZendeNexGamble.TreasureCooldownVIP > 0){
			chestRewards.gameObject.SetActive(false);
		}else{
			chestRewards.gameObject.SetActive(true);
			
			if(ZendeNexGamble.TreasureCooldown <= 0){
				chestCounts++;
			}

			if(ZendeNexGamble.TreasureCooldownVIP <= 0 && GameManager.isVIP == true){
				chestCounts++;
			}
			
			if(chestCounts > 0){
				chestRewards.FindChild("Number").GetComponent<TextMesh>().text = chestCounts.ToString();
			}else{
				chestRewards.gameObject.SetActive(false);
			}
		}
	}

	private long NumberLimit(long number){
		long limitNumber = number;
		// Caps at 99999999999999999; smaller values, negatives included, pass through unchanged.
		if(number >= 99999999999999999L){
			limitNumber = 99999999999999999L;
		}

		return limitNumber;
	}
	
	public void UpdateText(){
		nameText.text = GameManager.gameSave.PlayerName;
		levelText.text = GameManager.gameSave.CurrentTitleLevel.ToString();
		
		// Font size drops by one per character past five, e.g. an 8-character name gets 35 - 3 =
		// 32.
		if(GameManager.gameSave.PlayerName.Length > 5){
			nameText.fontSize = 35 - (GameManager.gameSave.PlayerName.Length - 5);
		}else{
			nameText.fontSize = 35;
		}
		
		titleText.text = GameManager.TextString("Title", "Title_" + GameManager.gameSave.CurrentTitle.ToString(), "Name_" + GameManager.language_Type);
		// Title strings mark line breaks with a literal backslash-n. This check must precede the
		// Replace below, which removes that marker, and two-line titles get tighter 0.7 spacing.
		if(titleText.text.Contains("\\n") == true){
			titleText.lineSpacing = 0.7f;
		}else{
			titleText.lineSpacing = 1f;
		}
		
		titleText.text = titleText.text.Replace("\\n", "\n");
	}
}
