// A stand-in for the Unity engine (not Unity itself): the immediate-mode GUI. There is no display and no
// GUI input event, so layout calls draw nothing, buttons are not pressed and selections stay as given.
namespace UnityEngine
{
	public sealed class GUISkin : ScriptableObject { }

	public class GUI
	{
		public static GUISkin skin { get; set; }
	}

	public class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;
		internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }

		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
	}
}
