/*
 * Implements the dialogue font with pooled TextMesh copies of textFontPrefab, one per drawn clip,
 * parented under the dialogue object. Sizes come from the prefab font's glyph data scaled by
 * characterSize/10. Each draw pass deactivates the used meshes and hands them out again in call
 * order.
 */
using UnityEngine;
using System.Collections;

// Normal font with draw call, normally recommend to add a realtime font prefab
public class GDialogueDynamicFont : GDialogue.Font {
	//---------------------------------------------
	// Public variable
	//---------------------------------------------
	public	TextMesh	textFontPrefab;
		
	//---------------------------------------------
	// Private variable
	//---------------------------------------------
	private	GameObject	dialogueObj;
	
	/// <summary>
	/// Active meshes are always a prefix of the pool, because getTextFont activates from the start
	/// and resetPool deactivates from the start; both loops stop at the first inactive one.
	/// </summary>
	private	ArrayList	textFontPool;
	private	int			usingFontIndex;
	
	//---------------------------------------------
	// Public function
	//---------------------------------------------
	public override void initFont (GameObject dialogueObject) {
		dialogueObj = dialogueObject;
	}
	
	public override void prepareText (string text) {
		if (textFontPrefab != null) {
			textFontPrefab.text = text;
		}
	}
	
	/// <summary>
	/// Sums glyph widths scaled by characterSize/10; widths 20 and 30 with characterSize 1 give 5.
	/// </summary>
	public override float getStringWidth(string text) {
		if (textFontPrefab == null) {
			return 0.0f;
		}
		
		float textWidth = 0.0f;
		CharacterInfo characterInfo;
		for (int i=0; i<text.Length; i++) {
			textFontPrefab.font.GetCharacterInfo(text[i], out characterInfo, textFontPrefab.fontSize, textFontPrefab.fontStyle);
			textWidth += characterInfo.width * textFontPrefab.characterSize/10.0f;
		}
		
		return textWidth;
	}
	
	public override float getStringHeight(string text) {
		if (textFontPrefab == null) {
			return 0.0f;
		}
		
		// An empty line is measured as "0" so it still takes a glyph's height instead of zero.
		if (text == string.Empty) {
			text = "0";
		}
		
		float textHeight = 0.0f;
		CharacterInfo characterInfo;
		for (int i=0; i<text.Length; i++) {
			textFontPrefab.font.GetCharacterInfo(text[i], out characterInfo, textFontPrefab.fontSize, textFontPrefab.fontStyle);
			// Height is the tallest glyph's vertical extent, not a sum.
			textHeight = Mathf.Max(textHeight, Mathf.Abs(characterInfo.vert.height)*textFontPrefab.characterSize/10.0f);
		}
		
		return textHeight;
	}
	
	/// <summary>
	/// Changes only meshes already shown; later draws get the alpha through the color GDialogue
	/// passes.
	/// </summary>
	public override void setDrawTextOpacity(float alpha) {
		if (textFontPool == null) {
			return;
		}
		
		for (int i = 0; i < textFontPool.Count; i++) {
			TextMesh textMesh = (TextMesh)textFontPool[i];
			
			if (textMesh.gameObject.activeSelf) {
				Color textColor = textMesh.color;
				textColor.a = alpha;
				textMesh.color = textColor;
			} else {
				break;
			}
		}
	}
	
	/// <summary>
	/// Ensures one mesh per line up front; getTextFont adds more when lines hold several clips.
	/// </summary>
	public override void beginDrawText(int totalLineCount) {
		if (textFontPrefab == null) {
			return;
		}
		
		extendPool(totalLineCount);
		resetPool();
	}
	
	public override void updateDrawText(int lineIndex, string text, float x, float y, Color textColor) {
		if (textFontPrefab == null) {
			return;
		}

		// Meshes are taken in call order; lineIndex is not used.
		TextMesh textFont = getTextFont();
		textFont.gameObject.SetActive(true);
		textFont.text = text;
		textFont.color = textColor;
		textFont.transform.localPosition = new Vector3(x, y, 0);
	}
	
	public override void endDrawText() {
		
	}
	
	//---------------------------------------------
	// Private function
	//---------------------------------------------
	private TextMesh createFont() {
		// Needs initFont to have run, since the parent comes from it; identity local transform
		// puts draw positions in the dialogue's local space, and the copy starts empty and
		// inactive.
		GameObject aFont = Instantiate(textFontPrefab.gameObject) as GameObject;
		aFont.transform.parent = dialogueObj.transform;
		aFont.transform.localPosition = Vector3.zero;
		aFont.transform.localEulerAngles = Vector3.zero;
		aFont.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		TextMesh textFont = aFont.GetComponent<TextMesh>();
		textFont.text = string.Empty;
		
		aFont.SetActive(false);
		
		return textFont;
	}
	
	private TextMesh getTextFont() {
		if (textFontPool == null) {
			textFontPool = new ArrayList();
		}
		
		if (usingFontIndex >= textFontPool.Count) {
			textFontPool.Add(createFont());
		}
		
		TextMesh textFont = (TextMesh)textFontPool[usingFontIndex];
		usingFontIndex++;
		return textFont;
	}
	
	private void extendPool(int size) {
		if (textFontPool == null) {
			textFontPool = new ArrayList();
		}
		
		if (size <= textFontPool.Count) {
			return;
		}
		
		for (int i=size-textFontPool.Count; i>0; i--) {
			textFontPool.Add(createFont());
		}
	}
	
	private void resetPool() {
		usingFontIndex = 0;
		
		for (int i=0; i<textFontPool.Count; i++) {
			TextMesh textMesh = (TextMesh)textFontPool[i];
			
			if (textMesh.gameObject.activeSelf) {
				textMesh.text = string.Empty;
				textMesh.gameObject.SetActive(false);
			} else {
				break;
			}
		}
	}
}
