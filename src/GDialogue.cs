/*
 * Lays out and draws a block of dialogue text inside a rectangle through a pluggable Font. Setting
 * text splits it at breakTag, turns keyword header/footer pairs into colored clips, and wraps each
 * piece to dialogueSize.x. The wrapped lines are kept in editTexts. updateText then positions
 * every clip from the align, adjust and anchor settings, and passes them to the font between
 * beginDrawText and endDrawText. With useTyping on, Update reveals one character at a time and
 * messages typeEndListener after the last line.
 */
using UnityEngine;
using System.Collections;
using System.Text;

/// <summary>
/// Dialogue component, draw all texts detaily.
/// </summary>
public class GDialogue : MonoBehaviour {
	//---------------------------------------------
	// Public variable
	//---------------------------------------------
	public enum Anchor
	{
		/// <summary>
		/// Names the point of the dialogue box that sits at dialogueCenter; getAnchorOffset turns
		/// it into a shift, e.g. TopLeft puts the box's top-left corner there.
		/// </summary>
		TopLeft, TopCenter, TopRight,
		MidLeft, MidCenter, MidRight,
		BotLeft, BotCenter, BotRight
	}
	
	/// <summary>
	/// Vertical placement of the whole block: Top starts at the box's top edge, Middle centers the
	/// summed line heights on dialogueCenter.y, Bottom ends the block on the bottom edge.
	/// </summary>
	public enum Align
	{
		Top, Middle, Bottom
	}
	
	/// <summary>
	/// Horizontal placement of each line on its own: against the left edge, centered on
	/// dialogueCenter.x, or against the right edge.
	/// </summary>
	public enum Adjust
	{
		Left, Center, Right
	}
	
	//---------------------------------------------
	// Public variable
	//---------------------------------------------
	public abstract class Font : MonoBehaviour {
		/// <summary>
		/// Order used by GDialogue: initFont once with the owning object, then prepareText with the
		/// whole text before measuring. Each redraw is beginDrawText with the line count, one
		/// updateDrawText per visible clip in reading order, then endDrawText.
		/// </summary>
		public abstract void	initFont(GameObject dialogueObject);
		public abstract void	prepareText(string text);
		/// <summary>
		/// Widths are in the units of dialogueSize, since wrapping compares them with
		/// dialogueSize.x and layout adds them to x positions.
		/// </summary>
		public abstract float	getStringWidth(string text);
		public abstract float	getStringHeight(string text);
		public abstract void	setDrawTextOpacity(float alpha);
		
		public abstract void	beginDrawText(int totalLineCount);
		/// <summary>
		/// x and y already include alignment and anchor shifts, and the color's alpha is already
		/// the dialogue opacity.
		/// </summary>
		public abstract void	updateDrawText(int lineIndex, string text, float x, float y, Color textColor);
		public abstract void	endDrawText();
	}
	
	[System.Serializable]
	public class KeyWordDefine {
		/// <summary>
		/// Text between tagHeader and the next matching tagFooter is drawn in keyWordColor with
		/// both tags removed; a header with no footer after it stays as plain text.
		/// </summary>
		public string	tagHeader;
		public string	tagFooter;
		public Color	keyWordColor;
	}
	
	/// <summary>
	/// One line, or before wrapping one breakTag segment, held as consecutive clips where texts[j]
	/// is drawn in textColors[j] and textLength is the total character count.
	/// </summary>
	private class EditLineText
	{
		// Reserved text
		public string[]	texts;
		public int			textLength;
		public Color[]		textColors;
		
		// Temp variable
		private ArrayList	clipTextTemp;
		private ArrayList	clipColorTemp;
		
		/// <summary>
		/// Buffers a clip until apply; an empty string still counts as a clip.
		/// </summary>
		public void append(string clipText, Color clipColor)
		{
			if (clipTextTemp == null) {
				clipTextTemp = new ArrayList();
				clipColorTemp = new ArrayList();
			}
			
			clipTextTemp.Add(clipText);
			clipColorTemp.Add(clipColor);
		}
		
