// Stand-in for UnityEngine.Input and KeyCode (Unity is not on this machine): the state fed through Host.SetKey,
// SetMouseButton, SetAxis and Host.mousePosition. "Down"/"Up" hold for the frame after the change.
namespace UnityEngine
{
	// the keys the game names, the letters and the digits, with Unity's numbers
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		Keypad2 = 258,
		Keypad4 = 260,
		Keypad5 = 261,
		Keypad6 = 262,
		Keypad7 = 263,
		Keypad8 = 264,
		Keypad9 = 265,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F5 = 286,
		F6 = 287,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton3 = 333,
		JoystickButton4 = 334,
		JoystickButton5 = 335,
		JoystickButton6 = 336,
		JoystickButton7 = 337,
		JoystickButton8 = 338,
		JoystickButton9 = 339,
		JoystickButton10 = 340,
		JoystickButton11 = 341,
		JoystickButton12 = 342,
		JoystickButton13 = 343,
		JoystickButton14 = 344,
		JoystickButton15 = 345,
		JoystickButton16 = 346,
		JoystickButton17 = 347,
		JoystickButton18 = 348,
		JoystickButton19 = 349,
	}

	public static class Input
	{
		public static bool GetKey(KeyCode _key) { return Host.s_keys.Contains(_key); }
		public static bool GetKeyDown(KeyCode _key) { return Host.s_keysDown.Contains(_key); }
		public static bool GetKeyUp(KeyCode _key) { return Host.s_keysUp.Contains(_key); }

		public static bool GetMouseButton(int _button) { return Host.s_mouse[_button]; }
		public static bool GetMouseButtonDown(int _button) { return Host.s_mouseDown[_button]; }
		public static Vector3 mousePosition { get { return Host.mousePosition; } }

		/// <summary>
		/// An axis that was never set gives 0 here, while Unity throws an ArgumentException for an
		/// axis not set up in its input settings.
		/// </summary>
		public static float GetAxis(string _axis) { return Host.s_axes.TryGetValue(_axis, out float v) ? v : 0f; }

		public static bool anyKey { get { return Host.s_keys.Count > 0 || Host.s_mouse[0] || Host.s_mouse[1] || Host.s_mouse[2]; } }
	}
}
