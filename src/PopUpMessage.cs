/*
 * Shows a localized pop-up message with one, two or three buttons. Initialization fills the
 * message's placeholders from the current scene, the type argument and the public rewards and
 * currency fields, so callers set those fields first. It then turns escaped newlines into real
 * ones, wraps the text at a per-language width, sets and places the button labels, and plays the
 * "PopUpMessage_In" clip. Initialization turns both cameras on and the background off; Transition
 * and Close undo that, but only in the Gameplay scene. popUpMessage_Type is kept from
 * Initialization so that Transition can read it later.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PopUpMessage : MonoBehaviour
{
	public GameObject popUpMessage_Obj;
	public Animation popUpMessage_Anim;
	public TextMesh popUpMessage_Text;
	public GameObject btn_Yes_Obj;
	public GameObject btn_No_Obj;
	public GameObject btn_Leave_Obj;

	/// <summary>
	/// Amounts put into the message text. They are read only inside Initialization, so a value set
	/// after that call does not show until the next call.
	/// </summary>
	public long rewards, currency;
	public int popUpMessage_Type;
	/// <summary>
	/// Most characters per wrapped line. It is set only for "EN_US" and "ZH_TW", so any other
	/// language keeps the value from the previous call, or 0 on the first call. A width of 0 puts
	/// each word on its own line.
	/// </summary>
	private int textLength;

	public Transform resolution_Transform;

	/// <summary>
	/// Passes the resolution transform to GameManager.SceneResolution once, when Unity wakes the
	/// component, before any Initialization call.
	/// </summary>
	void Awake()
	{
		GameManager.SceneResolution(resolution_Transform, false);
	}

	/// <summary>
	/// The number of entries in button picks the layout: one gives a centred No object, two give No
	/// on the left and Yes on the right, three add Leave in the centre. The type argument picks the
	/// text rules in the Titles, Purchase and Menu scenes, and Transition reads it again later.
	/// </summary>
	public void Initialization(string text, string[] button, int type = 0)
	{
		switch (GameManager.language_Type)
		{
		case "EN_US" : textLength = 40; break;
		case "ZH_TW" : textLength = 20; break;
		}
		
		GameManager.game_Manager.effectCamera.SetActive(true);
		GameManager.game_Manager.mainCamera.SetActive(true);
		GameManager.game_Manager.background_Obj.SetActive(false);
		
		popUpMessage_Type = type;

		// Placeholder characters mean different things per scene. SignIn, Friend and Quest put in
		// rewards with no digit grouping, while the default branch uses "N0", so 12000 becomes
		// "12,000" in a culture that groups by thousands.
		switch (GameManager.currentScene)
		{
		case CurrentScene.SignIn:
			text = text.Replace("%", rewards.ToString());
			break;
		case CurrentScene.Friend:
			text = text.Replace("%", rewards.ToString());
			break;
		case CurrentScene.Level:
			// Here '%' takes the Diamond entry of the current level's row in the text table, and
			// '#' takes the game name in the current language.
			text = text.Replace("%", GameManager.TextString("Level", "Level_" + GameManager.level_Manager.currentLevel, "Diamond"));
			text = text.Replace("#", GameManager.TextString("Others", "Game", GameManager.language_Type));
			break;
		case CurrentScene.Titles:
			switch (popUpMessage_Type)
			{
			// Type 10 shows the next currency level and type 11 the current one; for CurrencyLevel
			// 3 they give "4" and "3". At level 9 or above no branch runs and the '%' stays in the
			// text.
			case 10:
				if (GameManager.gameSave.CurrencyLevel < 9)
					text = text.Replace("%", (GameManager.gameSave.CurrencyLevel + 1).ToString());
				break;
			case 11:
				if (GameManager.gameSave.CurrencyLevel < 9)
					text = text.Replace("%", GameManager.gameSave.CurrencyLevel.ToString());
				break;
			default:
				// Here the Coin and Diamond table entries of the current title are parsed. A coin
				// of 1500 goes through CurrencyType, while a diamond of 1500 is shown as "1,500"
				// in a culture that groups by thousands.
				text = text.Replace("%", GameManager.CurrencyType(long.Parse(GameManager.TextString("Title", "Title_" + GameManager.titles_Manager.currentTitle, "Coin"))));
				text = text.Replace("$", int.Parse(GameManager.TextString("Title", "Title_" + GameManager.titles_Manager.currentTitle, "Diamond")).ToString("N0"));
				break;
			}
			break;
		case CurrentScene.Quest:
			text = text.Replace("%", rewards.ToString());
			break;
		case CurrentScene.Purchase:
			// Type 1 shows two values: rewards as a grouped number in '%' and currency through
			// CurrencyType in '$'. Every other type shows only rewards, through CurrencyType.
			if (type == 1)
			{
				text = text.Replace("%", rewards.ToString("N0"));
				text = text.Replace("$", GameManager.CurrencyType(currency));
			}
			else
			{
				text = text.Replace("%", GameManager.CurrencyType(rewards));
			}
			break;
		case CurrentScene.Menu:
			switch (popUpMessage_Type)
			{
			// Types 30 to 32 use named placeholders. "[total]" takes the amount of the last
			// purchased pack times 1.2, so a stored amount of 500 gives "600".
			case 30:
				text = text.Replace("[pile]", ReturnIABText(1f));
				break;
			case 31:
				text = text.Replace("[pouch]", ReturnIABText(1f));
				text = text.Replace("[total]", ReturnIABText(1.2f));
				break;
			case 32:
				text = text.Replace("[pouch]", ReturnIABText(1f));
				break;
			default:
				text = text.Replace("%", rewards.ToString("N0"));
				break;
			}
			break;
		default:
			text = text.Replace("%", rewards.ToString("N0"));
			break;
		}

		// Turns literal backslash-n pairs from the text source into real line breaks. The wrapper
		// below splits only on spaces, so a break counts as part of the word around it when line
		// length is measured.
		text = text.Replace("\\n", "\n");

		// The root object is made active before the text and buttons are set, so the whole pop-up
		// shows again after Transition or Close has hidden it.
		popUpMessage_Obj.SetActive(true);
		
		text = ResolveTextSize(text, textLength);
		
		popUpMessage_Text.text = text;
		
		// Two buttons: button[1] labels the Yes object on the right at x = 2 and button[0] labels
		// the No object on the left at x = -2. The names are set again on each call so both
		// objects keep fixed names whatever layout came before.
		if (button.Length > 1 && button.Length <= 2)
		{
			btn_Yes_Obj.SetActive(true);
			btn_No_Obj.SetActive(true);
			btn_Leave_Obj.SetActive(false);
			
			btn_Yes_Obj.transform.name = "btn_pop_Yes";
			btn_No_Obj.transform.name = "btn_pop_No";
			
			btn_Yes_Obj.transform.localPosition = new Vector3(2f, -1.5f, 0f);
			btn_No_Obj.transform.localPosition = new Vector3(-2f, -1.5f, 0f);
			
			// Each known key is looked up in the "Buttons" table for the current language. Any
			// other string is shown as given. The same text is then copied to every child TextMesh
			// of the label so that all layers show the same words.
			switch (button[1])
			{
			case "Submit":
				TextMesh _buttonReplaceText_Submit = btn_Yes_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Submit.text = GameManager.TextString("Buttons", "Submit", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Submit.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Submit.text;
				}
				break;
			case "Yes":
				TextMesh _buttonReplaceText_Yes = btn_Yes_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Yes.text = GameManager.TextString("Buttons", "Yes", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Yes.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Yes.text;
				}
				break;
			case "No":
				TextMesh _buttonReplaceText_No = btn_Yes_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_No.text = GameManager.TextString("Buttons", "No", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_No.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_No.text;
				}
				break;
			case "Retry":
				TextMesh _buttonReplaceText_Retry = btn_Yes_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Retry.text = GameManager.TextString("Buttons", "Retry", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Retry.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Retry.text;
				}
				break;
			case "Close":
				TextMesh _buttonReplaceText_Close = btn_Yes_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Close.text = GameManager.TextString("Buttons", "Close", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Close.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Close.text;
				}
				break;
			case "Update":
				TextMesh _buttonReplaceText_Update = btn_Yes_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Update.text = GameManager.TextString("Buttons", "Update", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Update.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Update.text;
				}
				break;
			case "NextTime":
				TextMesh _buttonReplaceText_NextTime = btn_Yes_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_NextTime.text = GameManager.TextString("Buttons", "NextTime", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_NextTime.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_NextTime.text;
				}
				break;
			case "GoLook":
				TextMesh _buttonReplaceText_GoLook = btn_Yes_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_GoLook.text = GameManager.TextString("Buttons", "GoLook", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_GoLook.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_GoLook.text;
				}
				break;
			default:
				TextMesh _buttonReplaceText_Specific = btn_Yes_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Specific.text = button[1];
				
				foreach (Transform _children in _buttonReplaceText_Specific.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Specific.text;
				}
				break;
			}
			
			// "Return" is a known key only for the left button; on the right it would be shown as
			// the raw word.
			switch (button[0])
			{
			case "Submit":
				TextMesh _buttonReplaceText_Submit = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Submit.text = GameManager.TextString("Buttons", "Submit", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Submit.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Submit.text;
				}
				break;
			case "Yes":
				TextMesh _buttonReplaceText_Yes = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Yes.text = GameManager.TextString("Buttons", "Yes", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Yes.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Yes.text;
				}
				break;
			case "No":
				TextMesh _buttonReplaceText_No = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_No.text = GameManager.TextString("Buttons", "No", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_No.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_No.text;
				}
				break;
			case "Retry":
				TextMesh _buttonReplaceText_Retry = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Retry.text = GameManager.TextString("Buttons", "Retry", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Retry.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Retry.text;
				}
				break;
			case "Close":
				TextMesh _buttonReplaceText_Close = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Close.text = GameManager.TextString("Buttons", "Close", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Close.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Close.text;
				}
				break;
			case "Update":
				TextMesh _buttonReplaceText_Update = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Update.text = GameManager.TextString("Buttons", "Update", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Update.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Update.text;
				}
				break;
			case "NextTime":
				TextMesh _buttonReplaceText_NextTime = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_NextTime.text = GameManager.TextString("Buttons", "NextTime", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_NextTime.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_NextTime.text;
				}
				break;
			case "GoLook":
				TextMesh _buttonReplaceText_GoLook = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_GoLook.text = GameManager.TextString("Buttons", "GoLook", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_GoLook.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_GoLook.text;
				}
				break;
			case "Return":
				TextMesh _buttonReplaceText_Return = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Return.text = GameManager.TextString("Buttons", "Return", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Return.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Return.text;
				}
				break;
			default:
				TextMesh _buttonReplaceText_Specific = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Specific.text = button[0];
				
				foreach (Transform _children in _buttonReplaceText_Specific.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Specific.text;
				}
				break;
			}
		}
		else if (button.Length <= 1)
		{
			btn_Yes_Obj.SetActive(false);
			btn_No_Obj.SetActive(true);
			btn_Leave_Obj.SetActive(false);
			
			btn_Yes_Obj.transform.name = "btn_pop_Yes";
			btn_No_Obj.transform.name = "btn_pop_No";
			
			btn_No_Obj.transform.localPosition = new Vector3(0f, -1.5f, 0f);
			
			switch (button[0])
			{
			case "Submit":
				TextMesh _buttonReplaceText_Submit = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Submit.text = GameManager.TextString("Buttons", "Submit", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Submit.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Submit.text;
				}
				break;
			case "Yes":
				TextMesh _buttonReplaceText_Yes = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Yes.text = GameManager.TextString("Buttons", "Yes", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Yes.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Yes.text;
				}
				break;
			case "No":
				TextMesh _buttonReplaceText_No = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_No.text = GameManager.TextString("Buttons", "No", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_No.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_No.text;
				}
				break;
			case "Retry":
				TextMesh _buttonReplaceText_Retry = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Retry.text = GameManager.TextString("Buttons", "Retry", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Retry.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Retry.text;
				}
				break;
			case "Close":
				TextMesh _buttonReplaceText_Close = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Close.text = GameManager.TextString("Buttons", "Close", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Close.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Close.text;
				}
				break;
			case "Update":
				TextMesh _buttonReplaceText_Update = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Update.text = GameManager.TextString("Buttons", "Update", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Update.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Update.text;
				}
				break;
			case "NextTime":
				TextMesh _buttonReplaceText_NextTime = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_NextTime.text = GameManager.TextString("Buttons", "NextTime", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_NextTime.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_NextTime.text;
				}
				break;
			case "Return":
				TextMesh _buttonReplaceText_Return = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Return.text = GameManager.TextString("Buttons", "Return", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_Return.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Return.text;
				}
				break;
			default:
				TextMesh _buttonReplaceText_Specific = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_Specific.text = button[0];
				
				foreach (Transform _children in _buttonReplaceText_Specific.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Specific.text;
				}
				break;
			}
		}
		else if (button.Length > 2)
		{
			btn_Yes_Obj.SetActive(true);
			btn_No_Obj.SetActive(true);
			btn_Leave_Obj.SetActive(true);
			
			btn_Yes_Obj.transform.name = "btn_pop_Yes";
			btn_No_Obj.transform.name = "btn_pop_No";
			btn_Leave_Obj.transform.name = "btn_pop_Leave";
			
			btn_Yes_Obj.transform.localPosition = new Vector3(2.7f, -1.5f, 0f);
			btn_Leave_Obj.transform.localPosition = new Vector3( 0f, -1.5f, 0f);
			btn_No_Obj.transform.localPosition = new Vector3(-2.7f, -1.5f, 0f);
			
			switch (button[2])
			{
			case "GoLook":
				TextMesh _buttonReplaceText_GoLook = btn_Yes_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_GoLook.text = GameManager.TextString("Buttons", "GoLook", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_GoLook.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_GoLook.text;
				}
				break;
			}

			switch (button[1])
			{
			case "LeaveGame":
				TextMesh _buttonReplaceText_LeaveGame = btn_Leave_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				
				_buttonReplaceText_LeaveGame.text = GameManager.TextString("Buttons", "LeaveGame", GameManager.language_Type);
				
				foreach (Transform _children in _buttonReplaceText_LeaveGame.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_LeaveGame.text;
				}
				break;
			}
			
			switch (button[0])
			{
			case "Return":
				TextMesh _buttonReplaceText_Return = btn_No_Obj.transform.FindChild("Text").GetComponent<TextMesh>();
				_buttonReplaceText_Return.text = GameManager.TextString("Buttons", "Return", GameManager.language_Type);
				foreach (Transform _children in _buttonReplaceText_Return.transform)
				{
					_children.GetComponent<TextMesh>().text = _buttonReplaceText_Return.text;
				}
				break;
			}
		}
		
		// Every child TextMesh of the message text gets the finished wrapped string, the same way
		// the button labels are copied above.
		foreach (Transform _children in popUpMessage_Text.transform)
		{
			_children.GetComponent<TextMesh>().text = popUpMessage_Text.text;
		}
		
		popUpMessage_Anim.Play("PopUpMessage_In");
	}

	/// <summary>
	/// Returns Animation.isPlaying, which is true while any clip on the message's Animation
	/// component is running, including the in-clip started by Initialization.
	/// </summary>
	public bool IsPlaying()
	{
		return popUpMessage_Anim.isPlaying;
	}

	/// <summary>
	/// Hides the "Mask" sibling found under this object's parent, shrinks the message to zero scale
	/// and deactivates it. Initialization does not reset the scale itself. In the Gameplay scene
	/// this also turns off the cameras, shows the background and clears isSettingActive, except for
	/// type 10, which leaves the cameras on.
	/// </summary>
	public void Transition()
	{
		transform.parent.FindChild("Mask").gameObject.SetActive(false);
		
		popUpMessage_Obj.transform.localScale = Vector3.zero;
		
		if (GameManager.currentScene == CurrentScene.Gameplay && popUpMessage_Type != 10)
		{
			GameManager.game_Manager.effectCamera.SetActive(false);
			GameManager.game_Manager.mainCamera.SetActive(false);
			GameManager.game_Manager.background_Obj.SetActive(true);
			
			GameManager.isSettingActive = false;
		}
		
		popUpMessage_Obj.SetActive(false);
	}

	/// <summary>
	/// Unlike Transition, this leaves the Mask and the scale untouched and, in Gameplay, restores
	/// the cameras and background for every type, type 10 included.
	/// </summary>
	public void Close()
	{
		if (GameManager.currentScene == CurrentScene.Gameplay)
		{
			GameManager.isSettingActive = false;
			GameManager.game_Manager.effectCamera.SetActive(false);
			GameManager.game_Manager.mainCamera.SetActive(false);
			GameManager.game_Manager.background_Obj.SetActive(true);
		}
		
		popUpMessage_Obj.SetActive(false);
	}

	/// <summary>
	/// Greedy wrap: words are added to the current line while the line plus a space plus the word
	/// fits lineLength. Otherwise the line is moved to the result with a newline and the word
	/// starts a new line. For "aa bb cc" with width 5: " aa" fits, " aa bb" (6) does not, "bb cc"
	/// (5) fits, so the result is " aa\nbb cc".
	/// </summary>
	private string ResolveTextSize(string input, int lineLength)
	{
		// Split string by Char " "
		string[] words = input.Split(" "[0]);
		
		string result = string.Empty;
		
		string line = string.Empty;
		
		foreach (string s in words)
		{
			// The first line always starts with a space, because line starts empty and a space is
			// put before each word.
			string test = line + " " + s;
			
			if (test.Length > lineLength)
			{
				result = result + line + "\n";
				
				line = s;
			}
			else
			{
				line = test;
			}
		}
		
		result += line;
		
		// Drops the first character, which is the leading space from the first line. If the first
		// word alone is too long, the first character is instead the newline added before that
		// word. For the example above the result is "aa\nbb cc".
		return result.Substring(1, result.Length - 1);
	}

	/// <summary>
	/// Picks the stored amount of the last purchased pack, indices 0 to 4 for pile, pouch, bag, box
	/// and crate. It multiplies the amount by value and formats it with "N0", which rounds to a
	/// whole number and groups digits. Any other index falls back to the pile amount.
	/// </summary>
	private string ReturnIABText(float value)
	{
		switch (GameManager.gameSave.lastPurchase)
		{
		case 0 : return (GameManager.pile * value).ToString("N0"); break;
		case 1 : return (GameManager.pouch * value).ToString("N0"); break;
		case 2 : return (GameManager.bag * value).ToString("N0"); break;
		case 3 : return (GameManager.box * value).ToString("N0"); break;
		case 4 : return (GameManager.crate * value).ToString("N0"); break;
		default: return (GameManager.pile * value).ToString("N0"); break;
		}
	}
}
