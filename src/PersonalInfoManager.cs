/*
 * Fills a player profile panel from GameManager's save data: Initialization sets localized labels,
 * the avatar and its frame, the experience bar, match stats and coin count, plays the intro
 * animation, then calls BuffCheck. BuffCheck reads four purchased-item values from the save and
 * gives BuffUpdate either bright or greyed colors for each slot; BuffUpdate then walks the slot's
 * child objects by name and fills in the countdown taken from GameManager. activeItems, coolDowns
 * and item_Transforms share slot indices, and the two arrays are only created in Initialization,
 * so BuffCheck needs it to have run first. Transition plays the exit animation and Close hides the
 * panel.
 */
using UnityEngine;
using System;

public class PersonalInfoManager : MonoBehaviour
{
	/// <summary>
	/// Components are given as 0-255 values divided by 255, because Unity colors use the 0-1 range.
	/// </summary>
	private Color goldColor = new Color (246f / 255f, 203f / 255f, 16f / 255f, 255f / 255f);
	private Color blueColor = new Color (0f / 255f, 253f / 255f, 254f / 255f, 255f / 255f);
	
	public GameObject personalInfo_Obj;
	public Animation personalInfo_Anim;
	public Transform expTransform;
	public TextMesh winText, lostText, drawText, winRateText, nameText, titleText, coinText;
	public TextMesh Coin_Text, Record_Text, Items_Text, adFree_Text, commisionFree_Text, doubleExp_Text;
	public SpriteRenderer selfSprite;
	
	private int activeItemCounts;
	private string[] activeItems;
	
	/// <summary>
	/// Slot order must match activeItems: 0 removeCommision, 1 expDoubleTime, 2 removeAds, 3 vip.
	/// </summary>
	public Transform[] item_Transforms;
	
	/// <summary>
	/// Remaining time per slot, copied from GameManager's spans in BuffUpdate and read back there
	/// to format the timer text.
	/// </summary>
	private TimeSpan[] coolDowns;
	
	public tk2dSprite avatarButton_Sprite;
	public Transform resolution_Transform;
	
	public GameObject vip_Obj;
	public DateTime vip_Date;
	public TextMesh vip_Date_Text;
	public GameObject vip_Date_Obj;
	
	public TextMesh[] permanent_Texts;
	
	void Awake ()
	{
		GameManager.SceneResolution (resolution_Transform, false);
	}
	
	public void Initialization ()
	{
		LanguageSetting ();
		
		personalInfo_Obj.SetActive (true);
		
		if (GameManager.selfTexture != null)
		{
			Sprite avatarImage = Sprite.Create (GameManager.selfTexture, new Rect (0f, 0f, GameManager.selfTexture.width, GameManager.selfTexture.height), new Vector2(0.5f, 0.5f), 100f);
			selfSprite.sprite = avatarImage;
		}
		
		GameManager.ChangeAvatarFrame (selfSprite, GameManager.gameSave.CurrentAvatarFrame);
		
		// Experience inside the current level is the saved total minus this level's threshold from
		// the TitleLevel table; the bar's full width is the gap to the next level's threshold.
		// Example: total 1500 with thresholds 1200 and 2000 gives currentExp 300 and destExp 800.
		var currentExp = (int)GameManager.gameSave.CurrentTitleLevelExp - int.Parse(GameManager.TextString("TitleLevel", "TitleLevel_" + GameManager.gameSave.CurrentTitleLevel, "EXP"));
		var destExp = int.Parse(GameManager.TextString("TitleLevel", "TitleLevel_" + ((int)GameManager.gameSave.CurrentTitleLevel + 1), "EXP")) - int.Parse(GameManager.TextString("TitleLevel", "TitleLevel_" + GameManager.gameSave.CurrentTitleLevel, "EXP"));
		
		ChangeExpAndLevel (expTransform, currentExp, destExp, (int)GameManager.gameSave.CurrentTitleLevel);
		
		personalInfo_Anim.Play ("PersonalInfo_In");
		
		// Names are matched against the switch in BuffUpdate, so they must stay spelled as the
		// cases there.
		activeItems = new string[4] {"removeCommision", "expDoubleTime", "removeAds", "vip"};
		coolDowns = new TimeSpan[4];
		
		BuffCheck ();
	}
	
	public void Transition ()
	{
		vip_Date_Obj.SetActive (false);
		personalInfo_Anim.Play ("PersonalInfo_Out");
	}
	
	public void Close ()
	{
		personalInfo_Obj.SetActive (false);
	}
	
	public void Stop ()
	{
		personalInfo_Anim.Stop ();
	}
	
	public bool IsPlaying ()
	{
		return personalInfo_Anim.isPlaying;
	}
	
