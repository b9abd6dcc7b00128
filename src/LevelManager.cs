/*
 * Drives a horizontally scrolling level-select strip. The strip slides along x, and each level
 * sits minBoundary apart, so level k's anchor target is 10.8*scale - k*minBoundary. Start must run
 * first because it scales the boundaries. Initialization then fills each level's price and
 * condition text, sets its lock, collider and tint from the save data, and picks
 * GameManager.currentLevel. It then sets the anchor's target and plays the intro animation.
 * UpdateInformation is called repeatedly afterwards: it clamps and eases the anchor toward goal
 * and cross-fades level pairs by the anchor's x.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {
	
	/// <summary>
	/// Parent of all level entries; only its x changes, and its x drives both scrolling and the
	/// fade math.
	/// </summary>
	public Transform level_Anchor;
	/// <summary>
	/// Entry i is level i+1, and the loops pass i+1 as the level index.
	/// </summary>
	public Transform[] level_Transforms;
	public GameObject level_Obj;
	/// <summary>
	/// Plays the clips named "Level_In", "Level_In_NotFirstTime" and "Level_Out".
	/// </summary>
	public Animation level_Anim;
	
	/// <summary>
	/// Target x for level_Anchor, set from GameManager.currentLevel and clamped each update; it is
	/// public, so outside code can move it.
	/// </summary>
	public float goal;
	
	public int currentLevel;

	public tk2dSprite[] localization_Sprites;
    public Transform resolution_Transform;

	private Color textColor = new Color(1f, 0.961f, 0.686f, 1f);
	private Color outlineColor = Color.black;


	private bool isFirstTime = true;
	//邊界
	private float minBoundary = 5.4f;
	/// <summary>
	/// Equals -8 times the unscaled spacing (5.4), so at scale 1 it is the x that puts level 10 in
	/// place.
	/// </summary>
	private float maxBoundary = -43.2f;
    /// <summary>
    /// Not multiplied by GameManager.scale in Start, unlike the boundaries.
    /// </summary>
    private float boundaryMargin = 3.0f;
    
    
	//關卡圖案透明度切換範圍
	private float checkBoundary = 12f;
	private float alphaBoundary = 0;

	// Use this for initialization
	void Start () {
        GameManager.SceneResolution(resolution_Transform, true);

        // These fields hold their scaled values after Start, so Start must not run twice.
        minBoundary *= GameManager.scale;
        maxBoundary *= GameManager.scale;
        checkBoundary *= GameManager.scale;

        // The right fade point is 1.5 times the spacing, for example 8.1 at scale 1.
        alphaBoundary = minBoundary + minBoundary / 2;
	}

	public void Initialization(){
        // Order matters: ConditionCheck writes GameManager.currentLevel, and the Best marker and
        // goal below read it.
        LanguageSetting();

        level_Obj.SetActive(true);

        for (int i = 0; i < level_Transforms.Length; i++)
        {
            // UpdateText also runs long.Parse on the level's "Condition" entry, so a missing or
            // non-numeric table value throws here.
            UpdateText(level_Transforms[i].FindChild("Texts"), i + 1);
            // Levels are checked in ascending order, so the last level that sets
            // GameManager.currentLevel decides the highlighted level.
            ConditionCheck(level_Transforms[i], i + 1);
        }

        for (int i = 0; i < level_Transforms.Length; i++){
            //best check
            if (GameManager.currentLevel == i + 1)
            {
                level_Transforms[i].FindChild("Best").gameObject.SetActive(true);
            }
            else
            {
                level_Transforms[i].FindChild("Best").gameObject.SetActive(false);
            }

	        //透明度變更
            if (i < level_Transforms.Length - 2) 
            {
	            // Uses the same fade rule as UpdateInformation, so the first frame after opening
	            // already has the right alphas.
	            if (level_Anchor.position.x <= checkBoundary - (i * minBoundary))
	            {
	                ChangeAlpha(level_Anchor, level_Transforms[i], level_Transforms[i + 2], -1 * (i * minBoundary), alphaBoundary - (i * minBoundary));
	            }
	        }
        }


        // At scale 1, level 1 gives 10.8 - 5.4 = 5.4 (minBoundary), level 3 gives -5.4 and level
        // 10 gives -43.2 (maxBoundary).
        goal = 10.8f * GameManager.scale - GameManager.currentLevel * minBoundary;

		// Only the first opening plays the full intro; later openings snap the anchor to goal and
		// play the shorter clip.
		if(isFirstTime){
			level_Anim.Play("Level_In");
			isFirstTime = false;
		}else{
			level_Anim.Play("Level_In_NotFirstTime");
			level_Anchor.localPosition = new Vector3(goal, 0f, level_Anchor.localPosition.z);
		}
        
        
	}

    public bool IsPlaying()
    {
        return level_Anim.isPlaying;
    }
	
	public void Transition(){
		level_Anim.Play("Level_Out");
	}

	/// <summary>
	/// Recomputes goal the same way as Initialization before hiding the strip.
	/// </summary>
	public void Close(){
        goal = 10.8f * GameManager.scale - GameManager.currentLevel * minBoundary;
		level_Obj.SetActive(false);
	}

	//Localization
	public void LanguageSetting(){

        for (int i = 0; i < localization_Sprites.Length; i++)
        {
	        string name = localization_Sprites[i].transform.name;
	        // Each sprite's asset name is its GameObject name with the language suffix appended.
	        localization_Sprites[i].SetSprite(name + GameManager.language_Type);
        }
	}

	//available update
	public void UpdateInformation(){
		// Lets goal overshoot each bound by boundaryMargin; at scale 1 the range is [-46.2, 8.4].
		goal = Mathf.Clamp(goal, maxBoundary - boundaryMargin, minBoundary + boundaryMargin);
        
        // While a finger is down, the anchor jumps straight to goal, so the drag follows the touch
        // with no easing.
        if (Input.touchCount > 0)
        {
            level_Anchor.position = new Vector3(goal, level_Anchor.position.y, level_Anchor.position.z);
        }
        else
        {

            // After release, an overshooting goal is pulled back to the hard bound; the anchor
            // then eases toward it at rate deltaTime*10 per frame. Both branches ease the same
            // way.
            if (goal < maxBoundary || goal > minBoundary)
            {
                if (goal < maxBoundary)
                {
                    goal = maxBoundary;
                }
                else if (goal > minBoundary)
                {
                    goal = minBoundary;
                }

                level_Anchor.position = Vector3.Lerp(level_Anchor.position, new Vector3(goal, level_Anchor.position.y, level_Anchor.position.z), Time.deltaTime * 10);
            
            }
            else
            {
                level_Anchor.position = Vector3.Lerp(level_Anchor.position, new Vector3(goal, level_Anchor.position.y, level_Anchor.position.z), Time.deltaTime * 10);
            }
        }

        // Recomputed every update because the fade depends on the anchor's current x.
        for (int i = 0; i < level_Transforms.Length; i++)
        {
            //透明度變更
            if (i < level_Transforms.Length - 2) 
            {
                // Pair i starts fading only once the anchor is at or left of checkBoundary -
                // i*minBoundary. When two pairs touch the same transform, the later i runs last
                // and its value stays.
                if (level_Anchor.position.x <= checkBoundary - (i * minBoundary))
                {
                    ChangeAlpha(level_Anchor, level_Transforms[i], level_Transforms[i + 2], -1 * (i * minBoundary), alphaBoundary - (i * minBoundary));
                }
            }
        }
	}

    /// <summary>
    /// Applies either the "EN_US" set of values or the other set, depending on
    /// GameManager.language_Type. The type position is always applied. A zero parent position for
    /// the active language skips the reposition, the child toggle and the sign sprite.
    /// </summary>
    private void LevelTextPosition(Transform ppc, Transform type, tk2dSprite sign, string language, string sign_US, string sign_TW, Vector3 parentPosition_US, Vector3 position_US, Vector3 parentPosition_TW, Vector3 position_TW, Vector3 position_Type_US, Vector3 position_Type_TW, bool childActive_US, bool childActive_TW)
    {
        if (GameManager.language_Type == "EN_US")
        {
            if (type != null)
            {
                type.localPosition = position_Type_US;
            }

            if (parentPosition_US != Vector3.zero)
            {
                ppc.parent.localPosition = parentPosition_US;
                ppc.localPosition = position_US;

                // Only direct children of ppc whose name equals language are toggled.
                foreach (Transform child in ppc)
                {
                    if (child.name == language)
                    {
                        child.gameObject.SetActive(childActive_US);
                    }
                }

                if (sign != null)
                {
                    sign.SetSprite(sign_US);
                }
            }
        }
        else
        {
            if (type != null)
            {
                type.localPosition = position_Type_TW;
            }

            if (parentPosition_TW != Vector3.zero)
            {
                ppc.parent.localPosition = parentPosition_TW;
                ppc.localPosition = position_TW;

                foreach (Transform child in ppc)
                {
                    if (child.name == language)
                    {
                        child.gameObject.SetActive(childActive_TW);
                    }
                }

                if (sign != null)
                {
                    sign.SetSprite(sign_TW);
                }
            }
        }
    }

    public void UpdateText(Transform root, int index)
    {
        // Only direct children named "Price" or "Condition" are handled; any other child is
        // ignored.
        foreach (Transform temp in root)
        {
            switch (temp.name)
            {
                case "Price":
                    // The level's required currency comes from the text table as a number, and the
                    // same value gates the unlock in ConditionCheck.
                    long price = long.Parse(GameManager.TextString("Level", "Level_" + index, "Condition"));
                    string priceText = GameManager.CurrencyType(price);

                    ChildText(temp, priceText);

                    string iconString = string.Empty;
                    // Levels 1–4 and any index above 10 use coin icon 1. Levels 5–10 map to 2, 3,
                    // 4, 5, 7 and 9, the same values ConditionCheck passes as the CurrencyLevel
                    // threshold.
                    switch (index)
                    {
                        default:
                            iconString = "1";
                            break;
                        case 5:
                            iconString = "2";
                            break;
                        case 6:
                            iconString = "3";
                            break;
                        case 7:
                            iconString = "4";
                            break;
                        case 8:
                            iconString = "5";
                            break;
                        case 9:
                            iconString = "7";
                            break;
                        case 10:
                            iconString = "9";
                            break;
                    }
                    temp.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite("s_coin_" + iconString);
                    break;

                case "Condition":

                    string conditionText = GameManager.TextString("Others", "Condition", GameManager.language_Type);

                    ChildText(temp, conditionText);
                    break;
            }
        }
    }

    /// <summary>
    /// First sets the button collider and lock icon from the unlock flags. It then tints the entry
    /// at full colour or at half brightness and may set GameManager.currentLevel.
    /// </summary>
    public void ConditionCheck(Transform root, int index)
    {
        switch (index)
        {
            case 5:
                if (GameManager.gameSave.Level_5_Unlocked)
                {
                    root.FindChild("btn_Level").GetComponent<BoxCollider>().enabled = true;
                    root.FindChild("Lock").gameObject.SetActive(false);
                }
                else
                {
                    // Level 5 stays clickable while locked, and its lock icon stays visible.
                    root.FindChild("btn_Level").GetComponent<BoxCollider>().enabled = true;
                    root.FindChild("Lock").gameObject.SetActive(true);
                }

                break;
            case 6:
                if (GameManager.gameSave.Level_6_Unlocked)
                {
                    root.FindChild("btn_Level").GetComponent<BoxCollider>().enabled = true;
                    root.FindChild("Lock").gameObject.SetActive(false);
                }
                else
                {
                    // Levels 6–10 that are locked become clickable only when the level before them
                    // is unlocked.
                    ColliderCheck(GameManager.gameSave.Level_5_Unlocked, root);
                }
                break;
            case 7:
                if (GameManager.gameSave.Level_7_Unlocked)
                {
                    root.FindChild("btn_Level").GetComponent<BoxCollider>().enabled = true;
                    root.FindChild("Lock").gameObject.SetActive(false);
                }
                else
                {
                    ColliderCheck(GameManager.gameSave.Level_6_Unlocked, root);
                }
                break;
            case 8:
                if (GameManager.gameSave.Level_8_Unlocked)
                {
                    root.FindChild("btn_Level").GetComponent<BoxCollider>().enabled = true;
                    root.FindChild("Lock").gameObject.SetActive(false);
                }
                else
                {
                    ColliderCheck(GameManager.gameSave.Level_7_Unlocked, root);
                }
                break;
            case 9:
                if (GameManager.gameSave.Level_9_Unlocked)
                {
                    root.FindChild("btn_Level").GetComponent<BoxCollider>().enabled = true;
                    root.FindChild("Lock").gameObject.SetActive(false);
                }
                else
                {
                    ColliderCheck(GameManager.gameSave.Level_8_Unlocked, root);
                }
                break;
            case 10:
                if (GameManager.gameSave.Level_10_Unlocked)
                {
                    root.FindChild("btn_Level").GetComponent<BoxCollider>().enabled = true;
                    root.FindChild("Lock").gameObject.SetActive(false);
                }
                else
                {
                    ColliderCheck(GameManager.gameSave.Level_9_Unlocked, root);
                }
                break;
            default:
                // Levels 1–4 are always clickable, and their lock child is left as it is.
                root.FindChild("btn_Level").GetComponent<BoxCollider>().enabled = true;
                break;
        }


        // Below the level's currency requirement the entry is dimmed and never becomes
        // currentLevel.
        if (GameManager.gameSave.Currency >= long.Parse(GameManager.TextString("Level", "Level_" + index, "Condition")))
        {

            switch (index)
            {
                case 5:
                    LockColorCheck(GameManager.gameSave.Level_5_Unlocked, root, index, 2);
                    break;
                case 6:
                    LockColorCheck(GameManager.gameSave.Level_6_Unlocked, root, index, 3);
                    break;
                case 7:
                    LockColorCheck(GameManager.gameSave.Level_7_Unlocked, root, index, 4);
                    break;
                case 8:
                    LockColorCheck(GameManager.gameSave.Level_8_Unlocked, root, index, 5);
                    break;
                case 9:
                    LockColorCheck(GameManager.gameSave.Level_9_Unlocked, root, index, 7);
                    break;
                case 10:
                    LockColorCheck(GameManager.gameSave.Level_10_Unlocked, root, index, 9);
                    break;
                case 1:
                    // Level 1 with currency of at least 100000 is dimmed and shows the localized
                    // newbie badge. Otherwise level 1 is full colour and becomes currentLevel.
                    if (GameManager.gameSave.Currency >= 100000)
                    {
                        ChildColor(root, 0.5f);
                        root.FindChild("img_newbie_").gameObject.SetActive(true);
                        root.FindChild("img_newbie_").GetComponent<tk2dSprite>().SetSprite(root.FindChild("img_newbie_").name + GameManager.language_Type);
					}
					else
					{
	                    ChildColor(root, 1.0f);
						GameManager.currentLevel = index;
						root.FindChild("img_newbie_").gameObject.SetActive(false);
                    }
                    break;
                default:
                    ChildColor(root, 1.0f);
                    GameManager.currentLevel = index;
                    break;
            }
        }
        else
        {
            ChildColor(root, 0.5f);
        }

        // Runs after every level check; in Initialization, currency below 5000 leaves currentLevel
        // at 1.
        if (GameManager.gameSave.Currency < 5000)
        {
            GameManager.currentLevel = 1;
        }
    }

	/// <summary>
	/// Full colour and selection need both the unlock flag and a CurrencyLevel at least equal to
	/// currencyLevel. For example, level 9 needs CurrencyLevel 7 or higher.
	/// </summary>
	private void LockColorCheck(bool isUnlock, Transform temp, int index, int currencyLevel){
		if(isUnlock && (int)GameManager.gameSave.CurrencyLevel >= currencyLevel){
			ChildColor(temp, 1.0f);
			GameManager.currentLevel = index;
		}else{
			ChildColor(temp, 0.5f);
		}
	}

	/// <summary>
	/// The lock icon is always shown here; only clickability depends on isUnlock.
	/// </summary>
	private void ColliderCheck(bool isUnlock, Transform temp){
		if (isUnlock) {
			temp.FindChild ("btn_Level").GetComponent<BoxCollider> ().enabled = true;
		} else {
			temp.FindChild ("btn_Level").GetComponent<BoxCollider> ().enabled = false;
		}
		temp.FindChild("Lock").gameObject.SetActive(true);
	}

    /// <summary>
    /// Writes the text to root's own TextMesh and, through recursion, to every TextMesh in the
    /// subtree.
    /// </summary>
    private void ChildText(Transform root, string text)
    {
        if (root.GetComponent<TextMesh>() != null)
        {
            root.GetComponent<TextMesh>().text = text;
        }

        foreach (Transform temp in root)
        {

            if (temp.GetComponent<TextMesh>() != null)
            {
                temp.GetComponent<TextMesh>().text = text;
            }
            ChildText(temp, text);
        }
    }

    /// <summary>
    /// Level left fades out and level right fades in as the anchor moves left. At minBoundary 5.4,
    /// i=0 and x=-2.7, left alpha = 1-(0+2.7)/5.4 = 0.5 and right alpha = (8.1+2.7)/5.4 = 2.0. The
    /// values are not clamped here.
    /// </summary>
    private void ChangeAlpha(Transform root, Transform left, Transform right, float leftPoint, float rightPoint)
    {
        ChildAlpha(left, 1.0f * (1.0f - (leftPoint - root.position.x) / minBoundary));
        ChildAlpha(right, 1.0f * ((rightPoint - root.position.x) / minBoundary));
    }

    /// <summary>
    /// Covers all descendants of root, not root itself. 1.0 means full colour and other values
    /// scale the RGB, for example 0.5 dims the text colour to (0.5, 0.48, 0.34). Alpha is kept in
    /// every case.
    /// </summary>
    private void ChildColor(Transform root, float color)
    {
        foreach (Transform temp in root)
        {
            //edit its sprite color
            if (temp.GetComponent<tk2dSprite>() != null
                && temp.name != "Lock" && temp.name != "8lock_word1_"
                && temp.name != "Diamond" && temp.name != "DiamondPrice" && temp.name != "img_newbie_")
            {
                tk2dSprite spriteMesh = temp.GetComponent<tk2dSprite>();
                spriteMesh.color = new Color(color, color, color, spriteMesh.color.a);
            }

            //edit its sliced sprite color
            if (temp.GetComponent<tk2dSlicedSprite>() != null)
            {
                tk2dSlicedSprite spriteMesh = temp.GetComponent<tk2dSlicedSprite>();
                spriteMesh.color = new Color(color, color, color, spriteMesh.color.a);
            }

            //edit its sprite mesh color
            if (temp.GetComponent<tk2dClippedSprite>() != null)
            {
                tk2dClippedSprite spriteMesh = temp.GetComponent<tk2dClippedSprite>();
                spriteMesh.color = new Color(color, color, color, spriteMesh.color.a);
            }

            //edit its text color
            if (temp.GetComponent<TextMesh>() != null)
            {
                TextMesh textMesh = temp.GetComponent<TextMesh>();
                // Exact comparison works because callers pass only the literals 1.0f and 0.5f.
                if (color == 1.0f)
                {
                    switch (temp.name)
                    {
                        default:
                            textMesh.color = new Color(textColor.r, textColor.g, textColor.b, textMesh.color.a);
                            break;

                        // "Outline" text uses black, so dimming leaves it black.
                        case "Outline":
                            textMesh.color = new Color(outlineColor.r, outlineColor.g, outlineColor.b, textMesh.color.a);
                            break;
                    }
                }
                else
                {
                    switch (temp.name)
                    {
                        default:
                            textMesh.color = new Color(textColor.r * color, textColor.g * color, textColor.b * color,
                                textMesh.color.a);
                            break;

                        case "Outline":
                            textMesh.color = new Color(outlineColor.r * color, outlineColor.g * color,
                                outlineColor.b * color, textMesh.color.a);
                            break;
                    }
                }
            }
            ChildColor(temp, color);
        }
    }

    /// <summary>
    /// Sets only alpha on every descendant, keeping RGB, so it can run after ChildColor without
    /// undoing the tint.
    /// </summary>
    private void ChildAlpha(Transform root, float alpha)
    {
        foreach (Transform temp in root)
        {
            //edit its sprite alpha
            if (temp.GetComponent<tk2dSprite>() != null)
            {
                tk2dSprite spriteMesh = temp.GetComponent<tk2dSprite>();
                spriteMesh.color = new Color(spriteMesh.color.r, spriteMesh.color.g, spriteMesh.color.b, alpha);
            }

            //slicedSprite
            if (temp.GetComponent<tk2dSlicedSprite>() != null)
            {
                tk2dSlicedSprite spriteMesh = temp.GetComponent<tk2dSlicedSprite>();
                // Sliced sprites never go above 0.76 alpha, so panels stay partly see-through even
                // when ChangeAlpha gives values above 1.
                spriteMesh.color = new Color(spriteMesh.color.r, spriteMesh.color.g, spriteMesh.color.b, Mathf.Clamp(alpha, 0, 0.76f));
            }

            //edit its sprite mesh alpha
            if (temp.GetComponent<tk2dClippedSprite>() != null)
            {
                tk2dClippedSprite spriteMesh = temp.GetComponent<tk2dClippedSprite>();
                spriteMesh.color = new Color(spriteMesh.color.r, spriteMesh.color.g, spriteMesh.color.b, alpha);
            }

            //edit its text alpha
            if (temp.GetComponent<TextMesh>() != null)
            {
                TextMesh textMesh = temp.GetComponent<TextMesh>();
                if (temp.name == "Outline")
                {
                    // Outline text is capped at 0.392 alpha, so the outline stays faint; other
                    // text takes the raw value.
                    textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, Mathf.Clamp(alpha, 0, 0.392f));
                }
                else
                {
                    textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, alpha);
                }
            }

            ChildAlpha(temp, alpha);
        }
    }
}
