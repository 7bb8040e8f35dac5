// Stands in for Unity's immediate-mode GUI (GUI, GUILayout) and Input: records what is drawn, plays host presses.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27, F = 102 }

	public static class Input
	{
		internal static bool s_back;

		public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && s_back;
		public static bool GetKey(KeyCode key) => false;
	}

	public static class GUI
	{
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
	}

	public sealed class GUILayoutOption { }

	// Labels and buttons drawn in this frame's OnGUI calls go to EngineLoop.GuiDrawn (a button as "[label]");
	// a button returns true once when the host asked for it with EngineLoop.PressGui. Layout calls
	// have nothing to arrange.
	public static class GUILayout
	{
		internal static readonly List<string> s_drawn = new List<string>();
		internal static string s_press;

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			s_drawn.Add("[" + text + "]");
			if (s_press != text)
			{
				return false;
			}
			s_press = null;
			return true;
		}

		public static void Label(string text) => s_drawn.Add(text);
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical(string style) { }
		public static void EndVertical() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;
		public static void EndScrollView() { }
	}
}
