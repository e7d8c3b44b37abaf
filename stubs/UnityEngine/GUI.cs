// Stands in for Unity's immediate-mode GUI (part of the UnityEngine stand-in in stubs/; no renderer, no
// physics solver): nothing is drawn. Each call made from OnGUI records its text in Engine.gui, and a button
// reports a press when its text is Engine.guiPress, the button a host presses for the next OnGUI pass.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class GUIContent {
		public string text { get; set; } = "";

		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
	}

	public class GUIStyleState {
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle {
		public string name { get; set; } = "";
		// 0: the font's default size.
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();

		public GUIStyle() { }
		public GUIStyle(GUIStyle other) {
			name = other.name;
			fontSize = other.fontSize;
			normal = new GUIStyleState { textColor = other.normal.textColor };
		}

		// A style named in the current skin.
		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

		// Width: half the font size per character of the longest line; height: the font size per line
		// (13 pixels when fontSize is 0).
		public Vector2 CalcSize(GUIContent content) {
			float size = fontSize > 0 ? fontSize : 13f;
			string[] lines = (content?.text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) {
				longest = Math.Max(longest, line.Length);
			}
			return new Vector2(longest * size * 0.5f, lines.Length * size);
		}
	}

	public class GUISkin : Object {
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		// The style with that name, made on first use.
		public GUIStyle GetStyle(string styleName) {
			styleName = styleName ?? "";
			if (!styles.TryGetValue(styleName, out GUIStyle style)) {
				style = new GUIStyle { name = styleName };
				styles[styleName] = style;
			}
			return style;
		}
	}

	public static class GUI {
		static GUISkin _skin;

		public static GUISkin skin {
			get {
				if (_skin == null) {
					_skin = new GUISkin { name = "Default Skin" };
				}
				return _skin;
			}
			set { _skin = value; }
		}

		public static bool Button(Rect position, string text) { return Button(position, text, skin.GetStyle("button")); }
		public static bool Button(Rect position, string text, GUIStyle style) {
			Engine.gui.Add(text);
			return text == Engine.guiPress;
		}
		public static void Label(Rect position, string text) { Engine.gui.Add(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Engine.gui.Add(text); }
		public static string TextArea(Rect position, string text) {
			Engine.gui.Add(text);
			return text;
		}
		// An empty box records nothing.
		public static void Box(Rect position, GUIContent content) {
			if (!string.IsNullOrEmpty(content?.text)) {
				Engine.gui.Add(content.text);
			}
		}
	}
}
