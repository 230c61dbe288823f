// Stand-in for UnityEngine's Input: keys, one touch (also seen as mouse button 0) and axes, fed by the host through Engine.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch {
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127, KeypadEnter = 271,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input {
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static readonly List<KeyCode> s_pendingKeys = new List<KeyCode>();
		static readonly Queue<Touch> s_pendingTouches = new Queue<Touch>();
		static Touch[] s_touches = new Touch[0];
		static bool s_mouseHeld, s_mouseDown, s_mouseUp;
		static Vector2 s_position;

		internal static void Reset() {
			s_held.Clear();
			s_down.Clear();
			s_up.Clear();
			s_pendingKeys.Clear();
			s_pendingTouches.Clear();
			s_touches = new Touch[0];
			s_mouseHeld = s_mouseDown = s_mouseUp = false;
			s_position = Vector2.zero;
		}

		static Input() { Reset(); }

		internal static void QueueKey(KeyCode key) { s_pendingKeys.Add(key); }

		internal static void QueueTouch(Vector2 position, TouchPhase phase) {
			Touch t = new Touch();
			t.position = position;
			t.phase = phase;
			s_pendingTouches.Enqueue(t);
		}

		// A key pressed by the host is down and held for one frame, released the next. One queued touch per frame;
		// while the finger is down and nothing new comes, it stays where it was (Stationary).
		internal static void BeginFrame() {
			s_down.Clear();
			s_up.Clear();
			s_up.UnionWith(s_held);
			s_held.Clear();
			foreach (KeyCode k in s_pendingKeys) {
				s_down.Add(k);
				s_held.Add(k);
				s_up.Remove(k);
			}
			s_pendingKeys.Clear();
			s_mouseDown = s_mouseUp = false;
			if (s_pendingTouches.Count > 0) {
				Touch t = s_pendingTouches.Dequeue();
				if (t.phase == TouchPhase.Began) {
					s_mouseDown = true;
					s_mouseHeld = true;
				}
				else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
					s_mouseUp = s_mouseHeld;
					s_mouseHeld = false;
				}
				s_position = t.position;
				s_touches = new[] { t };
			}
			else if (s_mouseHeld) {
				Touch t = new Touch();
				t.position = s_position;
				t.phase = TouchPhase.Stationary;
				s_touches = new[] { t };
			}
			else {
				s_touches = new Touch[0];
			}
		}

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }

		public static bool GetKey(KeyCode key) { return s_held.Contains(key) || (key == KeyCode.Mouse0 && s_mouseHeld); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key) || (key == KeyCode.Mouse0 && s_mouseDown); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key) || (key == KeyCode.Mouse0 && s_mouseUp); }

		// The standard axes from the keyboard, without smoothing.
		public static float GetAxis(string axisName) {
			switch (axisName) {
				case "Horizontal": return Pair(KeyCode.D, KeyCode.RightArrow) - Pair(KeyCode.A, KeyCode.LeftArrow);
				case "Vertical": return Pair(KeyCode.W, KeyCode.UpArrow) - Pair(KeyCode.S, KeyCode.DownArrow);
				// An axis name other than these two gives 0 in this stub, where Unity throws an
				// ArgumentException for an axis that is not set up in its input settings.
				default: return 0f;
			}
		}

		static float Pair(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
	}
}
