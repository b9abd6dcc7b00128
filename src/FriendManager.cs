/*
 * Runs the friends and invite screen: Reset reads invite counts, the player's own code and the
 * friend list from ZendeNexGamble, fills the localized labels, lights or greys the reward buttons
 * and spawns one pooled row per friend. UpdateInformation runs only when another script calls it;
 * it loads profile pictures for rows that come into view, scrolls the list toward goal and reads a
 * finished on-screen keyboard entry. Downloaded or default pictures are kept in profilePics, keyed
 * by friend name, and FriendInfo, UpdateProfile and LoadProfile all read and add to it. Each of
 * the three reward callbacks grants diamonds and then calls Reset so the screen shows the new
 * server state. Initialization opens the screen, Transition despawns the rows and plays the exit
 * animation, and Close clears the picture cache and hides the screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FriendManager:MonoBehaviour
{
	public GameObject friend_Obj;
	public Animation friend_Anim;
	public Transform friendList_Transform;
	/// <summary>
	/// Rows spawned from the "CardSpawner" pool by PopulateList; Reset and Transition return them
	/// to that pool.
	/// </summary>
	List<Transform> friendList_Transforms = new List<Transform>();
	public TextMesh ownInviteCode;
	public TextMesh inviteCode;

	/// <summary>
	/// Extra-invite progress, capped at 10 by Reset; it fills the progress bar and unlocks the
	/// extra reward button at 10.
	/// </summary>
	long inviteCounts;
	public long friendCounts;

	/// <summary>
	/// How far the list may be dragged past either end before Motion pulls it back.
	/// </summary>
	float boundaryMargin = 0.5f;
	/// <summary>
	/// Target y position of the list; Motion clamps it and eases the list toward it.
	/// </summary>
	public float goal;

	public tk2dSprite btn_Confirm_Sprite;

	public Transform btn_Retrieve_Sprite, btn_RetrieveExtra_Sprite;

	public Transform inviteCode_Text;

	public Transform myCode_Transform;

	public Transform inviteFrame_1_Text_Transform;
	public Transform inviteFrame_2_Text_Transform;

	public TextMesh inviteFrame_1_Diamond_Text;

	public TextMesh reminder_1_Text, reminder_2_Text;

	public TextMesh notice_Text;

	public TextMesh bonus_Text;
	public Transform bonus_Icon_Transform;

	public TouchScreenKeyboard keyboard;

	public List<FriendProfilePics> profilePics;

	/// <summary>
	/// Filled by PopulateList; a row named "n" shows friend[n-1].
	/// </summary>
	public ZendeNexGamble.Friend[] friend;

	public Transform opponentInfo;
	public BoxCollider inputCollider;

	public GameObject notice_Obj;

	/// <summary>
	/// These friend detail fields are not set anywhere in this class and must be filled before
	/// FriendInfo is called.
	/// </summary>
	public int friendIndex;
	public string friendName;
	public long friendCoin, friendWin, friendPlayed;
	public int friendLevel, friendTitle;
	public SpriteRenderer friendSprite;

	public string friendAvatarFrame;

	public string currentPage;

	public TextMesh levelText;
	public TextMesh nameText, titleText;
	public TextMesh winText, drawText, lostText, winRateText, coinText;

	public tk2dSprite[] localization_Sprites;

	/// <summary>
	/// Furthest scroll position, set by Reset from the friend count and screen scale.
	/// </summary>
	float maxBoundary;

	public Transform[] resolution_Transforms;

	public tk2dSprite coin_Level;
	public Material mat_1, mat_2;

	void Awake()
	{
		// Runs in Awake so the resolution layout is applied before Start and before any
		// Initialization call.
		GameManager.ResolutionCheck(resolution_Transforms);
	}

	// Use this for initialization
	void Start()
	{
		profilePics = new List<FriendProfilePics>();
		friendList_Transforms = new List<Transform>();
		currentPage = "Friend";
	}

	public void Initialization()
	{
		LanguageSetting();
		friend_Obj.SetActive(true);
		profilePics = new List<FriendProfilePics>();
		goal = 0;
		friendList_Transforms = new List<Transform>();
		currentPage = "Friend";
		// The new lists are created before Reset, so Reset builds the rows into an empty list.
		Reset();
		friend_Anim.Play("Friend_In");
	}

	public bool IsPlaying()
	{
		return friend_Anim.isPlaying;
	}

	public void Info_In()
	{
		friend_Anim.Play("FriendInfo_In");
	}

	public void Info_Out()
	{
		friend_Anim.Play("FriendInfo_Out");
	}

	public void Transition()
	{
		if(friendList_Transforms.Count>0)
		{
			for(int i=0;i<friendList_Transforms.Count;i++)
			{
				PathologicalGames.PoolManager.Pools["CardSpawner"].Despawn(friendList_Transforms[i]);
			}
		}
		friend_Anim.Play("Friend_Out");
	}

	public void Close()
	{
		profilePics.Clear();
		// Forces a collection right after the cache is cleared, so the textures it referenced can
		// be freed.
		GC.Collect();
		friend_Obj.SetActive(false);
	}

	public void LanguageSetting()
	{
		for (int i = 0; i < localization_Sprites.Length; i++)
		{
			// The sprite name is the object name plus the language suffix, so an object named
			// "Title" shows "TitleEN_US" when language_Type is "EN_US".
			string str = localization_Sprites[i].transform.name;
			localization_Sprites[i].SetSprite(str + GameManager.language_Type);
		}
	}

	public void Reset()
	{
		opponentInfo.gameObject.SetActive(false);
		for(int i=0;i<friendList_Transforms.Count;i++)
		{
			PathologicalGames.PoolManager.Pools["CardSpawner"].Despawn(friendList_Transforms[i]);
		}
		friendList_Transforms = new List<Transform>();
		inviteCounts = ZendeNexGamble.GetInviteExtraCount;
		friendCounts = ZendeNexGamble.GetInviteFriends.Length;
		friend_Obj.SetActive(true);
		string ownerCode = ZendeNexGamble.GetInviteCode;
		ownInviteCode.text = ownerCode.ToUpper();
		// Stops the progress bar and the extra reward check at 10 even when the server count is
		// higher.
		if(inviteCounts>=10){inviteCounts=10;}

		// Once a code has been accepted, the code input can no longer be tapped.
		if(ZendeNexGamble.IsAlreadyInvited){inputCollider.enabled = false;}else{inputCollider.enabled = true;}
		// The bar is always measured against 10 invites.
		ChangeExp(friend_Obj.transform.FindChild("InviteFrame_2").FindChild("Exp_Bar"),"Progress",false,inviteCounts,10);

		// Invites whose rewards are still unclaimed; each one is worth 10 diamonds, so 3 pending
		// rewards show "30".
		long inviteCount = ZendeNexGamble.GetInviteRewardCount;
		if(inviteCount>0)
		{
			btn_Retrieve_Sprite.GetComponent<BoxCollider>().enabled = true;
			// A direct child either has its own tk2dSprite or holds sprites in its children, and
			// every such grandchild must have a tk2dSprite or the loop throws.
			foreach (Transform child in btn_Retrieve_Sprite)
			{
				if(child.GetComponent<tk2dSprite>()!=null){
					child.GetComponent<tk2dSprite>().color = new Color (1f,1f,1f,1f);}else{
					foreach (Transform grandChild in child)
					{
						grandChild.GetComponent<tk2dSprite>().color = new Color (1f,1f,1f,1f);
					}
				}
			}
			string text = GameManager.TextString("Others","Invited",GameManager.language_Type);
			text  = text.Replace("[invited]",(inviteCount).ToString());
			ChangeText(inviteFrame_1_Text_Transform,text);
			inviteFrame_1_Text_Transform.GetComponent<TextMesh>().fontSize = 30;
			foreach(Transform transform in inviteFrame_1_Text_Transform)
			{
				transform.GetComponent<TextMesh>().fontSize = 30;
			}
			inviteFrame_1_Diamond_Text.text = (inviteCount*10).ToString();
		}
		else
		{
			// Nothing to claim: the button cannot be tapped and its sprites are dimmed to half
			// brightness.
			btn_Retrieve_Sprite.GetComponent<BoxCollider>().enabled = false;
			foreach (Transform child in btn_Retrieve_Sprite)
			{
				if(child.GetComponent<tk2dSprite>()!=null){
					child.GetComponent<tk2dSprite>().color = new Color (0.5f,0.5f,0.5f,1f);}else{
					foreach (Transform grandChild in child)
					{
						grandChild.GetComponent<tk2dSprite>().color = new Color (0.5f,0.5f,0.5f,1f);
					}
				}
			}
			ChangeText(inviteFrame_1_Text_Transform,GameManager.TextString("Others","Invite",GameManager.language_Type));
			inviteFrame_1_Text_Transform.GetComponent<TextMesh>().fontSize = 40;
			foreach(Transform transform in inviteFrame_1_Text_Transform)
			{
				transform.GetComponent<TextMesh>().fontSize = 40;
			}
			// With nothing pending, the label shows the reward for a single invite.
			inviteFrame_1_Diamond_Text.text = "10";
		}
		ChangeText(inviteFrame_2_Text_Transform,GameManager.TextString("Others","Invite10",GameManager.language_Type));
		ChangeText(inviteCode_Text,GameManager.TextString("Others","InputCode",GameManager.language_Type));
		ChangeText(myCode_Transform,GameManager.TextString("Others","MyCode",GameManager.language_Type));
		reminder_1_Text.text = GameManager.TextString("Others","FriendReminder_1",GameManager.language_Type);
		reminder_1_Text.text = GameManager.TextBreak(reminder_1_Text.text);
		reminder_2_Text.text = GameManager.TextString("Others","FriendReminder_2",GameManager.language_Type);
		reminder_2_Text.text = GameManager.TextBreak(reminder_2_Text.text);
		notice_Text.text = GameManager.TextString("Others","FriendNotice",GameManager.language_Type);
		notice_Text.text = GameManager.TextBreak(notice_Text.text);
		bonus_Text.text = GameManager.TextString("Others","FriendBonus",GameManager.language_Type);
		// Only English uses the wider icon offset; every other language uses 2.8.
		if(GameManager.language_Type == "EN_US")
		{
			bonus_Icon_Transform.localPosition = new Vector3(3.1f,0.75f,0f);
		}
		else
		{
			bonus_Icon_Transform.localPosition = new Vector3(2.8f,0.75f,0f);
		}
		// The confirm button starts disabled and dimmed; UpdateInformation enables it only after a
		// six-character code is entered.
		btn_Confirm_Sprite.color = new Color(0.5f,0.5f,0.5f,1f);
		btn_Confirm_Sprite.transform.FindChild("Submit_").GetComponent<tk2dSprite>().color = new Color(0.5f,0.5f,0.5f,1f);
		btn_Confirm_Sprite.GetComponent<BoxCollider>().enabled = false;
		if(inviteCounts>=10)
		{
			btn_RetrieveExtra_Sprite.GetComponent<BoxCollider>().enabled = true;
			foreach (Transform child in btn_RetrieveExtra_Sprite)
			{
				if(child.GetComponent<tk2dSprite>()!=null){
					child.GetComponent<tk2dSprite>().color = new Color (1f,1f,1f,1f);}else{
					foreach (Transform grandChild in child)
					{
						grandChild.GetComponent<tk2dSprite>().color = new Color (1f,1f,1f,1f);
					}
				}
			}
		}
		else
		{
			btn_RetrieveExtra_Sprite.GetComponent<BoxCollider>().enabled = false;
			foreach (Transform child in btn_RetrieveExtra_Sprite)
			{
				if(child.GetComponent<tk2dSprite>()!=null){
					child.GetComponent<tk2dSprite>().color = new Color (0.5f,0.5f,0.5f,1f);}else{
					foreach (Transform grandChild in child)
					{
						grandChild.GetComponent<tk2dSprite>().color = new Color (0.5f,0.5f,0.5f,1f);
					}
				}
			}
		}
		// With no friends, the notice is shown and no rows are spawned.
		if(friendCounts>0){
			notice_Obj.SetActive(false);
			PopulateList();
		}else{
			notice_Obj.SetActive(true);
		}
		// For 8 friends this is 1.2 + 3 = 4.2 before scaling; with fewer than 5 the value can be
		// negative, but Motion then clamps around 0 instead.
		maxBoundary = 1.2f+(friendCounts-5)*1;
		maxBoundary*=GameManager.scale;
	}

	public void UpdateInformation()
	{
		// friend is only filled by PopulateList, so profiles are checked only after rows exist.
		if(friendCounts>0 && friend.Length>0)
		{
			UpdateProfile();
		}
		Motion(friendList_Transform);
		// keyboard is opened elsewhere; until the entry is done, or while it has fewer than six
		// characters, the field stays set and is checked again on the next call.
		if(keyboard!=null && keyboard.done)
		{
			if(keyboard.text.Length==6)
			{
				inviteCode.text = keyboard.text.ToUpper();
				btn_Confirm_Sprite.color = Color.white;
				btn_Confirm_Sprite.GetComponent<BoxCollider>().enabled = true;
				keyboard = null;
			}
			else if(keyboard.text.Length >6)
			{
				// Longer entries are cut from the end, so "ABCDEFG" becomes "ABCDEF" and is
				// accepted like an exact entry.
				while(keyboard.text.Length >6)
				{
					keyboard.text = keyboard.text.Remove(keyboard.text.Length-1);
				}
				if(keyboard.text.Length==6)
				{
					inviteCode.text = keyboard.text.ToUpper();
					btn_Confirm_Sprite.color = Color.white;
					btn_Confirm_Sprite.GetComponent<BoxCollider>().enabled = true;
					keyboard = null;
				}
			}
		}
	}

	void Motion(Transform main)
	{
		// Five or more friends allow scrolling up to maxBoundary plus the margin; fewer allow only
		// the margin around 0.
		if(friendCounts>=5)
		{
			goal = Mathf.Clamp(goal , -boundaryMargin, maxBoundary + boundaryMargin);
		}
		else
		{
			goal = Mathf.Clamp(goal , -boundaryMargin, boundaryMargin);
		}
		// While a finger is down, the list follows goal at once with no easing.
		if(Input.touchCount > 0)
		{
			main.position=new Vector3(main.position.x,goal,main.position.z);
		}
		else if(goal > maxBoundary || goal > 0 || goal<0)
		{
			if(friendCounts>=5)
			{
				if(goal > maxBoundary)
				{
					goal = maxBoundary;
				}
			}
			else if(goal > 0)
			{
				goal = 0;
			}
			if(goal<0)
			{
				goal = 0;
			}
			// Each call moves deltaTime*10 of the remaining distance, about a sixth at 60 frames
			// per second, so the list eases in instead of jumping.
			main.position=Vector3.Lerp(main.position,new Vector3(main.position.x,goal,main.position.z),Time.deltaTime*10);
		}
		else
		{
			main.position=Vector3.Lerp(main.position,new Vector3(main.position.x,goal,main.position.z),Time.deltaTime*10);
		}
	}

	void PopulateList()
	{
		friend = ZendeNexGamble.GetInviteFriends;
		for (int i = 0; i < friend.Length; i++)
		{
			// The row name keeps the friend's index plus one, which UpdateProfile parses back;
			// rows are 1.2 apart, so the third row sits at y -2.45.
			Transform row = PathologicalGames.PoolManager.Pools["CardSpawner"].Spawn("Friend",friendList_Transform);
			row.name = (i+1).ToString();
			// z is left at 0 to mark that the row's picture has not been loaded yet; UpdateProfile
			// changes it after loading.
			row.localPosition = new Vector3(0,-0.05f-i*1.2f,0);
			row.localScale = new Vector3(1,1,1);
			// ChangeTextMat writes the row's text color into the given material, which all rows
			// use.
			ChangeTextMat(row.FindChild("Level"),friend[i].titleLevel.ToString(),mat_1);
			ChangeTextMat(row.FindChild("Name"),friend[i].name,mat_2);
			GameManager.ChangeAvatarFrame(row.FindChild("Profile").GetComponent<SpriteRenderer>(),friend[i].headFrame);
			friendList_Transforms.Add(row);
		}
	}

	void ChangeExp(Transform main,string spriteName,bool hasComplete,long currentExp,long destExp)
	{
		main.GetComponent<tk2dClippedSprite>().SetSprite(spriteName);
		// The clip rectangle slides left by the missing fraction: 4 of 10 gives x -0.6 with width
		// 1, so only the first 40% of the bar shows.
		main.GetComponent<tk2dClippedSprite>().ClipRect = new Rect(-1*(1-(float)currentExp/destExp),0,1,1);
		main.FindChild("Number").GetComponent<TextMesh>().text = currentExp.ToString()+"/"+destExp.ToString();
	}

	void ChangeText(Transform root, string text)
	{
		// The root and each direct child must carry a TextMesh; all of them get the same text.
		root.GetComponent<TextMesh>().text = text;
		foreach (Transform transform in root)
		{
			transform.GetComponent<TextMesh>().text = text;
		}
	}

	void ChangeTextMat(Transform root, string text, Material mat)
	{
		// The material's color is overwritten on each call, so the last row written sets it for
		// all rows using it.
		mat.color = root.GetComponent<TextMesh>().color;
		root.GetComponent<TextMesh>().text = text;
		foreach (Transform transform in root)
		{
			transform.GetComponent<TextMesh>().text = text;
		}
	}

	public void FriendInfo()
	{
		levelText.text = friendLevel.ToString();
		nameText.text = friendName;
		// Names longer than five characters lose one font point per extra character: 8 characters
		// gives 35 - 3 = 32.
		if(friendName.Length>5){nameText.fontSize = 35-(friendName.Length-5);}else{nameText.fontSize = 35;}
		titleText.text = GameManager.TextString("Title","Title_"+friendTitle.ToString(),"Name_"+GameManager.language_Type);
		// The title table holds a literal backslash-n, which is turned into a real line break
		// here.
		titleText.text = titleText.text.Replace("\\n","\n");
		winText.text = friendWin.ToString()+GameManager.TextString("Others","Win",GameManager.language_Type);
		// Losses are counted as games played minus wins.
		long lost = friendPlayed-friendWin;
		lostText.text = lost.ToString()+GameManager.TextString("Others","Lost",GameManager.language_Type);
		long draw = friendPlayed-(friendWin+lost);
		drawText.text = draw.ToString()+GameManager.TextString("Others","Draw",GameManager.language_Type);
		float winRate = 0;
		// The check prevents division by zero; 7 wins in 20 games gives 35, shown as "35 % "
		// followed by the localized word.
		if(friendWin!=0&&friendPlayed!=0){winRate = (float)friendWin/friendPlayed*100f;}
		winRateText.text = winRate.ToString("F0")+" % "+GameManager.TextString("Others","WinRate",GameManager.language_Type);
		coinText.text = GameManager.CurrencyType(friendCoin);

		if(profilePics.Count>0)
		{
			bool foundPic = false;
			// Looks for a cached picture by friend name; if the last entry is reached without a
			// match, it falls back to a download or the default texture.
			for(int i=0;i<profilePics.Count;i++)
			{
				if(friend[friendIndex].name == profilePics[i].id)
				{
					Sprite sprite = Sprite.Create(profilePics[i].image, new Rect(0, 0, profilePics[i].image.width, profilePics[i].image.height), new Vector2(0.5f, 0.5f), 100.0f);
					friendSprite.sprite = sprite;
					foundPic = true;
				}
				if(i==profilePics.Count-1 && !foundPic)
				{
					if(friend[friendIndex].imageURL!=null)
					{
						// The download is asynchronous, so the picture appears later; the avatar
						// frame below is applied at once.
						StartCoroutine(LoadProfile(friend[friendIndex].imageURL, friendSprite, friend[friendIndex].name));
					}
					else
					{
						Sprite sprite = Sprite.Create(GameManager.originalTexture, new Rect(0, 0, GameManager.originalTexture.width, GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
						friendSprite.sprite = sprite;
						// A friend with no image URL gets the default texture cached, so later
						// lookups find it.
						profilePics.Add(new FriendProfilePics(friend[friendIndex].name,GameManager.originalTexture));
					}
				}
			}
		}
		else
		{
			if(friend[friendIndex].imageURL!=null)
			{
				StartCoroutine(LoadProfile(friend[friendIndex].imageURL, friendSprite, friend[friendIndex].name));
			}
			else
			{
				Sprite sprite = Sprite.Create(GameManager.originalTexture, new Rect(0, 0, GameManager.originalTexture.width, GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
				friendSprite.sprite = sprite;
				profilePics.Add(new FriendProfilePics(friend[friendIndex].name,GameManager.originalTexture));
			}
		}
		GameManager.ChangeAvatarFrame(friendSprite,friendAvatarFrame);
	}

	void OnSendInviteSuccess(bool isSuccess)
	{
		if(isSuccess)
		{
			// A successful code earns a fixed 10 diamonds.
			inviteCode.text = GameManager.TextString("Others","Successful",GameManager.language_Type);
			GameManager.popUp_Manager.rewards = 10;
			GameManager.popUp_Manager.Initialization(GameManager.TextString("Message","TEXT_NOTICE_REWARD_DIAMOND",GameManager.language_Type),new string[]{"Submit"},1);
			// Sending a friend's code counts toward the invitation quest and achievement.
			GameManager.gameSave.Daily_RequestInvite++;
			GameManager.gameSave.Achievement_RequestInvite++;
			GameManager.DiamondUpdate((int)GameManager.popUp_Manager.rewards,true);
			// Reset reloads counts and button states from ZendeNexGamble, so the screen reflects
			// the claimed reward.
			Reset();
		}
		else
		{
			inviteCode.text = GameManager.TextString("Others","WrongCode",GameManager.language_Type);
			// Reset does not change inviteCode, so the wrong-code message stays visible while the
			// confirm button is disabled again.
			Reset();
		}
	}

	void OnReceiveRewardSuccess(bool isSuccess)
	{
		if(isSuccess)
		{
			// Each received invite reward is worth 10 diamonds, so 3 gives 30; the same count is
			// added to the daily and achievement tallies. Failure changes nothing.
			GameManager.popUp_Manager.rewards = ZendeNexGamble.GetReceivedInviteRewardCount*10;
			GameManager.popUp_Manager.Initialization(GameManager.TextString("Message","TEXT_NOTICE_REWARD_DIAMOND",GameManager.language_Type),new string[]{"Submit"},1);
			GameManager.gameSave.Daily_SuccessfulInvite+=ZendeNexGamble.GetReceivedInviteRewardCount;
			GameManager.gameSave.Achievement_SuccessfulInvite+=ZendeNexGamble.GetReceivedInviteRewardCount;
			GameManager.DiamondUpdate((int)GameManager.popUp_Manager.rewards,true);
			Reset();
		}
	}

	void OnReceiveExtraRewardSuccess(bool isSuccess)
	{
		if(isSuccess)
		{
			// The extra reward for reaching 10 invites is a fixed 100 diamonds.
			GameManager.popUp_Manager.rewards = 100;
			GameManager.popUp_Manager.Initialization(GameManager.TextString("Message","TEXT_NOTICE_REWARD_DIAMOND",GameManager.language_Type),new string[]{"Submit"},1);
			GameManager.DiamondUpdate((int)GameManager.popUp_Manager.rewards,true);
			Reset();
		}
	}

	void UpdateProfile()
	{
		foreach (Transform row in friendList_Transforms)
		{
			// isVisible is true when any camera renders the picture, so loading waits until a row
			// scrolls into view.
			if(row.FindChild("Profile").GetComponent<SpriteRenderer>().renderer.isVisible)
			{
				if(row.localPosition.z==0)
				{
					// Setting z to -0.1 marks the row as handled, so its picture is requested only
					// once while the row stays spawned.
					row.localPosition = new Vector3(row.localPosition.x,row.localPosition.y,-0.1f);
					// Row names start at "1", so subtracting 1 gives the index in friend.
					int index = int.Parse(row.name)-1;
					if(profilePics.Count>0)
					{
						bool foundPic = false;
						for(int i=0;i<profilePics.Count;i++)
						{
							if(friend[index].name == profilePics[i].id)
							{
								Sprite sprite = Sprite.Create(profilePics[i].image, new Rect(0, 0, profilePics[i].image.width, profilePics[i].image.height), new Vector2(0.5f, 0.5f), 100.0f);
								row.FindChild("Profile").GetComponent<SpriteRenderer>().sprite = sprite;
								foundPic = true;
							}
							if(i==profilePics.Count-1 && !foundPic)
							{
								if(friend[index].imageURL != null)
								{
									StartCoroutine(LoadProfile(friend[index].imageURL, row.FindChild("Profile").GetComponent<SpriteRenderer>(), friend[index].name));
								}
								else
								{
									Sprite sprite = Sprite.Create(GameManager.originalTexture, new Rect(0, 0, GameManager.originalTexture.width, GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
									row.FindChild("Profile").GetComponent<SpriteRenderer>().sprite = sprite;
									profilePics.Add(new FriendProfilePics(friend[index].name,GameManager.originalTexture));
								}
							}
						}
					}
					else
					{
						if(friend[index].imageURL != null)
						{
							StartCoroutine(LoadProfile(friend[index].imageURL, row.FindChild("Profile").GetComponent<SpriteRenderer>(), friend[index].name));
						}
						else
						{
							Sprite sprite = Sprite.Create(GameManager.originalTexture, new Rect(0, 0, GameManager.originalTexture.width, GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
							row.FindChild("Profile").GetComponent<SpriteRenderer>().sprite = sprite;
							profilePics.Add(new FriendProfilePics(friend[index].name,GameManager.originalTexture));
						}
					}
					// A row that was just loaded skips the collider update until the next call.
					continue;
				}
			}
			// Only rows with a visible picture can be tapped to open the opponent info; hidden
			// rows are disabled.
			if(row.FindChild("Profile").GetComponent<SpriteRenderer>().renderer.isVisible)
			{
				row.FindChild("btn_Opponent").GetComponent<BoxCollider>().enabled = true;
			}
			else if(!row.FindChild("Profile").GetComponent<SpriteRenderer>().renderer.isVisible)
			{
				row.FindChild("btn_Opponent").GetComponent<BoxCollider>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Downloads a friend's picture, scales it to 129x129, and caches it by id. If it is 8x8 (no
	/// picture), the default texture is used and cached instead. The target renderer may be null, in
	/// which case only the cache is filled.
	/// </summary>
	public IEnumerator LoadProfile(string url,SpriteRenderer sprite,string id) {
		WWW FbProfile = new WWW(url);
		// Waits for the download to finish before reading the texture.
		yield return FbProfile;
		if(FbProfile.isDone)
		{
			Texture2D selfTexture = FbProfile.texture;
			// A texture of exactly 8x8 is treated as no picture.
			if(selfTexture.width!=8 || selfTexture.height!=8)
			{
				// Resizes the downloaded texture in place before it becomes a sprite and enters
				// the cache.
				TextureScale.Bilinear (selfTexture, 129, 129);
				if(sprite!=null)
				{
					Sprite TempSprite = Sprite.Create(selfTexture, new Rect(0, 0, selfTexture.width, selfTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
					sprite.sprite = TempSprite;
				}
				profilePics.Add(new FriendProfilePics(id,selfTexture));
			}
			else
			{
				// The 8x8 download is not kept; the shared default texture is cached in its place.
				Destroy(selfTexture);
				if(sprite!=null)
				{
					Sprite TempSprite = Sprite.Create(GameManager.originalTexture, new Rect(0, 0, GameManager.originalTexture.width, GameManager.originalTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
					sprite.sprite = TempSprite;
				}
				profilePics.Add(new FriendProfilePics(id,GameManager.originalTexture));
			}
		}
	}
}
