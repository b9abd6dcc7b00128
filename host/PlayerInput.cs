// The player's hands on the phone: lines of input (standard input in the host) applied on the next
// frames, and what the player sees change printed. Frame(deltaTime) runs one frame with its share of
// the input. The lines:
//   tap NAME          a press and a release on the active object of that name (or path from a root,
//                     as GameObject.Find takes it), at its screen point, through the enabled camera
//                     whose ray reaches it (the main camera in the shell, the UI camera at the table;
//                     the camera in front when none does)
//   drag NAME DX DY   a press on it, moved by DX, DY screen pixels over a few frames, then released
//   back              the Android back key (Escape) for one frame
//   type TEXT         types TEXT into the open on-screen keyboard and finishes it
//   show NAME         prints the texts and 2D Toolkit sprite names shown under that object
//   wait N            each following line waits N seconds of frames before it is applied
//   quit              ends the run
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public class PlayerInput
{
	const int DragFrames = 6;
	readonly BlockingCollection<string> lines = new BlockingCollection<string>();
	readonly TextWriter output;
	IEnumerator doing;
	float pace, frame;
	string screen, popUp;

	/// <summary>Set by "quit".</summary>
	public bool quit { get; private set; }

	/// <summary>Reads the lines of input in the background as they come; prints to output.</summary>
	public PlayerInput(TextReader input, TextWriter output)
	{
		this.output = output;
		Thread reader = new Thread(() =>
		{
			for (string line; (line = input.ReadLine()) != null;) lines.Add(line);
		});
		reader.IsBackground = true;
		reader.Start();
	}

	/// <summary>One frame: this frame's part of the input, the frame, then what changed on screen.</summary>
	public void Frame(float deltaTime)
	{
		frame = deltaTime;
		while (!quit)
		{
			if (doing == null)
			{
				string line;
				if (!lines.TryTake(out line)) break;
				doing = Do(line.Trim());
			}
			if (doing.MoveNext()) break;	// the command goes on next frame
			doing = null;
		}
		EngineLoop.Tick(deltaTime);
		Seen();
	}

	IEnumerator Do(string line)
	{
		string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0] : "", rest = words.Length > 1 ? words[1] : "";
		if (command == "" || command.StartsWith("#")) yield break;
		if (command == "wait")
		{
			pace = float.Parse(rest, CultureInfo.InvariantCulture);
			yield break;
		}
		for (float waited = 0f; waited < pace; waited += frame) yield return null;
		switch (command)
		{
		case "tap":
		case "drag":
			Vector2 move = Vector2.zero;
			if (command == "drag")
			{
				string[] parts = rest.Split(' ');
				move = new Vector2(float.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture), float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture));
				rest = string.Join(" ", parts, 0, parts.Length - 2);
			}
			Vector2 at;
			if (!ScreenPoint(rest, out at))
			{
				output.WriteLine("host: no active object " + rest);
				yield break;
			}
			Touch(at, TouchPhase.Began);
			yield return null;
			for (int i = 1; i <= (command == "drag" ? DragFrames : 0); i++)
			{
				Touch(at + move * i / DragFrames, TouchPhase.Moved);
				yield return null;
			}
			Touch(at + move, TouchPhase.Ended);
			yield return null;
			break;
		case "back":
			Input.PressKey(KeyCode.Escape);
			yield return null;
			break;
		case "type":
			if (TouchScreenKeyboard.current == null || !TouchScreenKeyboard.current.active) output.WriteLine("host: no keyboard open");
			TouchScreenKeyboard.Type(rest);
			break;
		case "show":
			GameObject shown = GameObject.Find(rest);
			if (shown == null) output.WriteLine("host: no active object " + rest);
			else Show(shown.transform, shown.name);
			break;
		case "quit":
			quit = true;
			break;
		default:
			output.WriteLine("host: unknown line: " + line);
			break;
		}
	}

	// Touch 0 for the next frame, and the mouse Unity simulates from it on the phone.
	static void Touch(Vector2 at, TouchPhase phase)
	{
		Input.SetTouches(new Touch { fingerId = 0, position = at, phase = phase, tapCount = 1 });
		Input.SetMouse(at, phase != TouchPhase.Ended);
	}

	// The screen point of the active object of that name that a camera's ray reaches, the cameras
	// in front first; else the first one's point through the front camera.
	static bool ScreenPoint(string name, out Vector2 at)
	{
		at = Vector2.zero;
		Camera[] cameras = Camera.allCameras;
		GameObject found = GameObject.Find(name);
		if (found == null || cameras.Length == 0) return false;
		Array.Sort(cameras, (a, b) => b.depth.CompareTo(a.depth));
		foreach (Transform t in name.Contains("/") ? new[] { found.transform } : UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (t.name != found.name) continue;
			foreach (Camera cam in cameras)
			{
				Vector3 p = cam.WorldToScreenPoint(t.position);
				RaycastHit hit;
				if (Physics.Raycast(cam.ScreenPointToRay(p), out hit, Mathf.Infinity, cam.cullingMask) && hit.transform.IsChildOf(t))
				{
					at = p;
					return true;
				}
			}
		}
		at = cameras[0].WorldToScreenPoint(found.transform.position);
		return true;
	}

	// The texts and sprite names of the active objects under t, by their path from it.
	void Show(Transform t, string path)
	{
		TextMesh text = t.GetComponent<TextMesh>();
		tk2dTextMesh tkText = t.GetComponent<tk2dTextMesh>();
		tk2dBaseSprite sprite = t.GetComponent<tk2dBaseSprite>();
		TextMesh above = t.parent != null ? t.parent.GetComponent<TextMesh>() : null;
		// A text's stacked copies (its outline) show the same text again.
		if (text != null && text.text != "" && (above == null || above.text != text.text)) output.WriteLine("  " + path + ": \"" + text.text.Replace("\n", " ") + "\"");
		if (tkText != null && tkText.text != "") output.WriteLine("  " + path + ": \"" + tkText.text + "\"");
		if (sprite != null && sprite.spriteName != null) output.WriteLine("  " + path + ": sprite " + sprite.spriteName);
		foreach (Transform child in t)
			if (child.gameObject.activeInHierarchy) Show(child, path + "/" + child.name);
	}

	// The game's screen and step (GameManager logs them only in debug), and a popup when it opens:
	// its text and its buttons.
	void Seen()
	{
		if (Application.loadedLevel != 2 || GameManager.game_Manager == null) return;
		string now = GameManager.currentScene + " / " + GameManager.sceneState;
		if (now != screen) output.WriteLine("host: " + (screen = now));
		PopUpMessage p = GameManager.game_Manager.popUpMessageManager;
		string open = null;
		if (p.popUpMessage_Obj.activeSelf)
		{
			open = "host: popup \"" + p.popUpMessage_Text.text.Replace("\n", " ") + "\"";
			foreach (GameObject b in new[] { p.btn_No_Obj, p.btn_Leave_Obj, p.btn_Yes_Obj })
				if (b.activeSelf) open += " [" + b.name + ": " + b.transform.Find("Text").GetComponent<TextMesh>().text + "]";
		}
		if (open != null && open != popUp) output.WriteLine(open);
		popUp = open;
	}
}
