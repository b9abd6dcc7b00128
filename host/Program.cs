// The Unity player's part on the phone the game ships on (Android) and no more: sets the
// stand-in's Resources and save folders and the screen, builds each scene the game loads (Scenes),
// runs frames in real time with the player's input read from standard input (PlayerInput), follows
// Application.LoadLevel and prints the engine's log as Unity's console would.
// Options: --seconds N (how long to run), --save DIR (the save folder), --server URL (the game
// server, in the SDK's form ".../APP_KEY/vVERSION/").
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.IO;
using System.Threading;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		string save = Path.Combine(Directory.GetCurrentDirectory(), "save");
		float seconds = 10f;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--save") save = args[i + 1];
			else if (args[i] == "--seconds") seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
			else if (args[i] == "--server") Scenes.ServerUrl = args[i + 1];
		}
		Application.platform = RuntimePlatform.Android;
		Application.persistentDataPath = save;
		Screen.SetResolution(1280, 720, true);
		Debug.Logged += (type, text) => Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
		EngineLoop.SceneLoader = (level, additive) =>
		{
			Console.WriteLine("host: scene " + level + (additive ? " (additive)" : ""));
			Scenes.Load(level, additive);
		};

		EngineLoop.SceneLoader(0, false);
		PlayerInput player = new PlayerInput(Console.In, Console.Out);
		const float frame = 1f / 30f;
		Stopwatch clock = Stopwatch.StartNew();
		for (float t = 0; t < seconds && !Application.quitRequested && !player.quit; t += frame)
		{
			player.Frame(frame);
			int ahead = (int)((t + frame) * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
		Console.WriteLine("host: stopped after " + Time.time.ToString("F1") + " s in scene " + Application.loadedLevel);
		return 0;
	}
}
