/*
 * Runs the rename panel. Initialization applies localized text and sprites, clears the shown name
 * and plays Rename_In. UpdateInformation is polled until the touch keyboard reports done, then
 * validates the typed name. Transition and Close animate the panel out and hide it. RenameSuccess
 * and RenameFailed handle a rename's outcome, and both enable the btn_RenameConfirm collider.
 */
using UnityEngine;
using System;
using System.Text;
using System.Text.RegularExpressions;

public class RenameManager : MonoBehaviour
{
	public GameObject rename_Obj;
	public Animation rename_Anim;

	public tk2dSprite btn_Confirm;

	public TextMesh nameText;
	public TextMesh titleName;
	public TextMesh reminder_Text;
	public TextMesh reminder_1_Text;
	public TextMesh reminder_2_Text;

	public TouchScreenKeyboard keyboard;
	public Transform resolution_Transform;

	void Awake(){
		GameManager.SceneResolution(resolution_Transform, false);
	}

	public void Initialization(){
		LanguageSetting();
		rename_Obj.SetActive(true);
		nameText.text = string.Empty;
		rename_Anim.Play("Rename_In");
	}

	public bool IsPlaying(){
		return rename_Anim.isPlaying;
	}

	public void Transition(){
		rename_Anim.Play("Rename_Out");
	}
	
	public void Close(){
		rename_Obj.SetActive(false);
	}

	public void UpdateInformation(){
		// Setting keyboard to null at the end means each finished keyboard session is handled
		// once. Names over 15 UTF-8 bytes are rejected: ASCII takes one byte and an allowed CJK
		// character three, so Player01 (8 bytes) fits but six CJK characters (18 bytes) do not.
		if(keyboard != null && keyboard.done == true){
			byte[] bytes = Encoding.UTF8.GetBytes(keyboard.text);
			if(bytes.Length <= 15){
				nameText.text = keyboard.text;
				if(nameText.text.Length > 5){
					nameText.fontSize = 50 - (nameText.text.Length - 5);
				}else{
					nameText.fontSize = 50;
				}

				
				// Any character outside CJK U+4E00 to U+9FA5, underscore, ASCII letters, digits or
				// whitespace clears the name and shows the same error as an over-long name.
				if(Regex.IsMatch(nameText.text, @"[^\u4e00-\u9fa5_a-zA-Z0-9\s]") == true){
					nameText.text = string.Empty;
					GameManager.popUp_Manager.Initialization(GameManager.TextString("Message", "TEXT_ERROR_NAMECHANGE", GameManager.language_Type), new string[] {"Submit"}, 0);
				}
			}else{
				nameText.text = string.Empty;
				GameManager.popUp_Manager.Initialization(GameManager.TextString("Message", "TEXT_ERROR_NAMECHANGE", GameManager.language_Type), new string[] {"Submit"}, 0);
			}
			keyboard = null;
		}
	}
	
	void LanguageSetting(){
		btn_Confirm.SetSprite(btn_Confirm.transform.name + GameManager.language_Type);
		
		titleName.text = GameManager.TextString("Others", "NameChange_Title", GameManager.language_Type);
		// Each child of titleName must have a TextMesh, and each gets the same title text.
		foreach(Transform children in titleName.transform){
			children.GetComponent<TextMesh>().text = titleName.text;
		}

		reminder_Text.text = GameManager.TextString("Others", "NameChangeReminder", GameManager.language_Type);
		reminder_1_Text.text = GameManager.TextString("Others", "NameChangeReminder_1", GameManager.language_Type);
		reminder_1_Text.text = reminder_1_Text.text.Replace("\\n", "\n");
		reminder_2_Text.text = GameManager.TextString("Others", "NameChangeReminder_2", GameManager.language_Type);
	}
	
	void RenameSuccess(){
		// The first rename only sets NameChanged; each later one deducts 150 diamonds and
		// refreshes the diamond display with its icon animation.
		if(GameManager.gameSave.NameChanged == true){
			GameManager.gameSave.Diamond -= 150;
			GameManager.menu_Manager.UpdateCurrency(false, true);
		}else{
			GameManager.gameSave.NameChanged = true;
		}
		
		GameManager.gameSave.PlayerName = nameText.text;
		GameManager.popUp_Manager.Initialization(GameManager.TextString("Message", "TEXT_NOTICE_NAMECHANGESUCCESS", GameManager.language_Type), new string[] {"Submit"}, 5);
		GameManager.menu_Manager.UpdateText();
		GameManager.SaveGame();
		rename_Obj.transform.FindChild("btn_RenameConfirm").GetComponent<BoxCollider>().enabled = true;
	}
	
	void RenameFailed(int errorCode){
		rename_Obj.transform.FindChild("btn_RenameConfirm").GetComponent<BoxCollider>().enabled = true;
		// A duplicate name gets its own text.
		if(errorCode == ZendeNex.ERROR_CODE_USER_NAME_DUPLICATE){
			GameManager.popUp_Manager.Initialization(GameManager.TextString("Message", "TEXT_ERROR_SAMENAME", GameManager.language_Type), new string[] {"Submit"}, 3);
		}else{
			GameManager.popUp_Manager.Initialization(GameManager.TextString("Message", "TEXT_ERROR_NAMECHANGEFAILED", GameManager.language_Type), new string[] {"Submit"}, 3);
		}
	}
}
