// Stand-in for Unity's player services: Application, Screen, Time, Debug, Resources, assets
// (TextAsset, Texture, Texture2D, Material, Shader), Animation, PlayerPrefs and the attributes.
// The host and the tests set the platform, folders and screen; nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static partial class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Always true in this stub, while Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>The save folder; the host or a test sets it.</summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin");
		public static int loadedLevel { get; private set; }
		/// <summary>Set when the game asked to quit; the host stops then.</summary>
		public static bool quitRequested { get; private set; }
		/// <summary>The URLs the game asked to open, in order.</summary>
		public static readonly List<string> openedUrls = new List<string>();

		public static void LoadLevel(int index) { EngineLoop.RequestLevel(index, false); }
		public static void LoadLevelAdditive(string name) { EngineLoop.RequestLevel(name, true); }
		/// <summary>
		/// Unlike Unity, which ends the player, this only sets quitRequested and writes a log line.
		/// </summary>
		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("Application.OpenURL " + url); }

		internal static void SetLoaded(object level)
		{
			if (level is int i) { loadedLevel = i; }
		}
		internal static void Reset()
		{
			quitRequested = false; openedUrls.Clear(); loadedLevel = 0;
			platform = RuntimePlatform.WindowsEditor;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		/// <summary>
		/// The fullscreen flag is ignored in this stub, while Unity also switches the fullscreen
		/// mode.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		internal static void Advance(float dt)
		{
			// realtimeSinceStartup grows only by the ticks passed in here, not by wall-clock time
			// as in Unity.
			unscaledDeltaTime = dt; realtimeSinceStartup += dt;
			deltaTime = dt * timeScale; time += deltaTime; frameCount++;
		}
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f; timeScale = 1f; frameCount = 0; }
	}

	public static class Debug
	{
		/// <summary>Every log line (type, text) as Unity's console gets it; the host prints them.</summary>
		public static event Action<LogType, string> Logged;
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception e) { Write(LogType.Exception, e); }
		static void Write(LogType type, object message) { Logged?.Invoke(type, message == null ? "Null" : message.ToString()); }
	}

	public static class Resources
	{
		/// <summary>The folder that holds the game's Resources (copied beside the program).</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly string[] textTypes = { ".json", ".txt", ".bytes", ".xml", ".csv" };
		static readonly string[] imageTypes = { ".png", ".jpg", ".jpeg" };
		static readonly string[] soundTypes = { ".wav", ".ogg", ".mp3" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			string file = FindFile(path, type);
			if (file == null) return null;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			if (Array.IndexOf(imageTypes, ext) >= 0)
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(file));
				tex.name = name;
				return tex;
			}
			if (Array.IndexOf(soundTypes, ext) >= 0) return AudioClip.FromFile(name, File.ReadAllBytes(file));
			return new TextAsset(File.ReadAllBytes(file)) { name = name };
		}
		static string FindFile(string path, Type type)
		{
			List<string> kinds = new List<string>();
			// A type that is none of TextAsset, Texture2D or AudioClip, nor a base of them
			// (Sprite, for example), gets no extensions, so Load gives null, while Unity can load
			// such assets.
			if (type.IsAssignableFrom(typeof(TextAsset))) kinds.AddRange(textTypes);
			if (type.IsAssignableFrom(typeof(Texture2D))) kinds.AddRange(imageTypes);
			if (type.IsAssignableFrom(typeof(AudioClip))) kinds.AddRange(soundTypes);
			foreach (string ext in kinds)
			{
				string file = Path.Combine(root, path + ext);
				if (File.Exists(file)) return file;
			}
			return null;
		}
		/// <summary>
		/// Empty in this stub; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AsyncOperation : YieldInstruction { }

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public byte[] bytes { get { return data; } }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public partial class Texture2D : Texture
	{
		internal Color[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// Format and mipmap are ignored in this stub; Unity builds the texture in that format,
		/// with or without mipmaps.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height;
			pixels = new Color[Math.Max(0, width * height)];
		}
		/// <summary>Reads the image's size from its PNG or JPEG header; the pixels stay blank.</summary>
		public bool LoadImage(byte[] data)
		{
			int w = 0, h = 0;
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
			{
				w = BigEndian(data, 16); h = BigEndian(data, 20);
			}
			else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte marker = data[i + 1];
					int len = data[i + 2] << 8 | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3) { h = data[i + 5] << 8 | data[i + 6]; w = data[i + 7] << 8 | data[i + 8]; break; }
					i += 2 + len;
				}
			}
			if (w <= 0 || h <= 0) { w = 8; h = 8; Resize(w, h); return false; }
			Resize(w, h);
			return true;
		}
		static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
		public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
		/// <summary>
		/// Empty in this stub; Unity copies the pixel changes to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		/// <summary>
		/// Coordinates outside the texture are dropped in this stub, while Unity clamps or repeats
		/// them according to the wrap mode.
		/// </summary>
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
	}

	public partial class Sprite : Object
	{
		public Texture2D texture { get; set; }
	}

	public partial class Shader : Object
	{
		/// <summary>
		/// Unknown names still give a new Shader in this stub, while Unity returns null.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public partial class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; renderQueue = source.renderQueue; }
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
		public int renderQueue { get; set; } = 2000;
	}

	/// <summary>A sound asset: its name, length and samples are kept; nothing is played aloud.</summary>
	public partial class AudioClip : Object
	{
		public float length { get; internal set; }
		internal static AudioClip FromFile(string name, byte[] data)
		{
			// A clip that is not a WAV, or whose header gives no data chunk, keeps one second in
			// this stub, while Unity gives the real length.
			AudioClip clip = new AudioClip { name = name, length = 1f };
			// A WAV header gives the real length: byte rate at 28, data size after "data".
			if (data.Length > 44 && data[0] == 'R' && data[8] == 'W')
			{
				int byteRate = BitConverter.ToInt32(data, 28);
				for (int i = 12; i + 8 <= data.Length;)
				{
					int size = BitConverter.ToInt32(data, i + 4);
					if (data[i] == 'd' && data[i + 1] == 'a' && data[i + 2] == 't' && data[i + 3] == 'a') { clip.length = byteRate > 0 ? (float)size / byteRate : 0f; break; }
					i += 8 + size;
				}
			}
			return clip;
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	/// <summary>A value over time, straight between its two keys and held beyond them.</summary>
	public class AnimationCurve
	{
		float timeStart, valueStart, timeEnd, valueEnd;
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };
		}
		public float Evaluate(float time)
		{
			if (time <= timeStart) return valueStart;
			if (time >= timeEnd) return valueEnd;
			return valueStart + (valueEnd - valueStart) * (time - timeStart) / (timeEnd - timeStart);
		}
	}

	/// <summary>A clip: its length and the curves a scene gave it (a transform's localScale.x/y/z,
	/// a GameObject's m_IsActive), each on the object at its path under the animated object.</summary>
	public partial class AnimationClip : Object
	{
		readonly List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>> curves = new List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>>();
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			curves.Add(new KeyValuePair<string, KeyValuePair<string, AnimationCurve>>(relativePath, new KeyValuePair<string, AnimationCurve>(propertyName, curve)));
		}
		// Sets each curve's value at the time on its object.
		internal void Sample(Transform root, float time)
		{
			foreach (var c in curves)
			{
				Transform t = c.Key == "" ? root : root.Find(c.Key);
				if (t == null) continue;
				float v = c.Value.Value.Evaluate(time);
				Vector3 s = t.localScale;
				switch (c.Value.Key)
				{
				case "m_IsActive": t.gameObject.SetActive(v > 0.5f); break;
				case "localScale.x": t.localScale = new Vector3(v, s.y, s.z); break;
				case "localScale.y": t.localScale = new Vector3(s.x, v, s.z); break;
				case "localScale.z": t.localScale = new Vector3(s.x, s.y, v); break;
				}
			}
		}
	}

	public partial class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip.length; } }
		public WrapMode wrapMode { get; set; }
		public bool enabled { get; set; }
		public float normalizedTime { get { return length > 0 ? time / length : 1f; } set { time = value * length; } }
	}

	/// <summary>Legacy animation: plays named clips over time (IsPlaying, Play, Stop), setting their
	/// curves' values as they play; a clip that ends sets its last values.</summary>
	[ClonedFields]
	public partial class Animation : Behaviour, System.Collections.IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public AnimationState this[string name] { get { return states.TryGetValue(name, out AnimationState s) ? s : null; } }
		public System.Collections.IEnumerator GetEnumerator() { return states.Values.GetEnumerator(); }
		public void AddClip(AnimationClip c, string name)
		{
			states[name] = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode };
			if (clip == null) clip = c;
		}
		public AnimationClip GetClip(string name) { return this[name]?.clip; }
		public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.enabled) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			// The PlayMode is ignored: every other state stops, whatever its layer.
			foreach (AnimationState other in states.Values) other.enabled = false;
			s.enabled = true; s.time = 0f;
			return true;
		}
		/// <summary>
		/// Switches at once in this stub; Unity blends the clips over a fade time.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0f; } }
		internal override void OnEnabled() { if (playAutomatically && clip != null && !isPlaying) Play(clip.name); }
		internal override void EngineTick(float dt)
		{
			foreach (AnimationState s in states.Values)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				s.clip.Sample(transform, Math.Min(s.time, s.length));
				if (s.time >= s.length && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever) s.enabled = false;
			}
		}
	}

	/// <summary>Saved settings, kept in a file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Values()
		{
			// Prefs follow the save folder: after persistentDataPath changes, the next call reads
			// that folder's file, while Unity keeps one store per player.
			if (values != null && loadedFrom == FilePath) return values;
			values = new Dictionary<string, string>();
			loadedFrom = FilePath;
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
				}
			return values;
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char n = s[++i];
				b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return b.ToString();
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (var p in Values()) lines.Add(Escape(p.Key) + "\t" + Escape(p.Value));
			File.WriteAllLines(FilePath, lines);
		}
		/// <summary>
		/// Each change is written to disk at once in this stub, while Unity writes on Save or when
		/// the player quits.
		/// </summary>
		static void Set(string key, string value) { Values()[key] = value; Save(); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }
		public static void SetInt(string key, int value) { Set(key, "i" + value); }
		static string Raw(string key, char kind) { return Values().TryGetValue(key, out string v) && v.Length > 0 && v[0] == kind ? v.Substring(1) : null; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Raw(key, 's') ?? defaultValue; }
		public static int GetInt(string key, int defaultValue) { string v = Raw(key, 'i'); return v != null ? int.Parse(v) : defaultValue; }
		public static bool HasKey(string key) { return Values().ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values().Remove(key)) Save(); }
		public static void DeleteAll() { Values().Clear(); Save(); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
}
