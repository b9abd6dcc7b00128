/*
 * Drives a daily-tasks screen with a main page, a rules page and horizontally scrolling coin and
 * diamond task lists. Awake scales scroll and fade distances by screen aspect relative to 16:9;
 * Initialization localizes sprites and texts, then ChangePage shows the requested page's objects
 * and plays its intro clip. UpdateInformation, meant to be called repeatedly, moves the current
 * page toward the shared goal value and, for the lists, fades neighbouring items through
 * ChangeAlpha.
 */
using UnityEngine;

public class DailyManager : MonoBehaviour {
	public Page page = Page.MainDaily;
	public GameObject daily_Obj;
	public Animation daily_Anim;
	public GameObject coin_List_Obj;
	public GameObject diamond_List_Obj;
	public Transform all_Anchor;
	public Transform coin_Anchor;
	public Transform diamond_Anchor;
	public Transform rules_Transform;

	public Transform[] coin_Transforms;
	public Transform[] diamond_Transforms;
	public float goal = 0;
	public tk2dSprite iconSprite;
	public tk2dSprite[] localization_Sprites;
	float scale;
	public Transform[] resolution_Transforms;

	public TextMesh rules_Text;
	public TextMesh rules_Titles_Text;
	/// <summary>
	/// minBoundary is the per-item step and fade width, boundaryMargin the overshoot allowed while
	/// touching, checkBoundary the anchor x above which item fades stop updating.
	/// </summary>
	float minBoundary = 5;
	float alphaBoundary = 7.5f;
	float boundaryMargin = 3;
	float checkBoundary = 12;
	float rulesBoundary;
	int textLength = 65;
	public bool enteredFromLevel;
	public Material tutorialMaterial;
	public MeshRenderer defaultText;
	
	void Awake() {

		tutorialMaterial.mainTexture = defaultText.sharedMaterial.mainTexture;
        for (int i = 0; i < resolution_Transforms.Length; i++)
        {
            if (resolution_Transforms[i].name != "Icon")
            {
                GameManager.SceneResolution(resolution_Transforms[i], true);
            }
            else
            {
                GameManager.SceneResolution(resolution_Transforms[i], false);
            }
        }

		// Aspect relative to 16:9: 1920x1080 gives 1, 1024x768 gives 0.75, turning minBoundary 5
		// into 3.75, checkBoundary 12 into 9 and alphaBoundary into 3.75 + 1.875 = 5.625.
		scale = (float)Screen.width/Screen.height/1.7777778f;
		minBoundary *= scale;
		checkBoundary *= scale;
		alphaBoundary = minBoundary + minBoundary/2;
	}

	public void Initialization(Page inPage) {
		LanguageSetting();
		switch (inPage) {
		case Page.MainDaily:
			ChangePage (Page.MainDaily, false, false, false, false, false, false, true, false, "Main_Daily_In");
			break;
		case Page.All:
			ChangePage(Page.All, true, true, false, false, false, false, false, true, "Rules_In");
			iconSprite.SetSprite("All");
			break;
		case Page.Coin:
			ChangePage(Page.Coin, true, false, true, false, true, false, false, true, "Daily_In");
			iconSprite.SetSprite("Coin");
			break;
		case Page.Diamond:
			ChangePage(Page.Diamond, true, false, false, true, false, true, false, true, "Daily_In");
			iconSprite.SetSprite("Diamond");
			break;
		}
	}

	public void Transition() {
		if (page == Page.MainDaily) {
			daily_Anim.Play ("Main_Daily_Out");
		}else if(page == Page.All) {
			daily_Anim.Play ("Rules_Out");
		}else{
			daily_Anim.Play ("Daily_Out");
		}
		enteredFromLevel = false;
		GameManager.menu_Manager.icon_Obj.SetActive (true);
		iconSprite.gameObject.SetActive (false);
	}

