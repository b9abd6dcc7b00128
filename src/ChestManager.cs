/*
 * Runs a screen with a normal and a VIP treasure chest, each showing a reward and a cooldown
 * countdown. Initialization reads cooldowns and rewards from ZendeNexGamble to make each chest
 * Closed or CanOpen. Listening advances timers with Time.deltaTime, so it is meant to be called
 * repeatedly, and steps each chest through its state machine. OpenChest sends a network request
 * whose reply reaches OnSuccess by method name; OnSuccess marks the chest Opened, grants coins and
 * queries fresh treasure data, which Treasure shows and saves.
 */
using UnityEngine;
using System;

public class ChestManager : MonoBehaviour {
	public GameObject chest_Obj;
	public Animation chest_Anim;
	public Transform close_Transform;
	public Transform open_Transform;
	public Transform vip_Close_Transform;
	public Transform vip_Open_Transform;
	public Transform vip_Effects_Transform;
	public Transform effects_Transform;
	public TextMesh vip_CounterText;
	public TextMesh vip_RewardText;
	public TextMesh counterText;
	public TextMesh rewardText;
	private State state;
	private State vipState;
	private float vipTimer;
	/// <summary>
	/// One timer serves both chests: it counts seconds after an opening animation finishes and is
	/// reset to zero when either chest reaches that point.
	/// </summary>
	private float timer;
	public ChestState chestState;
	public ChestState vipChestState;
	public AudioSource button_AudioPlayer;
	public Transform resolution_Transform;
	public Transform[] vipCheck_Transforms;
	public GameObject lock_Obj;
	/// <summary>
	/// Chest type passed to OpenChest, kept so OnSuccess knows which chest the reply is for;
	/// "normal" and "vip" are the values it acts on.
	/// </summary>
	string tempType;
	public tk2dSprite coinSprite;
	public tk2dSprite vipCoinSprite;

	void Awake() {
		GameManager.SceneResolution (resolution_Transform, false);
	}

	public void OpenChest(string type) {
		tempType = type;
		GameManager.game_Manager.LoadingAnimation (true);
		// The reply is delivered by calling OnSuccess on this GameObject by name, so renaming that
		// method breaks the callback; without a network the loading animation is hidden at once
		// and an error popup shown.
		if (ZendeNex.HasNetwork ()) {
			ZendeNexGamble.GambleTreasureOpen(GameManager.game_Manager, this.gameObject, "OnSuccess", type, new int[] { ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING });
		} else {
			GameManager.game_Manager.LoadingAnimation (false);
			GameManager.popUp_Manager.Initialization (GameManager.TextString ("Message", "TEXT_ERROR_CHEST", GameManager.language_Type), new string[] { "Submit" }, 0);
		}
	}

	public void Initialization() {
		// Coin sprite names are built from the save's currency level, e.g. level 2 gives
		// "s_coin_2".
		coinSprite.SetSprite ("s_coin_" + GameManager.gameSave.CurrencyLevel.ToString ());
		vipCoinSprite.SetSprite ("s_coin_" + GameManager.gameSave.CurrencyLevel.ToString ());
		chest_Obj.SetActive (true);
		state = State.Initialization;
		vipState = State.Initialization;
		close_Transform.GetComponent<BoxCollider> ().enabled = false;
		rewardText.text = GameManager.CurrencyType (ZendeNexGamble.TreasureReward);
		vip_RewardText.text = GameManager.CurrencyType (ZendeNexGamble.TreasureRewardVIP);
		// Non-VIP players get the lock shown and the VIP chest's parts tinted grey, children
		// included; the VIP counter text keeps its colour either way.
		if (GameManager.isVIP) {
			lock_Obj.gameObject.SetActive (false);
			foreach (Transform vipCheck_Transform in vipCheck_Transforms) {
				if(vipCheck_Transform.name != "CounterText_VIP") {
					ChangeColor(vipCheck_Transform, Color.white);
				}
			}
		}else{
			lock_Obj.gameObject.SetActive (true);
			foreach (Transform vipCheck_Transform in vipCheck_Transforms) {
				if(vipCheck_Transform.name != "CounterText_VIP") {
					ChangeColor(vipCheck_Transform, Color.grey);
				}
			}
		}
		vipChestState = ChestState.Closed;
		// A cooldown of zero or less makes a chest openable; anything above keeps it Closed with a
		// countdown.
		if (ZendeNexGamble.TreasureCooldown <= 0) {
			chestState = ChestState.CanOpen;
		} else if(ZendeNexGamble.TreasureCooldown <= 0){
			chestState = ChestState.CanOpen;
		} else {
			chestState = ChestState.Closed;
		}
		
		if (ZendeNexGamble.TreasureCooldownVIP <= 0) {
			vipChestState = ChestState.CanOpen;
		} else if(ZendeNexGamble.TreasureCooldownVIP <= 0){
			vipChestState = ChestState.CanOpen;
		} else {
			vipChestState = ChestState.Closed;
		}

		switch(chestState) {
		case ChestState.CanOpen: 
			CanOpen(false);
			counterText.text = GameManager.TextString("Others", "Chest_Tap", GameManager.language_Type);
			break;
		case ChestState.Closed:
			ChestClose(false);
			break;
		}
		switch(vipChestState) {
		case ChestState.CanOpen: 
			CanOpen(true);
			vip_CounterText.text = GameManager.TextString("Others", "Chest_Tap", GameManager.language_Type);
			break;
		case ChestState.Closed:
			ChestClose(true);
			break;
		}
		chest_Anim.Play ("Chest_In");
	}
	
