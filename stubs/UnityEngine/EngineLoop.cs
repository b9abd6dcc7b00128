// Stand-in for the Unity player's frame loop: EngineLoop.Tick(deltaTime) runs one frame
// (Start, FixedUpdate, trigger messages, Update, Invoke, coroutines, LateUpdate, end-of-frame
// Destroy and level loads). The host program and the tests drive the game through it, so Time is
// deterministic.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal class Invocation { public string method; public float at; }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> delayedDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
		static object pendingLevel;
		static bool pendingAdditive;

		/// <summary>Called after a level load was requested (Application.LoadLevel*): the scene's
		/// index or name and whether it is additive. The host builds the scene's objects here.</summary>
		public static Action<object, bool> SceneLoader;
		/// <summary>Called each frame before the scripts run, after input was set.</summary>
		public static event Action BeforeFrame;

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void Unregister(GameObject go) { objects.Remove(go); }
		internal static List<GameObject> AllObjects() { return objects.FindAll(go => !go.destroyed); }
		internal static void QueueDestroy(Object obj) { destroyQueue.Add(obj); }
		internal static void DestroyLater(Object obj, float t) { delayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		internal static void RequestLevel(object level, bool additive) { pendingLevel = level; pendingAdditive = additive; }

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false) ?? a.GetType("UnityEngine." + name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		/// <summary>Destroys every object and resets the clock, input and engine state (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
			objects.Clear(); destroyQueue.Clear(); delayedDestroy.Clear(); endOfFrame.Clear();
			pendingLevel = null; SceneLoader = null; BeforeFrame = null;
			Time.Reset(); Input.Reset(); Application.Reset(); Triggers.Reset();
		}

		/// <summary>Runs as many frames of the given length as fit in the given time.</summary>
		public static void Run(float seconds, float deltaTime = 1f / 30f)
		{
			for (float t = 0; t < seconds - 1e-5f; t += deltaTime) Tick(deltaTime);
		}

		/// <summary>Advances the game by one frame of the given length (seconds).</summary>
		public static void Tick(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			BeforeFrame?.Invoke();
			List<MonoBehaviour> scripts = Scripts();
			foreach (MonoBehaviour mb in scripts)
				if (Live(mb) && !mb.started) { mb.started = true; Guard(() => mb.CallMessage("Start")); }
			// FixedUpdate runs exactly once per frame here, whatever the frame's length, whereas
			// Unity runs it zero or more times per frame on its own fixed timestep.
			foreach (MonoBehaviour mb in scripts) if (Live(mb) && mb.started) Guard(() => mb.CallMessage("FixedUpdate"));
			Triggers.Step();
			foreach (MonoBehaviour mb in scripts) if (Live(mb) && mb.started) Guard(() => mb.CallMessage("Update"));
			foreach (GameObject go in AllObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Behaviour b && !(c is MonoBehaviour) && b.isEnabledNow) b.EngineTick(Time.deltaTime);
			foreach (MonoBehaviour mb in Scripts()) RunInvokes(mb);
			foreach (MonoBehaviour mb in Scripts()) RunCoroutines(mb);
			foreach (MonoBehaviour mb in scripts) if (Live(mb) && mb.started) Guard(() => mb.CallMessage("LateUpdate"));
			foreach (Coroutine co in endOfFrame.ToArray()) { endOfFrame.Remove(co); if (!co.done) { co.waitingOn = null; Advance(co); } }
			EndOfFrame();
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.isEnabledNow && mb.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in AllObjects())
				foreach (Component c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		static void RunInvokes(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.invokes.Count == 0 || !mb.gameObject.activeInHierarchy) return;
			foreach (Invocation inv in mb.invokes.ToArray())
			{
				if (inv.at > Time.time + 1e-5f || !mb.invokes.Contains(inv)) continue;
				mb.invokes.Remove(inv);
				Guard(() => mb.CallMessage(inv.method));
			}
		}

		static void RunCoroutines(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.coroutines.Count == 0) return;
			foreach (Coroutine co in mb.coroutines.ToArray())
			{
				if (co.done || endOfFrame.Contains(co)) continue;
				if (Waiting(co)) continue;
				co.waitingOn = null;
				Advance(co);
			}
			mb.coroutines.RemoveAll(c => c.done);
		}

		static bool Waiting(Coroutine co)
		{
			object w = co.waitingOn;
			if (w is WaitForSeconds) return Time.time + 1e-5f < co.resumeAt;
			if (w is Coroutine inner) return !inner.done;
			return false;
		}

		// Runs the coroutine until its next yield (nested enumerators run inside it).
		internal static void Advance(Coroutine co)
		{
			while (co.stack.Count > 0 && !co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; break; }
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitingOn = y;
				if (y is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
				else if (y is WaitForEndOfFrame) endOfFrame.Add(co);
				return;
			}
			co.done = true;
		}

		static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> d in delayedDestroy.ToArray())
				if (d.Value <= Time.time + 1e-5f) { delayedDestroy.Remove(d); destroyQueue.Add(d.Key); }
			foreach (Object obj in destroyQueue.ToArray()) obj.DestroyNow();
			destroyQueue.Clear();
			if (pendingLevel == null) return;
			object level = pendingLevel;
			bool additive = pendingAdditive;
			pendingLevel = null;
			if (!additive)
				foreach (GameObject go in AllObjects())
					if (go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
			if (!additive) Application.SetLoaded(level);
			SceneLoader?.Invoke(level, additive);
		}
	}

	public class YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
