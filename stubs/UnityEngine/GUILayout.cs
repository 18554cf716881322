// Stand-in for the Unity engine: immediate-mode GUILayout. Nothing is drawn: the texts shown in
// a frame's OnGUI pass go to EngineLoop.lastGUI, and clicks / typing come from EngineLoop.ClickGUI
// and EngineLoop.TypeGUI.
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class GUILayoutOption { }

	public static class GUILayout {
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) {
			return scrollPosition;
		}

		public static void EndScrollView() { }

		public static void Box(string text, params GUILayoutOption[] options) { EngineLoop.DrawGUI(text); }
		public static void Label(string text, params GUILayoutOption[] options) { EngineLoop.DrawGUI(text); }

		/// <summary>True once for a click queued with EngineLoop.ClickGUI(text).</summary>
		public static bool Button(string text, params GUILayoutOption[] options) {
			EngineLoop.DrawGUI(text);
			return EngineLoop.TakeClick(text);
		}

		/// <summary>The text typed with EngineLoop.TypeGUI, once; else the text given.</summary>
		public static string TextField(string text, params GUILayoutOption[] options) {
			EngineLoop.DrawGUI(text);
			return EngineLoop.TakeTyped() ?? text;
		}
	}
}

namespace UnityEngine.UI {

	/// <summary>Only here so that `using UnityEngine.UI;` compiles; nothing in it is used.</summary>
	public static class NamespacePlaceholder { }
}