	public bool isPlaying() {
		return chest_Anim.isPlaying;
	}
	
	public void Transition() {
		chest_Anim.Play ("Chest_Out");
	}
	
	public void Close() {
		chest_Obj.SetActive (false);
	}
	void Treasure(bool isSuccess) {
		rewardText.text = GameManager.CurrencyType (ZendeNexGamble.TreasureReward);
		vip_RewardText.text = GameManager.CurrencyType (ZendeNexGamble.TreasureRewardVIP);
		GameManager.SaveGame ();
	}
	/// <summary>
	/// On success the chosen chest becomes Opened with its step reset to Initialization, so the
	/// next Listening call plays the opening; coins are added and treasure data is queried again. A
	/// type other than "normal" or "vip" changes no state but still sends the query.
	/// </summary>
	void OnSuccess(bool isSuccess) {
		GameManager.game_Manager.LoadingAnimation (false);
		if(isSuccess) {
			switch(tempType) {
			case "normal":
				chestState = ChestState.Opened;
				GameManager.CoinUpdate(ZendeNexGamble.TreasureReward, true);
				state = State.Initialization;
			break;
			case "vip":
				vipChestState = ChestState.Opened;
				GameManager.CoinUpdate(ZendeNexGamble.TreasureRewardVIP, true);
				vipState = State.Initialization;
			break;
			}
			ZendeNexGamble.QueryGambleTreasure(GameManager.game_Manager, this.gameObject, "Treasure", new int[] { ZendeNex.ERROR_CODE_TIME_OUT, ZendeNex.ERROR_CODE_ACCESS_FAILED, ZendeNex.ERROR_CODE_MAINTAINING });
		} else {
			GameManager.popUp_Manager.Initialization (GameManager.TextString ("Message", "TEXT_ERROR_CHEST", GameManager.language_Type), new string[] { "Submit" }, 0);
		}
	}
	
	public void Listening() {
		ChestListen (chestState, state, close_Transform, open_Transform, "Chest_Open", counterText, false, ZendeNexGamble.TreasureCooldown);
		ChestListen (vipChestState, vipState, vip_Close_Transform, vip_Open_Transform, "Chest_Open_VIP", vip_CounterText, true, ZendeNexGamble.TreasureCooldownVIP);
	}

	void CanOpen(bool isVIP) {
		if (isVIP) {
			vip_Close_Transform.gameObject.SetActive(true);
			vip_Open_Transform.gameObject.SetActive(false);
			vip_Effects_Transform.gameObject.SetActive(false);
		}else{
			close_Transform.gameObject.SetActive(true);
			open_Transform.gameObject.SetActive(false);
			effects_Transform.gameObject.SetActive(false);
		}
	}

