// The Unity player's part and no more: sets the stand-in's Resources and save folders and the
// screen, creates the boot objects each scene holds (their content is not in the repository),
// runs frames, follows Application.LoadLevel and prints the engine's log as Unity's console.
using System;
using System.IO;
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
		}
		Application.persistentDataPath = save;
		Screen.SetResolution(1280, 720, true);
		Debug.Logged += (type, text) => Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
		EngineLoop.SceneLoader = LoadScene;

		LoadScene(0, false);
		const float frame = 1f / 30f;
		for (float t = 0; t < seconds && !Application.quitRequested; t += frame) EngineLoop.Tick(frame);
		Console.WriteLine("host: stopped after " + Time.time.ToString("F1") + " s in scene " + Application.loadedLevel);
		return 0;
	}

	// Builds what the scene holds that the scripts need, inactive first so that the inspector
	// fields are set before Awake, as Unity does.
	static void LoadScene(object level, bool additive)
	{
		Console.WriteLine("host: scene " + level + (additive ? " (additive)" : ""));
		switch (level)
		{
		case 0:
			Create<Splash>("Splash", s =>
			{
				s.menu_Material = new Material(Shader.Find("Unlit/Texture"));
				s.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "Splash", length = 2f }, "Splash");
			});
			break;
		case 1:
			Create<StartUpLoading>("StartUpLoading", s =>
			{
				s.signIn_Material = new Material(Shader.Find("Unlit/Texture"));
				s.chest_Material = new Material(Shader.Find("Unlit/Texture"));
				s.friend_Material = new Material(Shader.Find("Unlit/Texture"));
				s.leaderboards_Material = new Material(Shader.Find("Unlit/Texture"));
				s.level_Material = new Material(Shader.Find("Unlit/Texture"));
			});
			break;
		default:
			Console.WriteLine("host: scene " + level + " is not in the build yet");
			break;
		}
	}

	static T Create<T>(string name, Action<T> setup) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T component = go.AddComponent<T>();
		setup(component);
		go.SetActive(true);
		return component;
	}
}
