using System;
using System.IO;
using UnityEngine;

// The engine stand-in is one global scene: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>A fresh scene for each test: an empty engine, a new save folder, the log kept.</summary>
	public abstract class Scene : IDisposable
	{
		protected readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();
		protected readonly System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();

		protected Scene()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Debug.Logged += OnLog;
		}

		void OnLog(LogType type, string text)
		{
			log.Add(text);
			if (type == LogType.Error || type == LogType.Exception) errors.Add(text);
		}

		/// <summary>An object built inactive, so its fields can be set before Awake, as in a scene.</summary>
		protected static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			T c = go.AddComponent<T>();
			setup?.Invoke(c);
			go.SetActive(true);
			return c;
		}

		public virtual void Dispose()
		{
			Debug.Logged -= OnLog;
			EngineLoop.Reset();
		}
	}
}