	void ChestClose(bool isVIP) {
		if (isVIP) {
			vip_Close_Transform.gameObject.SetActive(true);
			vip_Open_Transform.gameObject.SetActive(false);
			vip_Effects_Transform.gameObject.SetActive(false);
		}else{
			close_Transform.gameObject.SetActive(true);
			open_Transform.gameObject.SetActive(false);
			effects_Transform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// cState and tempState are local copies: moving a chest to CanOpen writes the field directly,
	/// while the step held in tempState is copied back to state or vipState at the end.
	/// </summary>
	void ChestListen(ChestState cState, State tempState, Transform tempClose, Transform tempOpen, string animationName, TextMesh counter, bool isVIP, float coolDown) {
		TimeSpan time;
		switch(cState) {
		case ChestState.CanOpen:
			switch(tempState) {
			case State.Initialization:
				tempClose.animation.Stop();
				tempClose.animation.Play("Chest_Idle");
				tempClose.GetComponent<BoxCollider>().enabled = true;
				tempState = State.Listening;
			break;
			}
		break;
		case ChestState.Opened:
			switch(tempState) {
			case State.Initialization:
				// Only the normal chest's collider is switched off here; the VIP chest's collider
				// is left as it is.
				if(!isVIP) {
					tempClose.GetComponent<BoxCollider>().enabled = false;
				}
				button_AudioPlayer.PlayOneShot(GameManager.game_Manager.effectClips[2]);
				chest_Anim.Play(animationName);
				tempState = State.WaitingForAnimation;
			break;
			case State.WaitingForAnimation:
				// Waits for the open clip on chest_Anim to end before starting the sparkle
				// animation and the three-second countdown.
				if(!isPlaying()) {
					tempOpen.animation.Stop();
					tempOpen.animation.Play("Chest_Sparkle");
					tempState = State.Listening;
					// Starts the 3-second wait after which the screen returns to the menu.
					timer = 0;
				}
			break;
			case State.Listening:
				timer += Time.deltaTime;
				// After three seconds the menu transition is requested, and it is requested again
				// on every later call while this step lasts.
				if(timer >= 3) {
					GameManager.destinationScene = CurrentScene.Menu;
					GameManager.sceneState = State.Transition;
				}
			break;
			}
		break;
		case ChestState.Closed:
			if(coolDown > 0) {
				// Shows hours, minutes and seconds of the cooldown, so 3725 seconds reads
				// 01:02:05; TimeSpan.Hours wraps at 24, so 90000 seconds reads 01:00:00. The
				// normal cooldown is read first and replaced for the VIP chest.
				time = TimeSpan.FromSeconds(ZendeNexGamble.TreasureCooldown);
				if(isVIP) {
					time = TimeSpan.FromSeconds(ZendeNexGamble.TreasureCooldownVIP);
				}
				counter.text = time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
			}else{
				// When the cooldown runs out the chest becomes CanOpen and its step returns to
				// Initialization, so the next call runs the CanOpen setup branch.
				if(isVIP) {
					vipChestState = ChestState.CanOpen;
				}else{
					chestState = ChestState.CanOpen;
				}
				CanOpen(isVIP);
				tempState = State.Initialization;
			}
		break;
		}

		if(isVIP) {
			vipState = tempState;
		}else{
			state = tempState;
		}
	}
	void ChangeColor(Transform root, Color color) {
		ComponentCheck (root, color);
		foreach(Transform t in root) {
			ComponentCheck (t, color);
			ChangeColor(t, color);
		}
	}
	
	/// <summary>
	/// Applies the colour to each tk2d sprite type and TextMesh present; one transform can carry
	/// several.
	/// </summary>
	void ComponentCheck (Transform root, Color color) {
		if (root.GetComponent<tk2dSprite> () != null) {
			tk2dSprite tempSprite = root.GetComponent<tk2dSprite> ();
			tempSprite.color = color;
		}
		if (root.GetComponent<tk2dSlicedSprite> () != null) {
			tk2dSlicedSprite tempSprite = root.GetComponent<tk2dSlicedSprite> ();
			tempSprite.color = color;
		}
		if (root.GetComponent<tk2dClippedSprite> () != null) {
			tk2dClippedSprite tempSprite = root.GetComponent<tk2dClippedSprite> ();
			tempSprite.color = color;
		}
		if (root.GetComponent<TextMesh> () != null) {
			TextMesh tempSprite = root.GetComponent<TextMesh> ();
			tempSprite.color = color;
		}
	}
}
