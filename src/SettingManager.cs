/*
 * Drives the settings panel: it opens the panel over the current scene, fills its buttons and
 * labels from GameManager's static volume, speed, language and scene values, and closes it again.
 * Initialization switches cameras and background, sets GameManager.isSettingActive and calls
 * Reset, so every sprite and localized string is current before "Setting_In" plays. Sprites and
 * text are chosen by matching child object names, so a renamed child is skipped by the refresh
 * without any error. Transition plays "Setting_Out", isPlaying reports whether a clip is still
 * running, and Close undoes the camera changes only in the Gameplay scene.
 */
using UnityEngine;

public class SettingManager : MonoBehaviour {

    public GameObject setting_Obj;
    public Animation setting_Anim;
    /// <summary>
    /// SettingUpdate matches direct children by name (btn_Music, btn_Effect, btn_Speed,
    /// btn_History, btn_Home, btn_ZH_TW, btn_EN_US); a child with any other name is left untouched.
    /// </summary>
    public Transform buttons_Transform;
    /// <summary>
    /// SettingUpdate matches direct children by name (Music, Effect, Speed, History, Support,
    /// Leave), and each child of those labels must carry a TextMesh.
    /// </summary>
    public Transform texts_Transform;

    /// <summary>
    /// Captured once in Awake, before SettingUpdate recolours anything, so the half-brightness
    /// colour given to the History label's children is always computed from this stored value and
    /// does not shrink further on repeated refreshes.
    /// </summary>
    private Color historyTextColor;
    public TextMesh historyText;
    public TextMesh titleText;
    public Transform resolution_Transform;

    /// <summary>
    /// Runs once when the object loads: it caches historyText's colour before any refresh can
    /// change it, then passes resolution_Transform to GameManager.SceneResolution.
    /// </summary>
    void Awake()
    {
        historyTextColor = historyText.color;
        GameManager.SceneResolution(resolution_Transform);
    }

    /// <summary>
    /// Order matters here: the cameras, flag and panel are set up first, Reset fills in the content
    /// while the panel is active, and only then does the intro clip start, so it plays over current
    /// values.
    /// </summary>
    public void Initialization()
    {
        GameManager.game_Manager.effectCamera.SetActive(true);
        GameManager.game_Manager.mainCamera.SetActive(true);
        // The effect and main cameras are switched on and the background is hidden; Close reverses
        // this only when the current scene is Gameplay.
        GameManager.game_Manager.background_Obj.SetActive(false);
        // Shared static flag; Close clears it again in every scene.
        GameManager.isSettingActive = true;
        setting_Obj.SetActive(true);

        Reset();
        setting_Anim.Play("Setting_In");
    }

    /// <summary>
    /// Public, so the panel can be refreshed while it is open. It writes the localized title to
    /// titleText and the same string to every child of the title, then refreshes all buttons and
    /// labels.
    /// </summary>
    public void Reset()
    {
        titleText.text = GameManager.TextString("Setting", "Title", GameManager.language_Type);
        // Each child of the title must have a TextMesh; for a child without one, GetComponent
        // returns null and the assignment throws.
        foreach (Transform item in titleText.transform)
        {
            item.GetComponent<TextMesh>().text = titleText.text;
        }
            
        SettingUpdate();
    }

    /// <summary>
    /// Lets a caller poll whether "Setting_In" or "Setting_Out" is still running on setting_Anim.
    /// </summary>
    public bool isPlaying()
    {

        return setting_Anim.isPlaying;
    }

	/// <summary>
	/// Only starts the exit clip; the panel stays active and isSettingActive stays set until Close
	/// is called.
	/// </summary>
	public void Transition()
    {
        setting_Anim.Play("Setting_Out");
    }

    /// <summary>
    /// Outside Gameplay the cameras and background are left as Initialization set them; only the
    /// flag and the panel object are reset in every scene.
    /// </summary>
    public void Close()
    {
        if (GameManager.currentScene == CurrentScene.Gameplay)
        {
            GameManager.game_Manager.effectCamera.SetActive(false);
            GameManager.game_Manager.mainCamera.SetActive(false);
            GameManager.game_Manager.background_Obj.SetActive(true);
        }

        GameManager.isSettingActive = false;
        // Hiding setting_Obj keeps the sprites and text that were last written; Reset overwrites
        // them on the next Initialization.
        setting_Obj.SetActive(false);
    }