	public void Close() {
		page = Page.MainDaily;
		all_Anchor.localPosition = Vector3.zero;
		coin_Anchor.localPosition = Vector3.zero;
		diamond_Anchor.localPosition = Vector3.zero;
		goal = 0;
		Reset();
		daily_Obj.SetActive (false);
		GameManager.menu_Manager.icon_Obj.SetActive (true);
		iconSprite.gameObject.SetActive (false);
		daily_Anim.gameObject.transform.FindChild ("Main").gameObject.SetActive (false);
	}

	public bool IsPlaying() {
		return daily_Anim.isPlaying;
	}

	void LanguageSetting() {
		for (int i = 0; i < localization_Sprites.Length; i++) {
			string iconName = localization_Sprites[i].transform.name;
			// Button sprites become "Btn_GO_Word" in EN_US and keep their own name otherwise; the
			// three word sprites append the language code, e.g. "Coin_Word_" + "ZH_TW" gives
			// "Coin_Word_ZH_TW".
			if(iconName != "All_Word_" && iconName != "Coin_Word_" && iconName != "Diamond_Word_") {
				switch(GameManager.language_Type) {
				case "EN_US":
					iconName = "Btn_GO_Word";
				break;
				case "ZH_TW":
					iconName = localization_Sprites[i].transform.name;
				break;
				}

				localization_Sprites[i].SetSprite(iconName);
			}else{
				localization_Sprites[i].SetSprite(iconName + GameManager.language_Type);
			}
		}

		switch(GameManager.language_Type) {
		case "EN_US":
			rulesBoundary = 33;
			textLength = 80;
		break;
		case "ZH_TW":
			rulesBoundary = 14;
			textLength = 57;
		break;
		}

		string text = GameManager.TextString ("Others", "HowToPlay", GameManager.language_Type);
		// Stored texts hold literal backslash-n pairs, turned into real newlines here; only
		// non-EN_US text is rewrapped.
		text = text.Replace ("\\n", "\n");
		if (GameManager.language_Type != "EN_US") {
			text = ResolveTextSize (text, textLength);
		}
		rules_Titles_Text.text = GameManager.TextString ("Others", "RulesTitle", GameManager.language_Type);
		rules_Text.text = text;
		TextLocalization (coin_Transforms);
		TextLocalization (diamond_Transforms);
	}

	void TextLocalization(Transform[] tempTransforms) {
		for(int i = 0; i < tempTransforms.Length; i++) {
			// Each child named Title or Content gets the "Daily" entry keyed by its parent's name
			// and a column such as "Name_EN_US"; the same string goes to its "Outline" child so
			// both layers match.
			foreach(Transform tempT in tempTransforms[i]) {
				switch(tempT.name) {
				case "Title":
					string tempTitle = GameManager.TextString("Daily", tempT.parent.name, "Name_" + GameManager.language_Type);
					tempTitle = tempTitle.Replace("\\n", "\n");
					tempT.GetComponent<TextMesh>().text = tempTitle;
					tempT.FindChild("Outline").GetComponent<TextMesh>().text = tempTitle;
				break;
				case "Content":
					string tempContent = GameManager.TextString("Daily", tempT.parent.name, "Content_" + GameManager.language_Type);
					tempContent = tempContent.Replace("\\n", "\n");
					tempT.GetComponent<TextMesh>().text = tempContent;
					tempT.FindChild("Outline").GetComponent<TextMesh>().text = tempContent;
				break;
				}
			}
		}
	}
	
	void Reset() {
		for(int i = 0; i < coin_Transforms.Length; i++) {
			// Pairs item i with item i+2 for every i up to Length-3 except 2, so with six items
			// the pairs are 0-2, 1-3 and 3-5; fades are computed at the anchor's current position.
			if(i < coin_Transforms.Length-2 && i != 2) {
				ChangeAlpha(coin_Anchor, coin_Transforms[i], coin_Transforms[i+2], -1 * (i * minBoundary) , alphaBoundary - i * minBoundary);
			}
		}
		for(int i = 0; i < diamond_Transforms.Length; i++) {
			if(i < diamond_Transforms.Length-2 && i != 2) {
				ChangeAlpha(diamond_Anchor, diamond_Transforms[i], diamond_Transforms[i+2], -1 * (i * minBoundary) , alphaBoundary - i * minBoundary);
			}
		}
	}

