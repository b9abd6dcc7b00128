/*
 * Tests GDialogue's layout and typing. Box builds a dialogue box 6 by 10 units with a font whose
 * printable glyphs all have one size, and defines two keyword tags; Drawn reads back the TextMesh
 * clips the dialogue created under itself. The tests compare clip texts, colours and positions
 * after line breaks, tag handling and the typewriter's timed reveal.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GDialogueTests : FrameworkScene
	{
		static readonly Color Red = Color.red;

		// A dialogue box 6 units wide drawn with TextMesh clips of a font whose glyphs are 1×2 units.
		GDialogue Box(System.Action<GDialogue> setup = null)
		{
			List<CharacterInfo> glyphs = new List<CharacterInfo>();
			// Each printable ASCII glyph is 10 wide and 20 tall, the height given as negative.
			for (int c = 32; c < 127; c++) glyphs.Add(new CharacterInfo { index = c, width = 10, vert = new Rect(0, 0, 10, -20) });
			GameObject prefab = new GameObject("Glyphs");
			TextMesh mesh = prefab.AddComponent<TextMesh>();
			mesh.font = new Font { characterInfo = glyphs.ToArray() };
			// The template object is kept inactive; only the clips built from it are drawn.
			prefab.SetActive(false);
			return Make<GDialogue>("Dialogue", d =>
			{
				GDialogueDynamicFont font = d.gameObject.AddComponent<GDialogueDynamicFont>();
				font.textFontPrefab = mesh;
				d.dialogueFont = font;
				d.dialogueSize = new Vector2(6, 10);
				// Red for <k>…</k> and blue for <h>…</h>; other text keeps black.
				d.keyWordDefines = new[] { new GDialogue.KeyWordDefine { tagHeader = "<k>", tagFooter = "</k>", keyWordColor = Red },
					new GDialogue.KeyWordDefine { tagHeader = "<h>", tagFooter = "</h>", keyWordColor = Color.blue } };
				setup?.Invoke(d);
			});
		}

		static TextMesh[] Drawn(GDialogue d)
		{
			return d.GetComponentsInChildren<TextMesh>();
		}

		[Fact]
		public void TextIsBrokenAtTagsWrappedAtWordsAndKeywordsKeepTheirColour()
		{
			GDialogue box = Box();
			box.setDialogueText("ab <k>cd</k> ef[/br]gh");

			TextMesh[] clips = Drawn(box);
			Assert.Equal(3, box.getLineCount());
			Assert.Equal("ab |cd| |ef|gh", string.Join("|", clips.Select(t => t.text)));
			Assert.Equal(Red, clips[1].color);
			Assert.Equal(Color.black, clips[3].color);
			// Top-left of the box at (-3, 5); lines 2 units apart.
			Assert.Equal(new Vector3(-3, 5, 0), clips[0].transform.localPosition);
			// "cd" starts after the 3 units of "ab ", at x -3 + 3 = 0.
			Assert.Equal(new Vector3(0, 5, 0), clips[1].transform.localPosition);
			// The third line sits two line heights down: 5 - 2·2 = 1.
			Assert.Equal(new Vector3(-3, 1, 0), clips[4].transform.localPosition);
		}

		[Fact]
		public void AHeaderWithoutFooterStaysTextBeforeALaterKeyword()
		{
			// A 100-unit width keeps all text on one line. The unclosed <h> is then drawn as plain
			// text, while <k>f</k> still becomes a red clip.
			GDialogue box = Box(d => d.dialogueSize = new Vector2(100, 10));
			box.setDialogueText("abc<h>de<k>f</k>g");
			Assert.Equal("abc<h>de|f|g", string.Join("|", Drawn(box).Select(t => t.text)));
			Assert.Equal(Red, Drawn(box)[1].color);
		}

		[Fact]
		public void TypewriterRevealsACharacterPerPeriodAndCallsBackOnceAtTheEnd()
		{
			Recorder listener = Make<Recorder>("Listener");
			GDialogue box = Box(d => { d.useTyping = true; d.typeTimePerWord = 0.1f; d.typeEndListener = listener.gameObject; d.typeEndCallback = "OnDone"; d.dialogueAnchor = GDialogue.Anchor.TopLeft; });
			box.setDialogueText("abc[/br]de");
			List<string> shown = new List<string> { string.Join("|", Drawn(box).Select(t => t.text)) };
			for (int i = 0; i < 4; i++)
			{
				EngineLoop.Tick(0.1f);
				shown.Add(string.Join("|", Drawn(box).Select(t => t.text)));
			}
			// One more character shows per 0.1 s tick, and the forced break starts a second clip
			// for "d".
			Assert.Equal(new[] { "a", "ab", "abc", "abc|d", "abc|de" }, shown);
			Assert.True(box.isTypeWriting());
			Assert.Empty(listener.calls);
			// With all characters shown, typing still runs. Another 0.5 s ends it and the callback
			// is sent once.
			EngineLoop.Run(0.5f, 0.1f);
			Assert.False(box.isTypeWriting());
			Assert.Equal(new[] { "OnDone" }, listener.calls);
			// The TopLeft anchor puts the box's corner on the object: text starts at x 0.
			Assert.Equal(new Vector3(0, 0, 0), Drawn(box)[0].transform.localPosition);
		}
	}
}
