/*
 * Shows the day-by-day sign-in calendar and claims the daily reward. Initialization first
 * localizes sprites and reminder texts. It then styles each day entry as today's claimable day, a
 * future day or a past day, by comparing the number in the entry's name with GameManager.signInDay
 * and with the IsSignInToday flag, and finally plays "SignIn_In". SignIn sends the network request
 * with this GameObject and the callback name "OnSignInSuccess"; on success, the callback animates
 * today's entry, grants coins or diamonds, saves and enables touch_Obj. Transition plays
 * "SignIn_Out", isPlaying reports the clip, and Close hides the panel and clears isFromMenu.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SignInManager : MonoBehaviour {

    /// <summary>
    /// Coin reward for days 1 to 6, which is also printed on those days' buttons; day 7 and later
    /// grant 5 diamonds instead, as handled in OnSignInSuccess.
    /// </summary>
    private const int rewards = 10000;

    public GameObject signIn_Obj;
    public Animation signIn_Anim;
    /// <summary>
    /// Each entry's name must be its day number as text ("1", "2", ...), because Initialization
    /// compares and parses it. OnSignInSuccess indexes this array with signInDay - 1, so entry i is
    /// taken as day i + 1.
    /// </summary>
    public Transform[] signIn_Transforms;
    private Transform signInTransform;
    public bool isFromMenu;
    /// <summary>
    /// Default colour for the reward numbers on future days. Initialization overwrites it with the
    /// colour of today's reward number when today is still claimable.
    /// </summary>
    private Color textColor = new Color(0.4825f, 0.398f, 0.0315f, 1.0f);
    /// <summary>
    /// Number colour for future entries at index 6 or above, which show no coin amount.
    /// </summary>
    private Color textColorBlue = new Color(0.0335f, 0.0335f, 0.5f, 1.0f);
    
    /// <summary>
    /// Inactive while the calendar is shown; it is enabled only after a successful sign-in.
    /// </summary>
    public GameObject touch_Obj;
    public GameObject loading_Obj;
    public AudioSource button_AudioPlayer;

    /// <summary>
    /// Each sprite's object name is the prefix of its localized sprite id, and LanguageSetting
    /// appends language_Type to it.
    /// </summary>
    public tk2dSprite[] localization_Sprites;
    public TextMesh reminderText_1;
    public TextMesh reminderText_2;

    public Transform resolution_Transform;

    void Awake()
    {
        GameManager.SceneResolution(resolution_Transform);
    }

    /// <summary>
    /// Entries are styled in array order, and the sprite family depends on the index: 0 to 3 use
    /// "A", 4 and 5 use "B", and 6 and above use the "C" sprites ending in "_7". Any child that the
    /// chosen branch does not handle is deactivated.
    /// </summary>
    public void Initialization()
    {
        LanguageSetting();

        touch_Obj.SetActive(false);
        signIn_Obj.SetActive(true);

        for (int i = 0; i < signIn_Transforms.Length; i++)
        {
            // Example with signInDay 3: if the player has not signed in today, days 1 and 2 are
            // past (last branch), day 3 is claimable (this branch) and days 4 to 7 are future. If
            // the player has signed in today, days 1 to 3 are claimed (third branch) and days 4 to
            // 7 are future. This first test compares text while the others use int.Parse, so a
            // non-numeric name throws a FormatException only once this test is false.
            if(signIn_Transforms[i].name == GameManager.signInDay.ToString() && !ZendeNexGamble.IsSignInToday)
            {
                foreach (Transform child in signIn_Transforms[i])
                {
                    switch (child.name)
                    {
                        case "Main":
                            child.gameObject.SetActive(true);
                            string mainType = string.Empty;
                            if (i < 4)
                                mainType = "sign_A_on";
                            else if (i >= 4 && i < 6)
                                mainType = "sign_B_on";
                            else
                                mainType = "sign_C_on_7";

                            child.GetComponent<tk2dSprite>().SetSprite(mainType);
                            break;
                        case "btn_On":
                            child.gameObject.SetActive(true);
                            // Both paths pick the same sprite. Only entries before index 6 show a
                            // coin amount and icon, and their number colour is copied into
                            // textColor for the future entries styled after them.
                            string sign_type = string.Empty;
                            if (i < 6)
                            {
                                sign_type = "sign_btn_on";
                                child.FindChild("Number").GetComponent<TextMesh>().text = GameManager.CurrencyType(rewards);
                                textColor = child.FindChild("Number").GetComponent<TextMesh>().color;
                            }
                            else
                            {
                                sign_type = "sign_btn_on";
                            }

                            // The coin icon sprite follows the saved currency level; for example,
                            // level 2 gives "s_coin_2".
                            if (i < 6)
                                child.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel);

                            child.GetComponent<tk2dSprite>().SetSprite(sign_type);
                            break;
                        // Shows the day sprite for the entry; for example, entry "3" gets
                        // "sign_3".
                        case "Number_On":
                            child.gameObject.SetActive(true);
                            child.GetComponent<tk2dSprite>().SetSprite("sign_" + signIn_Transforms[i].name);
                            break;
                        default:
                            child.gameObject.SetActive(false);
                            break;
                    }
                }
            }
            else if (int.Parse(signIn_Transforms[i].name) > GameManager.signInDay)
            {
                // Future day: grey "off" versions of the main sprite, the button and the number
                // are shown.
                foreach (Transform child in signIn_Transforms[i])
                {
                    switch (child.name)
                    {
                        case "Main":
                            child.gameObject.SetActive(true);
                            string mainType = string.Empty;
                            if (i < 4)
                                mainType = "sign_A_off";
                            else if (i >= 4 && i < 6)
                                mainType = "sign_B_off";
                            else
                                mainType = "sign_C_off_7";

                            child.GetComponent<tk2dSprite>().SetSprite(mainType);
                            break;
                        case "btn_Off":
                            child.gameObject.SetActive(true);

                            // Every grandchild is activated first, and then only Number and Icon
                            // stay visible, with the icon tinted gray. Entries from index 6 get
                            // the blue number colour and keep whatever text they already had.
                            foreach (Transform grandChild in child)
                            {
                                grandChild.gameObject.SetActive(true);
                                switch (grandChild.name)
                                {
                                    case "Number":
                                        if (i < 6)
                                        {
                                            grandChild.GetComponent<TextMesh>().color = textColor;
                                            // textColor here is either the default or the value
                                            // copied from today's entry earlier in the loop, so
                                            // the result depends on the entries being in day
                                            // order.
                                            child.FindChild("Number").GetComponent<TextMesh>().text = GameManager.CurrencyType(rewards);
                                        }
                                        else
                                        {
                                            grandChild.GetComponent<TextMesh>().color = textColorBlue;
                                        }
                                        break;

                                    case "Icon":
                                        grandChild.GetComponent<tk2dSprite>().color = Color.gray;
                                        break;

                                    default:
                                        grandChild.gameObject.SetActive(false);
                                        break;
                                }
                            }

                            if (i < 6)
                                child.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel);

                            child.GetComponent<tk2dSprite>().SetSprite("sign_btn_off");
                            break;
                        case "Number_Off":
                            child.gameObject.SetActive(true);
                            // Future numbers use the "_off" variant of the day sprite; for
                            // example, entry "5" gets "sign_5_off".
                            child.GetComponent<tk2dSprite>().SetSprite("sign_" + signIn_Transforms[i].name + "_off");
                            break;
                        default:
                            child.gameObject.SetActive(false);
                            break;
                    }
                }
            }
            else if(int.Parse(signIn_Transforms[i].name) <= GameManager.signInDay && ZendeNexGamble.IsSignInToday)
            {
                // Claimed day, including today once signed: btn_On is hidden, and btn_Off shows
                // only its "signed_word_" grandchild with a language suffix, such as
                // "signed_word_EN_US".
                foreach (Transform child in signIn_Transforms[i])
                {
                    switch (child.name)
                    {
                        case "Main":
                            child.gameObject.SetActive(true);
                            string mainType = string.Empty;
                            if (i < 4)
                                mainType = "sign_A_past";
                            else if (i >= 4 && i < 6)
                                mainType = "sign_B_past";
                            else
                                mainType = "sign_C_clear_7";

                            child.GetComponent<tk2dSprite>().SetSprite(mainType);
                            break;
                        case "btn_On":
                            // The claim button is hidden, but its coin icon is still updated.
                            child.gameObject.SetActive(false);
                            if (i < 6)
                                child.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel);
                            break;
                        case "btn_Off":
                            child.gameObject.SetActive(true);
                            if (i < 6)
                                child.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel);

                            foreach (Transform grandChild in child)
                            {
                                switch (grandChild.name)
                                {
                                    case "signed_word_":
                                        grandChild.gameObject.SetActive(true);
                                        grandChild.GetComponent<tk2dSprite>().SetSprite(grandChild.name + GameManager.language_Type);
                                        break;

                                    default:
                                        grandChild.gameObject.SetActive(false);
                                        break;
                                }
                            }

                            child.GetComponent<tk2dSprite>().SetSprite("sign_btn_clear");
                            break;
                        case "Number_On":
                            child.gameObject.SetActive(true);
                            child.GetComponent<tk2dSprite>().SetSprite("sign_" + signIn_Transforms[i].name);
                            break;
                        default:
                            child.gameObject.SetActive(false);
                            break;
                    }
                }
            }
            else if (int.Parse(signIn_Transforms[i].name) < GameManager.signInDay && !ZendeNexGamble.IsSignInToday)
            {
                // Past day while today is still unclaimed; it is styled exactly like the
                // signed-today branch above.
                foreach (Transform child in signIn_Transforms[i])
                {
                    switch (child.name)
                    {
                        case "Main":
                            child.gameObject.SetActive(true);
                            string mainType = string.Empty;
                            if (i < 4)
                                mainType = "sign_A_past";
                            else if (i >= 4 && i < 6)
                                mainType = "sign_B_past";
                            else
                                mainType = "sign_C_clear_7";

                            child.GetComponent<tk2dSprite>().SetSprite(mainType);
                            break;
                        case "btn_On":
                            child.gameObject.SetActive(false);
                            if (i < 6)
                                child.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel);
                            break;
                        case "btn_Off":
                            child.gameObject.SetActive(true);
                            if (i < 6)
                                child.FindChild("Icon").GetComponent<tk2dSprite>().SetSprite("s_coin_" + GameManager.gameSave.CurrencyLevel);

                            foreach (Transform grandChild in child)
                            {
                                switch (grandChild.name)
                                {
                                    case "signed_word_":
                                        grandChild.gameObject.SetActive(true);
                                        grandChild.GetComponent<tk2dSprite>().SetSprite(grandChild.name + GameManager.language_Type);
                                        break;

                                    default:
                                        grandChild.gameObject.SetActive(false);
                                        break;
                                }
                            }

                            child.GetComponent<tk2dSprite>().SetSprite("sign_btn_clear");
                            break;
                        case "Number_On":
                            child.gameObject.SetActive(true);
                            child.GetComponent<tk2dSprite>().SetSprite("sign_" + signIn_Transforms[i].name);
                            break;
                        default:
                            child.gameObject.SetActive(false);
                            break;
                    }
                }
            }
        }
        // Runs after every entry is styled, so the intro shows the final state.
        signIn_Anim.Play("SignIn_In");
    }

    /// <summary>
    /// Each sprite is set to its object name plus language_Type; for example, an object named
    /// "banner_" with "EN_US" selects "banner_EN_US".
    /// </summary>
    public void LanguageSetting()
    {
        for (int i = 0; i < localization_Sprites.Length; i++)
        {
            string tempType = localization_Sprites[i].transform.name;
            localization_Sprites[i].SetSprite(tempType + GameManager.language_Type);
        }

        reminderText_1.text = GameManager.TextString("Others", "SignInReminder_1", GameManager.language_Type);
        // Localized strings store line breaks as the two characters backslash and n, and Replace
        // turns them into real newlines.
        reminderText_1.text = reminderText_1.text.Replace("\\n", "\n");
        reminderText_2.text = GameManager.TextString("Others", "SignInReminder_2", GameManager.language_Type);
        reminderText_2.text = reminderText_2.text.Replace("\\n", "\n");
    }

    /// <summary>
    /// Does nothing without a network connection. With one, it shows the loading animation and
    /// sends the request, naming this GameObject and the method "OnSignInSuccess" as the callback
    /// target, so that method's name must stay in step with this string. Three error codes are
    /// passed along with the request.
    /// </summary>
    public void SignIn()
    {
        if (ZendeNex.HasNetwork())
        {
            GameManager.game_Manager.LoadingAnimation(true);
            ZendeNexGamble.GambleSignIn(null, gameObject,
                                "OnSignInSuccess",
                                new[]{ ZendeNex.ERROR_CODE_TIME_OUT,
                                        ZendeNex.ERROR_CODE_ACCESS_FAILED,
                                        ZendeNex.ERROR_CODE_MAINTAINING});
        }
    }

    /// <summary>
    /// The loading animation is hidden first, whatever the outcome.
    /// </summary>
    private void OnSignInSuccess(bool isSuccess )
    {
        GameManager.game_Manager.LoadingAnimation(false);
        if (isSuccess)
        {
            // Reset task count
            GameManager.questAchievement_Manager.tempSignInCounts = 0;

            // This GameManager flag is set here, while Initialization's branches read the separate
            // IsSignInToday flag.
            GameManager.isSignedInToday = true;
            // Plays the third entry of effectClips as the claim sound.
            button_AudioPlayer.PlayOneShot(GameManager.game_Manager.effectClips[2]);
            // signInDay - 1 selects today's entry, which requires signInDay to be at least 1 and
            // the array to be in day order. That entry needs Number_On/Handle with a
            // tk2dSpriteAnimator.
            signIn_Transforms[GameManager.signInDay - 1].FindChild("Number_On").FindChild("Handle").GetComponent<tk2dSpriteAnimator>().Play();
            signIn_Transforms[GameManager.signInDay - 1].animation.Play("SignIn_Open");

            // Days 1 to 6 grant rewards (10000) coins; day 7 or later grants 5 diamonds.
            if (GameManager.signInDay <= 6)
            {
                GameManager.CoinUpdate(rewards, false);
            }
            else
            {
                GameManager.DiamondUpdate(5, false);
            }

            // Quest state is refreshed and the game is saved only after the reward has been
            // applied, so the save includes it.
            GameManager.questAchievement_Manager.Reset();
            GameManager.SaveGame();
            touch_Obj.SetActive(true);
            GameManager.sceneState = State.AutoReturning;
		} else {
			// On failure, a localized error popup with a single "Submit" button is shown.
			GameManager.popUp_Manager.Initialization (GameManager.TextString ("Message", "TEXT_ERROR_ERROR", GameManager.language_Type), new[] { "Submit" }, 0);
		}
    }
    public bool isPlaying()
    {
        return signIn_Anim.isPlaying;
    }

    /// <summary>
    /// Starts the exit clip only; Close must be called separately to hide the panel.
    /// </summary>
    public void Transition()
    {
        signIn_Anim.Play("SignIn_Out");
    }

    /// <summary>
    /// Also clears isFromMenu, so the flag is false on the next opening unless a caller sets it
    /// again.
    /// </summary>
    public void Close()
    {
        signIn_Obj.SetActive(false);
        isFromMenu = false;
    }
}
