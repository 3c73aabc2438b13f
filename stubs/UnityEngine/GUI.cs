// Stand-in for Unity's immediate-mode GUI (engine): nothing is drawn; GUI.Button answers true once for the label the host pressed with GUI.Press.
namespace UnityEngine
{
	public static class GUI
	{
		static string s_pressed;

		/// <summary>Host: the next OnGUI pass sees a click on the button with this label.</summary>
		public static void Press(string label) { s_pressed = label; }

		public static bool Button(Rect position, string text)
		{
			if (s_pressed == null || s_pressed != text) return false;
			s_pressed = null;
			return true;
		}

		public static void Label(Rect position, string text) { }
		public static void Box(Rect position, string text) { }

		internal static void EndFrame() { s_pressed = null; }
	}
}
