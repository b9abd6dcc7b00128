/*
 * Drives a menu panel with three pages: a main upgrade page, a coin exchange page and a
 * horizontally scrolled strip of title cards. Initialization picks the page, plays its intro clip
 * and fills its content; Transition plays the matching outro, and Close resets the strip and hides
 * the panel. On the titles page, goal holds the anchor's target x. UpdateInformation moves the
 * anchor toward it on each call and fades cards by their distance from the anchor through
 * ChangeAlpha and ChildAlpha. The coin page previews and performs an exchange that raises the
 * currency level and divides the saved coin count, and Awake must run first because it scales the
 * spacing and bounds all of these share.
 */
using UnityEngine;

public class TitlesManager : MonoBehaviour {
	
	public GameObject		title_Obj;
	public Animation		title_Anim;
	public Transform		title_Anchor;
	public Transform[]		title_Transforms;
	/// <summary>
	/// Target x for title_Anchor on the titles page; Initialization, Reset and Close derive it from
	/// the saved title, and UpdateInformation clamps it and moves the anchor toward it.
	/// </summary>
	public float			goal;
	/// <summary>
	/// Card spacing and fade width in one value: cards are laid 5 local units apart, and after
	/// scaling it is also the step between goals and the divisor in ChangeAlpha.
	/// </summary>
	float					minBoundary = 5;
	/// <summary>
	/// Far scroll limit for goal, -165 at a scale of 1.
	/// </summary>
	float					maxBoundary = -165;
	/// <summary>
	/// Recomputed in Awake as 1.5 times the scaled spacing; it sets where the card two ahead
	/// reaches zero alpha.
	/// </summary>
	float					alphaBoundary = 7.5f;
	/// <summary>
	/// Overscroll allowed at both ends of the clamp in UpdateInformation and Motion; unlike the
	/// other bounds it is never scaled.
	/// </summary>
	float 					boundaryMargin = 3;
	public string			currentTitle;
	public Transform[]		resolution_Transforms;
	public tk2dSprite		iconSprite;
	public tk2dSprite[]		localization_Sprites;
	public TextMesh[]		localization_Texts;
	public TextMesh			before_Coin;
	public TextMesh			after_Coin;
	public tk2dSprite		before_s_Sprite;
	public tk2dSprite		after_s_Sprite;
	public tk2dSprite		before_b_Sprite;
	public tk2dSprite		after_b_Sprite;
	/// <summary>
	/// The first titles visit plays the full intro; later visits snap to goal and replay the card
	/// flips.
	/// </summary>
	bool					isFirstTime = true;
	public GameObject		coin_Obj;
	public GameObject		max_Obj;
	public tk2dSprite[]		arrow_Sprites;
	public Transform		arrow_Transform;
	public Transform		after_Transform;
	public Animation		upgrade_Anim;

	public AudioSource		button_AudioPlayer;


	/// <summary>
	/// Fade gate: pair i is refreshed only while the anchor's local x is at most this value minus i
	/// spacings, so at scale 1 pair 3 starts at x &lt;= 10 - 15 = -5.
	/// </summary>
	float					checkBoundary = 10;

	/// <summary>
	/// Page last opened by Initialization; Transition and UpdateInformation branch on it.
	/// </summary>
	public Page				upgradePage = Page.MainUpgrade;

	void Awake () {
		// Fits each listed transform to the screen, passing false only for objects named Icon.
		for (int i=0 ; i<resolution_Transforms.Length ; i++) {
			if (resolution_Transforms[i].name != "Icon") {
				GameManager.SceneResolution(resolution_Transforms[i], true);
			} else {
				GameManager.SceneResolution(resolution_Transforms[i], false);
			}
		}
		// Boundaries are scaled once here, so Awake must run before any scrolling or fading uses
		// them; Motion's local bound is not tied to these scaled values.
		minBoundary *= GameManager.scale;
		maxBoundary *= GameManager.scale;
		checkBoundary *= GameManager.scale;

		// At scale 1 this gives 5 + 2.5 = 7.5; it has to follow the scaling above so it is built
		// from the scaled spacing.
		alphaBoundary = minBoundary + minBoundary/2;
	}