	private void LanguageSetting ()
	{
		avatarButton_Sprite.SetSprite (avatarButton_Sprite.name + GameManager.language_Type);
		
		Coin_Text.text = GameManager.TextString("Others", "Personal_Coins", GameManager.language_Type);
		// Every child of the label must carry a TextMesh, since each child's text is set to match
		// its parent's.
		foreach (Transform c in Coin_Text.transform) { c.GetComponent <TextMesh> ().text = Coin_Text.text; }
		Record_Text.text = GameManager.TextString("Others", "Personal_Stats", GameManager.language_Type);
		foreach (Transform c in Record_Text.transform) { c.GetComponent <TextMesh> ().text = Record_Text.text; }
		Items_Text.text = GameManager.TextString("Others", "Personal_Items", GameManager.language_Type);
		foreach (Transform c in Items_Text.transform) { c.GetComponent <TextMesh> ().text = Items_Text.text; }
		adFree_Text.text = GameManager.TextString("Others", "Personal_AdFree", GameManager.language_Type);
		commisionFree_Text.text = GameManager.TextString("Others", "Personal_CommisionFree", GameManager.language_Type);
		doubleExp_Text.text = GameManager.TextString("Others", "Personal_ExpDouble", GameManager.language_Type);
		
		// The English commission label is broken onto one line per word; the font size is the same
		// in both branches.
		if (GameManager.language_Type == "EN_US")
		{
			commisionFree_Text.fontSize = 25;
			commisionFree_Text.text = commisionFree_Text.text.Replace(" ", "\n");
		}
		else
		{
			commisionFree_Text.fontSize = 25;
		}
		
		for (var a = 0; a < permanent_Texts.Length; a++)
		{
			permanent_Texts [a].text = GameManager.TextString ("Others", "Permanent", GameManager.language_Type);
		}
	}
	
	public void BuffCheck ()
    {
    	long status;

		status = GameManager.gameSave.removeAds;

		// A removeAds value of -99 marks a permanent purchase, which shows the Permanent marker
		// and hides the timer; any other nonzero value is timed, and zero greys the slot out.
		// Multiplying gold by grey darkens it component by component.
		switch (status)
		{
			case -99:
				BuffUpdate (activeItems[2], item_Transforms[2], 2, goldColor, blueColor, Color.white, true); break;
			default:
			if (status != 0)
			{
				BuffUpdate (activeItems[2], item_Transforms[2], 2, goldColor, blueColor, Color.white, false);
			}
			else
			{
				BuffUpdate (activeItems[2], item_Transforms[2], 2, (goldColor * Color.grey), Color.grey, Color.grey, false);
			}
			break;
		}
		
		status = GameManager.gameSave.removeCommision;
		
		if (status != 0)
		{
			BuffUpdate (activeItems[0], item_Transforms[0], 0, goldColor, blueColor, Color.white, false);
		}
		else
		{
			BuffUpdate (activeItems[0], item_Transforms[0], 0, goldColor * Color.grey, Color.grey, Color.grey, false);
		}
		
		status = GameManager.gameSave.expDoubleTime;
		
		if (status != 0)
		{
			BuffUpdate (activeItems[1], item_Transforms[1], 1, goldColor, blueColor, Color.white, false);
		}
		else
		{
			BuffUpdate (activeItems[1], item_Transforms[1], 1, goldColor * Color.grey, Color.grey, Color.grey, false);
		}
		
		status = GameManager.gameSave.vipExpirationDate;
		
		if (status != 0)
		{
			BuffUpdate (activeItems[3], item_Transforms[3], 3, goldColor, blueColor, Color.white, false);
			if (vip_Obj.activeSelf == false) { vip_Obj.SetActive (true); }
			if (vip_Date_Obj.activeSelf == false) { vip_Date_Obj.SetActive (true); }
			
			// The stored expiration value is converted by GameManager.ReturnTimestamp and shown as
			// month/day followed by a localized suffix.
			vip_Date = GameManager.ReturnTimestamp (GameManager.gameSave.vipExpirationDate);
			vip_Date_Text.text = vip_Date.ToString ("MM/dd") + GameManager.TextString("Others", "VIP_Date", GameManager.language_Type);
		}
		else
		{
			BuffUpdate (activeItems[3], item_Transforms[3], 3, goldColor * Color.grey, Color.grey, Color.grey, false);
			if (vip_Obj.activeSelf == true) { vip_Obj.SetActive (false); }
			if (vip_Date_Obj.activeSelf == true) { vip_Date_Obj.SetActive (false); }
		}
    }
    