	public void UpdateInformation() {
		switch(page) {
		case Page.All:
			MotionRules(rules_Transform, rulesBoundary*scale);
		break;
		case Page.Coin:
			Motion(coin_Anchor, coin_Transforms, -5*scale);
		break;
		case Page.Diamond:
			Motion(diamond_Anchor, diamond_Transforms, -5*scale);
		break;
		}
	}

	/// <summary>
	/// Greedy word wrap on spaces: a word is appended after a space until the line would exceed
	/// lineLength, then the line is flushed. With lineLength 5, "aa bb cc" builds " aa", flushes at
	/// " aa bb" (6), and returns aa, a newline, then bb cc once Substring drops the leading space.
	/// </summary>
	string ResolveTextSize(string input, int lineLength) {
		// Split string by char " " 
		string[] words = input.Split(" "[0]); 
		
		// Prepare result 
		string result = "";
		
		// Temp line string 
		string line = ""; 
		
		// for each all words  
		foreach(string s in words) { 
			// Append current word into line 
			string tempLine = line + " " + s; 
			
			// If line length is bigger than lineLength 
			if(tempLine.Length > lineLength) { 
				
				// Append current line into result 
				result += line + "\n"; 
				// Remain word append into new line 
				line = s; 
			}
			// Append current word into line 
			else { 
				line = tempLine; 
			} 
		} 
		
		// Append last line into result   
		result += line; 
		
		// Remove first " " char 
		return result.Substring(1,result.Length-1); 
	}

	/// <summary>
	/// The flags set which objects are visible; anchors and goal return to zero and fades are
	/// reapplied before the intro clip plays.
	/// </summary>
	void ChangePage(Page currentPage, bool main_On, bool all_On, bool coin_On, bool diamond_On, bool coin_List_On, bool diamond_List_On, bool icon_On, bool iconSprite_On, string animation_Name) {
		page = currentPage;
		daily_Obj.SetActive (main_On);
		all_Anchor.localPosition = Vector3.zero;
		all_Anchor.gameObject.SetActive (all_On);
		coin_Anchor.localPosition = Vector3.zero;
		coin_Anchor.gameObject.SetActive (coin_On);
		diamond_Anchor.localPosition = Vector3.zero;
		diamond_Anchor.gameObject.SetActive (diamond_On);
		coin_List_Obj.SetActive (coin_List_On);
		diamond_List_Obj.SetActive (diamond_List_On);
		goal = 0;
		Reset();
		GameManager.menu_Manager.icon_Obj.SetActive (icon_On);
		this.iconSprite.gameObject.SetActive (iconSprite_On);
		daily_Anim.Play (animation_Name);
	}

	void Motion(Transform main, Transform[] list, float boundary) {
		float minX = boundary;
		// goal may overshoot by boundaryMargin, so at scale 1 it is held in [-8, 3]. While a
		// finger is down the anchor jumps to goal; once released goal is pulled into [-5, 0] and
		// the anchor eases toward it, closing a Time.deltaTime*10 fraction of the gap each call.
		goal = Mathf.Clamp(goal, minX - boundaryMargin, boundaryMargin);
		if(Input.touchCount > 0) {
			main.position = new Vector3(goal, main.position.y, main.position.z);
		}else{
			if(goal < minX || goal > 0) {
				if(goal < minX) {
					goal = minX;
				}else if(goal > 0) {
					goal = 0;
				}
			}
			main.position = Vector3.Lerp(main.position, new Vector3(goal, main.position.y, main.position.z), Time.deltaTime * 10);
		}

		for(int i = 0; i < list.Length; i++) {
			if(i < list.Length-2) {
				// Fades update only while the anchor's local x is at or below checkBoundary -
				// i*minBoundary, e.g. 12, 7 and 2 for items 0, 1 and 2 at scale 1.
				if(main.localPosition.x <= checkBoundary - i * minBoundary) {
					ChangeAlpha(main, list[i], list[i+2], -1 * (i * minBoundary) , alphaBoundary - i * minBoundary);
				}
			}
		}
	}

