// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour): a plain scene graph with Unity's message, coroutine, Invoke and Destroy
// semantics. It renders nothing; EngineLoop.Tick runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Every GameObject registers itself with EngineLoop when built, and the scene-wide lookups,
	/// Find and FindObjectsOfType, walk that registry. Activation walks the tree calling Awake,
	/// then OnEnable, and destruction goes children first with OnDisable, then OnDestroy for
	/// objects that were awake. Messages finds script methods by name through reflection for
	/// SendMessage, these lifecycle calls and string coroutines. EngineLoop runs the coroutines
	/// that StartCoroutine hands it.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public partial class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) EngineLoop.DestroyLater(obj, t);
			else EngineLoop.QueueDestroy(obj);
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			// Unlike Unity, which warns and keeps nothing when the object is not a root, this stub
			// marks the root of the object's hierarchy, so a child passed here keeps its whole
			// tree across loads.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}
		internal virtual void DestroyNow() { destroyed = true; }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineLoop.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static Object Instantiate(Object original) { return Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

		static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = source.CloneTree(map, null);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			if (clone.activeInHierarchy) clone.Activated();
			return original is GameObject ? clone : map[original];
		}

		// Copies what Unity serializes: public fields and [SerializeField] ones, with references to
		// objects of the copied tree pointing at their copies.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly, all = t.IsDefined(typeof(ClonedFieldsAttribute), false);
				if (engineType && !all) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!all && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			// Any other reference value, such as an instance of a [Serializable] class, is
			// returned as is, so original and clone share one object. Unity's serialization
			// instead gives the clone its own copy of such nested data.
			return value;
		}
	}

	/// <summary>Marks a stand-in component whose private fields Instantiate copies too.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ClonedFieldsAttribute : Attribute { }

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool awakened;
		bool activeSelfValue = true;
		Transform transformValue;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transformValue = new Transform();
			AttachComponent(transformValue);
			EngineLoop.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return transformValue; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfValue) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (!was && now) Activated();
			else if (was && !now) Deactivated();
		}

		// Awake for components not yet awake, then OnEnable, down the tree (Unity's order).
		internal void Activated()
		{
			if (!activeInHierarchy) return;
			awakened = true;
			foreach (Component c in components.ToArray()) if (c is Behaviour b) b.BecameActive();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Activated();
		}
		internal void Deactivated()
		{
			foreach (Component c in components.ToArray()) if (c is Behaviour b) b.BecameInactive();
			foreach (Transform child in transform.children.ToArray()) if (child.gameObject.activeSelf) child.gameObject.Deactivated();
		}

		internal void AttachComponent(Component c) { c.gameObjectValue = this; components.Add(c); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type type = EngineLoop.FindType(className);
			if (type == null) { Debug.LogError("AddComponent: no class named " + className); return null; }
			return AddComponent(type);
		}
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.name = name;
			AttachComponent(c);
			if (c is Behaviour b && activeInHierarchy) b.BecameActive();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)(object)c).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}
		void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents<T>());
			foreach (Transform child in transform.children) child.gameObject.CollectInChildren(found, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !c.Equals(null)) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in EngineLoop.AllObjects())
					if (root.transform.parent == null && root.name == parts[0] && root.activeInHierarchy)
					{
						Transform t = root.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in EngineLoop.AllObjects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.activeSelfValue = activeSelfValue;
			copy.tag = tag;
			copy.layer = layer;
			map[this] = copy;
			map[transform] = copy.transform;
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component c in components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.name = copy.name;
				copy.AttachComponent(cc);
				if (c is Behaviour b) ((Behaviour)cc).enabledValue = b.enabled;
				map[c] = cc;
			}
			foreach (Transform child in transform.children) child.gameObject.CloneTree(map, copy.transform);
			return copy;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (Component c in components.ToArray())
			{
				if (c is Behaviour b && wasActive) b.BecameInactive();
				if (c is MonoBehaviour mb && awakened) mb.CallMessage("OnDestroy");
				c.destroyed = true;
			}
			transform.SetParent(null, false);
			destroyed = true;
			EngineLoop.Unregister(this);
		}
	}

	public partial class Component : Object
	{
		internal GameObject gameObjectValue;
		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue.transform; } }
		public override string name { get { return gameObjectValue != null ? gameObjectValue.name : base.name; } set { if (gameObjectValue != null) gameObjectValue.name = value; else base.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public bool CompareTag(string t) { return gameObject.tag == t; }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			// Destroying a Transform here destroys its whole GameObject. Unity instead refuses
			// with a "Can't destroy Transform component" error and leaves the object alive.
			if (this is Transform) { gameObject.DestroyNow(); return; }
			if (this is Behaviour b && gameObject.activeInHierarchy) b.BecameInactive();
			if (this is MonoBehaviour mb && gameObject.awakened) mb.CallMessage("OnDestroy");
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public partial class Behaviour : Component
	{
		internal bool enabledValue = true;
		internal bool awoken;
		internal bool isEnabledNow;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (gameObject == null || !gameObject.activeInHierarchy) return;
				if (value) BecameActive(); else Disabled();
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }

		internal void BecameActive()
		{
			if (destroyed) return;
			if (!awoken) { awoken = true; OnAwake(); }
			if (enabledValue && !isEnabledNow && !destroyed && gameObject.activeInHierarchy) { isEnabledNow = true; OnEnabled(); }
		}
		internal void BecameInactive()
		{
			if (this is MonoBehaviour mb) mb.StopAllCoroutines();
			Disabled();
		}
		void Disabled() { if (isEnabledNow) { isEnabledNow = false; OnDisabled(); } }
		internal virtual void OnAwake() { }
		internal virtual void OnEnabled() { }
		internal virtual void OnDisabled() { }
		/// <summary>Called by the frame loop for stand-in components that advance with time.</summary>
		internal virtual void EngineTick(float deltaTime) { }
	}

	public class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal bool done;
	}

	public partial class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<EngineLoop.Invocation> invokes = new List<EngineLoop.Invocation>();

		internal override void OnAwake() { CallMessage("Awake"); }
		internal override void OnEnabled() { CallMessage("OnEnable"); }
		internal override void OnDisabled() { CallMessage("OnDisable"); }

		internal bool CallMessage(string method, object arg = null) { return Messages.Invoke(this, method, arg, false); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.stack.Push(routine);
			if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); co.done = true; return co; }
			coroutines.Add(co);
			EngineLoop.Advance(co);
			return co;
		}
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			Coroutine co = StartCoroutine(routine);
			return co;
		}
		public void StopAllCoroutines() { foreach (Coroutine co in coroutines) co.done = true; coroutines.Clear(); }

		public void Invoke(string methodName, float time) { invokes.Add(new EngineLoop.Invocation { method = methodName, at = Time.time + time }); }
	}

	/// <summary>Finds and calls script methods by name, as Unity's messages do.</summary>
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod) list.Add(m);
			return cache[(type, name)] = list.ToArray();
		}

		// The method a message with this argument reaches: one taking the argument's exact kind
		// (no numeric conversion), else one with no parameter.
		internal static MethodInfo Find(Type type, string name, object arg)
		{
			MethodInfo noParam = null, oneParam = null;
			foreach (MethodInfo m in Candidates(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { noParam = noParam ?? m; continue; }
				Type p = ps[0].ParameterType;
				if (arg == null ? !p.IsValueType : p.IsInstanceOfType(arg)) oneParam = oneParam ?? m;
			}
			if (arg == null) return noParam ?? oneParam;
			return oneParam ?? noParam;
		}

		internal static bool Invoke(MonoBehaviour target, string name, object arg, bool reportMismatch)
		{
			MethodInfo m = Find(target.GetType(), name, arg);
			if (m == null)
			{
				if (reportMismatch && Candidates(target.GetType(), name).Length > 0)
				{
					Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the function takes another type than " + (arg == null ? "null" : arg.GetType().Name) + ".");
					return true;
				}
				return false;
			}
			try
			{
				object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine && target.gameObject.activeInHierarchy) target.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) received |= Invoke(mb, name, arg, true);
			return received;
		}
	}
}