	public void Initialization (Page inPage) {
		// Texts are localized before any page is shown, and each case sets upgradePage so a later
		// Transition plays the matching outro.
		LanguageSetting();
		title_Obj.SetActive(true);
		switch (inPage) {
			case Page.MainUpgrade:
				upgradePage = Page.MainUpgrade;
				title_Anchor.gameObject.SetActive(false);
				title_Anim.Play("MainUpgrade_In");
				GameManager.menu_Manager.icon_Obj.SetActive(true);
				iconSprite.gameObject.SetActive(false);
				break;
			case Page.CoinUpgrade:
				// Runs before the intro so the before and after coin panels already hold current
				// values when the clip starts.
				ExchangeCheck();
				upgradePage = Page.CoinUpgrade;
				title_Anchor.gameObject.SetActive(false);
				title_Anim.Play("CoinUpgrade_In");
				GameManager.menu_Manager.icon_Obj.SetActive(false);
				iconSprite.gameObject.SetActive(true);
				iconSprite.SetSprite("Icon_Coin");
				break;
			case Page.Titles:
				upgradePage = Page.Titles;
				GameManager.menu_Manager.icon_Obj.SetActive(false);
				iconSprite.gameObject.SetActive(true);
				iconSprite.SetSprite("Titles_Icon");

				// Example at scale 1 with CurrentTitle 3: goal = 5 - 3 * 5 = -10; title 0 gives 5,
				// and each owned title moves it one spacing left.
				goal = minBoundary - (int)GameManager.gameSave.CurrentTitle * minBoundary;

				// The full layout pass runs only when the first card sits at local x -5, its
				// laid-out position; otherwise Reset just refreshes card states and fades.
				if (title_Transforms[0].localPosition.x == -5) {
					for (int i=0 ; i<title_Transforms.Length ; i++) {
						// Card i goes to unscaled local x -5 + 5i, so card 2 sits at 5, and it is
						// renamed to its 1-based number.
						title_Transforms[i].localPosition = new Vector3(-5 + i * 5, 0.35f, 0);
						title_Transforms[i].name = (i+1).ToString();
						UpdateText(title_Transforms[i].FindChild("Texts"), i+1);

						UpdateFrame(title_Transforms[i].FindChild("Frame").FindChild("Background").FindChild("Corners"), i+1);

						// Three states by 1-based number n: n <= CurrentTitle is owned and gets
						// the received badge in the current language, n = CurrentTitle + 1 is the
						// one buyable card with its button, and higher numbers stay masked. With
						// title 3, cards 1-3 are owned, 4 is buyable and 5 onward are masked.
						if (i+1 <= (int)GameManager.gameSave.CurrentTitle) {
							title_Transforms[i].FindChild("Frame").FindChild("Mask").gameObject.SetActive(false);
							title_Transforms[i].FindChild("btn_TitleUpgrade").gameObject.SetActive(false);

							title_Transforms[i].FindChild("icon_Received").gameObject.SetActive(true);
							title_Transforms[i].FindChild("icon_Received").GetComponent<tk2dSprite>().SetSprite("icon_get_" + GameManager.language_Type);
						} else if (i+1 == (int)GameManager.gameSave.CurrentTitle+1) {
							title_Transforms[i].FindChild("Frame").FindChild("Mask").gameObject.SetActive(false);
							title_Transforms[i].FindChild("btn_TitleUpgrade").gameObject.SetActive(true);

							title_Transforms[i].FindChild("icon_Received").gameObject.SetActive(false);
						} else {
							title_Transforms[i].FindChild("Frame").FindChild("Mask").gameObject.SetActive(true);
							title_Transforms[i].FindChild("btn_TitleUpgrade").gameObject.SetActive(false);

							title_Transforms[i].FindChild("icon_Received").gameObject.SetActive(false);
						}
					}

					// Fades run after the loop above so every card already has its text and frame.
					// Pair i fades card i on the left and card i+2 on the right, and because i
					// rises, card j's left alpha from pair j overwrites the right alpha it got
					// from pair j-2 when both run.
					for (int i=0 ; i<title_Transforms.Length ; i++) {
						if (i < title_Transforms.Length-2) {
							if (title_Anchor.localPosition.x <= checkBoundary - i * minBoundary) {
								ChangeAlpha(title_Anchor, title_Transforms[i], title_Transforms[i+2], -1 * (i * minBoundary), alphaBoundary - i * minBoundary);
							}
						}
					}
				} else {
					Reset();
				}

				// The first visit lets the Titles_In clip bring the strip in; later visits jump
				// straight to goal, restart every card's flip clip and recompute fades for the new
				// position.
				if (isFirstTime) {
					title_Anim.Play("Titles_In");
					isFirstTime = false;
				} else {
					title_Anim.Play("Titles_In_NotFirstTime");
					// Sets the local x here, whereas UpdateInformation moves the anchor in world
					// space.
					title_Anchor.localPosition = new Vector3(goal, 0, title_Anchor.localPosition.z);
					for (int i=0 ; i<title_Transforms.Length ; i++) {
						title_Transforms[i].animation.Stop();
						title_Transforms[i].animation.Play("Titles_Flip");
					}
					for (int i=0 ; i<title_Transforms.Length ; i++) {
						if (i < title_Transforms.Length-2) {
							if (title_Anchor.localPosition.x <= checkBoundary - i * minBoundary) {
								ChangeAlpha(title_Anchor, title_Transforms[i], title_Transforms[i+2], -1 * (i * minBoundary), alphaBoundary - i * minBoundary);
							}
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Raises the currency level by one, up to 9, then divides the saved coins by 100000 with
	/// integer division, so 1,234,567,890 becomes 12,345. The level changes first, so ExchangeCheck
	/// and LanguageSetting then show the new level as before and the next one as after, and the
	/// save comes last, once every display is updated.
	/// </summary>
	public void UpgradeCoin () {
		GameManager.sceneState = State.WaitingForUpgrade;
		if (GameManager.gameSave.CurrencyLevel < 9) {
			GameManager.gameSave.CurrencyLevel++;
		} else {
			GameManager.gameSave.CurrencyLevel = 9;
		}
		GameManager.gameSave.Currency /= 100000;
		ExchangeCheck();
		LanguageSetting();
		GameManager.game_Manager.CheckCurrencyLevel();
		GameManager.menu_Manager.UpdateCurrency(true, false);

		// Plays clip index 2 of the shared effect list through the button's audio source.
		button_AudioPlayer.PlayOneShot(GameManager.game_Manager.effectClips[2]);

		upgrade_Anim.Play();
		GameManager.SaveGame();
	}

	/// <summary>
	/// Fills both sides of the exchange panel. The before side shows the current count with group
	/// separators (N0 follows the current culture) and the level sprites; the after side shows the
	/// next level, or level 9 with max_Obj in place of coin_Obj once the cap is reached.
	/// </summary>
	void ExchangeCheck () {
		before_Coin.text = GameManager.gameSave.Currency.ToString("N0");
		before_s_Sprite.SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel.ToString());
		before_b_Sprite.SetSprite("b_coin_" + GameManager.gameSave.CurrencyLevel.ToString());
		string		temp = string.Empty;
		if (GameManager.gameSave.CurrencyLevel < 9) {
			coin_Obj.SetActive(true);
			max_Obj.SetActive(false);
			temp = ((int)GameManager.gameSave.CurrencyLevel+1).ToString();
		} else {
			coin_Obj.SetActive(false);
			max_Obj.SetActive(true);
			temp = 9.ToString();
		}
		after_s_Sprite.SetSprite("s_coin_" + temp);
		after_b_Sprite.SetSprite("b_coin_" + temp);

		// Three arrow states: at least 1,000,000,000 coins below level 9 animates a white arrow
		// and previews the result; the same count at level 9 greys the arrow and turns off its
		// collider while the after panel stays white; fewer coins grey both and keep the collider
		// on. Only the first case shows a nonzero preview.
		if (GameManager.gameSave.Currency >= 1000000000) {
			if (GameManager.gameSave.CurrencyLevel < 9) {
				arrow_Transform.animation.Play("Arrow_Active");
				for (int i=0 ; i<arrow_Sprites.Length ; i++) {
					arrow_Sprites[i].color = Color.white;
				}
				ColorCheck(after_Transform, Color.white);

				arrow_Transform.GetComponent<BoxCollider>().enabled = true;

				// The same integer division UpgradeCoin applies, so 2,500,000,000 previews as
				// 25,000.
				long	exchangedCoin = GameManager.gameSave.Currency/100000;
				after_Coin.text = exchangedCoin.ToString("N0");

			} else {
				arrow_Transform.animation.Stop();
				arrow_Transform.localScale = new Vector3(1, 1, 1);
				for (int i=0 ; i<arrow_Sprites.Length ; i++) {
					arrow_Sprites[i].color = Color.grey;
				}
				ColorCheck(after_Transform, Color.white);

				arrow_Transform.GetComponent<BoxCollider>().enabled = false;
				after_Coin.text = "0";
			}
		} else {
			arrow_Transform.animation.Stop();
			arrow_Transform.localScale = new Vector3(1, 1, 1);
			for (int i=0 ; i<arrow_Sprites.Length ; i++) {
				arrow_Sprites[i].color = Color.grey;
			}
			ColorCheck(after_Transform, Color.grey);

			arrow_Transform.GetComponent<BoxCollider>().enabled = true;
			after_Coin.text = "0";
		}
	}

	/// <summary>
	/// Applies the same owned, buyable and masked states as Initialization to cards 0-34 without
	/// touching text, frames or positions, then recomputes goal and fades; title_Transforms needs
	/// at least 35 entries.
	/// </summary>
	public void Reset () {
		for (int i=0 ; i<35 ; i++) {
			if (i+1 <= (int)GameManager.gameSave.CurrentTitle) {
				title_Transforms[i].FindChild("Frame").FindChild("Mask").gameObject.SetActive(false);
				title_Transforms[i].FindChild("btn_TitleUpgrade").gameObject.SetActive(false);

				title_Transforms[i].FindChild("icon_Received").gameObject.SetActive(true);
				title_Transforms[i].FindChild("icon_Received").GetComponent<tk2dSprite>().SetSprite("icon_get_" + GameManager.language_Type);
			} else if (i+1 == (int)GameManager.gameSave.CurrentTitle+1) {
				title_Transforms[i].FindChild("Frame").FindChild("Mask").gameObject.SetActive(false);
				title_Transforms[i].FindChild("btn_TitleUpgrade").gameObject.SetActive(true);

				title_Transforms[i].FindChild("icon_Received").gameObject.SetActive(false);
			} else {
				title_Transforms[i].FindChild("Frame").FindChild("Mask").gameObject.SetActive(true);
				title_Transforms[i].FindChild("btn_TitleUpgrade").gameObject.SetActive(false);

				title_Transforms[i].FindChild("icon_Received").gameObject.SetActive(false);
			}
		}

		// The same screen-scaled goal as Initialization and Close.
		goal = minBoundary - (int)GameManager.gameSave.CurrentTitle * minBoundary;

		for (int i=0 ; i<title_Transforms.Length ; i++) {
			if (i < title_Transforms.Length-2) {
				if (title_Anchor.localPosition.x <= checkBoundary - i * minBoundary) {
					ChangeAlpha(title_Anchor, title_Transforms[i], title_Transforms[i+2], -1 * (i * minBoundary), alphaBoundary - i * minBoundary);
				}
			}
		}
	}
	
	public bool IsPlaying () {
		// Reports whether title_Anim is running, which covers the intro and outro clips alike.
		return title_Anim.isPlaying;
	}

	/// <summary>
	/// Plays the outro that matches upgradePage and hands the corner icon back to the menu; the
	/// panel stays active until Close.
	/// </summary>
	public void Transition () {
		switch (upgradePage) {
			case Page.MainUpgrade:
				title_Anim.Play("MainUpgrade_Out");
				break;
			case Page.Titles:
				title_Anim.Play("Titles_Out");
				break;
			case Page.CoinUpgrade:
				title_Anim.Play("CoinUpgrade_Out");
				break;
		}
		iconSprite.gameObject.SetActive(false);
		GameManager.menu_Manager.icon_Obj.SetActive(true);
	}

	public void Close () {
		// Resets card states and the scroll target to the saved title, then hides the panel and
		// stops the coin upgrade clip.
		goal = minBoundary - (int)GameManager.gameSave.CurrentTitle * minBoundary;
		Reset();
		title_Obj.SetActive(false);
		upgrade_Anim.Stop();
	}

	public void UpdateInformation () {
		// Scroll step for the titles page only; other pages do nothing here.
		switch (upgradePage) {
			case Page.Titles:
				// The clamp allows boundaryMargin of overscroll, so at scale 1 goal stays within
				// -168 to 3.
				goal = Mathf.Clamp(goal, maxBoundary - boundaryMargin, boundaryMargin);
				// While a finger is down the anchor tracks goal exactly; once released, a goal
				// outside maxBoundary to 0 is pulled back to that edge and the anchor eases toward
				// it.
				if (Input.touchCount > 0) {
					title_Anchor.position = new Vector3(goal, title_Anchor.position.y, title_Anchor.position.z);
				} else if (goal < maxBoundary || goal > 0) {
					if (goal < maxBoundary) {
						goal = maxBoundary;
					} else if (goal > 0) {
						goal = 0;
					}
					// Each call covers deltaTime * 10 of the remaining distance, about one sixth
					// at 60 frames per second, so motion slows as it nears goal.
					title_Anchor.position = Vector3.Lerp(title_Anchor.position,
					                                     new Vector3(goal, title_Anchor.position.y, title_Anchor.position.z),
					                                     Time.deltaTime * 10);
				} else {
					title_Anchor.position = Vector3.Lerp(title_Anchor.position,
					                                     new Vector3(goal, title_Anchor.position.y, title_Anchor.position.z),
					                                     Time.deltaTime * 10);
				}

				// Fades are banded by the anchor's unscaled local x every 25 units: above -27 only
				// pairs 0-5 update, and the bands from (-52, -27] down to <= -127 update only
				// pairs above 5, 10, 15, 20 and 25. At scale 1 with x = -60 the band allows i > 10
				// and the gate -60 <= 10 - 5i needs i >= 14, so pairs 14 to Length-3 update and
				// lower cards keep their last alpha.
				for (int i=0 ; i<title_Transforms.Length ; i++) {
					if (i < title_Transforms.Length-2) {
						if (title_Anchor.localPosition.x <= checkBoundary - i * minBoundary) {
							if (title_Anchor.localPosition.x <= -27 && title_Anchor.localPosition.x > -52) {
								if (i > 5) {
									ChangeAlpha(title_Anchor, title_Transforms[i], title_Transforms[i+2], -1 * (i * minBoundary), alphaBoundary - i * minBoundary);
								}
							} else if (title_Anchor.localPosition.x <= -52 && title_Anchor.localPosition.x > -77) {
								if (i > 10) {
									ChangeAlpha(title_Anchor, title_Transforms[i], title_Transforms[i+2], -1 * (i * minBoundary), alphaBoundary - i * minBoundary);
								}
							} else if (title_Anchor.localPosition.x <= -77 && title_Anchor.localPosition.x > -102) {
								if (i > 15) {
									ChangeAlpha(title_Anchor, title_Transforms[i], title_Transforms[i+2], -1 * (i * minBoundary), alphaBoundary - i * minBoundary);
								}
							} else if (title_Anchor.localPosition.x <= -102 && title_Anchor.localPosition.x > -127) {
								if (i > 20) {
									ChangeAlpha(title_Anchor, title_Transforms[i], title_Transforms[i+2], -1 * (i * minBoundary), alphaBoundary - i * minBoundary);
								}
							} else if (title_Anchor.localPosition.x <= -127) {
								if (i > 25) {
									ChangeAlpha(title_Anchor, title_Transforms[i], title_Transforms[i+2], -1 * (i * minBoundary), alphaBoundary - i * minBoundary);
								}
							} else if (i <= 5) {
								ChangeAlpha(title_Anchor, title_Transforms[i], title_Transforms[i+2], -1 * (i * minBoundary), alphaBoundary - i * minBoundary);
							}
						}
					}
				}

				break;
		}
	}

	/// <summary>
	/// General scroll step for any transform list. Its local bound is -5 * (count - 3), scaled, so
	/// -160 for 35 entries at scale 1; it shadows the field, and the fade loop reaches the field
	/// through this. Entries from index count - value onward are skipped as left partners, and the
	/// right partner is always two ahead.
	/// </summary>
	void Motion (Transform main, Transform[] list, int value) {
		float		minBoundary = -1 * 5 * (list.Length-3);
		minBoundary *= GameManager.scale;
		goal = Mathf.Clamp(goal, minBoundary - boundaryMargin, boundaryMargin);
		if (Input.touchCount > 0) {
			main.position = new Vector3(goal, main.position.y, main.position.z);
		} else if (goal < minBoundary || goal > 0) {
			if (goal < minBoundary) {
				goal = minBoundary;
			} else if (goal > 0) {
				goal = 0;
			}
			main.position = Vector3.Lerp(main.position,
			                             new Vector3(goal, main.position.y, main.position.z),
			                             Time.deltaTime * 10);
		} else {
			main.position = Vector3.Lerp(main.position,
			                             new Vector3(goal, main.position.y, main.position.z),
			                             Time.deltaTime * 10);
		}

		for (int i=0 ; i<list.Length ; i++) {
			if (i < list.Length-value) {
				if (main.localPosition.x <= checkBoundary - i * this.minBoundary) {
					ChangeAlpha(main, list[i], list[i+2], -1 * (i * this.minBoundary), alphaBoundary - i * this.minBoundary);
				}
			}
		}
	}

	void LanguageSetting () {
		// Each localized sprite's object name is a key prefix, and its sprite becomes that name
		// followed by GameManager.language_Type.
		for (int i=0 ; i<localization_Sprites.Length ; i++) {
			string		temp = localization_Sprites[i].transform.name;
			localization_Sprites[i].SetSprite(temp + GameManager.language_Type);
		}
		// Texts are keyed by name: Before and After use their parent's name plus the current or
		// next level number (X at the cap), Exchange and Awesome use their own name, Body uses the
		// Max entry, and anything else uses its parent's name.
		for (int i=0 ; i<localization_Texts.Length ; i++) {
			Transform		localization_Text = localization_Texts[i].transform;
			switch (localization_Text.name) {
				case "Before":
					string		before = GameManager.TextString("CoinUpgrade", localization_Text.parent.name, GameManager.language_Type);
					before += GameManager.gameSave.CurrencyLevel.ToString();
					ChildText(localization_Text, before);
					break;
				case "After":
					string		after = GameManager.TextString("CoinUpgrade", localization_Text.parent.name, GameManager.language_Type);
					string		afterCoin = string.Empty;
					if (GameManager.gameSave.CurrencyLevel < 9) {
						afterCoin = ((int)GameManager.gameSave.CurrencyLevel+1).ToString();
					} else {
						afterCoin = "X";
					}
					after += afterCoin;
					ChildText(localization_Text, after);
					break;
				case "Exchange":
					string		exchange = GameManager.TextString("CoinUpgrade", localization_Text.name, GameManager.language_Type);
					ChildText(localization_Text, exchange);
					break;
				case "Awesome":
					string		awesome = GameManager.TextString("CoinUpgrade", localization_Text.name, GameManager.language_Type);
					ChildText(localization_Text, awesome);
					break;
				case "Body":
					string		body = GameManager.TextString("CoinUpgrade", "Max", GameManager.language_Type);
					// Text strings arrive with line breaks written as a backslash followed by n;
					// they become real newlines here.
					body = body.Replace("\\n", "\n");
					ChildText(localization_Text, body);
					break;
				default:
					// Unlike the named cases, this sets only this mesh and not its children.
					localization_Texts[i].text = GameManager.TextString("CoinUpgrade", localization_Text.parent.name, GameManager.language_Type);
					break;
			}
		}
	}

	/// <summary>
	/// root is a card's Corners node, and it and the Ribbons node two levels up are restyled by the
	/// 1-based card number. Cards 1-6 get mid_frame1, 7-12 mid_frame2, 13-18 mid_frame3, 19-24
	/// mid_frame4 and 25-29 mid_frame5, all at sorting order 2.
	/// </summary>
	void UpdateFrame (Transform root, int index) {
		if (root.parent.FindChild("Middle") != null) {
			root.parent.FindChild("Middle").gameObject.SetActive(false);
		}

		// Ribbons are first reset to mid_ribbons so that the blocks for cards 29 and above can
		// override them.
		Transform		ribbons = root.parent.parent.FindChild("Ribbons");

		foreach (Transform i in ribbons) {
			i.GetComponent<tk2dSprite>().SetSprite("mid_ribbons");
		}

		if (index <= 6) {
			foreach (Transform i in root) {
				i.GetComponent<tk2dSprite>().SetSprite("mid_frame1");
				i.GetComponent<tk2dSprite>().SortingOrder = 2;
			}
		} 
		
		if (index > 6 && index <= 12) {
			foreach (Transform i in root) {
				i.GetComponent<tk2dSprite>().SetSprite("mid_frame2");
				i.GetComponent<tk2dSprite>().SortingOrder = 2;
			}
		} 
		
		if (index > 12 && index <= 18) {
			foreach (Transform i in root) {
				i.GetComponent<tk2dSprite>().SetSprite("mid_frame3");
				i.GetComponent<tk2dSprite>().SortingOrder = 2;
			}
		} 
		
		if (index > 18 && index <= 24) {
			foreach (Transform i in root) {
				i.GetComponent<tk2dSprite>().SetSprite("mid_frame4");
				i.GetComponent<tk2dSprite>().SortingOrder = 2;
			}
		} 
		if (index > 24 && index <= 29) {
			foreach (Transform i in root) {
				i.GetComponent<tk2dSprite>().SetSprite("mid_frame5");
				i.GetComponent<tk2dSprite>().SortingOrder = 2;
			}
		}
		
		// Card 29 first gets mid_frame5 above and is then overwritten here. Only u_Left and
		// u_Right stay, moved to y 0; other corners are deactivated, sprites draw at order 3 and
		// ribbons use mid_ribbons_2. Cards 29-33 use mid_frame6, and 34 and above use mid_frame7.
		if (index >= 29 && index < 34) {
			foreach (Transform i in root) {
				switch (i.name) {
					case "u_Left":
						i.localPosition = new Vector3(i.localPosition.x, 0, i.localPosition.z);
						break;
					case "u_Right":
						i.localPosition = new Vector3(i.localPosition.x, 0, i.localPosition.z);
						break;
					default:
						i.gameObject.SetActive(false);
						break;
				}
				i.GetComponent<tk2dSprite>().SetSprite("mid_frame6");
				i.GetComponent<tk2dSprite>().SortingOrder = 3;
			}

			foreach (Transform i in ribbons) {
				i.GetComponent<tk2dSprite>().SetSprite("mid_ribbons_2");
			}
		} else if (index >= 34) {
			foreach (Transform i in root) {
				switch (i.name) {
					case "u_Left":
						i.localPosition = new Vector3(i.localPosition.x, 0, i.localPosition.z);
						break;
					case "u_Right":
						i.localPosition = new Vector3(i.localPosition.x, 0, i.localPosition.z);
						break;
					default:
						i.gameObject.SetActive(false);
						break;
				}
				i.GetComponent<tk2dSprite>().SetSprite("mid_frame7");
				i.GetComponent<tk2dSprite>().SortingOrder = 3;
			}

			foreach (Transform i in ribbons) {
				i.GetComponent<tk2dSprite>().SetSprite("mid_ribbons_2");
			}
		}
	}
	
	/// <summary>
	/// root is a card's Texts node, and each child is filled by its name from the Title row for
	/// this card number. The purchase button label and its child meshes get the same Button string,
	/// rewritten once per child of root.
	/// </summary>
	void UpdateText (Transform root, int index) {
		foreach (Transform i in root) {
			Transform	btnText = root.parent.FindChild("btn_TitleUpgrade").FindChild("btn_Purchase").FindChild("Text");
			btnText.GetComponent<TextMesh>().text = GameManager.TextString("Title", "Button", "Name_" + GameManager.language_Type);
			foreach (Transform n in btnText) {
				n.GetComponent<TextMesh>().text = GameManager.TextString("Title", "Button", "Name_" + GameManager.language_Type);
			}
			switch (i.name) {
				case "Name":
					i.GetComponent<TextMesh>().text = GameManager.TextString("Title", "Title_" + index.ToString(), "Name_" + GameManager.language_Type);
					// Names that hold a literal backslash-n break onto two lines, so their spacing
					// tightens to 0.7 before the sequence becomes a real newline.
					if (i.GetComponent<TextMesh>().text.Contains("\\n")) {
						i.GetComponent<TextMesh>().lineSpacing = 0.7f;
					} else {
						i.GetComponent<TextMesh>().lineSpacing = 1;
					}
					i.GetComponent<TextMesh>().text = i.GetComponent<TextMesh>().text.Replace("\\n", "\n");
					break;
				case "Upgrade":
					i.GetComponent<TextMesh>().text = GameManager.TextString("Title", "Cost", "Name_" + GameManager.language_Type);
					break;
				case "Contents":
					string		first = GameManager.TextString("Title", "Win_Bonus", "Name_" + GameManager.language_Type);
					string		middle = " ";
					// Effect is stored as a fraction and shown as a percent, so 0.05 is shown as
					// 5%. It is read with the data file's decimal point on any device and throws on malformed data.
					float		tempFloat = float.Parse(GameManager.TextString("Title", "Title_" + index.ToString(), "Effect"), System.Globalization.CultureInfo.InvariantCulture) * 100;
					string		last = tempFloat.ToString() + "%";

					string		contents = first + middle + last;
					ChildText(i, contents);
					break;
				case "Price":
					string		price = string.Empty;

					// The price is reactivated first, so one hidden earlier reappears when the
					// card has a cost.
					i.gameObject.SetActive(true);
					// Coin takes precedence: a positive Coin cost shows a coin icon for the
					// player's current currency level; otherwise a positive Diamond cost shows the
					// diamond icon. When both are zero the price object is hidden, and its text is
					// still set, to empty.
					if (long.Parse(GameManager.TextString("Title", "Title_" + index.ToString(), "Coin")) > 0) {
						i.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel);
						price = GameManager.CurrencyType(long.Parse(GameManager.TextString("Title", "Title_" + index.ToString(), "Coin")));
					} else if (int.Parse(GameManager.TextString("Title", "Title_" + index.ToString(), "Diamond")) > 0) {
						i.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite("icon_s_diamond");
						price = GameManager.CurrencyType(int.Parse(GameManager.TextString("Title", "Title_" + index.ToString(), "Diamond")));
					} else if (long.Parse(GameManager.TextString("Title", "Title_" + index.ToString(), "Coin")) == 0 && int.Parse(GameManager.TextString("Title", "Title_" + index.ToString(), "Diamond")) == 0) {
						i.gameObject.SetActive(false);
					}

					ChildText(i, price);
					break;
			}
		}
	}

	void ColorCheck (Transform root, Color color) {
		// Recolors every tk2d sprite, sliced sprite and clipped sprite below root, depth first;
		// root's own components stay as they are.
		foreach (Transform i in root) {
			if (i.GetComponent<tk2dSprite>() != null) {
				tk2dSprite		temp = i.GetComponent<tk2dSprite>();
				temp.color = color;
			}
			if (i.GetComponent<tk2dSlicedSprite>() != null) {
				tk2dSlicedSprite		temp = i.GetComponent<tk2dSlicedSprite>();
				temp.color = color;
			}
			if (i.GetComponent<tk2dClippedSprite>() != null) {
				tk2dClippedSprite		temp = i.GetComponent<tk2dClippedSprite>();
				temp.color = color;
			}
			ColorCheck(i, color);
		}
	}

	void ChildText (Transform root, string text) {
		// Writes text to root's TextMesh and to every descendant's, skipping any child named Icon
		// together with its subtree; each other descendant must carry a TextMesh.
		root.GetComponent<TextMesh>().text = text;

		foreach (Transform i in root) {
			if (i.name != "Icon") {
				i.GetComponent<TextMesh>().text = text;
				ChildText(i, text);
			}
		}
	}

	void ChangeAlpha (Transform root, Transform left, Transform right, float leftPoint, float rightPoint) {
		// Left alpha is 1 at anchor x = leftPoint and falls to 0 one spacing further left; right
		// alpha is 0 at x = rightPoint and rises by 1 per spacing moved left. At scale 1 for pair
		// 2 with x = -12.5: left = 1 - (-10 + 12.5) / 5 = 0.5 and right = (-2.5 + 12.5) / 5 = 2.
		ChildAlpha(left, 1 * (1 - (leftPoint - root.localPosition.x) / minBoundary));
		ChildAlpha(right, 1 * (   (rightPoint - root.localPosition.x) / minBoundary));
	}

	void ChildAlpha (Transform root, float alpha) {
		// Sets alpha on every sprite type and TextMesh below root while keeping their colors; only
		// sliced sprites are clamped, to 0-0.76, so the other parts take the raw value even below
		// 0 or above 1.
		foreach (Transform i in root) {
			if (i.GetComponent<tk2dSprite>() != null) {
				tk2dSprite		temp = i.GetComponent<tk2dSprite>();
				temp.color = new Color(temp.color.r, temp.color.g, temp.color.b, alpha);
			} 
			
			if (i.GetComponent<tk2dSlicedSprite>() != null) {
				tk2dSlicedSprite		temp = i.GetComponent<tk2dSlicedSprite>();
				temp.color = new Color(temp.color.r, temp.color.g, temp.color.b, Mathf.Clamp(alpha, 0f, 0.76f));
			}
			
			if (i.GetComponent<tk2dClippedSprite>() != null) {
				tk2dClippedSprite		temp = i.GetComponent<tk2dClippedSprite>();
				temp.color = new Color(temp.color.r, temp.color.g, temp.color.b, alpha);
			}
			
			if (i.GetComponent<TextMesh>() != null) {
				TextMesh		temp = i.GetComponent<TextMesh>();
				temp.color = new Color(temp.color.r, temp.color.g, temp.color.b, alpha);
			}
			ChildAlpha(i, alpha);
		}
	}
}
