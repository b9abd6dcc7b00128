// Stand-in for Unity's Input: the host or a test sets the pointer, touches and keys for the next
// frame (SetMouse, SetTouches, PressKey); the game reads them as from a device.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }
	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] nextTouches = new Touch[0], touchesNow = new Touch[0];
		static Vector3 nextMouse, mouseNow;
		static bool nextButton, buttonNow, buttonBefore;
		static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();

		/// <summary>Sets the mouse pointer (screen pixels) and its left button for the next frames.</summary>
		public static void SetMouse(Vector3 position, bool buttonDown) { nextMouse = position; nextButton = buttonDown; }
		/// <summary>Sets the touches of the next frame only.</summary>
		public static void SetTouches(params Touch[] touches) { nextTouches = touches; }
		/// <summary>Holds a key down during the next frame.</summary>
		public static void PressKey(KeyCode key) { nextKeys.Add(key); }

		internal static void BeginFrame()
		{
			touchesNow = nextTouches; nextTouches = new Touch[0];
			mouseNow = nextMouse;
			buttonBefore = buttonNow; buttonNow = nextButton;
			keysBefore.Clear(); keysBefore.UnionWith(keysNow);
			keysNow.Clear(); keysNow.UnionWith(nextKeys); nextKeys.Clear();
		}
		internal static void Reset()
		{
			nextTouches = touchesNow = new Touch[0]; nextMouse = mouseNow = Vector3.zero;
			nextButton = buttonNow = buttonBefore = false; nextKeys.Clear(); keysNow.Clear(); keysBefore.Clear();
		}

		public static int touchCount { get { return touchesNow.Length; } }
		public static Touch[] touches { get { return (Touch[])touchesNow.Clone(); } }
		public static Touch GetTouch(int index) { return touchesNow[index]; }
		public static Vector3 mousePosition { get { return mouseNow; } }
		public static bool GetMouseButton(int button) { return button == 0 && buttonNow; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && buttonNow && !buttonBefore; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !buttonNow && buttonBefore; }
		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }
	}
}
