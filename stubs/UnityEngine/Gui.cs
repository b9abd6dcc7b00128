// Stand-in for Unity's immediate-mode GUI and the editor's Gizmos, and the UnityEngine.UI
// namespace: nothing is drawn. GUI.Button answers a click (mouse released inside it this frame).
namespace UnityEngine
{
	public static partial class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text)
		{
			Vector3 m = Input.mousePosition;
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
		}
	}

	public static partial class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}

namespace UnityEngine.UI
{
	// ChangeTextRenderer imports this namespace without naming any of its types.
	internal static class Namespace { }
}