		/// <summary>
		/// Moves the buffered clips into the arrays and drops the buffers, so a later append starts
		/// a fresh set. With nothing appended, the arrays are empty and textLength is 0.
		/// </summary>
		public void apply()
		{
			if (clipTextTemp == null) {
				texts = new string[0];
				textLength = 0;
				textColors = new Color[0];
				return;
			}
			
			texts = new string[clipTextTemp.Count];
			textColors = new Color[clipColorTemp.Count];
			textLength = 0;
			for (int i=0; i<texts.Length; i++) {
				texts[i] = (string)clipTextTemp[i];
				textLength += texts[i].Length;
				textColors[i] = (Color)clipColorTemp[i];
			}
			
			clipTextTemp.Clear();
			clipTextTemp = null;
			
			clipColorTemp.Clear();
			clipColorTemp = null;
		}
		
		public string getString()
		{
			if (texts == null) {
				return null;
			}
			
			string stringBuilder = string.Empty;
			for (int i=0; i<texts.Length; i++) {
				stringBuilder += texts[i];
			}
			return stringBuilder;
		}
		
		/// <summary>
		/// Finds the clip holding character textIndex of the joined text, or -1 past the end; clips
		/// "AB","CDE" give 0 for index 1 and 1 for index 3.
		/// </summary>
		public int findClip(int textIndex)
		{
			if (texts == null) {
				return -1;
			}
			
			int counter = 0;
			for (int i=0; i<texts.Length; i++) {
				counter += texts[i].Length;
				if (textIndex < counter) {
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Splits the clip holding textIndex at that character: front returns the clip's start
		/// through textIndex inclusive, otherwise the rest after it. With clips "AB","CDE" and
		/// index 3 the clip starts at 2, so front gives "CD" and back gives "E".
		/// </summary>
		public string findClipText(int textIndex, bool front)
		{
			if (texts == null) {
				return null;
			}
			
			int counter = 0;
			int preText = 0;
			for (int i=0; i<texts.Length; i++) {
				counter += texts[i].Length;
				if (textIndex < counter) {
					if (front) {
						// This index
						return texts[i].Substring(0, (textIndex-preText+1));
					} else {
						// Next index
						return texts[i].Substring(textIndex-preText+1, counter-textIndex-1);
					}
				}
				preText = counter;
			}
			return null;
		}
	}
	
	//---------------------------------------------
	// Public variable
	//---------------------------------------------
	public	Font			dialogueFont;
	/// <summary>
	/// When set, Start lays out contentText without a call to setDialogueText.
	/// </summary>
	public	bool			autoSetContentText = false;
	public	string			contentText;
	
	public	Anchor			dialogueAnchor = Anchor.MidCenter;
	/// <summary>
	/// Box center in the object's local space; all text positions are computed around it.
	/// </summary>
	public	Vector2			dialogueCenter = Vector2.zero;
	/// <summary>
	/// Width is the wrap width; height matters only for Top and Bottom alignment, the anchor offset
	/// and the gizmo.
	/// </summary>
	public	Vector2			dialogueSize;
	
	public	Adjust			dialogueAdjust = Adjust.Left;
	public	Align			dialogueAlign = Align.Top;
	/// <summary>
	/// Extra vertical gap added after each line's measured height.
	/// </summary>
	public	float			lineSpacing;
	
	public	string			breakTag = "[/br]";
	public	KeyWordDefine[] keyWordDefines;
	public	Color			defaultTextColor = Color.black;
	
	public	bool			useTyping = false;
	/// <summary>
	/// Seconds per revealed character.
	/// </summary>
	public	float			typeTimePerWord = 0.033f;
	public	GameObject		typeEndListener;
	/// <summary>
	/// Method name sent to typeEndListener when typing passes the last line; a missing receiver is
	/// ignored.
	/// </summary>
	public	string			typeEndCallback;
	
	//---------------------------------------------
	// Private variable
	//---------------------------------------------
	private	float				textAlpha = 1.0f;
	
	/// <summary>
	/// Wrapped lines in display order; null until text has been set with a font present.
	/// </summary>
	private	EditLineText[]		editTexts;
	/// <summary>
	/// A typingTextIndex of k shows k+1 characters of line typingLineIndex; typingLineIndex equal
	/// to the line count means typing is finished.
	/// </summary>
	private	int					typingTextIndex = 0;
	private	int					typingLineIndex = 0;
	private	float				typingTimeCout = 0.0f;
	
	// Init flags
	private bool	isInitFont = false;
	
	// Temp variable
	private static int[]			intTemp = new int[2];
	
	//---------------------------------------------
	// Unity function
	//---------------------------------------------
	void Start () {
		if (dialogueFont != null && !isInitFont) {
			setDialogueFont(dialogueFont);
		}
		
		if (autoSetContentText) {
			setDialogueText(contentText);
		}
	}
	
	/// <summary>
	/// Set dialogue font only.
	/// </summary>
	public void setDialogueFont(GDialogue.Font font)
	{
		if (font == null) {
			return;
		}
		dialogueFont = font;
		
		// Init
		dialogueFont.initFont (gameObject);
		// Keeps Start and setDialogueText from calling initFont a second time.
		isInitFont = true;
	}
	
	/// <summary>
	/// Set dialogue text.
	/// </summary>
	public void setDialogueText(string text)
	{
		if (dialogueFont != null && !isInitFont) {
			setDialogueFont (dialogueFont);
		}
		
		if (dialogueFont != null) {
			// The font sees the whole raw text, tags included, before any measuring.
			dialogueFont.prepareText (text);
		}
		
		// breakText rebuilds the lines, and refresh restarts typing from the first character and
		// redraws.
		breakText(text);
		refresh();
	}

	/// <summary>
	/// Stores the alpha used by every later draw and lets the font apply it to text already shown.
	/// </summary>
	public void setDialogueOpacity (float alpha) {
		textAlpha = alpha;

		if (dialogueFont)
			dialogueFont.setDrawTextOpacity(textAlpha);
	}

	/// <summary>
	/// Refresh dialogue, and restart type write (if set)
	/// </summary>
	public void refresh()
	{
		// Resets typing to the first character; with useTyping off the indices are ignored and all
		// text is drawn.
		typingTextIndex = 0;
		typingLineIndex = 0;
		typingTimeCout = 0.0f;
		updateText();
	}
	
	/// <summary>
	/// Is type writing.
	/// </summary>
	public bool isTypeWriting()
	{
		// False once typingLineIndex reaches the line count, and always false with typing off or
		// no text set.
		return (useTyping && editTexts != null && typingLineIndex < editTexts.Length);
	}
	
	/// <summary>
	/// Ends the type write.
	/// </summary>
	public void endTypeWriting()
	{
		// Jumps to the finished state and draws all lines; unlike the end reached in Update, no
		// typeEndCallback message is sent.
		if (useTyping && editTexts != null) {
			typingTextIndex = 0;
			typingLineIndex = editTexts.Length;
			updateText();
		}
	}
	
	/// <summary>
	/// Gets the line count.
	/// </summary>
	public int getLineCount()
	{
		return editTexts == null ? 0 : editTexts.Length;
	}
	
	//---------------------------------------------
	// Unity function
	//---------------------------------------------
	void Update () {
		if (dialogueFont == null || editTexts == null) {
			return;
		}
		
		float deltaTime = Time.deltaTime;
		if (useTyping) {
			typingTimeCout += deltaTime;
			if (typingTimeCout >= typeTimePerWord) {
				// The counter goes back to zero rather than keeping the excess, so at most one
				// character appears per frame.
				typingTimeCout = 0.0f;
				if (typingLineIndex < editTexts.Length) {
					typingTextIndex++;
					// Reaching textLength moves to the next line's first character. A 3-character
					// line shows 1, 2 and 3 characters at indices 0, 1 and 2, and index 3 moves
					// on; an empty line is passed after one step.
					if (typingTextIndex >= editTexts[typingLineIndex].textLength) {
						typingTextIndex = 0;
						typingLineIndex++;
						if (typingLineIndex >= editTexts.Length) {
							typingLineIndex = editTexts.Length;
							
							// End type typing
							if (typeEndListener != null) {
								typeEndListener.SendMessage(typeEndCallback, SendMessageOptions.DontRequireReceiver);
							}
						}
					}
					
					// No redraw at the end: the previous draw already showed the final line whole.
					if (typingLineIndex < editTexts.Length) {
						updateText();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Redraws from scratch: the font is reset by beginDrawText and every visible clip is sent
	/// again.
	/// </summary>
	private void updateText()
	{
		if (dialogueFont == null || editTexts == null) {
			return;
		}
		
		dialogueFont.beginDrawText(editTexts.Length);
		float textPosOffset = 0.0f;
		Color textColor;
		
		// Translation
		float centerOffset = 0.0f;
		// centerOffset is the y of the first line; each later line sits lower by the previous
		// heights plus lineSpacing. Two lines of height 1 with spacing 0.5 make a block 2.5 tall,
		// so Middle with dialogueCenter.y 0 starts at 1.25 and the second line at -0.25.
		switch (dialogueAlign) {
			case Align.Top:
				centerOffset = dialogueCenter.y + dialogueSize.y*0.5f;
				break;
			case Align.Middle:
				float textSize = 0.0f;
				for (int i=0; i<editTexts.Length; i++) {
					if (i == (editTexts.Length-1)) {
						textSize += dialogueFont.getStringHeight(editTexts[i].getString());
					} else {
						textSize += dialogueFont.getStringHeight(editTexts[i].getString()) + lineSpacing;
					}
				}
				centerOffset = dialogueCenter.y + textSize*0.5f;
				break;
			case Align.Bottom:
				float textSize1 = 0.0f;
				for (int i=0; i<editTexts.Length; i++) {
					if (i == (editTexts.Length-1)) {
						textSize1 += dialogueFont.getStringHeight(editTexts[i].getString());
					} else {
						textSize1 += dialogueFont.getStringHeight(editTexts[i].getString()) + lineSpacing;
					}
				}
				
				// Starts the block its full height above the bottom edge so it ends there.
				centerOffset = dialogueCenter.y - dialogueSize.y*0.5f + textSize1;
				break;
		}
		
		// Subtracting this from every position puts the chosen anchor point of the box at
		// dialogueCenter.
		Vector2 anchorOffset = getAnchorOffset();
		if (useTyping) {
			// Lines before typingLineIndex are drawn whole, the current one partly, later ones not
			// at all; i reaches the line count after endTypeWriting, which the check skips.
			for (int i=0; i<=typingLineIndex; i++) {
				if (i >= editTexts.Length) {
					continue;
				}
				
				string lineString = editTexts[i].getString();
				
				// Full line width is used while typing too, so centered and right-adjusted lines
				// don't move as characters appear.
				float lineWidth = dialogueFont.getStringWidth(lineString);
				float lineStart = 0.0f;
				switch (dialogueAdjust) {
					case Adjust.Left:
						lineStart = dialogueCenter.x - dialogueSize.x*0.5f;
						break;
					case Adjust.Center:
						lineStart = dialogueCenter.x - lineWidth*0.5f;
						break;
					case Adjust.Right:
						lineStart = dialogueCenter.x + dialogueSize.x*0.5f - lineWidth;
						break;
				}
				
				lineWidth = 0.0f;
				// On the typing line only clips before the one holding typingTextIndex are drawn
				// whole; findClip gives -1 on an empty line, which skips this loop and the partial
				// clip.
				int drawUntilIndex = (i == typingLineIndex) ? editTexts[i].findClip(typingTextIndex) : editTexts[i].texts.Length;
				for (int j=0; j<drawUntilIndex; j++) {
					textColor = editTexts[i].textColors[j];
					textColor.a = textAlpha;
					dialogueFont.updateDrawText(i, editTexts[i].texts[j], lineStart+lineWidth - anchorOffset.x, centerOffset-textPosOffset - anchorOffset.y, textColor);
					lineWidth += dialogueFont.getStringWidth(editTexts[i].texts[j]);
				}
				
				// Draws the revealed start of the current clip, through typingTextIndex.
				if (i == typingLineIndex && drawUntilIndex >= 0) {
					textColor = editTexts[i].textColors[drawUntilIndex];
					textColor.a = textAlpha;
					dialogueFont.updateDrawText(i, editTexts[i].findClipText(typingTextIndex, true), lineStart+lineWidth - anchorOffset.x, centerOffset-textPosOffset - anchorOffset.y, textColor);
				}
				
				// The full line's height keeps later lines in place while typing.
				textPosOffset += dialogueFont.getStringHeight(lineString) + lineSpacing;
			}
		} else {
			for (int i=0; i<editTexts.Length; i++) {
				string lineString = editTexts[i].getString();
				
				float lineWidth = dialogueFont.getStringWidth(lineString);
				float lineStart = 0.0f;
				switch (dialogueAdjust) {
					case Adjust.Left:
						lineStart = dialogueCenter.x - dialogueSize.x*0.5f;
						break;
					case Adjust.Center:
						lineStart = dialogueCenter.x - lineWidth*0.5f;
						break;
					case Adjust.Right:
						lineStart = dialogueCenter.x + dialogueSize.x*0.5f - lineWidth;
						break;
				}
				
				lineWidth = 0.0f;
				for (int j=0; j<editTexts[i].texts.Length; j++) {
					textColor = editTexts[i].textColors[j];
					textColor.a = textAlpha;
					dialogueFont.updateDrawText(i, editTexts[i].texts[j], lineStart+lineWidth - anchorOffset.x, centerOffset-textPosOffset - anchorOffset.y, textColor);
					lineWidth += dialogueFont.getStringWidth(editTexts[i].texts[j]);
				}
				
				textPosOffset += dialogueFont.getStringHeight(lineString) + lineSpacing;
			}
		}
		
		dialogueFont.endDrawText();
	}
	
	/// <summary>
	/// Offset from box center to the anchor point; TopLeft on a 4x2 box gives (-2, 1), so
	/// subtracting it moves text 2 right and 1 down.
	/// </summary>
	private Vector2 getAnchorOffset()
	{
		switch (dialogueAnchor) {
			case Anchor.TopLeft:
				return new Vector2(-dialogueSize.x*0.5f, dialogueSize.y*0.5f);
			case Anchor.TopCenter:
				return new Vector2(dialogueSize.x*0.0f, dialogueSize.y*0.5f);
			case Anchor.TopRight:
				return new Vector2(dialogueSize.x*0.5f, dialogueSize.y*0.5f);
			case Anchor.MidLeft:
				return new Vector2(-dialogueSize.x*0.5f, dialogueSize.y*0.0f);
			case Anchor.MidCenter:
				return new Vector2(dialogueSize.x*0.0f, dialogueSize.y*0.0f);
			case Anchor.MidRight:
				return new Vector2(dialogueSize.x*0.5f, dialogueSize.y*0.0f);
			case Anchor.BotLeft:
				return new Vector2(-dialogueSize.x*0.5f, -dialogueSize.y*0.5f);
			case Anchor.BotCenter:
				return new Vector2(dialogueSize.x*0.0f, -dialogueSize.y*0.5f);
			case Anchor.BotRight:
				return new Vector2(dialogueSize.x*0.5f, -dialogueSize.y*0.5f);
			default:
				return Vector2.zero;
		}
	}
	
	void OnDrawGizmosSelected()
	{
		// Show dialogue region
		Gizmos.color = Color.blue;
		
		// Draws the layout box centered at dialogueCenter minus the anchor offset, scaled by the
		// object's world scale, with corners along its right and up axes.
		Vector2 fixCenter = dialogueCenter - getAnchorOffset();
		fixCenter = new Vector2(fixCenter.x*transform.lossyScale.x, fixCenter.y*transform.lossyScale.y);
		Vector2 fixSize = new Vector2(dialogueSize.x*transform.lossyScale.x, dialogueSize.y*transform.lossyScale.y);
		
		Vector3 center = transform.position + new Vector3(fixCenter.x, fixCenter.y, 0.0f);
		Vector3 p1 = center - transform.right*fixSize.x*0.5f + transform.up*fixSize.y*0.5f;
		Vector3 p2 = center + transform.right*fixSize.x*0.5f + transform.up*fixSize.y*0.5f;
		Vector3 p3 = center + transform.right*fixSize.x*0.5f - transform.up*fixSize.y*0.5f;
		Vector3 p4 = center - transform.right*fixSize.x*0.5f - transform.up*fixSize.y*0.5f;
		
		Gizmos.DrawLine(p1, p2);
		Gizmos.DrawLine(p2, p3);
		Gizmos.DrawLine(p3, p4);
		Gizmos.DrawLine(p4, p1);
	}
	
	//---------------------------------------------
	// Private function
	//---------------------------------------------
	private void breakText(string dialogueText)
	{
		if (dialogueFont == null || dialogueText == null) {
			return;
		}
		
		// Literaly text, split by tag, we assume this is a common language
		string[] spiltText = splitString(breakTag, dialogueText);
		
		// Check width (parse keyword in this function)
		ArrayList lineTexts = new ArrayList();
		// Each breakTag segment starts a new line; colors are resolved before wrapping, so a wrap
		// point may fall inside a clip.
		for (int i=0; i<spiltText.Length; i++)  {
			EditLineText editText = parseKeyWord(spiltText[i]);
			EditLineText[] lines = breakTextByWidth(editText);
			
			for (int j=0; j<lines.Length; j++) {
				lineTexts.Add(lines[j]);
			}
		}
		
		// Update to list
		editTexts = new EditLineText[lineTexts.Count];
		for (int i=0; i<editTexts.Length; i++) {
			editTexts[i] = (EditLineText)lineTexts[i];
		}
	}
	
	/// <summary>
	/// Wraps one colored segment to dialogueSize.x. The first pass collects into lineText2Add the
	/// index of the last character of every line but the final one. The second pass cuts the clips
	/// at those indices, splitting a clip across lines when a break falls inside it and keeping its
	/// color on both parts.
	/// </summary>
	private EditLineText[] breakTextByWidth(EditLineText lineText)
	{
		string stringText = lineText.getString();
		
		StringBuilder vocabulary = new StringBuilder();
		ArrayList lineText2Add = new ArrayList();
		
		int indexBefore = 0;
		float vocabularyWidth = 0.0f;
		int lastCharIndex = stringText.Length-1;
		// With 1-unit characters, width 5 and "ab cd ef", "ab" and its space fit (3). At index 5,
		// "cd" fits but its space would make 6, so index 2 is recorded and "cd " starts the next
		// line. At the last index "e" and "f" bring it to 5. Result: "ab " and "cd ef".
		for (int i=0; i<=lastCharIndex; i++) {
			char letter = stringText[i];
			// At a break point, the text since the last break point is measured apart from the
			// break character itself; at the last index the final character takes that role. A
			// single word wider than the box is never split.
			if ((i == lastCharIndex) ||		// Last index of the string (add all remaining string)
				(letter >= 256) ||			// East Asia range (base on an UNICODE manual)
				(letter == ' ') ||
				(letter == '-') ||
				(letter == ',') ||
				(letter == '.') ||
				(letter == '?') ||
				(letter == '!') ||
				(letter == ':') ||
				(letter == ';')) {
				
				string clipVocabulary = stringText.Substring(indexBefore, i-indexBefore);
				float vocabularyClipWidth = dialogueFont.getStringWidth(clipVocabulary);
				
				string letterVocabulary = letter.ToString();
				float vocabularyLetterWidth = dialogueFont.getStringWidth(letterVocabulary);
				
				// vocabularyWidth is the current line's width. If the word alone overflows, the
				// line ends before the word and the word plus letter start the next; at
				// indexBefore 0 there is nothing earlier to end.
				if ((vocabularyWidth+vocabularyClipWidth) > dialogueSize.x) {
					if (indexBefore > 0) lineText2Add.Add(indexBefore-1);		// Add new line (e.g. "I LOVE*U" adding "*" to a new line)
					
					vocabulary.Remove(0, vocabulary.Length);
					vocabularyWidth = vocabularyClipWidth+vocabularyLetterWidth;
					vocabulary.Append(clipVocabulary+letterVocabulary);					
				} else {
					// The word fits but its trailing letter doesn't: a character of code 256 or
					// more moves alone to the next line, while ASCII punctuation or space takes
					// the word with it.
					if ((vocabularyWidth+vocabularyClipWidth+vocabularyLetterWidth) > dialogueSize.x) {
						if (letter >= 256) {
							vocabularyWidth += vocabularyClipWidth;
							vocabulary.Append(clipVocabulary);
							
							// i-1 is the word's last character, so the line ends just before
							// letter.
							lineText2Add.Add(i-1);		// Add new line (e.g. "GDIALOGU*E" adding "E" to a new line)
							
							vocabulary.Remove(0, vocabulary.Length);
							vocabularyWidth = vocabularyLetterWidth;
							vocabulary.Append(letterVocabulary);
						} else {
							if (indexBefore > 0) lineText2Add.Add(indexBefore-1);		// Add new line (e.g. "ILO*VE." adding "*" to a new line)
							
							vocabulary.Remove(0, vocabulary.Length);
							vocabularyWidth = vocabularyClipWidth+vocabularyLetterWidth;
							vocabulary.Append(clipVocabulary+letterVocabulary);
						}
					} else {
						// Combine to current line
						vocabularyWidth += vocabularyClipWidth+vocabularyLetterWidth;
						vocabulary.Append(clipVocabulary+letterVocabulary);
					}
				}
				
				indexBefore = i+1;
			}
		}
		
		vocabulary.Remove(0, vocabulary.Length);
		
		// Handle cross clip
		EditLineText[] returnEditTexts = new EditLineText[lineText2Add.Count+1];
		for (int i=0; i<returnEditTexts.Length; i++) {
			returnEditTexts[i] = new EditLineText();
		}
		
		// textIndexBegin is the first clip not yet used whole; clipIndexBefore is the previous
		// break's clip, -1 before the first break.
		int textIndexBegin = 0;
		int clipIndexBefore = -1;
		for (int i=0; i<lineText2Add.Count; i++) {
			int textIndexEnd = (int)lineText2Add[i];
			int clipIndex = lineText.findClip(textIndexEnd);
			
			// Both breaks are in one clip, so the line is the characters after the previous break
			// through this one; breaks 2 and 7 give Substring(3, 5).
			if (clipIndex == clipIndexBefore) {
				// Cross one clip
				int textIndexBegin_ = (int)lineText2Add[i-1];
				returnEditTexts[i].append(stringText.Substring(textIndexBegin_+1, textIndexEnd-textIndexBegin_), lineText.textColors[clipIndex]);
			} else {
				// Cross multiple clips
				if (clipIndexBefore != -1) {
					// Last cross clip
					returnEditTexts[i].append(lineText.findClipText((int)lineText2Add[i-1], false), lineText.textColors[clipIndexBefore]);
				}

				// Between the tail of the previous break's clip and the head of this one come all
				// clips strictly in between.
				for (int j=textIndexBegin; j<clipIndex; j++) {
					returnEditTexts[i].append(lineText.texts[j], lineText.textColors[j]);
				}
				
				// Current cross clip
				returnEditTexts[i].append(lineText.findClipText((int)lineText2Add[i], true), lineText.textColors[clipIndex]);
			}
			
			textIndexBegin = clipIndex+1;
			clipIndexBefore = clipIndex;
		}
		
		int lastClipIndex = lineText.texts.Length-1;
		// The last line takes the rest of the final break's clip and every later clip; with no
		// breaks, all clips go unchanged to one line.
		if (lineText2Add.Count > 0) {
			int lastBreakClipIndex = lineText.findClip((int)lineText2Add[(lineText2Add.Count-1)]);
			returnEditTexts[returnEditTexts.Length-1].append(lineText.findClipText((int)lineText2Add[(lineText2Add.Count-1)], false), lineText.textColors[lastBreakClipIndex]);
			for (int i=(lastBreakClipIndex+1); i<=lastClipIndex; i++) {
				returnEditTexts[returnEditTexts.Length-1].append(lineText.texts[i], lineText.textColors[i]);
			}
		} else {
			// Only add last clip
			for (int i=textIndexBegin; i<=lastClipIndex; i++) {
				returnEditTexts[returnEditTexts.Length-1].append(lineText.texts[i], lineText.textColors[i]);
			}
		}
		
		for (int i=0; i<returnEditTexts.Length; i++) {
			returnEditTexts[i].apply();
		}
		
		return returnEditTexts;
	}
	
	/// <summary>
	/// Cuts body at each tag, dropping the tags; empty pieces before or between tags are kept but
	/// an empty remainder is not, so "[/br]a[/br]" gives "" and "a".
	/// </summary>
	private string[] splitString(string tag, string body)
	{
		ArrayList arrayList = new ArrayList();
		for (int tagPos=body.IndexOf(tag); tagPos!=-1; tagPos=body.IndexOf(tag))  {
			string clipString = body.Substring(0, tagPos);
			arrayList.Add(clipString);
			
			tagPos += tag.Length;
			body = body.Substring(tagPos, body.Length-tagPos);
		}
		
		if (body != string.Empty) {
			arrayList.Add(body);
		}
		
		string[] returnString = new string[arrayList.Count];
		for (int i=0; i<returnString.Length; i++) {
			returnString[i] = (string)arrayList[i];
		}
		return returnString;
	}
	
	/// <summary>
	/// Turns one segment into clips: plain text in defaultTextColor and keyword text in its
	/// define's color. With header "&lt;r&gt;" and footer "&lt;/r&gt;", "a&lt;r&gt;b&lt;/r&gt;c"
	/// gives "a", "b" and "c".
	/// </summary>
	private EditLineText parseKeyWord(string text)
	{
		EditLineText editText = new EditLineText();
		
		// text is the part not yet emitted; textRemainder is where the next search starts, and it
		// moves past unmatched headers that stay inside text.
		string textRemainder = text;
		while (true) {
			int[] tempTag;
			tempTag = findFirstKeyWord(textRemainder, true, -1);
			if (tempTag[0] == -1) {
				break;
			}
			
			// Build tag
			int findIndexTag = tempTag[0];
			int findKeyTag = tempTag[1];
			
			// Find tag begin with (footer tag)
			int beginPos = findIndexTag + keyWordDefines[findKeyTag].tagHeader.Length;
			string fixText = textRemainder.Substring(beginPos, textRemainder.Length-beginPos);
			// Only the footer of the same define closes this header.
			tempTag = findFirstKeyWord(fixText, false, findKeyTag);
			
			if (tempTag[0] != -1) {
				// This is the header's index within text; the plain part before it is added only
				// when non-empty.
				if (text.Length - textRemainder.Length + findIndexTag != 0) {
					editText.append(text.Substring(0, text.Length - textRemainder.Length + findIndexTag), defaultTextColor);
				}
				
				editText.append(fixText.Substring(0, tempTag[0]), keyWordDefines[tempTag[1]].keyWordColor);
				
				int nextIndex = tempTag[0]+keyWordDefines[tempTag[1]].tagFooter.Length;
				textRemainder = fixText.Substring(nextIndex, fixText.Length-nextIndex);
				text = textRemainder;
			} else {
				textRemainder = fixText;
			}
		}
		
		// The rest, possibly empty, becomes the last plain clip, so every result has at least one
		// clip.
		editText.append(text, defaultTextColor);
		
		editText.apply();
		return editText;
	}
	
	/// <summary>
	/// Returns position and define index of the earliest header or footer, both -1 if none. With
	/// kIndex -1 every define is searched and on equal positions the later one wins. The result is
	/// the static intTemp, shared by all instances and overwritten by the next call.
	/// </summary>
	private int[] findFirstKeyWord(string text, bool findHeader, int kIndex = -1)
	{
		intTemp[0] = -1;
		intTemp[1] = -1;
		
		if (kIndex == -1) {
			// Check which keyword is the first one
			for (int i=0; i<keyWordDefines.Length; i++) {
				int pos = text.IndexOf(findHeader ? keyWordDefines[i].tagHeader : keyWordDefines[i].tagFooter);
				if (pos != -1) {
					if (intTemp[0] == -1) {
						intTemp[0] = pos;
						intTemp[1] = i;
					} else {
						bool compare = intTemp[0] < pos;
						intTemp[0] = compare ? intTemp[0] : pos;
						intTemp[1] = compare ? intTemp[1] : i;
					}
				}
			}
		} else {
			// Quick search
			int pos = text.IndexOf(findHeader ? keyWordDefines[kIndex].tagHeader : keyWordDefines[kIndex].tagFooter);
			if (pos != -1) {
				intTemp[0] = pos;
				intTemp[1] = kIndex;
			}
		}
		
		return intTemp;
	}
}
