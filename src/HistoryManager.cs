/*
 * Shows the saved game history as a scrolling list. Initialization gives six text materials the
 * default text's font texture, sets the localized title and spawns one pooled row for each entry
 * with a non-zero Date and a DidWin value, newest first, then plays the intro animation.
 * UpdateInformation moves the list anchor toward the public goal, clamped by a bound derived from
 * the history count. Transition returns every row to the "CardSpawner" pool before the outro
 * animation, and Close hides the screen; IsPlaying lets callers wait for either animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class HistoryManager : MonoBehaviour {
    public Transform historyList_Anchor;
    /// <summary>
    /// Target world y of the list anchor; PopulateList resets it to -0.35, and Motion clamps it and
    /// moves the anchor toward it.
    /// </summary>
    public float goal;
    public GameObject history_Obj;
    public Animation history_Anim;
    public tk2dSprite titleSprite;
    public Transform spawnerTransform;

    List<Transform> historyList_Transforms = new List<Transform>();
    /// <summary>
    /// Upper scroll limit, e.g. 10 saved games give (0.13 + 4) * GameManager.scale; it stays 0
    /// below six games.
    /// </summary>
    float maxBoundary;
    /// <summary>
    /// Overscroll allowed past either limit while a finger is down.
    /// </summary>
    float boundaryMargin = 0.5f;

    public Transform resolution_Transform;

    public Material dateMaterial;
    public Material dateChildMaterial;

    public Material timeMaterial;
    public Material timeChildMaterial;

    public Material resultMaterial;
    public Material resultChildMaterial;

    public TextMesh defaultText;

    void Awake(){
        GameManager.SceneResolution (resolution_Transform, false);
    }

    public void Initialization(){
        // Runs before PopulateList so the shared materials that ChangeText assigns already carry
        // the font texture.
        ChangeMat (new Material[6]{dateMaterial, dateChildMaterial,
            timeMaterial, timeChildMaterial,
            resultMaterial, resultChildMaterial});
        LanguageSetting ();
        history_Obj.SetActive (true);
        PopulateList ();
        if (GameManager.gameSave.historyCounts >= 6) {
            maxBoundary = 0.13f + (GameManager.gameSave.historyCounts - 6) * 1;
            maxBoundary *= GameManager.scale;
        }else{
            maxBoundary = 0f;
        }
        history_Anim.Play ("History_In");
    }

    public bool IsPlaying(){
        return history_Anim.isPlaying;
    }

    public void Transition(){
        // Reparenting inside the foreach removes children from the anchor while it is being
        // walked, so the outer while repeats the pass until the anchor is empty.
        while (historyList_Anchor.childCount > 0) {
            foreach (Transform child in historyList_Anchor) {
                child.parent = spawnerTransform;
                PoolManager.Pools ["CardSpawner"].Despawn (child);
            }
        }
        history_Anim.Play ("History_Out");
    }

    public void Close(){
        history_Obj.SetActive (false);
    }

    public void UpdateInformation(){
        Motion (historyList_Anchor);
    }

    /// <summary>
    /// With six or more games, goal is clamped to [-0.5, maxBoundary + 0.5] while touching and
    /// pulled back into [-0.35, maxBoundary] on release. With fewer games, the touch range is
    /// [-0.85, 0.15] and release always resets goal to -0.35.
    /// </summary>
    void Motion(Transform main){
        if (GameManager.gameSave.historyCounts >= 6) {
            maxBoundary = 0.13f + (GameManager.gameSave.historyCounts - 6) * 1;
            maxBoundary *= GameManager.scale;
            goal = Mathf.Clamp (goal, -boundaryMargin,
                 maxBoundary + boundaryMargin);
        } else {
            goal = Mathf.Clamp (goal, -0.35f - boundaryMargin,
                -0.35f + boundaryMargin);
        }

        // Touch input snaps the anchor straight to goal, so dragging has no easing.
        if (Input.touchCount > 0) {
            main.position = new Vector3 (main.position.x, goal, main.position.z);
        } else {
            if ((goal > maxBoundary)
                || (goal > -0.35f) 
                || (goal < -0.35f)) {
                if (GameManager.gameSave.historyCounts >= 6) {
                    if (goal > maxBoundary) {
                        goal = maxBoundary;
                    }
                }else if (goal > -0.35f) {
                    goal = -0.35f;
                }
                if (goal < -0.35f) {
                    goal = -0.35f;
                }
                // Each frame covers Time.deltaTime * 10 of the remaining distance, about a sixth
                // at 60 fps.
                main.position = Vector3.Lerp (main.position, new Vector3(main.position.x, goal, main.position.z), Time.deltaTime * 10f);
            } else {
                main.position = Vector3.Lerp (main.position, new Vector3(main.position.x, goal, main.position.z), Time.deltaTime * 10f);
            }
        }
    }

    void LanguageSetting(){
        // The sprite name is the object's own name with the language type appended.
        titleSprite.SetSprite (titleSprite.name + GameManager.language_Type);
    }

    void PopulateList(){
        // Resets position and goal so a reopened list starts at its top.
        historyList_Anchor.localPosition = Vector3.zero;
        goal = -0.35f;
        historyList_Transforms = new List<Transform> ();
        long date = 0;

        // Normalises every Date to a long so the sort below can parse it; missing or unparseable
        // values become 0 and are skipped when rows are built.
        for (int i = 0; i < GameManager.historyData.Count; i++) {
            if (GameManager.historyData [i] ["Date"] != null) {
                if (!long.TryParse (GameManager.historyData [i] ["Date"].ToString (), out date)) {
                    GameManager.historyData [i] ["Date"] = 0;
                } else {
                    GameManager.historyData [i] ["Date"] = date;
                }
            } else {
                GameManager.historyData [i] ["Date"] = 0;
            }
        }
        int rowNumber = 1;
        // Descending by Date, so the newest entry becomes row 1.
        GameManager.historyData.Sort (delegate (Hashtable a, Hashtable b){
            return long.Parse (b ["Date"].ToString ()).CompareTo (long.Parse (a ["Date"].ToString ()));
        });

        for (int i = 0; i < GameManager.historyData.Count; i++) {
            // Rows need a non-zero Date and a DidWin entry; others take no row and no slot, so
            // rowNumber stays gapless.
            if (long.Parse (GameManager.historyData [i] ["Date"].ToString ()) != 0 && GameManager.historyData [i] ["DidWin"] != null) {
                string sign = string.Empty;
                // Pooled rows may come back with an altered scale, so it is reset to 1.
                Transform row = PoolManager.Pools ["CardSpawner"].Spawn ("History", historyList_Anchor);
                row.localScale = new Vector3 (1f, 1f, 1f);
                // bool.Parse accepts only "true" or "false" text in any case; other values throw.
                if (bool.Parse(GameManager.historyData[i]["DidWin"].ToString())) {
                    row.FindChild ("Win").gameObject.SetActive (true);
                    row.FindChild ("Lost").gameObject.SetActive (false);
                    // Only wins show a "+" before the amount.
                    sign = "+";
                    foreach (Transform child in row.FindChild("Frame")) {
                        child.GetComponent<tk2dClippedSprite> ().SetSprite ("History_Win_Background");
                    }

                } else {
                    row.FindChild ("Win").gameObject.SetActive (false);
                    row.FindChild ("Lost").gameObject.SetActive (true);
                    sign = string.Empty;
                    foreach (Transform child in row.FindChild("Frame")) {
                        child.GetComponent<tk2dClippedSprite> ().SetSprite ("History_Lost_Background");
                    }
                }
                System.DateTime dateTime = GameManager.ReturnTimestamp (long.Parse (GameManager.historyData [i] ["Date"].ToString ()));

                long result = GameManager.LoadLong (GameManager.historyData [i] ["Result"], 0L);
                string resultText = GameManager.CurrencyType (result);

                ChangeText (row.FindChild ("Texts").FindChild ("Date"), dateTime.ToShortDateString (), dateMaterial, dateChildMaterial);
                ChangeText (row.FindChild ("Texts").FindChild ("Time"), dateTime.ToLongTimeString (), timeMaterial, timeChildMaterial);
                ChangeText (row.FindChild ("Texts").FindChild ("Score"), sign + resultText, resultMaterial, resultChildMaterial);

                // Rows sit 1 unit apart from y 2.2, e.g. row 1 at 2.2 and row 4 at -0.8.
                row.localPosition = new Vector3 (0.07f, 2.2f - (rowNumber - 1) * 1f, 0f);
                // Names rows 1, 2, 3 in display order.
                row.name = rowNumber.ToString ();
                historyList_Transforms.Add (row);
                rowNumber++;
            }
        }
    }

    /// <summary>
    /// The materials are shared by every row, so each call overwrites their colour with this
    /// TextMesh's colour. Every child TextMesh gets the same text and the second material.
    /// </summary>
    void ChangeText(Transform root, string text, Material mat_1, Material mat_2){
        mat_1.color = root.GetComponent<TextMesh> ().color;
        root.GetComponent<TextMesh> ().text = text;
        root.GetComponent<MeshRenderer> ().sharedMaterial = mat_1;

        foreach (Transform child in root) {
            mat_2.color = child.GetComponent<TextMesh> ().color;
            child.GetComponent<TextMesh> ().text = text;
            child.GetComponent<MeshRenderer> ().sharedMaterial = mat_2;
        }
    }

    /// <summary>
    /// Copies the default text's font texture onto each material so text drawn with them uses that
    /// font atlas.
    /// </summary>
    void ChangeMat(Material[] mats){
        for (int i = 0; i < mats.Length; i++) {
            mats [i].mainTexture = defaultText.GetComponent<MeshRenderer> ().sharedMaterial.mainTexture;
        }
    }
}
