// Stand-in for the Unity engine: Input. There is no device: no key, button or touch is down unless the host
// (the Player program) sets one with SetKey, SetMouse or SetTouches. What the host sets holds from the next frame
// that PlayerLoop.RunFrame runs, as Unity reads its input at the start of a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 rawPosition { get; set; }

		public Vector2 deltaPosition { get; set; }

		public float deltaTime { get; set; }

		public int tapCount { get; set; }

		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// A key or button: whether it is down, and the frame from which that holds.
		private struct State
		{
			public bool Down;

			public int Frame;
		}

		private static readonly Dictionary<KeyCode, State> s_Keys = new Dictionary<KeyCode, State>();

		private static Vector3 s_MousePosition;

		private static Vector3 s_MouseDelta;

		private static int s_MouseDeltaFrame = -1;

		private static Touch[] s_Touches = new Touch[0];

		private static Touch[] s_PreviousTouches = new Touch[0];

		private static int s_TouchFrame;

		private static int NextFrame
		{
			get { return Time.frameCount + 1; }
		}

		#region Host

		/// <summary>The host presses (true) or releases (false) a key from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			State state;
			if (s_Keys.TryGetValue(key, out state) && state.Down == down)
			{
				return;
			}
			state.Down = down;
			state.Frame = NextFrame;
			s_Keys[key] = state;
		}

		/// <summary>The host moves the mouse (in pixels, origin at the bottom left) and presses or releases its left button.</summary>
		public static void SetMouse(Vector3 position, bool leftButtonDown)
		{
			if (s_MouseDeltaFrame != NextFrame)
			{
				s_MouseDelta = Vector3.zero;
			}
			s_MouseDelta += position - s_MousePosition;
			s_MouseDeltaFrame = NextFrame;
			s_MousePosition = position;
			SetKey(KeyCode.Mouse0, leftButtonDown);
		}

		/// <summary>The host sets the touches of the next frame; after it, Began and Moved touches go on as Stationary
		/// and Ended or Canceled ones are gone.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_PreviousTouches = CurrentTouches();
			s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
			s_TouchFrame = NextFrame;
		}

		#endregion

		private static bool IsDown(KeyCode key)
		{
			State state;
			if (!s_Keys.TryGetValue(key, out state))
			{
				return false;
			}
			return Time.frameCount >= state.Frame ? state.Down : !state.Down;
		}

		private static bool ChangedTo(KeyCode key, bool down)
		{
			State state;
			return s_Keys.TryGetValue(key, out state) && state.Down == down && state.Frame == Time.frameCount;
		}

		public static bool GetKey(KeyCode key)
		{
			return IsDown(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return ChangedTo(key, true);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return ChangedTo(key, false);
		}

		public static bool GetKey(string name)
		{
			return IsDown(KeyFromName(name));
		}

		public static bool GetKeyDown(string name)
		{
			return ChangedTo(KeyFromName(name), true);
		}

		public static bool GetKeyUp(string name)
		{
			return ChangedTo(KeyFromName(name), false);
		}

		private static KeyCode KeyFromName(string name)
		{
			switch (name)
			{
				case "backspace": return KeyCode.Backspace;
				case "tab": return KeyCode.Tab;
				case "return": return KeyCode.Return;
				case "escape": return KeyCode.Escape;
				case "space": return KeyCode.Space;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "right": return KeyCode.RightArrow;
				case "left": return KeyCode.LeftArrow;
				case "mouse 0": return KeyCode.Mouse0;
				case "mouse 1": return KeyCode.Mouse1;
				case "mouse 2": return KeyCode.Mouse2;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetMouseButton(int button)
		{
			return IsDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return ChangedTo(KeyCode.Mouse0 + button, true);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return ChangedTo(KeyCode.Mouse0 + button, false);
		}

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		public static Vector2 mouseScrollDelta
		{
			get { return Vector2.zero; }
		}

		public static bool mousePresent
		{
			get { return true; }
		}

		/// <summary>The axes of Unity's default input settings: the arrow keys, and the mouse's move in the frame (times 0.1).</summary>
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal":
					return (IsDown(KeyCode.RightArrow) ? 1f : 0f) - (IsDown(KeyCode.LeftArrow) ? 1f : 0f);
				case "Vertical":
					return (IsDown(KeyCode.UpArrow) ? 1f : 0f) - (IsDown(KeyCode.DownArrow) ? 1f : 0f);
				case "Mouse X":
					return s_MouseDeltaFrame == Time.frameCount ? s_MouseDelta.x * 0.1f : 0f;
				case "Mouse Y":
					return s_MouseDeltaFrame == Time.frameCount ? s_MouseDelta.y * 0.1f : 0f;
				case "Mouse ScrollWheel":
					return 0f;
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		public static float GetAxisRaw(string axisName)
		{
			return GetAxis(axisName);
		}

		#region Touches

		public static bool multiTouchEnabled { get; set; } = true;

		public static bool touchSupported
		{
			get { return true; }
		}

		private static Touch[] CurrentTouches()
		{
			if (Time.frameCount < s_TouchFrame)
			{
				return s_PreviousTouches;
			}
			if (Time.frameCount == s_TouchFrame)
			{
				return s_Touches;
			}
			List<Touch> after = new List<Touch>();
			foreach (Touch touch in s_Touches)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					continue;
				}
				Touch t = touch;
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				after.Add(t);
			}
			return after.ToArray();
		}

		public static int touchCount
		{
			get { return CurrentTouches().Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])CurrentTouches().Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			Touch[] current = CurrentTouches();
			if (index < 0 || index >= current.Length)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return current[index];
		}

		#endregion
	}
}