	void MotionRules(Transform main, float boundary) {
		float min = boundary;
		// Same scheme vertically: for EN_US at scale 1 goal stays in [-3, 36] while touching and
		// settles into [0, 33] after release.
		goal = Mathf.Clamp(goal, -boundaryMargin, min + boundaryMargin);
		if(Input.touchCount > 0) {
			main.position = new Vector3(main.position.x, goal, main.position.z);
		}else{
			if(goal > min || goal < 0) {
				if(goal > min) {
					goal = min;
				}
				if(goal < 0) {
					goal = 0;
				}
			}
			main.position = Vector3.Lerp(main.position, new Vector3(main.position.x, goal, main.position.z), Time.deltaTime * 10);
		}
	}

	/// <summary>
	/// The left item fades out and the right fades in as the anchor moves left: with minBoundary 5
	/// and alphaBoundary 7.5, pair 0 at x 0 gives alphas 1 and 1.5, at x -2.5 gives 0.5 and 2.
	/// </summary>
	public void ChangeAlpha(Transform root, Transform left, Transform right, float leftPoint, float rightPoint) {
		tk2dSprite tempSprite = left.GetComponent<tk2dSprite> ();
		tempSprite.color = new Color(tempSprite.color.r, tempSprite.color.g, tempSprite.color.b, 1 * (1 - (leftPoint - root.position.x)/minBoundary));
		
		tk2dSprite tempSprite2 = right.GetComponent<tk2dSprite> ();
		tempSprite2.color = new Color(tempSprite2.color.r, tempSprite2.color.g, tempSprite2.color.b, 1 * ((rightPoint - root.position.x)/minBoundary));
	
		ChildAlpha (left, 1 * (1 - (leftPoint - root.position.x)/minBoundary));
		ChildAlpha (right, 1 * ((rightPoint - root.position.x)/minBoundary));
	}

	/// <summary>
	/// Recurses through every descendant; sliced sprites are clamped to between 0 and 0.76 alpha,
	/// the other types take alpha as given.
	/// </summary>
	void ChildAlpha(Transform root, float alpha) {
		foreach(Transform t in root) {
			if(t.GetComponent<tk2dSprite>() != null) {
				tk2dSprite tempSprite = t.GetComponent<tk2dSprite>();
				tempSprite.color = new Color(tempSprite.color.r, tempSprite.color.g, tempSprite.color.b, alpha);
			}
			if(t.GetComponent<tk2dSlicedSprite>() != null) {
				tk2dSlicedSprite tempSprite = t.GetComponent<tk2dSlicedSprite>();
				tempSprite.color = new Color(tempSprite.color.r, tempSprite.color.g, tempSprite.color.b, Mathf.Clamp(alpha, 0, 0.76f));
			}
			if(t.GetComponent<tk2dClippedSprite>() != null) {
				tk2dClippedSprite tempSprite = t.GetComponent<tk2dClippedSprite>();
				tempSprite.color = new Color(tempSprite.color.r, tempSprite.color.g, tempSprite.color.b, alpha);
			}
			
			if(t.GetComponent<TextMesh>() != null) {
				TextMesh tempSprite = t.GetComponent<TextMesh>();
				tempSprite.color = new Color(tempSprite.color.r, tempSprite.color.g, tempSprite.color.b, alpha);
			}
			ChildAlpha(t, alpha);
		}
	}
}
