// Stand-in for Unity's Input: keys, buttons, axes, mouse and touches as the start's device commands set them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();
		static readonly Dictionary<string, bool> s_buttons = new Dictionary<string, bool>();
		static readonly HashSet<string> s_buttonsDown = new HashSet<string>(), s_buttonsUp = new HashSet<string>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static readonly bool[] s_mouse = new bool[3], s_mouseDown = new bool[3], s_mouseUp = new bool[3];
		static readonly List<Touch> s_touches = new List<Touch>();
		static Vector2 s_scroll;

		// Buttons and axes of the project's input settings, with the keys bound to them.
		static readonly Dictionary<string, KeyCode[]> s_buttonKeys = new Dictionary<string, KeyCode[]>
		{
			["Submit"] = new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 },
			["Cancel"] = new[] { KeyCode.JoystickButton1 },
			["Escape"] = new[] { KeyCode.Escape, KeyCode.JoystickButton7 },
			["SkipDialog"] = new[] { KeyCode.Space, KeyCode.Return },
			["SkipDialog2"] = new[] { KeyCode.JoystickButton0 },
			["Horizontal"] = new[] { KeyCode.LeftArrow, KeyCode.RightArrow },
			["Vertical"] = new[] { KeyCode.UpArrow, KeyCode.DownArrow },
			["Fire1"] = new[] { KeyCode.LeftControl, KeyCode.Mouse0 },
			["Jump"] = new[] { KeyCode.Space },
		};
		/// <summary>
		/// Mouse X and Mouse Y read only what SetAxis stores. Unlike Unity, moving the pointer
		/// through SetMouse changes neither.
		/// </summary>
		static readonly Dictionary<string, (KeyCode neg, KeyCode pos)[]> s_axisKeys = new Dictionary<string, (KeyCode, KeyCode)[]>
		{
			// The arrows move; the letters are the game's actions (S shoots, D strikes).
			["HorizontalX"] = new[] { (KeyCode.LeftArrow, KeyCode.RightArrow) },
			["VerticalY"] = new[] { (KeyCode.DownArrow, KeyCode.UpArrow) },
			["Horizontal"] = new[] { (KeyCode.LeftArrow, KeyCode.RightArrow) },
			["Vertical"] = new[] { (KeyCode.DownArrow, KeyCode.UpArrow) },
			["CameraHorizontal"] = new (KeyCode, KeyCode)[0],
			["CameraVertical"] = new (KeyCode, KeyCode)[0],
			["CameraHorizontalArrow"] = new[] { (KeyCode.Keypad4, KeyCode.Keypad6) },
			["CameraVerticalArrow"] = new[] { (KeyCode.Keypad2, KeyCode.Keypad8) },
			["Mouse ScrollWheel"] = new (KeyCode, KeyCode)[0],
			["Mouse X"] = new (KeyCode, KeyCode)[0],
			["Mouse Y"] = new (KeyCode, KeyCode)[0],
		};
		static bool Known(string name) => s_buttonKeys.ContainsKey(name) || s_axisKeys.ContainsKey(name) || s_buttons.ContainsKey(name) || s_axes.ContainsKey(name);

		// Setters for the start program and tests; Down/Up read true during the frame after the change.
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed == s_keys.Contains(key)) return;
			if (pressed) { s_keys.Add(key); s_keysDown.Add(key); } else { s_keys.Remove(key); s_keysUp.Add(key); }
		}
		public static void SetButton(string name, bool pressed)
		{
			s_buttons.TryGetValue(name, out bool was);
			if (was == pressed) return;
			s_buttons[name] = pressed;
			(pressed ? s_buttonsDown : s_buttonsUp).Add(name);
		}
		public static void SetAxis(string name, float value) => s_axes[name] = Mathf.Clamp(value, -1f, 1f);
		// button -1 moves the mouse only.
		public static void SetMouse(Vector3 position, int button, bool down)
		{
			mousePosition = position;
			if (button < 0 || button > 2 || s_mouse[button] == down) return;
			s_mouse[button] = down;
			(down ? s_mouseDown : s_mouseUp)[button] = true;
			SetKey(KeyCode.Mouse0 + button, down);
		}
		public static void SetScroll(float delta) => s_scroll = new Vector2(0, delta);
		// Began adds a finger, Moved moves it, Ended lifts it (it is reported once more, then removed).
		public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			int i = s_touches.FindIndex(t => t.fingerId == fingerId);
			var tc = i >= 0 ? s_touches[i] : new Touch { fingerId = fingerId, tapCount = 1, position = position, rawPosition = position };
			tc.deltaPosition = position - tc.position; tc.position = position; tc.phase = phase; tc.deltaTime = Time.deltaTime;
			if (i >= 0) s_touches[i] = tc; else s_touches.Add(tc);
		}

		internal static void EndFrame()
		{
			s_keysDown.Clear(); s_keysUp.Clear(); s_buttonsDown.Clear(); s_buttonsUp.Clear();
			Array.Clear(s_mouseDown, 0, 3); Array.Clear(s_mouseUp, 0, 3);
			s_scroll = Vector2.zero;
			s_touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < s_touches.Count; i++) { var t = s_touches[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; s_touches[i] = t; }
		}
		internal static void ResetAll()
		{
			s_keys.Clear(); s_buttons.Clear(); s_axes.Clear(); s_touches.Clear();
			Array.Clear(s_mouse, 0, 3); EndFrame();
			mousePosition = Vector3.zero;
			s_joysticks = new string[0];
		}

		public static bool GetKey(KeyCode key) => s_keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_keysUp.Contains(key);
		public static bool GetKey(string name) => GetKey(KeyFromName(name));
		public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
		public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));

		static void CheckButton(string name) { if (!Known(name)) throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input"); }
		public static bool GetButton(string name)
		{
			CheckButton(name);
			return s_buttons.TryGetValue(name, out bool b) && b || s_buttonKeys.TryGetValue(name, out var keys) && keys.Any(s_keys.Contains);
		}
		public static bool GetButtonDown(string name)
		{
			CheckButton(name);
			return s_buttonsDown.Contains(name) || s_buttonKeys.TryGetValue(name, out var keys) && keys.Any(s_keysDown.Contains);
		}
		public static bool GetButtonUp(string name)
		{
			CheckButton(name);
			return s_buttonsUp.Contains(name) || s_buttonKeys.TryGetValue(name, out var keys) && keys.Any(s_keysUp.Contains);
		}
		public static float GetAxisRaw(string name)
		{
			if (!Known(name)) throw new ArgumentException("Input Axis " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
			if (name == "Mouse ScrollWheel" && s_scroll.y != 0) return s_scroll.y;
			if (s_axes.TryGetValue(name, out float v) && v != 0) return v;
			if (s_axisKeys.TryGetValue(name, out var pairs))
				foreach (var (neg, pos) in pairs)
				{
					float k = (s_keys.Contains(pos) ? 1 : 0) - (s_keys.Contains(neg) ? 1 : 0);
					if (k != 0) return k;
				}
			return 0;
		}
		/// <summary>
		/// Unity smooths key-driven axes here by the axis's sensitivity and gravity. This returns
		/// the raw value at once, so a held arrow reads 1 from its first frame.
		/// </summary>
		public static float GetAxis(string name) => GetAxisRaw(name);

		public static Vector3 mousePosition { get; private set; }
		public static Vector2 mouseScrollDelta => s_scroll;
		/// <summary>
		/// Fixed at true, while Unity reports whether a mouse is connected.
		/// </summary>
		public static bool mousePresent => true;
		public static bool GetMouseButton(int button) => button >= 0 && button < 3 && s_mouse[button];
		public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_mouseDown[button];
		public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && s_mouseUp[button];
		public static int touchCount => s_touches.Count;
		public static Touch[] touches => s_touches.ToArray();
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_touches.Count) throw new ArgumentException("Index out of bounds.");
			return s_touches[index];
		}
		/// <summary>
		/// Fixed at false, unlike Unity, yet touches set through SetTouch are still reported by
		/// touchCount and GetTouch.
		/// </summary>
		public static bool touchSupported => false;
		/// <summary>
		/// Nothing reads this: SetTouch keeps every finger even when it is false, while Unity then
		/// reports only one touch.
		/// </summary>
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool anyKey => s_keys.Count > 0 || s_buttons.Values.Any(b => b) || s_mouse.Any(b => b);
		public static bool anyKeyDown => s_keysDown.Count > 0 || s_buttonsDown.Count > 0 || s_mouseDown.Any(b => b);
		/// <summary>
		/// Unity gives the typed text with case and punctuation. This holds only letters (lower
		/// case, as KeyCode.A is 'a'), digits, space, return and backspace that went down this
		/// frame, in HashSet order.
		/// </summary>
		public static string inputString => new string(s_keysDown.Select(KeyChar).Where(c => c != '\0').ToArray());
		// The pads plugged in (none unless the start or a test plugs one in).
		static string[] s_joysticks = new string[0];
		public static void SetJoystickNames(params string[] names) => s_joysticks = names ?? new string[0];
		public static string[] GetJoystickNames() => (string[])s_joysticks.Clone();
		/// <summary>
		/// Always zero, while Unity reads the accelerometer.
		/// </summary>
		public static Vector3 acceleration => Vector3.zero;

		static char KeyChar(KeyCode k) => k >= KeyCode.A && k <= KeyCode.Z || k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9 || k == KeyCode.Space ? (char)k : k == KeyCode.Return ? '\n' : k == KeyCode.Backspace ? '\b' : '\0';

		// Unity's key names: "a", "1", "return", "left ctrl", "joystick button 0", "[4]", ...
		internal static KeyCode KeyFromName(string name)
		{
			string n = (name ?? "").ToLowerInvariant();
			if (n.Length == 1 && n[0] > ' ' && n[0] < 127 && Enum.IsDefined(typeof(KeyCode), (int)n[0])) return (KeyCode)n[0];
			if (n.StartsWith("joystick button ") && int.TryParse(n.Substring(16), out int jb) && jb >= 0 && jb < 20) return KeyCode.JoystickButton0 + jb;
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9') return KeyCode.Keypad0 + (n[1] - '0');
			if (n.StartsWith("f") && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 15) return KeyCode.F1 + (f - 1);
			if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb) && mb >= 0 && mb <= 6) return KeyCode.Mouse0 + mb;
			switch (n)
			{
				case "return": return KeyCode.Return; case "enter": return KeyCode.KeypadEnter; case "tab": return KeyCode.Tab;
				case "escape": return KeyCode.Escape; case "space": return KeyCode.Space; case "backspace": return KeyCode.Backspace;
				case "delete": return KeyCode.Delete; case "up": return KeyCode.UpArrow; case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow; case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift; case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl; case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt; case "right alt": return KeyCode.RightAlt;
				case "left cmd": return KeyCode.LeftCommand; case "right cmd": return KeyCode.RightCommand;
				case "home": return KeyCode.Home; case "end": return KeyCode.End; case "page up": return KeyCode.PageUp; case "page down": return KeyCode.PageDown;
			}
			// Names Unity also accepts, such as "insert", "[+]" or "joystick 1 button 0", fall
			// through to this throw.
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