    /// <summary>
    /// Walks the direct children of buttons_Transform and then texts_Transform once each, choosing
    /// a sprite, colour or localized string per child name from GameManager state. Volume checks
    /// use exact float equality against 0, 0.25, 0.5 and 1.0, so only those exact steps are
    /// recognised.
    /// </summary>
    private void SettingUpdate()
    {
        foreach (Transform button_Object in buttons_Transform)
        {
            switch(button_Object.name)
            {
                case "btn_Music":
                    // Any volume other than 0.25, 0.5 or 1.0, including 0, shows the Off sprite.
                    // For example, 0.75 would show Setting_Music_Off while the Music label below
                    // keeps its previous text.
                    if (GameManager.musicVolume == 0.25f)
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Music_1");
                    else if (GameManager.musicVolume == 0.5f)
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Music_2");
                    else if (GameManager.musicVolume ==1.0f)
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Music_3");
                    else
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Music_Off");
                    break;
                case "btn_Effect":
                    // Same mapping as music: 0.25, 0.5 and 1.0 pick sprites 1 to 3, and anything
                    // else picks Setting_Effect_Off.
                    if (GameManager.effectVolume == 0.25f)
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Effect_1");
                    else if (GameManager.effectVolume == 0.5f)
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Effect_2");
                    else if (GameManager.effectVolume == 1.0f)
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Effect_3");
                    else
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Effect_Off");
                    break;
                case "btn_Speed":
                    // GameSpeed 0, 1 and 2 map to slow, normal and fast; any other value leaves
                    // the sprite as it was.
                    if (GameManager.gameSave.GameSpeed == 1)
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Speed_Normal");
                    else if (GameManager.gameSave.GameSpeed == 2)
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Speed_Fast");
                    else if (GameManager.gameSave.GameSpeed == 0)
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Speed_Slow");
                    break;
                case "btn_History":
                    // In Gameplay the history button is dimmed to half grey and its collider is
                    // disabled, so it cannot be pressed; every other scene restores full white and
                    // re-enables the collider.
                    switch (GameManager.currentScene)
                    {
                        case CurrentScene.Gameplay:
                            button_Object.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                            button_Object.GetComponent<BoxCollider>().enabled = false;
                            break;
                        default:
                            button_Object.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                            button_Object.GetComponent<BoxCollider>().enabled = true;
                            break;
                    }
                    break;
                case "btn_Home":
                    // The home button shows the return sprite in Gameplay and the leave sprite
                    // elsewhere; the matching label text is set under the "Leave" case below.
                    switch (GameManager.currentScene)
                    {
                        case CurrentScene.Gameplay:
                            button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Return");
                            break;
                        default:
                            button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Leave");
                            break;
                    }
                    break;
                case "btn_ZH_TW":
                    // Only "EN_US" is tested, so every other language_Type value counts as ZH_TW
                    // being selected. Each language button needs a child named with a trailing
                    // underscore, such as Setting_ZH_TW_; otherwise FindChild returns null and the
                    // call throws.
                    if (GameManager.language_Type == "EN_US")
                    {
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Off");
                        button_Object.FindChild("Setting_ZH_TW_").GetComponent<tk2dSprite>().SetSprite("Setting_ZH_TW_Off");
                    }
                    else
                    {
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_On");
                        button_Object.FindChild("Setting_ZH_TW_").GetComponent<tk2dSprite>().SetSprite("Setting_ZH_TW_On");
                    }

                    break;
                case "btn_EN_US":
                    // Mirrors the ZH_TW case, so exactly one of the two language buttons shows On
                    // for any language_Type.
                    if (GameManager.language_Type == "EN_US")
                    {
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_On");
                        button_Object.FindChild("Setting_EN_US_").GetComponent<tk2dSprite>().SetSprite("Setting_EN_US_On");
                    }
                    else
                    {
                        button_Object.GetComponent<tk2dSprite>().SetSprite("Setting_Off");
                        button_Object.FindChild("Setting_EN_US_").GetComponent<tk2dSprite>().SetSprite("Setting_EN_US_Off");
                    }
                    
                    break;
            };
        }

        foreach (Transform text_Object in texts_Transform)
        {
            switch (text_Object.name)
            {
                case "Music":
                    // Gives the same result as calling TextChange with MusicOff, MusicLow,
                    // MusicMed or MusicHigh; a volume outside those four steps leaves the label
                    // text unchanged.
                    if (GameManager.musicVolume == 0)
                    {
                        text_Object.GetComponent<TextMesh>().text = GameManager.TextString("Setting", "MusicOff", GameManager.language_Type);

                        foreach (Transform sprites in text_Object)
                            sprites.GetComponent<TextMesh>().text = GameManager.TextString("Setting", "MusicOff", GameManager.language_Type);
                    }
                    else if (GameManager.musicVolume == 0.25f)
                    {
                        text_Object.GetComponent<TextMesh>().text = GameManager.TextString("Setting", "MusicLow", GameManager.language_Type);

                        foreach (Transform sprites in text_Object)
                            sprites.GetComponent<TextMesh>().text = GameManager.TextString("Setting", "MusicLow", GameManager.language_Type);
                    }
                    else if (GameManager.musicVolume == 0.5f)
                    {
                        text_Object.GetComponent<TextMesh>().text = GameManager.TextString("Setting", "MusicMed", GameManager.language_Type);

                        foreach (Transform sprites in text_Object)
                            sprites.GetComponent<TextMesh>().text = GameManager.TextString("Setting", "MusicMed", GameManager.language_Type);
                    }
                    else if (GameManager.musicVolume == 1.0f)
                    {
                        text_Object.GetComponent<TextMesh>().text = GameManager.TextString("Setting", "MusicHigh", GameManager.language_Type);

                        foreach (Transform sprites in text_Object)
                            sprites.GetComponent<TextMesh>().text = GameManager.TextString("Setting", "MusicHigh", GameManager.language_Type);
                    }
                    break;
                case "Effect":
                    // The Effect, Speed and Support labels go through TextChange, which writes the
                    // same localized string to the label and to each of its children.
                    if (GameManager.effectVolume == 0)
                        TextChange(text_Object, "EffectOff");
                    else if (GameManager.effectVolume == 0.25f)
                        TextChange(text_Object, "EffectLow");
                    else if (GameManager.effectVolume == 0.5f)
                        TextChange(text_Object, "EffectMed");
                    else if (GameManager.effectVolume == 1.0f)
                        TextChange(text_Object, "EffectHigh");
                    break;
                case "Speed":
                    // Text keys differ from the button sprite names: GameSpeed 1 uses the
                    // "SpeedMed" key while its sprite is Setting_Speed_Normal.
                    if (GameManager.gameSave.GameSpeed == 1)
                        TextChange(text_Object, "SpeedMed");
                    else if (GameManager.gameSave.GameSpeed == 2)
                        TextChange(text_Object, "SpeedFast");
                    else if (GameManager.gameSave.GameSpeed == 0)
                        TextChange(text_Object, "SpeedSlow");
                    break;
                case "History":
                    // The label's own colour follows the button: half grey in Gameplay, white
                    // elsewhere.
                    switch (GameManager.currentScene)
                    {
                        case CurrentScene.Gameplay:
                            text_Object.GetComponent<TextMesh>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                            break;
                        default:
                            text_Object.GetComponent<TextMesh>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                            break;
                    }

                        text_Object.GetComponent<TextMesh>().text = GameManager.TextString("Setting", "History", GameManager.language_Type);
                        // The label's children get half of the RGB cached in Awake while keeping
                        // their own alpha, whatever the scene. For example, a cached (0.8, 0.6,
                        // 0.4) gives (0.4, 0.3, 0.2).
                        foreach (Transform sprites in text_Object)
                        {
                            TextMesh temp_Text = sprites.GetComponent<TextMesh>();
                            temp_Text.color = new Color(historyTextColor.r * 0.5f, historyTextColor.g * 0.5f, historyTextColor.b * 0.5f, sprites.GetComponent<TextMesh>().color.a);
                            sprites.GetComponent<TextMesh>().text = GameManager.TextString("Setting", "History", GameManager.language_Type);
                        }
                    break;
                case "Support":
                    TextChange(text_Object, "Support");
                    break;
                case "Leave":
                    // The localized key depends on the scene: "Menu" in Gameplay and "Leave"
                    // otherwise, matching the Setting_Return and Setting_Leave button sprites.
                    string button_Type = string.Empty;
                    switch (GameManager.currentScene)
                    {
                        case CurrentScene.Gameplay:
                            button_Type = "Menu";
                            break;
                        default:
                            button_Type = "Leave";
                            break;
                    }

                    TextChange(text_Object, button_Type);
                    break;
            }
        }
    }

    /// <summary>
    /// Looks up type in the "Setting" table for the current language and writes the result to
    /// tempParent and to each of its direct children; every one of them must carry a TextMesh.
    /// </summary>
    private void TextChange(Transform tempParent, string type)
    {
        tempParent.GetComponent<TextMesh>().text = GameManager.TextString("Setting", type, GameManager.language_Type);

        foreach (Transform sprites in tempParent)
            sprites.GetComponent<TextMesh>().text = GameManager.TextString("Setting", type, GameManager.language_Type);
    }

    /// <summary>
    /// Recursively moves every descendant of root to layer, but stops at any child named "Texts" or
    /// "Title"; that child and its whole subtree keep their current layer.
    /// </summary>
    private void ChangeLayer(Transform root, int layer)
    {
        foreach(Transform child in root)
        {
            if (child.name != "Texts" && child.name != "Title")
            {
                child.gameObject.layer = layer;
                ChangeLayer(child, layer);
            }
        }
    }

}
