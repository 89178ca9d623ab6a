// Stand-in for the Unity engine: Input (keys, mouse, scroll, touches fed by the host), KeyCode, Touch, TouchPhase.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Quote = 39,
		Comma = 44,
		Minus = 45,
		Period = 46,
		Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
		Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Semicolon = 59,
		Equals = 61,
		LeftBracket = 91,
		Backslash = 92,
		RightBracket = 93,
		BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260,
		Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<KeyCode, bool>> events = new List<KeyValuePair<KeyCode, bool>>();
		static Vector3 mouse, nextMouse;
		static float scroll, nextScroll;
		static Touch[] current = new Touch[0];
		static Touch[] next;

		public static void SetKey(KeyCode key, bool pressed)
		{
			events.Add(new KeyValuePair<KeyCode, bool>(key, pressed));
		}

		public static void SetMouse(Vector3 position, int button, bool pressed)
		{
			nextMouse = position;
			if (button >= 0)
			{
				SetKey(KeyCode.Mouse0 + button, pressed);
			}
		}

		public static void SetScroll(float delta)
		{
			nextScroll += delta;
		}

		public static void SetTouches(Touch[] touches)
		{
			next = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (var e in events)
			{
				if (e.Value && held.Add(e.Key))
				{
					down.Add(e.Key);
				}
				else if (!e.Value && held.Remove(e.Key))
				{
					up.Add(e.Key);
				}
			}
			events.Clear();
			mouse = nextMouse;
			scroll = nextScroll;
			nextScroll = 0f;
			if (next != null)
			{
				current = next;
				next = null;
			}
			else
			{
				var kept = new List<Touch>();
				foreach (var t in current)
				{
					if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
					{
						var s = t;
						s.phase = TouchPhase.Stationary;
						s.deltaPosition = Vector2.zero;
						kept.Add(s);
					}
				}
				current = kept.ToArray();
			}
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			scroll = 0f;
		}

		internal static void Reset()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			events.Clear();
			mouse = nextMouse = Vector3.zero;
			scroll = nextScroll = 0f;
			current = new Touch[0];
			next = null;
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key) || up.Contains(key) && down.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		public static Vector2 mouseScrollDelta
		{
			get { return new Vector2(0f, scroll); }
		}

		public static float GetAxis(string axisName)
		{
			return axisName == "Mouse ScrollWheel" ? scroll : 0f;
		}

		public static int touchCount
		{
			get { return current.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return current[index];
		}

		public static Touch[] touches
		{
			get { return (Touch[])current.Clone(); }
		}
	}
}
