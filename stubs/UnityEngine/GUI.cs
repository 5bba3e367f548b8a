// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUIStyle, GUISkin; Unity is not on this machine).
// Nothing is drawn: controls hand back their values, and a button (or toggle) reports a click when the start pressed its
// label through Host.PressGuiButton (kept in GuiInput until a control with that label takes it); the next text field
// drawn hands back the text typed through Host.TypeText.
using System.Collections.Generic;

namespace UnityEngine
{
	// clicks on labelled controls, fed by the start
	internal static class GuiInput
	{
		static readonly List<string> s_pressed = new List<string>();
		static string s_typed;

		internal static void Press(string _label) { s_pressed.Add(_label); }
		// true once per press of that label
		internal static bool Take(string _label) { return s_pressed.Remove(_label); }
		internal static void Clear() { s_pressed.Clear(); s_typed = null; }

		internal static void Type(string _text) { s_typed = _text; }
		// the typed text, once, else the field's own
		internal static string TakeText(string _text)
		{
			string text = s_typed ?? _text;
			s_typed = null;
			return text;
		}
	}

	public class GUIStyle
	{
		public string name = "";
	}

	public class GUISkin
	{
		public GUIStyle window = new GUIStyle { name = "window" };
	}

	// a size hint for one GUILayout control
	public class GUILayoutOption
	{
		internal readonly string m_kind;
		internal readonly object m_value;
		internal GUILayoutOption(string _kind, object _value) { m_kind = _kind; m_value = _value; }
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new GUISkin();

		public static void Box(Rect _position, string _text) { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float _width) { return new GUILayoutOption("width", _width); }
		public static GUILayoutOption ExpandHeight(bool _expand) { return new GUILayoutOption("expandHeight", _expand); }

		public static void Label(string _text, params GUILayoutOption[] _options) { }
		public static void Box(string _text, params GUILayoutOption[] _options) { }
		public static bool Button(string _text, params GUILayoutOption[] _options) { return GuiInput.Take(_text); }
		// a click on the toggle's label flips it
		public static bool Toggle(bool _value, string _text, params GUILayoutOption[] _options) { return GuiInput.Take(_text) ? !_value : _value; }
		public static string TextField(string _text, params GUILayoutOption[] _options) { return GuiInput.TakeText(_text); }
		public static string TextField(string _text, int _maxLength, params GUILayoutOption[] _options) { string text = GuiInput.TakeText(_text); return text.Length > _maxLength ? text.Substring(0, _maxLength) : text; }
		public static float HorizontalSlider(float _value, float _left, float _right, params GUILayoutOption[] _options) { return Mathf.Clamp(_value, Mathf.Min(_left, _right), Mathf.Max(_left, _right)); }
		public static void Space(float _pixels) { }
		public static void FlexibleSpace() { }

		public static void BeginArea(Rect _screenRect) { }
		public static void BeginArea(Rect _screenRect, string _text, GUIStyle _style) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] _options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] _options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 _scrollPosition, params GUILayoutOption[] _options) { return _scrollPosition; }
		public static void EndScrollView() { }
	}
}