    /// <summary>
    /// Colors the slot's background, then dispatches on each direct child's name: Name, Timer,
    /// Permanent and Icon. Children with other names are left untouched.
    /// </summary>
    private void BuffUpdate (string type, Transform item, int index, Color nameColor, Color timerColor, Color spriteColor, bool permanent)
    {
    	item.GetComponent <tk2dSlicedSprite> ().color = spriteColor;
    		
    	foreach (Transform a in item)
		{
			switch (a.name)
			{
				case "Name": a.GetComponent <TextMesh> ().color = nameColor; break;
				case "Timer":

				if (permanent == false)
				{
					switch (type)
					{
						case "removeAds":
							// The displayed time comes from GameManager's precomputed spans, not
							// from the save value passed to BuffCheck.
							coolDowns[index] = GameManager.removeAdsSpan;
							break;
						case "removeCommision":
							coolDowns[index] =  GameManager.removeCommisionSpan;
							break;
						case "expDoubleTime":
							coolDowns[index] =  GameManager.expDoubleTimeSpan;
							break;
						case "vip":
							coolDowns[index] =  GameManager.vipSpan;
							break;
					}
					
					foreach (Transform b in a)
					{
						b.GetComponent <TextMesh> ().color = spriteColor;
						
						switch (b.name)
						{
							// Day shows whole days and the inner Timer shows zero-padded hours,
							// minutes and seconds; for example, 2 days 3 h 5 min 9 s gives "2 "
							// plus the day label, and "03:05:09".
							case "Day": b.GetComponent <TextMesh> ().text = coolDowns[index].Days + " " + GameManager.TextString("Others", "Personal_Day", GameManager.language_Type); break;
							case "Timer": b.GetComponent <TextMesh> ().text = coolDowns[index].Hours.ToString ("00") + ":" + coolDowns[index].Minutes.ToString ("00") + ":" + coolDowns[index].Seconds.ToString ("00"); break;
						}
					}
				}
				else
				{
					// A permanent item shows no countdown.
					if (a.gameObject.activeSelf == true) { a.gameObject.SetActive (false); }
				}
				break;
				case "Permanent":
				
				if (permanent == true)
				{
					if (a.gameObject.activeSelf == false) { a.gameObject.SetActive (true); }
				}
				else
				{
					if (a.gameObject.activeSelf == true) { a.gameObject.SetActive (false); }
				}
				break;
				case "Icon": a.GetComponent <tk2dSprite> ().color = spriteColor; break;
			}
		}
    }
	
	private void ChangeExpAndLevel (Transform main, int currentExp, int destExp, int currentLevel)
	{
		// The clip window's x offset is minus the unfilled share, which slides the bar left so the
		// visible part equals currentExp/destExp; for example, 300/800 gives x = -0.625.
		main.GetComponent <tk2dClippedSprite> ().ClipRect = new Rect (-1f * (1f - (float)currentExp / (float)destExp), 0f, 1f, 1f);
		
		main.FindChild ("Percentage").GetComponent <TextMesh> ().text = currentExp.ToString ("N0") + "/" + destExp.ToString ("N0");
		// Child TextMeshes under Percentage receive the same text, so every child there needs that
		// component.
		foreach (Transform c in main.FindChild ("Percentage")) { c.GetComponent <TextMesh> ().text = currentExp.ToString ("N0") + "/" + destExp.ToString ("N0"); }
		
		// The Level label is looked up two parents above the experience bar.
		main.parent.parent.FindChild ("Level").GetComponent <TextMesh> ().text = currentLevel.ToString ();
		
		nameText.text = GameManager.gameSave.PlayerName;
		// The font shrinks one point per character beyond five; a 9-character name gets size 31.
		if (GameManager.gameSave.PlayerName.Length > 5) { nameText.fontSize = 35 - (GameManager.gameSave.PlayerName.Length - 5); }
		else { nameText.fontSize = 35; }
		
		// The title table stores literal backslash-n sequences, which are turned into real line
		// breaks here.
		titleText.text = GameManager.TextString("Title", "Title_" + GameManager.gameSave.CurrentTitle, "Name_" + GameManager.language_Type); titleText.text = titleText.text.Replace("\\n", "\n");
		winText.text = GameManager.gameSave.Achievement_Win + GameManager.TextString("Others", "Win", GameManager.language_Type);
		lostText.text = (int)GameManager.gameSave.Achievement_Lost + GameManager.TextString("Others", "Lost", GameManager.language_Type);
		// Draws are not stored but derived: 20 played, 12 won and 5 lost give 3.
		drawText.text = (int)GameManager.gameSave.Achievement_Played - ((int)GameManager.gameSave.Achievement_Win + (int)GameManager.gameSave.Achievement_Lost) + GameManager.TextString("Others", "Draw", GameManager.language_Type);
		
		float winRate = 0f;
		
		// The checks prevent a division by zero when nothing has been played; 12 wins in 20 games
		// gives 60, and F0 rounds to whole percent.
		if ((int)GameManager.gameSave.Achievement_Win != 0 && (int)GameManager.gameSave.Achievement_Played != 0) { winRate = (float)(int)GameManager.gameSave.Achievement_Win / (float)(int)GameManager.gameSave.Achievement_Played * 100; }
		
		winRateText.text = winRate.ToString ("F0") + " % " + GameManager.TextString("Others", "WinRate", GameManager.language_Type);
		
		// N0 adds digit grouping according to the current culture.
		coinText.text = GameManager.gameSave.Currency.ToString ("N0");
	}
}
