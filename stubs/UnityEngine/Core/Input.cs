// Stand-in for the Unity engine: Input (keys, mouse and scroll fed by the host; no touches), KeyCode, Touch, TouchPhase.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		Escape = 27,
		P = 112,
		W = 119,
		Y = 121,
		Z = 122,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		Mouse0 = 323
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<KeyCode, bool>> events = new List<KeyValuePair<KeyCode, bool>>();
		static Vector3 mouse, nextMouse;
		static float scroll, nextScroll;
		static readonly Touch[] current = new Touch[0];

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
			// Horizontal scrolling is never reported here, since x is always 0, while Unity can
			// report it in x.
			get { return new Vector2(0f, scroll); }
		}

		public static int touchCount
		{
			get { return current.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return current[index];
		}
	}
}
